using UnityEngine;

/// <summary>
/// A single jump button pedals and compresses while held and jumps on release. Brake and flip come
/// from PlayerInputBase2.
/// </summary>
public class PlayerInputSimplified : PlayerInputBase2 {

	public Color simulationTextColorJump;

	public UIButton jumpButton;																//	Member to assign into in the inspector.
	public bool jumpIsPressed;																//	Tracks the button's current state.
	private bool simulationWasCompressing;

	//	Define Unity's Start to trigger off of our custom PlayerInputBase's start.
	//	Setup button control delegates.
	//	
	public override void Start() {
		base.Start();

		jumpButton.SetInputDelegate(JumpButtonDelegate);
	}
	
	//	Define Restart to trigger off of our custom PlayerInputBase's Restart.
	//	Restart our member attributes to their default state.
	//	
	public override void Restart() {
		base.Restart();

		jumpIsPressed = false;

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
			jumpButton.SetColor(Color.white);
		}
		
		jumpButton.SetControlState(UIButton.CONTROL_STATE.NORMAL); 
		// simulationWasCompressing is cleared only when this call changes the mode.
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
			jumpButton.SetColor(jumpIsPressed ? Color.white : whiteSimulationColor);
			jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
			if (jumpIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Pedal and Compress", simulationTextColorJump);
				// Remembers that compress was shown, so the first idle frame can announce the
				// jump.
				simulationWasCompressing = true;
			}
			else {
				// "Jump" shows on the first frame after the button goes idle, and not at all if
				// brake is held on that frame.
				if (simulationWasCompressing && !brakeIsPressed)
					Announcer.instance.AnnounceSimulationButtonInput("Jump", simulationTextColorJump);
				simulationWasCompressing = false;
			}
		}
		else {	//	Track the real-time button states, so we can refresh the UI in case we just entered tutorial.
			// Reads pedal rather than compress, because this button always sets both together.
			jumpIsPressed = bicycle.GetInputPedal();
			jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
		}
	}

	//	Button delegate to process generic UI events.
	void JumpButtonDelegate( ref POINTER_INFO ptr ) {
		if (inSimulationMode)
			return;
		
		//  We might have missed an active control event (which means down or held down),
		//  because the player has pressed the button between frames.
		//  In these cases, better to treat it as pressing down, rather than lost control
		//  without press down, or else the user might not notice they did the action.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			jumpIsPressed = true;
            bicycle.SetInputCompress(true);
            bicycle.SetInputPedal(true);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE) {
            // Both inputs are re-sent on every NO_CHANGE while held.
            if (jumpIsPressed) {
                bicycle.SetInputCompress(true);
                bicycle.SetInputPedal(true);
            }
        }
		else if (IsButtonOffEvent(ptr.evt)) {					//	Handle release events.
            if (jumpIsPressed) {								//	Only if we actually were pressing.
                jumpIsPressed = false;
				// DoJump runs while compress and pedal are still set; keep it ahead of the two
				// clears.
				bicycle.DoJump();
				bicycle.SetInputCompress(false);
				bicycle.SetInputPedal(false);
            }
        }
	}
	
}//	End of PlayerInputSimplified Class
