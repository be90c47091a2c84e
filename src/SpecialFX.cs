/*
 * Each one-shot effect call passes a fixed label and a point (given directly, or the position of
 * the given transform) to Play. Play overwrites the last label and position and adds one to the
 * counter. The looping sprocket and grind effects instead set flags that stay on until their Stop
 * methods clear them. A grind start also goes through Play, so it counts as a one-shot event as
 * well.
 */
using UnityEngine;

/// <summary>
/// The bike's and rider's effects. There is no renderer here, so each effect is kept as state: the last one
/// started, where, how many, and whether the looping sprocket and grind effects run.
/// </summary>
public class SpecialFX : MonoBehaviour
{
    public string lastFX = string.Empty;
    public Vector3 lastFXPosition;
    /// <summary>
    /// Only Play raises this, so sprocket updates and Stop calls leave it unchanged.
    /// </summary>
    public int fxCount;
    public bool sprocketFX;
    public float sprocketRPM;
    public bool grindFX;
    public bool fastGrindFX;

    void Play(string fx, Vector3 position)
    {
        lastFX = fx;
        lastFXPosition = position;
        fxCount++;
    }

    public void DoNonFatalPlayerCrashFX(Transform rider) { Play("NonFatalCrash", rider.position); }
    public void DoFatalPlayerCrashFX(Transform head) { Play("FatalCrash", head.position); }

    /// <summary>
    /// Calling with pedaling false turns the flag off but still stores rpm; only StopBikeSprocketFX
    /// zeroes it.
    /// </summary>
    public void DoBikeSprocketFX(bool pedaling, float rpm) { sprocketFX = pedaling; sprocketRPM = rpm; }
    public void StopBikeSprocketFX() { sprocketFX = false; sprocketRPM = 0f; }

    public void DoJumpFrontFX(Vector3 p) { Play("JumpFront", p); }
    public void DoJumpRearFX(Vector3 p) { Play("JumpRear", p); }
    public void DoTyreTouchFrontFX(Vector3 p) { Play("TyreTouchFront", p); }
    public void DoTyreTouchRearFX(Vector3 p) { Play("TyreTouchRear", p); }
    public void DoTyreLandFrontFX(Vector3 p) { Play("TyreLandFront", p); }
    public void DoTyreLandRearFX(Vector3 p) { Play("TyreLandRear", p); }
    public void DoTyreBurnFrontFX(Vector3 p) { Play("TyreBurnFront", p); }
    public void DoTyreBurnRearFX(Vector3 p) { Play("TyreBurnRear", p); }
    public void DoTyreSkidFrontFX(Vector3 p) { Play("TyreSkidFront", p); }
    public void DoTyreSkidRearFX(Vector3 p) { Play("TyreSkidRear", p); }

    /// <summary>
    /// Front and rear share one flag pair. A later rear start overwrites fastGrindFX, and a single
    /// StopGrindFX ends both wheels.
    /// </summary>
    public void DoGrindFrontFX(Transform wheel, bool fast) { grindFX = true; fastGrindFX = fast; Play("GrindFront", wheel.position); }
    public void DoGrindRearFX(Transform wheel, bool fast) { grindFX = true; fastGrindFX = fast; Play("GrindRear", wheel.position); }
    public void StopGrindFX() { grindFX = false; fastGrindFX = false; }

    public void DoPlayerFocusFX(Transform rider) { Play("Focus", rider.position); }
    public void DoPlayerAdrenalineFX(Transform rider) { Play("Adrenaline", rider.position); }
}
