using UnityEngine;

/// <summary>
/// The player's bike, ridden side-on along x over the level's flat ground (at groundHeight), facing +x or, when
/// flipped, -x. Pedal speeds it up to topSpeed, brake and friction slow it; a jump from compress leaves the
/// ground and gravity brings it back. Tricks start only in the air, and a trick still playing (or a flip not
/// rotated round) at touch-down is a crash. Grinds happen only on a rail the map holds (a trigger named "Rail").
/// Tilt leans it, unless the mode balances it automatically (EASY): in the air it rotates, each full turn a flip,
/// on the ground it rides a manual or an endo. Inputs are taken only while the GameMaster accepts them, and it stands still while the
/// GameMaster halts it. Effects go through SpecialFX, each also flagged in GhostRun.dataHolder for the recording.
/// </summary>
public class Bicycle : MonoBehaviour
{
    public Transform wheelTransformF;
    public Transform wheelTransformR;
    public Transform subGO;
    public BikeAnim bikeAnim;
    public BikeTrick bikeTrick;
    public SpecialFX specialFX;
    public SpriteRoot[] sprites = new SpriteRoot[0];

    public float groundHeight;
    public float acceleration = 8f;
    public float brakeDeceleration = 16f;
    public float friction = 1.5f;
    public float topSpeed = 12f;
    public float jumpSpeed = 9f;
    public float jumpSpeedPerSpeed = 0.25f;
    public float gravity = 20f;
    public float wheelRadius = 0.35f;
    public float airRotationSpeed = 360f;
    public float groundLeanThreshold = 0.5f;
    public float airLeanThreshold = 0.3f;
    public float grindSpeed = 6f;

    private bool inputPedal, inputBrake, inputCompress, inputFlip, inputTrick, inputGrind;
    private float tilt;
    private bool grounded = true;
    private bool flipped, shouldFlip, forcedStationary, grinding, mono, endo;
    private BIKE_TRICK grindTrick, groundTrick;
    private float landingTimer, jumpingTimer, stillTime, airTime, takeoffY, topY, airRotation, countedRotation;
    private float groundTrickTime, grindTime, wheelAngle;
    private Collider rail;

    static GameMaster GM { get { return GameMasterX.HasInstance() ? GameMasterX.Instance() : null; } }
    bool Accepting { get { return GM != null && GM.CanAcceptPlayerInput(); } }
    float Direction { get { return flipped ? -1f : 1f; } }
    /// <summary>The tilt that leans the bike: none where the mode balances it automatically (EASY).</summary>
    float Lean { get { return GM == null || GM.GetUseAutoBalance() ? 0f : tilt; } }

    public void Enable() { gameObject.SetActiveRecursively(true); }

    public void Disable()
    {
        gameObject.SetActiveRecursively(false);
        if (specialFX != null) { specialFX.StopBikeSprocketFX(); specialFX.StopGrindFX(); }
    }

