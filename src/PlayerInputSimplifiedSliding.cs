using UnityEngine;

/// <summary>
/// One slide pad covers every action. A hold within the threshold brakes, and a slide forward
/// pedals and compresses. A slide backward flips, or brakes when CanFlip is false. Lifting after a
/// forward slide jumps. Forward is right, or left when the bicycle is flipped.
/// </summary>
public class PlayerInputSimplifiedSliding : PlayerInputBase1 {

	public Color simulationTextColorPedal;
	public Color simulationTextColorBrake;
	public Color simulationTextColorFlip;
	public Color simulationTextColorJump;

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
	/// <summary>
	/// This is the slide threshold in world units; Start turns it into screen pixels.
	/// </summary>
	private float joypadZoneRadiusWP = 1.5f;
	private float pbfSlideMin;																//	Minimum distance the mouse pointer needs to drag to count as a left or right slide instead of the joypad center button.

	//	Define Unity's Start to trigger off of our custom PlayerInputBase's start.
	//	Setup button control delegates.
	//	
	public override void Start() {
		base.Start();

		pbfButton.SetInputDelegate(PBFButtonDelegate);
		// The four sprites are only templates copied onto the pad, so their own renderers stay
		// off.
		pbfPressedNoneSprite.renderer.enabled = false;
		pbfPressedLeftSprite.renderer.enabled = false;
		pbfPressedRightSprite.renderer.enabled = false;
		pbfPressedCenterSprite.renderer.enabled = false;

		// Horizontal pixel distance that 1.5 world units span at the pad. Example: if the pad
		// projects to x = 400 and the offset point to x = 460, a drag must exceed 60 pixels. It is
		// computed once, so a later camera or screen change keeps the old value.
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
			ShowPBFPressedSprite();
		}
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
			// During playback the pad's pressed state and direction are rebuilt each frame from
			// the four flags.
			pbfIsPressed = pedalIsPressed || brakeIsPressed || flipIsPressed || jumpIsPressed;
			pbfButton.SetColor(pbfIsPressed ? Color.white : whiteSimulationColor);
			if (pedalIsPressed || jumpIsPressed) {
				// This uses the same mapping as the delegate: pedal or jump shows as a forward
				// slide and flip as a backward one, mirrored when flipped.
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
			
			if (brakeIsPressed)
				Announcer.instance.AnnounceSimulationButtonInput("Brake", simulationTextColorBrake);
			if (flipIsPressed)
				Announcer.instance.AnnounceSimulationButtonInput("Switch Direction", simulationTextColorFlip);
			// Jump and pedal always move together on this pad, so one check covers both.
			if (pedalIsPressed || jumpIsPressed) {
				Announcer.instance.AnnounceSimulationButtonInput("Pedal and Compress", simulationTextColorPedal);
				simulationWasCompressing = true;
			}
			else {
				if (simulationWasCompressing && !brakeIsPressed)
					Announcer.instance.AnnounceSimulationButtonInput("Jump", simulationTextColorJump);
				simulationWasCompressing = false;
			}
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
				// Measured in screen pixels from where the touch began, horizontally only;
				// vertical movement is ignored.
				float dif = ptr.devicePos.x - ptr.origPos.x;
				float difAbs = Mathf.Abs(dif);
				pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
				// A drag exactly equal to pbfSlideMin still counts as no slide.
				if (difAbs > pbfSlideMin) {							//	Slide happened!  Determine direction then invert them if the bicycle is flipped.
					if (dif > 0) {
						pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
						// When flipped, right is backward, so it flips when allowed and brakes
						// otherwise.
						if (bicycle.IsFlipped()) {
							jumpIsPressed = false;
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
							jumpIsPressed = true;
							pedalIsPressed = true;
							brakeIsPressed = false;
							flipIsPressed = false;
						}
					}
					else {
						pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
						// When flipped, left is forward.
						if (bicycle.IsFlipped()) {
							jumpIsPressed = true;
							pedalIsPressed = true;
							brakeIsPressed = false;
							flipIsPressed = false;
						}
						else {
							jumpIsPressed = false;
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
				else {											//	No slide, break instead.
					// Within the threshold the pad brakes and shows the center sprite, because the
					// direction stays NONE.
					jumpIsPressed = false;
					pedalIsPressed = false;
					brakeIsPressed = true;
					flipIsPressed = false;
				}
			}
			// All four inputs are sent on every such event, even before a press. The flags then
			// hold their last values, which are all false after a release or Restart.
			bicycle.SetInputCompress(jumpIsPressed);
			bicycle.SetInputPedal(pedalIsPressed);
			bicycle.SetInputBrake(brakeIsPressed);
			bicycle.SetInputFlip(flipIsPressed);
			ShowPBFPressedSprite();
		}
		else if (IsButtonOffEvent(ptr.evt)) {					//	Handle release events.
			pbfIsPressed = false;
			pbfIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
			// A jump fires only when the finger lifts during a forward slide; releasing from brake
			// or flip does not jump.
			if (jumpIsPressed) {
				jumpIsPressed = false;
				// DoJump runs before compress and pedal are cleared.
				bicycle.DoJump();
				bicycle.SetInputCompress(false);
				bicycle.SetInputPedal(false);
			}
			pedalIsPressed = false;
			brakeIsPressed = false;
			flipIsPressed = false;
			// Sends all four inputs as false, since every flag was cleared above.
			bicycle.SetInputCompress(jumpIsPressed);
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
}//	End of PlayerInputSimplifiedSliding Class
