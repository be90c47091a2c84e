/*
 * Each frame, unless the game is paused, this picks which rider sprite animation to request from
 * BikeSprite and then shows or hides the two wheel renderers to match. Once StartTrick sets a
 * trick, that trick takes precedence. HandleTrickAnimation walks it through start, looping middle
 * and end anims, adding a combo increment each time the start or a middle finishes, and clears
 * currentTrick only after the end anim has finished. A different trick requested meanwhile asks
 * the running one to finish and waits in queuedTrick. Without a trick, the Bicycle state checks
 * are tried in a fixed priority order, and the first match chooses the anim.
 */
using UnityEngine;

public class BikeAnim : MonoBehaviour {

	public Bicycle bicycle;
	public BikeTrick bikeTrick;
	public BikeSprite bikeSprite;
	public Renderer wheelRendererF;
	public Renderer wheelRendererR;

	/// <summary>
	/// Refreshed from bikeSprite at the top of Update and again after the anim requests, so the
	/// Is...Anim queries see the anim chosen in the most recent frame.
	/// </summary>
	public SuperSpriteAnim curAnim = null;

	// TRICK
	private bool shouldFinishTrick = false;
	/// <summary>
	/// 0 means the start anim is not yet accepted, 1 means the start is playing, 2 means a middle
	/// is looping and 3 means the end is playing; it returns to 0 whenever the sprite shows none of
	/// the current trick's three anims.
	/// </summary>
	private int trickPhase = 0;
	private BIKE_TRICK currentTrick = BIKE_TRICK.NONE;
	/// <summary>
	/// Holds at most one pending trick; a later different request overwrites it, and FinishTrick or
	/// CancelTrick discards it.
	/// </summary>
	private BIKE_TRICK queuedTrick = BIKE_TRICK.NONE;

	void OnDestroy () {
		bicycle = null;
		bikeTrick = null;
		bikeSprite = null;
		curAnim = null;
	}

	/// <summary>
	/// Returns to a no-trick state with the wheels shown; shouldFinishTrick is left as is, because
	/// StartTrick clears it when the next trick begins.
	/// </summary>
	public void Restart () {
		SetWheelRendererVisibility (true);
		trickPhase = 0;
		currentTrick = BIKE_TRICK.NONE;
		queuedTrick = BIKE_TRICK.NONE;
	}

	public bool IsFlip180Anim () {
		if (curAnim != null) {
			if (curAnim.index == (int)BIKE_SPRITE_ANIM.FLIP180_START || curAnim.index == (int)BIKE_SPRITE_ANIM.FLIP180_END) {
				return true;
			}
		}
		return false;
	}
	