    public void Restart()
    {
        ResetPlayerInputs();
        SetFlipped(false);
        grounded = true;
        shouldFlip = forcedStationary = grinding = mono = endo = false;
        groundTrick = grindTrick = BIKE_TRICK.NONE;
        landingTimer = jumpingTimer = stillTime = airRotation = countedRotation = 0f;
        rigidbody.velocity = rigidbody.angularVelocity = Vector3.zero;
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, groundHeight, p.z);
        bikeAnim.Restart();
        bikeTrick.Restart();
        foreach (SpriteRoot s in sprites) s.SetColor(GetSkinColor());
    }

    public void ResetPlayerInputs()
    {
        inputPedal = inputBrake = inputCompress = inputFlip = inputTrick = inputGrind = false;
        tilt = 0f;
    }

    /// <summary>Puts the bike at a pose, standing on the ground, every move and trick dropped.</summary>
    public void Transport(Vector3 position, Quaternion rotation, bool isFlipped)
    {
        transform.position = position;
        transform.rotation = rotation;
        SetFlipped(isFlipped);
        rigidbody.velocity = Vector3.zero;
        grounded = position.y <= groundHeight + 0.01f;
        grinding = shouldFlip = mono = endo = false;
        airRotation = countedRotation = 0f;
        bikeAnim.CancelTrick();
    }

    /// <summary>Stands the bike still in its stationary pose until the rider pedals again.</summary>
    public void SetStationary(bool stationary)
    {
        forcedStationary = stationary;
        if (stationary) rigidbody.velocity = Vector3.zero;
    }

    void SetFlipped(bool f)
    {
        flipped = f;
        if (subGO != null) subGO.localEulerAngles = new Vector3(0f, f ? 180f : 0f, 0f);
    }

    public bool IsFlipped() { return flipped; }
    public bool ShouldFlip() { return shouldFlip; }

    /// <summary>Turns the bike round (BikeAnim calls this when the turn anim ends); it keeps its speed.</summary>
    public void Flip()
    {
        SetFlipped(!flipped);
        shouldFlip = false;
        Vector3 v = rigidbody.velocity;
        rigidbody.velocity = new Vector3(-v.x, v.y, v.z);
    }

    public Color GetSkinColor() { return GM != null ? GM.GetSkinColor() : Color.white; }

    // ---- inputs ----

    public void SetInputPedal(bool b) { inputPedal = b; if (b && Accepting) forcedStationary = false; }
    public void SetInputBrake(bool b) { inputBrake = b; }
    public void SetInputCompress(bool b) { inputCompress = b; }
    public void SetInputFlip(bool b)
    {
        if (b && !inputFlip && Accepting && !grinding) shouldFlip = true;
        inputFlip = b;
    }
    /// <summary>A held trick or grind button keeps the rider out of the stationary pose; a grind lasts while held.</summary>
    public void SetInputTrick(bool pressed, bool directed) { inputTrick = pressed; }
    public void SetInputGrind(bool pressed, bool directed) { inputGrind = pressed; }
    public bool GetInputPedal() { return inputPedal; }
    public bool GetInputBrake() { return inputBrake; }
    public bool GetInputCompress() { return inputCompress; }
    public bool GetInputFlip() { return inputFlip; }
    public float GetTilt() { return tilt; }
    public void SetTilt(float t) { tilt = Mathf.Clamp(t, -1f, 1f); }

    /// <summary>Jumps from a compress on the ground, or off a rail.</summary>
    public void DoJump()
    {
        if (!Accepting || !(grinding || grounded && inputCompress)) return;
        if (grinding) StopGrind(false);
        float speed = Mathf.Abs(rigidbody.velocity.x);
        rigidbody.velocity = new Vector3(rigidbody.velocity.x, jumpSpeed + jumpSpeedPerSpeed * speed, 0f);
        TakeOff();
        jumpingTimer = 0.3f;
        GhostRun.dataHolder.doTyreJumpF = GhostRun.dataHolder.doTyreJumpR = true;
        specialFX.DoJumpFrontFX(wheelTransformF.position);
        specialFX.DoJumpRearFX(wheelTransformR.position);
    }

    void TakeOff()
    {
        grounded = false;
        EndGroundTrick();
        takeoffY = topY = transform.position.y;
        airTime = airRotation = countedRotation = 0f;
    }

    public void DoTrick(BIKE_TRICK trick, bool directed)
    {
        if (!Accepting || grounded || grinding) return;
        if (!bikeAnim.IsTrickAnim()) bikeTrick.CloseTrick();
        bikeAnim.StartTrick(trick);
    }

    /// <summary>A random unlocked air trick, unless one is already playing.</summary>
    public void DoRandomTrick()
    {
        if (bikeAnim.IsTrickAnim()) return;
        BIKE_TRICK trick = RandomUnlocked(GlobalGameOptions.airTricks);
        if (trick != BIKE_TRICK.NONE) DoTrick(trick, false);
    }

    static BIKE_TRICK RandomUnlocked(BIKE_TRICK[] tricks)
    {
        System.Collections.Generic.List<BIKE_TRICK> unlocked = new System.Collections.Generic.List<BIKE_TRICK>();
        foreach (BIKE_TRICK t in tricks) if (GlobalGameOptions.IsTrickUnlocked(t)) unlocked.Add(t);
        return unlocked.Count == 0 ? BIKE_TRICK.NONE : unlocked[Random.Range(0, unlocked.Count)];
    }

    public void FinishTrick() { bikeAnim.FinishTrick(); }

    float RailTop { get { return rail.transform.position.y + rail.center.y + rail.size.y / 2f; } }

    bool RailInReach()
    {
        if (rail == null || !rail.enabled) return false;
        Vector3 p = transform.position;
        return Mathf.Abs(p.x - rail.transform.position.x - rail.center.x) * 2f < rail.size.x && Mathf.Abs(p.y - RailTop) < 1.2f;
    }

    /// <summary>Starts a grind when a rail is in reach.</summary>
    public void StartGrind(BIKE_TRICK trick, bool directed)
    {
        if (!Accepting || grinding || !RailInReach()) return;
        if (grounded) TakeOff();
        if (bikeAnim.IsTrickAnim()) bikeAnim.CancelTrick();
        bikeTrick.CloseTrick();
        grinding = true;
        grindTrick = trick;
        grindTime = 0f;
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, RailTop, p.z);
    }

    public void StartRandomGrind()
    {
        if (grinding) return;
        BIKE_TRICK trick = RandomUnlocked(GlobalGameOptions.grindTricks);
        if (trick != BIKE_TRICK.NONE) StartGrind(trick, false);
    }

    /// <summary>Leaves the rail; with crashed the grind is lost with the combo.</summary>
    public void StopGrind(bool crashed)
    {
        if (!grinding) return;
        grinding = false;
        specialFX.StopGrindFX();
        if (crashed) Crash();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Rail") rail = other;
    }

    // ---- state for the sprite ----

    public bool InGrindMode() { return grinding; }
    public bool IsMono() { return mono; }
    public bool IsEndo() { return endo; }
    public bool IsLanding() { return grounded && landingTimer > 0f; }
    public bool IsJumping() { return jumpingTimer > 0f; }
    public bool IsPedaling() { return grounded && inputPedal && Accepting; }
    public bool IsCompressing() { return grounded && inputCompress && Accepting; }
    public bool IsLeaningForward() { return IsAirBorne() && Lean > airLeanThreshold; }
    public bool IsLeaningBackward() { return IsAirBorne() && Lean < -airLeanThreshold; }
    public bool IsAirBorne() { return !grounded && !grinding; }
    public bool IsStationary() { return forcedStationary || grounded && stillTime > 1f; }

    public float GetSpeed() { return Mathf.Abs(rigidbody.velocity.x); }
    public float GetRPM() { return GetSpeed() / (2f * Mathf.PI * wheelRadius) * 60f; }
    public bool IsWheelGroundedF() { return (grounded || grinding) && !mono; }
    public bool IsWheelGroundedR() { return (grounded || grinding) && !endo; }
    public Vector3 GetContactPointF() { return IsWheelGroundedF() ? Contact(wheelTransformF) : Vector3.zero; }
    public Vector3 GetContactPointR() { return IsWheelGroundedR() ? Contact(wheelTransformR) : Vector3.zero; }
    Vector3 Contact(Transform wheel) { return new Vector3(wheel.position.x, transform.position.y, wheel.position.z); }

    // There are no power-ups in this game's code: nothing starts one, so no power-up time is ever running.
    public float GetPowerupTimePercent() { return 0f; }
    public float GetBulletTimePercent() { return 0f; }
    public float GetTurboTimePercent() { return 0f; }

    // ---- riding ----

    void FixedUpdate()
    {
        if (GM == null) return;
        float dt = Time.deltaTime;
        bool accept = Accepting;
        Vector3 v = rigidbody.velocity;
        float speed = v.x * Direction;
        landingTimer -= dt;
        jumpingTimer -= dt;

        if (GM.ShouldHaltPlayer() || forcedStationary)
        {
            rigidbody.velocity = Vector3.zero;
            EndGroundTrick();
            Turn(0f, dt);
            return;
        }
        if (!grounded && !grinding && transform.position.y <= groundHeight + 0.001f && v.y <= 0f) Land();

        if (grinding)
        {
            speed = Mathf.Max(speed, grindSpeed);
            v.y = 0f;
            grindTime += dt;
            bikeTrick.AddTimedTrickToCombo(grindTrick, grindTime);
            GhostRun.dataHolder.doRailGrindF = GhostRun.dataHolder.doRailGrindR = true;
            specialFX.DoGrindFrontFX(wheelTransformF, speed > 1.41f);
            specialFX.DoGrindRearFX(wheelTransformR, speed > 1.41f);
            if (!RailInReach() || !inputGrind) StopGrind(false);
        }
        else if (grounded)
        {
            if (accept && inputPedal)
            {
                if (speed < 3f) { GhostRun.dataHolder.doTyreBurnR = true; specialFX.DoTyreBurnRearFX(Contact(wheelTransformR)); }
                speed = Mathf.Min(speed + acceleration * dt, topSpeed);
            }
            if (accept && inputBrake && Mathf.Abs(speed) > 1f)
            {
                GhostRun.dataHolder.doTyreSkidF = GhostRun.dataHolder.doTyreSkidR = true;
                specialFX.DoTyreSkidFrontFX(Contact(wheelTransformF));
                specialFX.DoTyreSkidRearFX(Contact(wheelTransformR));
            }
            speed = Toward(speed, 0f, (accept && inputBrake ? brakeDeceleration : 0f) * dt + friction * dt);
            v.y = 0f;
            RideLean(accept && Lean < -groundLeanThreshold && speed > 1f, accept && Lean > groundLeanThreshold && speed > 1f, dt);
            if (groundTrick == BIKE_TRICK.NONE && bikeTrick.HasCombo()) bikeTrick.AwardCombo(true);
            bool still = Mathf.Abs(speed) < 0.01f && !(accept && (inputPedal || inputCompress || inputTrick || inputGrind));
            stillTime = still ? stillTime + dt : 0f;
        }
        else
        {
            v.y -= gravity * dt;
            airTime += dt;
            topY = Mathf.Max(topY, transform.position.y);
            if (transform.position.y + v.y * dt < groundHeight) v.y = (groundHeight - transform.position.y) / dt;
            if (GM.GetUseAutoBalance() || !accept) airRotation = Toward(airRotation, Mathf.Round(airRotation / 360f) * 360f, airRotationSpeed * dt);
            else airRotation -= Lean * airRotationSpeed * dt;
            CountFlips();
        }
        v.x = speed * Direction;
        rigidbody.velocity = v;
        Turn(speed, dt);
        specialFX.DoBikeSprocketFX(IsPedaling(), GetRPM());
    }

    static float Toward(float value, float target, float step)
    {
        return value < target ? Mathf.Min(value + step, target) : Mathf.Max(value - step, target);
    }

    /// <summary>Each full turn in the air is a flip: backwards (leaning back) or forwards.</summary>
    void CountFlips()
    {
        while (airRotation - countedRotation >= 360f) { countedRotation += 360f; bikeTrick.AddIncrementalTrickToCombo(BIKE_TRICK.BACKFLIP); }
        while (countedRotation - airRotation >= 360f) { countedRotation -= 360f; bikeTrick.AddIncrementalTrickToCombo(BIKE_TRICK.FRONTFLIP); }
    }

    void RideLean(bool isMono, bool isEndo, float dt)
    {
        if (mono && !isMono) { GhostRun.dataHolder.doTyreTouchF = true; specialFX.DoTyreTouchFrontFX(Contact(wheelTransformF)); }
        if (endo && !isEndo) { GhostRun.dataHolder.doTyreTouchR = true; specialFX.DoTyreTouchRearFX(Contact(wheelTransformR)); }
        BIKE_TRICK trick = isMono ? BIKE_TRICK.MANUAL : isEndo ? BIKE_TRICK.ENDO : BIKE_TRICK.NONE;
        if (trick != groundTrick) EndGroundTrick();
        mono = isMono;
        endo = isEndo;
        if (trick == BIKE_TRICK.NONE) return;
        if (groundTrick == BIKE_TRICK.NONE) bikeTrick.CloseTrick();
        groundTrick = trick;
        groundTrickTime += dt;
        bikeTrick.AddTimedTrickToCombo(trick, groundTrickTime);
    }

    /// <summary>
    /// Ends a manual or endo. On the ground the combo is banked as soon as no ground trick runs (see FixedUpdate);
    /// one that ends in a jump carries on into the air.
    /// </summary>
    void EndGroundTrick()
    {
        groundTrick = BIKE_TRICK.NONE;
        groundTrickTime = 0f;
        mono = endo = false;
    }

    void Land()
    {
        grounded = true;
        landingTimer = 0.3f;
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, groundHeight, p.z);
        GhostRun.dataHolder.doTyreLandF = GhostRun.dataHolder.doTyreLandR = true;
        specialFX.DoTyreLandFrontFX(Contact(wheelTransformF));
        specialFX.DoTyreLandRearFX(Contact(wheelTransformR));
        float unturned = Mathf.Abs(airRotation - Mathf.Round(airRotation / 360f) * 360f);
        airRotation = countedRotation = 0f;
        if (bikeAnim.IsTrickAnim() || unturned > 45f)
        {
            Crash();
            return;
        }
        bikeTrick.AddAirToCombo(topY - takeoffY, airTime);
    }

    /// <summary>The rider falls: the trick and combo are lost and the bike stops.</summary>
    void Crash()
    {
        bikeAnim.CancelTrick();
        bikeTrick.AwardCombo(false);
        rigidbody.velocity = Vector3.zero;
        GM.OnPlayerCrash();
    }

    /// <summary>Poses the bike: its lean about z and its wheels turning with the speed.</summary>
    void Turn(float speed, float dt)
    {
        float lean = grounded ? (mono ? 20f : endo ? -20f : 0f) : airRotation;
        transform.rotation = Quaternion.Euler(0f, 0f, lean * Direction) * Quaternion.Euler(0f, 90f, 0f);
        wheelAngle = (wheelAngle + speed / wheelRadius * 57.29578f * dt) % 360f;
        wheelTransformF.localRotation = Quaternion.Euler(wheelAngle, 0f, 0f);
        wheelTransformR.localRotation = Quaternion.Euler(wheelAngle, 0f, 0f);
    }
}
