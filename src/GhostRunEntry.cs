/// <summary>
/// One sample of a ghost run, as GhostRun writes and reads it. A struct: GhostRun fills batch slots field by field
/// and relies on assignments copying, so an entry kept in currentEntry survives the reload of its batch.
/// </summary>
public struct GhostRunEntry
{
    public int entryId;
    public float time;
    public float x, y, z;
    public float rx, ry, rz;
    public float vx, vy, vz;
    public float rpm;
    public float contactFx, contactFy, contactFz;
    public float contactRx, contactRy, contactRz;
    public float subY;
    public int anim;
    public int showWheels;
    public float wheelRotationF, wheelRotationR;
    public int numLives;
    public string scoreString;
    public int normalSpeed;
    public float powerupTimePercent, bulletTimePercent, turboTimePercent;
    public string comboString, trickString, comboScoreString;
    public string lastComboStringWon, lastTrickStringWon, lastComboScoreWon;
    public string lastComboStringLost, lastTrickStringLost, lastComboScoreLost;
    public int doTyreJumpF, doTyreJumpR, doTyreTouchF, doTyreTouchR, doTyreLandF, doTyreLandR;
    public int doTyreBurnF, doTyreBurnR, doTyreSkidF, doTyreSkidR, doRailGrindF, doRailGrindR;
    public string healthTransientMask, ticketTransientMask, starTransientMask;
    public int playerControlsMode;
    public int standardPedalIsPressed, standardBrakeIsPressed, standardJumpIsPressed, standardGrindIsPressed;
    public int standardGrindIsPressedDir, standardTrickIsPressed, standardTrickIsPressedDir, standardFlipIsPressed;
    public int simplifiedBrakeIsPressed, simplifiedJumpIsPressed, simplifiedGrindIsPressed, simplifiedGrindIsPressedDir;
    public int simplifiedTrickIsPressed, simplifiedTrickIsPressedDir, simplifiedFlipIsPressed;
    public int autoBalanceOn;
    public float tiltValue;
}
