using UnityEngine;

/// <summary>
/// Adds brake and flip buttons to PlayerInputBase1; subclasses add pedal and jump. Both buttons
/// must be assigned in the inspector, because Start and Restart use them without checks.
/// </summary>
public class PlayerInputBase2 : PlayerInputBase1 {

	public UIButton brakeButton;															//	Member to assign into in the inspector.
	public UIButton flipButton;																//	Member to assign into in the inspector.
	
	public bool brakeIsPressed;																//	Tracks the button's current state.
	public bool flipIsPressed;																//	Tracks the button's current state.
	
    public Color simulationTextColorBrake;
    public Color simulationTextColorFlip;

    //	Define Unity's Start to trigger off of our custom PlayerInputBase's start.
    //	Setup button control delegates.
    //	
    public override void Start() {
		base.Start();

		brakeButton.SetInputDelegate(BrakeButtonDelegate);
		flipButton.SetInputDelegate(FlipButtonDelegate);
	}
	
	//	Restart our member attributes to their default state.
	public override void Restart() {
		base.Restart();
		
		brakeIsPressed = false;
		flipIsPressed = false;
		
		brakeButton.transform.localEulerAngles = Vector3.zero;
		flipButton.transform.localEulerAngles = Vector3.zero;
	}

	//	Call base's SetSimulationMode then adapted by this class.
	//	Restore colors and control states if we're releasing simulation mode.
	public override void SetSimulationMode(bool v) {
		base.SetSimulationMode(v);
		// Colors go back to white only when the mode read back after the base call is off. Control
		// states are reset to NORMAL either way. While in simulation, the next LateUpdate with the
		// panel active sets them again from the flags.
		if (!IsSimulationMode()) {
			brakeButton.SetColor(Color.white);
			flipButton.SetColor(Color.white);
		}
		brakeButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		flipButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}

	//	Unity's update, get the state of the bicycle's controls.
	//	If in simulation mode we highlight the buttons.
	public override void LateUpdate() {
		base.LateUpdate();
		
		// With the panel hidden nothing is refreshed, so the flags and button looks keep their
		// last values until it shows again.
		if (!controlPanelGO.active)
			return;
		
		if (inSimulationMode) {
            // Pressed buttons show plain white and idle ones the simulation tint, so the action
            // being played stands out.
            brakeButton.SetColor(brakeIsPressed ? Color.white : whiteSimulationColor);
            flipButton.SetColor(flipIsPressed ? Color.white : whiteSimulationColor);
			brakeButton.SetControlState(brakeIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
			flipButton.SetControlState(flipIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
            // This is announced on every frame the flag stays set, not once per press.
            if (brakeIsPressed)
                Announcer.instance.AnnounceSimulationButtonInput("Brake", simulationTextColorBrake);
            if (flipIsPressed)
                Announcer.instance.AnnounceSimulationButtonInput("Switch Direction", simulationTextColorFlip);
		}
		else {	//	Track the real-time button states, so we can refresh the UI in case we just entered tutorial.
			// Outside simulation the flags mirror the bicycle's inputs, not only what this class's
			// delegates set.
			brakeIsPressed = bicycle.GetInputBrake();
			flipIsPressed = bicycle.GetInputFlip();
			brakeButton.SetControlState(brakeIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
            flipButton.SetControlState(flipIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
		}
	}

	//	Button delegate to process generic UI events.
	void BrakeButtonDelegate( ref POINTER_INFO ptr) {
		// During playback touches are ignored, and the flags are left to whatever sets them for
		// the tutorial.
		if (inSimulationMode)
			return;

		//  We might have missed an active control event (which means down or held down),
		//  because the player has pressed the button between frames.
		//  In these cases, better to treat it as pressing down, rather than lost control
		//  without press down, or else the user might not notice they did the action.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			brakeIsPressed = true;
			bicycle.SetInputBrake(true);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE) {
            // The brake input is re-sent on every NO_CHANGE while the flag is set, so it stays on
            // as long as the finger does.
            if (brakeIsPressed)
                bicycle.SetInputBrake(true);
        }
		else if (IsButtonOffEvent(ptr.evt)) {				//	Handle release events.
            // A release with no earlier press sends nothing.
            if (brakeIsPressed) {							//	Only if we actually were pressing.
                brakeIsPressed = false;
                bicycle.SetInputBrake(false);
            }
        }
	}

	//	Button delegate to process generic UI events.
	//	Flip button has no hold down control state.
	void FlipButtonDelegate( ref POINTER_INFO ptr ) {
		if (inSimulationMode)
			return;

		//  We might have missed an active control event (which means down or held down),
		//  because the player has pressed the button between frames.
		//  In these cases, better to treat it as pressing down, rather than lost control
		//  without press down, or else the user might not notice they did the action.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			flipIsPressed = true;
			bicycle.SetInputFlip(true);
		}
		else if (IsButtonOffEvent(ptr.evt)) {						//	Handle release events.
			flipIsPressed = false;
			bicycle.SetInputFlip(false);
		}
		//	No Default, we ignore all the ACTIVE events.
	}
	
}//	End of PlayerInputBase2 Class
