using UnityEngine;

/// <summary>
/// Separate pedal and jump buttons sit on top of the brake and flip buttons from PlayerInputBase2.
/// Jump only compresses while held and jumps on release; pedal never jumps.
/// </summary>
public class PlayerInputStandard : PlayerInputBase2 {

	public Color simulationTextColorPedal;
	public Color simulationTextColorJump;

	public UIButton pedalButton;															//	Member to assign into in the inspector.
	public bool pedalIsPressed;																//	Tracks the button's current state.
	public UIButton jumpButton;																//	Member to assign into in the inspector.
	public bool jumpIsPressed;																//	Tracks the button's current state.
	private bool simulationWasCompressing;

	//	Define Unity's Start to trigger off of our custom PlayerInputBase's start.
	//	Setup button control delegates.
	//	
	public override void Start() {
		base.Start();

		pedalButton.SetInputDelegate(PedalButtonDelegate);
		jumpButton.SetInputDelegate(JumpButtonDelegate);
    }
	
	//	Define Restart to trigger off of our custom PlayerInputBase's Restart.
	//	Restart our member attributes to their default state.
	//	
	public override void Restart() {
		base.Restart();

		pedalIsPressed = false;
		jumpIsPressed = false;

		pedalButton.transform.localEulerAngles = Vector3.zero;
		jumpButton.transform.localEulerAngles = Vector3.zero;
		simulationWasCompressing = false;
	}

	//	Switch to adapt to being in simulation mode.
	//	Call base's SetSimulationMode then adapted by this class.
	//	Restore colors and control states if we're releasing simulation mode.
	public override void SetSimulationMode(bool v) {
		bool changed = v != IsSimulationMode();
		base.SetSimulationMode(v);
		if (!IsSimulationMode()) {
			pedalButton.SetColor(Color.white);
			jumpButton.SetColor(Color.white);
		}
		
		pedalButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		jumpButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		if (changed)		//	Reset this boolean if we've changed state,
			simulationWasCompressing = false;						//	so we don't cause a weird anticipation delay.
    }

	//	Unity's update, get the state of the bicycle's controls.
	//	If in simulation mode we highlight the buttons.
	public override void LateUpdate() {
		base.LateUpdate();
		
		if (!controlPanelGO.active)
			return;
		
		if (inSimulationMode) {
			pedalButton.SetColor(pedalIsPressed ? Color.white : whiteSimulationColor);
			jumpButton.SetColor(jumpIsPressed ? Color.white : whiteSimulationColor);
			pedalButton.SetControlState(pedalIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
			jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
			// Checked first so that holding both reads as one announcement rather than two.
			if (pedalIsPressed && jumpIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Pedal and Compress", simulationTextColorPedal);
				simulationWasCompressing = true;
			}
			else if (pedalIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Pedal", simulationTextColorPedal);
				// Pedal alone clears the compress memory, so releasing after a pedal-only frame
				// announces no jump. Example: compress, then pedal and compress, then pedal only,
				// then nothing gives no "Jump" at all.
				simulationWasCompressing = false;
			}
			else if (jumpIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Compress", simulationTextColorJump);
				simulationWasCompressing = true;
			}
			else {
				// Brake held on the idle frame suppresses the jump announcement, and the memory is
				// dropped either way.
				if (simulationWasCompressing && !brakeIsPressed)
					Announcer.instance.AnnounceSimulationButtonInput("Jump", simulationTextColorJump);
				simulationWasCompressing = false;
			}
		}
		else {	//	Track the real-time button states, so we can refresh the UI in case we just entered tutorial.
			// Both inputs are read back from the bicycle, so the buttons show its state and not
			// only this class's flags.
			pedalIsPressed = bicycle.GetInputPedal();
			jumpIsPressed = bicycle.GetInputCompress();
			pedalButton.SetControlState(pedalIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
			jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
		}
	}

	//	Button delegate to process generic UI events.
	void PedalButtonDelegate( ref POINTER_INFO ptr ) {
		if (inSimulationMode)
			return;
		
		//  We might have missed an active control event (which means down or held down),
		//  because the player has pressed the button between frames.
		//  In these cases, better to treat it as pressing down, rather than lost control
		//  without press down, or else the user might not notice they did the action.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			pedalIsPressed = true;
			bicycle.SetInputPedal(true);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE) {
            // The pedal input is re-sent on every NO_CHANGE while held.
            if (pedalIsPressed)
                bicycle.SetInputPedal(true);
        }
		else if (IsButtonOffEvent(ptr.evt)) {					//	Handle release events.
            // A release with no earlier press sends nothing.
            if (pedalIsPressed) {								//	Only if we actually were pressing.
                pedalIsPressed = false;
                bicycle.SetInputPedal(false);
            }
        }
    }

    //	Button delegate to process generic UI events.
    void JumpButtonDelegate( ref POINTER_INFO ptr) {
		if (inSimulationMode)
			return;
		
		//  We might have missed an active control event (which means down or held down),
		//  because the player has pressed the button between frames.
		//  In these cases, better to treat it as pressing down, rather than lost control
		//  without press down, or else the user might not notice they did the action.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			jumpIsPressed = true;
			bicycle.SetInputCompress(true);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE) {
            // The compress input is re-sent on every NO_CHANGE while held.
            if (jumpIsPressed)
                bicycle.SetInputCompress(true);
        }
		else if (IsButtonOffEvent(ptr.evt)) {					//	Handle release events.
            if (jumpIsPressed) {								//	Only if we actually were pressing.
                jumpIsPressed = false;
                // DoJump runs before compress is cleared. A release with no earlier press never
                // jumps.
                bicycle.DoJump();
                bicycle.SetInputCompress(false);
            }
        }
	}
	
}//	End of PlayerInputStandard Class
