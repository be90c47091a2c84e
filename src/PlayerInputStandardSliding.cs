using UnityEngine;

/// <summary>
/// The slide pad handles pedal, brake and flip, and a separate jump button compresses and jumps on
/// release. Unlike the simplified pad, sliding forward pedals without compressing.
/// </summary>
public class PlayerInputStandardSliding : PlayerInputBase1 {

	public Color simulationTextColorPedal;
	public Color simulationTextColorBrake;
	public Color simulationTextColorFlip;
	public Color simulationTextColorJump;

	public UIButton jumpButton;																//	Member to assign into in the inspector.
	public UIButton pbfButton;																//	Member to assign into in the inspector.
	public SpriteBase pbfPressedNoneSprite;													//	Member to assign into in the inspector; add a Sprite with a transform for idle placement.
	public SpriteBase pbfPressedLeftSprite;													//	Member to assign into in the inspector; add a Sprite with a transform for left placement.
	public SpriteBase pbfPressedRightSprite;												//	Member to assign into in the inspector; add a Sprite with a transform for right placement.
	public SpriteBase pbfPressedCenterSprite;												//	Member to assign into in the inspector; add a Sprite with a transform for center placement.
	public bool pbfIsPressed;																//	Tracks the button's current state.
	public PLAYER_CONTROLS_SLIDE_DIRECTION pbfIsPressedDir;									//	Tracks the button's current state.
	public bool pedalIsPressed;																//	Tracks the button's current state.
	public bool brakeIsPressed;																//	Tracks the button's current state.
	public bool flipIsPressed;																//	Tracks the button's current state.
	public bool jumpIsPressed;																//	Tracks the button's current state.
	private bool simulationWasCompressing;
	private float joypadZoneRadiusWP = 1.5f;
	private float pbfSlideMin;																//	Minimum distance the mouse pointer needs to drag to count as a left or right slide instead of the joypad center button.
	
	//	Define Unity's Start to trigger off of our custom PlayerInputBase's start.
	//	Setup button control delegates.
	//	
	public override void Start() {
		base.Start();

		pbfButton.SetInputDelegate(PBFButtonDelegate);
		jumpButton.SetInputDelegate(JumpButtonDelegate);
		// The four sprites are only templates copied onto the pad, so their own renderers stay
		// off.
		pbfPressedNoneSprite.renderer.enabled = false;
		pbfPressedLeftSprite.renderer.enabled = false;
		pbfPressedRightSprite.renderer.enabled = false;
		pbfPressedCenterSprite.renderer.enabled = false;

		// Threshold in screen pixels for 1.5 world units at the pad. Example: a pad at x = 400 and
		// an offset point at x = 475 give 75, so shorter drags brake. It is worked out once in
		// Start, so a later camera or screen change keeps the old value.
		pbfSlideMin = camera.WorldToScreenPoint(pbfButton.transform.position + new Vector3(joypadZoneRadiusWP, 0, 0)).x - camera.WorldToScreenPoint(pbfButton.transform.position).x;
	}

	//	Define Restart to trigger off of our custom PlayerInputBase's Restart.
	//	Restart our member attributes to their default state.
	//	
	public override void Restart() {
		base.Restart();

		pbfIsPressed = false;
		pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;

		pedalIsPressed = false;
		brakeIsPressed = false;
		flipIsPressed = false;
		jumpIsPressed = false;

		pbfButton.transform.localEulerAngles = Vector3.zero;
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
			pbfButton.SetColor(Color.white);
			jumpButton.SetColor(Color.white);
			ShowPBFPressedSprite();
		}
		// Only the jump button's control state is reset here. The pad's look comes from
		// ShowPBFPressedSprite, which this method calls only when leaving simulation.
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
			// Jump is left out because it has its own button.
			pbfIsPressed = pedalIsPressed || brakeIsPressed || flipIsPressed;
			pbfButton.SetColor(pbfIsPressed ? Color.white : whiteSimulationColor);
			if (pedalIsPressed) {
				// Pedal shows as a forward slide and flip as a backward one, mirrored when
				// flipped, matching the delegate.
				if (simulationIsFlipped)
					pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
				else
					pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
			}
			else if (flipIsPressed) {
				if (simulationIsFlipped)
					pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
				else pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
			}
			else
				pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
			ShowPBFPressedSprite();

			jumpButton.SetColor(jumpIsPressed ? Color.white : whiteSimulationColor);
			jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
			if (brakeIsPressed)
				Announcer.instance.AnnounceSimulationButtonInput("Brake", simulationTextColorBrake);
			if (flipIsPressed)
				Announcer.instance.AnnounceSimulationButtonInput("Switch Direction", simulationTextColorFlip);

