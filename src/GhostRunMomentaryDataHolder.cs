/*
 * Holds one moment's score, combo and trick text, the last combo won and lost, and paired F and R
 * flags for tyre and rail-grind events; ClearData resets it all at once.
 */
using UnityEngine;

/// <summary>
/// As a struct this is copied on assignment, so ClearData called on a copy leaves the original
/// untouched.
/// </summary>
public struct GhostRunMomentaryDataHolder
{
    public string scoreString;
    public string comboString;
    public string trickString;
    public string comboScoreString;
    public string lastComboStringWon;
    public string lastTrickStringWon;
    public string lastComboScoreWon;
    public string lastComboStringLost;
    public string lastTrickStringLost;
    public string lastComboScoreLost;
    public bool doTyreJumpF;
    public bool doTyreJumpR;
    public bool doTyreTouchF;
    public bool doTyreTouchR;
    public bool doTyreLandF;
    public bool doTyreLandR;
    public bool doTyreBurnF;
    public bool doTyreBurnR;
    public bool doTyreSkidF;
    public bool doTyreSkidR;
    public bool doRailGrindF;
    public bool doRailGrindR;

    private static string emptyString = string.Empty;
    /// <summary>
    /// A default instance has null strings, while ClearData sets all ten strings to empty.
    /// </summary>
    public void ClearData()
    {
        scoreString = emptyString;
        comboString = emptyString;
        trickString = emptyString;
        comboScoreString = emptyString;
        lastComboStringWon = emptyString;
        lastTrickStringWon = emptyString;
        lastComboScoreWon = emptyString;
        lastComboStringLost = emptyString;
        lastTrickStringLost = emptyString;
        lastComboScoreLost = emptyString;
        // All twelve flags go back to false.
        doTyreJumpF = false;
        doTyreJumpR = false;
        doTyreTouchF = false;
        doTyreTouchR = false;
        doTyreLandF = false;
        doTyreLandR = false;
        doTyreBurnF = false;
        doTyreBurnR = false;
        doTyreSkidF = false;
        doTyreSkidR = false;
        doRailGrindF = false;
        doRailGrindR = false;
    }
}