	public bool IsStationaryAnim () {
		if (curAnim != null) {
			if (curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_START || curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_MIDDLE || curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_END) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Also true for GRIND_END, which is not one of the anims HandleTrickAnimation drives.
	/// </summary>
	public bool IsTrickEndingAnim () {
		if (curAnim == null) {
			return false;
		}
		if (curAnim.index == (int)BIKE_SPRITE_ANIM.THREESIXTY_END || curAnim.index == (int)BIKE_SPRITE_ANIM.BARSPIN_END || curAnim.index == (int)BIKE_SPRITE_ANIM.CANCAN_END || curAnim.index == (int)BIKE_SPRITE_ANIM.DECADE_END || curAnim.index == (int)BIKE_SPRITE_ANIM.NOHANDER_END || curAnim.index == (int)BIKE_SPRITE_ANIM.SUPERMANSEATGRAB_END || curAnim.index == (int)BIKE_SPRITE_ANIM.TABLETOP_END || curAnim.index == (int)BIKE_SPRITE_ANIM.TAILWHIP_END || curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_END) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Requesting the trick that is already running does nothing; with no trick running, the new
	/// one begins on the next Update.
	/// </summary>
	public void StartTrick (BIKE_TRICK trick) {
		if (currentTrick == BIKE_TRICK.NONE) {
			currentTrick = trick;
			queuedTrick = BIKE_TRICK.NONE;
			shouldFinishTrick = false;
		} else if (trick != currentTrick) {
			// FinishTrick must run before the assignment because it clears queuedTrick; the new
			// trick then waits until the current one's end anim completes.
			FinishTrick();
			queuedTrick = trick;
		}
	}

	public bool IsTrickAnim () {
		if (currentTrick != BIKE_TRICK.NONE) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Drops the trick without playing its end anim or adding another increment; the next Update
	/// falls back to the Bicycle state checks.
	/// </summary>
	public void CancelTrick () {
		currentTrick = BIKE_TRICK.NONE;
		queuedTrick = BIKE_TRICK.NONE;
	}

	/// <summary>
	/// Only raises a flag: HandleTrickAnimation plays the end anim the next time the start or a
	/// middle anim finishes.
	/// </summary>
	public void FinishTrick () {
		shouldFinishTrick = true;
		queuedTrick = BIKE_TRICK.NONE;
	}
	
	void SetWheelRendererVisibility(bool b) {
		wheelRendererF.enabled = b;
		wheelRendererR.enabled = b;
	}
	
	/// <summary>
	/// False if either wheel is hidden.
	/// </summary>
	public bool GetWheelRendererVisibility() {
		if (wheelRendererF.enabled && wheelRendererR.enabled) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Advances trickPhase by polling the sprite: each phase waits until the current anim has
	/// finished, is IDLE, or is null. A DoAnim that returns false leaves the phase unchanged, so
	/// the request repeats next frame. Example: THREESIXTY with no finish request goes from 0 to 1
	/// when THREESIXTY_START is accepted. When that anim ends, it adds one increment and moves to
	/// 2, then adds one more for each completed THREESIXTY_MIDDLE.
	/// </summary>
	private void HandleTrickAnimation(BIKE_SPRITE_ANIM anim_start, BIKE_SPRITE_ANIM anim_middle, BIKE_SPRITE_ANIM anim_end, float delta) {
		// If another anim replaced the trick's anims, the trick starts over from its start anim.
		if (curAnim == null || (curAnim.index != (int)anim_start && curAnim.index != (int)anim_middle && curAnim.index != (int)anim_end)) {
			trickPhase = 0;
		}
		if (trickPhase == 0) {
			// Start trick
			if (DoAnim (anim_start)) {
				trickPhase = 1;
			}
		} else if (trickPhase == 1) {
			// if determined to stop
			if (curAnim == null || curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE || !curAnim.IsRunning) { // looping idle is not used
				bikeTrick.AddIncrementalTrickToCombo(currentTrick);
				if (shouldFinishTrick) {
					if (DoAnim (anim_end)) {
						trickPhase = 3;
					}
				} else {
					if (DoAnim (anim_middle)) {
						trickPhase = 2;
					}
				}
			}
		} else if (trickPhase == 2) {
			// middle trick
			if (curAnim == null || curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE || !curAnim.IsRunning) { // looping idle is not used
				// increment variable
				bikeTrick.AddIncrementalTrickToCombo(currentTrick);
				if (shouldFinishTrick) {
					if (DoAnim (anim_end)) {
						trickPhase = 3;
					}
				} else {
					if (DoAnim (anim_middle)) {
						trickPhase = 2;
					}
				}
			}
		} else if (trickPhase == 3) {
			// end
			if (curAnim == null || curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE || !curAnim.IsRunning) { // looping idle is not used
				// Clearing the trick lets the next Update start a queued trick or return to the
				// state checks.
				currentTrick = BIKE_TRICK.NONE;
			}
		}
	}
	
	/// <summary>
	/// Passes waitForIdle as BikeSprite's smartTransitions flag and never plays in reverse. A
	/// finished FLIP180_END calls bicycle.Flip() first; BikeSprite then moves that finished anim on
	/// to AIRIDLE.
	/// </summary>
	public bool DoAnim (BIKE_SPRITE_ANIM anim, bool waitForIdle = true) {
		if (curAnim != null && !curAnim.IsRunning && curAnim.index == (int)BIKE_SPRITE_ANIM.FLIP180_END) {
			bicycle.Flip();
		}
		return bikeSprite.DoAnim (anim, waitForIdle, false);
	}
	
	void Update () {
		if (GameMasterX.Instance().IsPaused()) {
			return;
		}

		// Read before the queued-trick check and the state checks so that both see what the sprite
		// is showing now.
		curAnim = bikeSprite.GetCurAnim ();
		
		// start queued trick
		if (currentTrick == BIKE_TRICK.NONE && queuedTrick != BIKE_TRICK.NONE) {
			this.StartTrick(queuedTrick);
		}

		// Check trick states
		if (currentTrick != BIKE_TRICK.NONE) {
			switch (currentTrick) {
			case BIKE_TRICK.THREESIXTY:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.THREESIXTY_START, BIKE_SPRITE_ANIM.THREESIXTY_MIDDLE, BIKE_SPRITE_ANIM.THREESIXTY_END, Time.deltaTime);
				break;
			case BIKE_TRICK.TAILWHIP:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.TAILWHIP_START, BIKE_SPRITE_ANIM.TAILWHIP_MIDDLE, BIKE_SPRITE_ANIM.TAILWHIP_END, Time.deltaTime);
				break;
			case BIKE_TRICK.TABLETOP:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.TABLETOP_START, BIKE_SPRITE_ANIM.TABLETOP_MIDDLE, BIKE_SPRITE_ANIM.TABLETOP_END, Time.deltaTime);
				break;
			case BIKE_TRICK.SUPERMANSEATGRAB:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.SUPERMANSEATGRAB_START, BIKE_SPRITE_ANIM.SUPERMANSEATGRAB_MIDDLE, BIKE_SPRITE_ANIM.SUPERMANSEATGRAB_END, Time.deltaTime);
				break;
			case BIKE_TRICK.CANCAN:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.CANCAN_START, BIKE_SPRITE_ANIM.CANCAN_MIDDLE, BIKE_SPRITE_ANIM.CANCAN_END, Time.deltaTime);
				break;
			case BIKE_TRICK.BARSPIN:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.BARSPIN_START, BIKE_SPRITE_ANIM.BARSPIN_MIDDLE, BIKE_SPRITE_ANIM.BARSPIN_END, Time.deltaTime);
				break;
			case BIKE_TRICK.DECADE:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.DECADE_START, BIKE_SPRITE_ANIM.DECADE_MIDDLE, BIKE_SPRITE_ANIM.DECADE_END, Time.deltaTime);
				break;
			case BIKE_TRICK.NOHANDER:
				HandleTrickAnimation(BIKE_SPRITE_ANIM.NOHANDER_START, BIKE_SPRITE_ANIM.NOHANDER_MIDDLE, BIKE_SPRITE_ANIM.NOHANDER_END, Time.deltaTime);
				break;
			}
		} else {
		
			// Players state
			// Check special first
			if (bicycle.ShouldFlip ()) {
				DoAnim (BIKE_SPRITE_ANIM.FLIP180_START);
	
			} else if (bicycle.InGrindMode()) {
				// GRIND_START is requested only until GRIND_MIDDLE plays, because BikeSprite moves
				// a finished GRIND_START to GRIND_MIDDLE itself; nothing is requested while in
				// GRIND_MIDDLE or when no anim is set.
				if (curAnim != null && curAnim.index != (int)BIKE_SPRITE_ANIM.GRIND_MIDDLE) {
					DoAnim (BIKE_SPRITE_ANIM.GRIND_START);
				}
	
			// roto's more important than misc tics
			} else if (bicycle.IsMono ()) {
				DoAnim (BIKE_SPRITE_ANIM.LEANBACK);
			} else if (bicycle.IsEndo ()) {
				DoAnim (BIKE_SPRITE_ANIM.LEANFORWARD);
			} else if (bicycle.IsLanding ()) {
				DoAnim (BIKE_SPRITE_ANIM.LAND);
			} else if (bicycle.IsJumping ()) {
				DoAnim (BIKE_SPRITE_ANIM.JUMP);
			} else if (bicycle.IsPedaling ()) {
				DoAnim (BIKE_SPRITE_ANIM.PEDAL);
			} else if (bicycle.IsCompressing()) {
				DoAnim (BIKE_SPRITE_ANIM.COMPRESS);
			} else if (bicycle.IsLeaningForward ()) {
				DoAnim (BIKE_SPRITE_ANIM.LEANFORWARD);
			} else if (bicycle.IsLeaningBackward ()) {
				DoAnim (BIKE_SPRITE_ANIM.LEANBACK);
			} else if (bicycle.IsAirBorne ()) {
				// Going from a ground or lean anim into the air passes through COMPRESS first;
				// once some other anim is showing, AIRIDLE is requested.
				if (curAnim == null || curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE || curAnim.index == (int)BIKE_SPRITE_ANIM.PEDAL || curAnim.index == (int)BIKE_SPRITE_ANIM.LAND || curAnim.index == (int)BIKE_SPRITE_ANIM.LEANFORWARD || curAnim.index == (int)BIKE_SPRITE_ANIM.LEANBACK || curAnim.index == (int)BIKE_SPRITE_ANIM.LEANFORWARD_REVERSE || curAnim.index == (int)BIKE_SPRITE_ANIM.LEANBACK_REVERSE) {
					DoAnim (BIKE_SPRITE_ANIM.COMPRESS);
				} else {
					DoAnim (BIKE_SPRITE_ANIM.AIRIDLE);
				}
			} else if (bicycle.IsStationary()) {
				if (curAnim != null) {
					// Requesting STATIONARY_START lets BikeSprite advance a finished start to
					// STATIONARY_MIDDLE, and requesting the middle again replays it each time it
					// finishes; with no anim set, nothing is requested.
					if (curAnim.index != (int)BIKE_SPRITE_ANIM.STATIONARY_MIDDLE) {
						DoAnim (BIKE_SPRITE_ANIM.STATIONARY_START);
					} else {
						DoAnim (BIKE_SPRITE_ANIM.STATIONARY_MIDDLE);
					}
				}
			} else {
				// default state
				DoAnim (BIKE_SPRITE_ANIM.IDLE);
			}
		}
		
		// wheel spin hide/show
		curAnim = bikeSprite.GetCurAnim ();
		// Wheels show for riding, air, lean and grind anims and when no anim is set; trick, flip
		// and stationary anims hide them.
		if (curAnim == null
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE 
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.AIRIDLE 
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.LAND
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.JUMP
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.COMPRESS 
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.PEDAL
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.LEANFORWARD
				|| curAnim.index == (int)BIKE_SPRITE_ANIM.LEANBACK
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.LEANFORWARD_REVERSE
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.LEANBACK_REVERSE 
			
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_START 
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_MIDDLE 
			|| curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_END
			) {
			SetWheelRendererVisibility(true);
		} else {
			SetWheelRendererVisibility(false);
		}
	}
	
}
