using UnityEngine;

/// <summary>
/// The stick scheme: brake, flip, grind and trick from PlayerInputBase2, a jump button (compress while held, jump
/// on release), a pedal button on the standard stick (the simplified stick has none, so its jump button pedals
/// too), and a stick whose sideways drag leans the bike in place of the accelerometer. In simulation mode the
/// press fields and simulationTiltValue are set from a ghost run and shown on the buttons.
/// </summary>
public class PlayerInputStick : PlayerInputBase2
{
    public Color simulationTextColorPedal;
    public Color simulationTextColorJump;
    public Color simulationTextColorTilt;

    public UIButton pedalButton;
    public UIButton jumpButton;
    public UIButton stickButton;
    public bool pedalIsPressed;
    public bool jumpIsPressed;
    public float simulationTiltValue;
    /// <summary>World units of drag that lean the bike fully; Start turns it into pixels.</summary>
    public float stickRangeWP = 1.5f;
    private float stickRange;
    private float stickTilt;

    public override void Start()
    {
        base.Start();
        SetAccelerometerTilt(false);
        if (pedalButton != null) pedalButton.SetInputDelegate(PedalButtonDelegate);
        jumpButton.SetInputDelegate(JumpButtonDelegate);
        stickButton.SetInputDelegate(StickButtonDelegate);
        stickRange = camera.WorldToScreenPoint(stickButton.transform.position + new Vector3(stickRangeWP, 0f, 0f)).x - camera.WorldToScreenPoint(stickButton.transform.position).x;
    }

    public override void Restart()
    {
        base.Restart();
        pedalIsPressed = false;
        jumpIsPressed = false;
        simulationTiltValue = 0f;
        stickTilt = 0f;
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
        if (!controlPanelGO.active)
            return;
        if (inSimulationMode)
        {
            if (pedalButton != null) pedalButton.SetControlState(pedalIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
            jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
            stickButton.SetControlState(Mathf.Abs(simulationTiltValue) > 0.1f ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
            if (pedalIsPressed)
                Announcer.instance.AnnounceSimulationButtonInput(jumpIsPressed ? "Pedal and Compress" : "Pedal", simulationTextColorPedal);
            else if (jumpIsPressed)
                Announcer.instance.AnnounceSimulationButtonInput("Compress", simulationTextColorJump);
            if (Mathf.Abs(simulationTiltValue) > 0.3f)
                Announcer.instance.AnnounceSimulationButtonInput(simulationTiltValue > 0f ? "Lean Forward" : "Lean Back", simulationTextColorTilt);
        }
        else
        {
            pedalIsPressed = bicycle.GetInputPedal();
            jumpIsPressed = bicycle.GetInputCompress();
            jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (controlPanelGO.active && !inSimulationMode)
            bicycle.SetTilt(stickTilt);
    }

    void PedalButtonDelegate(ref POINTER_INFO ptr)
    {
        if (inSimulationMode)
            return;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE && pedalIsPressed)
        {
            pedalIsPressed = true;
            bicycle.SetInputPedal(true);
        }
        else if (IsButtonOffEvent(ptr.evt) && pedalIsPressed)
        {
            pedalIsPressed = false;
            bicycle.SetInputPedal(false);
        }
    }

    void JumpButtonDelegate(ref POINTER_INFO ptr)
    {
        if (inSimulationMode)
            return;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE && jumpIsPressed)
        {
            jumpIsPressed = true;
            bicycle.SetInputCompress(true);
            if (pedalButton == null) bicycle.SetInputPedal(true);
        }
        else if (IsButtonOffEvent(ptr.evt) && jumpIsPressed)
        {
            jumpIsPressed = false;
            bicycle.DoJump();
            bicycle.SetInputCompress(false);
            if (pedalButton == null) bicycle.SetInputPedal(false);
        }
    }

    /// <summary>Sideways drag from the touch's start leans the bike: toward its front leans forward.</summary>
    void StickButtonDelegate(ref POINTER_INFO ptr)
    {
        if (inSimulationMode)
            return;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE)
            stickTilt = Mathf.Clamp((ptr.devicePos.x - ptr.origPos.x) / stickRange, -1f, 1f) * (bicycle.IsFlipped() ? -1f : 1f);
        else if (IsButtonOffEvent(ptr.evt))
            stickTilt = 0f;
    }
}