			// Checked first so that holding both reads as one announcement rather than two.
			if (pedalIsPressed && jumpIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Pedal and Compress", simulationTextColorPedal);
				simulationWasCompressing = true;
			}
			else if (pedalIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Pedal", simulationTextColorPedal);
				// Pedal alone drops the compress memory, so no "Jump" follows its release.
				simulationWasCompressing = false;
			}
			else if (jumpIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Compress", simulationTextColorJump);
				simulationWasCompressing = true;
			}
			else {
				// "Jump" shows on the first idle frame after compress, and not at all if brake is
				// held on that frame.
				if (simulationWasCompressing && !brakeIsPressed)
					Announcer.instance.AnnounceSimulationButtonInput("Jump", simulationTextColorJump);
				simulationWasCompressing = false;
			}
		}
		else {	//	Track the real-time button states, so we can refresh the UI in case we just entered tutorial.
			// Only the jump button mirrors the bicycle here. The pad flags keep what the delegate
			// last set, and playback starts from those.
			jumpIsPressed = bicycle.GetInputCompress();
			jumpButton.SetControlState(jumpIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
		}
	}

	//	Return true if the player character can flip the bicycle (in the air or slow),
	//	false if we want to ignore flip attempts (and maybe break instead).
	private bool CanFlip() {
		// True if either wheel is off the ground or speed is under 10. Example: with both wheels
		// down at speed 12 this is false, and a backward slide brakes instead of flipping.
		return !bicycle.IsWheelGroundedF() || !bicycle.IsWheelGroundedR() || bicycle.GetSpeed() < 10.0f;
	}

	//	PBF Button delegate to process generic UI events.
	void PBFButtonDelegate( ref POINTER_INFO ptr) {
		if (inSimulationMode)
			return;

		//  We might have missed an active control event (which means down or held down),
		//  because the player has pressed the button between frames.
		//  In these cases, better to treat it as pressing down, rather than lost control
		//  without press down, or else the user might not notice they did the action.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			// PRESS only arms the pad. Inputs are sent from the first NO_CHANGE or DRAG after it.
			pbfIsPressed = true;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {		//	Both NO_CHANGE and DRAG for this button do the same.
			if (pbfIsPressed) {
				// Measured in screen pixels from where the touch began, horizontally only. A drag
				// exactly equal to pbfSlideMin still counts as no slide.
				float dif = ptr.devicePos.x - ptr.origPos.x;
				float difAbs = Mathf.Abs(dif);
				pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
				if (difAbs > pbfSlideMin) {							//	Slide happened!  Determine direction then invert them if the bicycle is flipped.
					if (dif > 0) {
						pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
						// When flipped, right is backward, so it flips when allowed and brakes
						// otherwise.
						if (bicycle.IsFlipped()) {
							pedalIsPressed = false;
							if (CanFlip()) {
								brakeIsPressed = false;
								flipIsPressed = true;
							}
							else {
								brakeIsPressed = true;
								flipIsPressed = false;
							}
						}
						else {
							pedalIsPressed = true;
							brakeIsPressed = false;
							flipIsPressed = false;
						}
					}
					else {
						pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
						// When flipped, left is forward.
						if (bicycle.IsFlipped()) {
							pedalIsPressed = true;
							brakeIsPressed = false;
							flipIsPressed = false;
						}
						else {
							pedalIsPressed = false;
							if (CanFlip()) {
								brakeIsPressed = false;
								flipIsPressed = true;
							}
							else {
								brakeIsPressed = true;
								flipIsPressed = false;
							}
						}
					}
				}
				else {															//	No slide, break instead.
					// The pad never touches compress; the jump button owns it.
					pedalIsPressed = false;
					brakeIsPressed = true;
					flipIsPressed = false;
				}
			}
			// These are sent on every NO_CHANGE or DRAG, even before a press. The flags then hold
			// their last values, which are all false after a release or Restart.
			bicycle.SetInputPedal(pedalIsPressed);
			bicycle.SetInputBrake(brakeIsPressed);
			bicycle.SetInputFlip(flipIsPressed);
			ShowPBFPressedSprite();
		}
		else if (IsButtonOffEvent(ptr.evt)) {					//	Handle release events.
			pbfIsPressed = false;
			pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
			pedalIsPressed = false;
			brakeIsPressed = false;
			flipIsPressed = false;
			bicycle.SetInputPedal(pedalIsPressed);
			bicycle.SetInputBrake(brakeIsPressed);
			bicycle.SetInputFlip(flipIsPressed);
			ShowPBFPressedSprite();
		}
		//	No Default, we ignore all the ACTIVE events.
	}
	/// <summary>
	/// Replaces the pad's look with a copy of the template that matches the pressed state and
	/// direction. A pressed pad with direction NONE uses the center sprite.
	/// </summary>
	private void ShowPBFPressedSprite() {
		pbfButton.Start();
		pbfPressedNoneSprite.Start();
		if (!pbfIsPressed) {
			pbfButton.Copy(pbfPressedNoneSprite);
		}
		else {
			if (pbfIsPressedDir == PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT) {
				pbfButton.Copy(pbfPressedRightSprite);
			}
			else if (pbfIsPressedDir == PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT) {
				pbfButton.Copy(pbfPressedLeftSprite);
			}
			else {
				pbfButton.Copy(pbfPressedCenterSprite);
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
			if (jumpIsPressed)
				bicycle.SetInputCompress(true);
		}
		else if (IsButtonOffEvent(ptr.evt)) {					//	Handle release events.
			// A release with no earlier press sends nothing. DoJump runs before compress is
			// cleared.
			if (jumpIsPressed) {								//	Only if we actually were pressing.
				jumpIsPressed = false;
				bicycle.DoJump();
				bicycle.SetInputCompress(false);
			}
		}
		//	No Default, we ignore all the ACTIVE events.
	}
	
}//	End of PlayerInputStandardSliding Class
