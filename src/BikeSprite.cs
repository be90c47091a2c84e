/*
 * Decides whether a requested rider anim replaces the one the SuperSprite is playing, and starts
 * it if so. DoAnim first keeps an anim that already matches the request. With smartTransitions on,
 * it then swaps the request for a fixed follow-up to a finished anim. It plays the result if the
 * current anim has finished or is IDLE, PEDAL or AIRIDLE. Otherwise it returns false and may speed
 * up the running anim; callers repeat the request on later frames.
 */
using UnityEngine;

public class BikeSprite : MonoBehaviour {

	public SuperSprite superSprite;
	private SuperSpriteAnim curAnim = null;
	/// <summary>
	/// Framerate given to a blocking anim when a higher-priority request is waiting.
	/// </summary>
	private int fasterAnimFPS = 30;

	void OnDestroy () {
		superSprite = null;
		curAnim = null;
	}

	public SuperSpriteAnim GetCurAnim () {
		return superSprite.GetCurAnim ();
	}
	
	/// <summary>
	/// Returns true when the requested or substituted anim was started or kept, and false when a
	/// running anim blocks it.
	/// </summary>
	public bool DoAnim (BIKE_SPRITE_ANIM requestedAnim, bool smartTransitions, bool inReverse = false) {
		BIKE_SPRITE_ANIM anim = requestedAnim;

		
		// if the current animation is what we want, continue
		curAnim = GetCurAnim ();
		if (curAnim != null && curAnim.index == (int)anim) {
			// Looping anims count as satisfied only while running; once finished they fall through
			// and are restarted, or replaced by their follow-up below.
			if (curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_START 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.PEDAL 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.AIRIDLE 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_MIDDLE 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_START 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_MIDDLE 
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.THREESIXTY_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.BARSPIN_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.CANCAN_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.DECADE_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.NOHANDER_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.SUPERMANSEATGRAB_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.TABLETOP_MIDDLE
			    || curAnim.index == (int)BIKE_SPRITE_ANIM.TAILWHIP_MIDDLE
			    ) {
				if (curAnim.IsRunning) {
					return true;
				}
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.FLIP180_START) {
				if (curAnim.IsRunning) {
					return true;
				}
				if (!smartTransitions) {
					return true;
				}
			} else {
				// Any other anim matching the request is kept even when finished, so one-shot
				// anims such as LAND or the leans are not replayed while they stay requested.
				return true;
			}
		}
		
		// The follow-up depends on the finished anim, not on the request, except that
		// STATIONARY_MIDDLE repeats when asked for, and LAND passes air, jump, flip and trick
		// starts through. Example: a finished LEANFORWARD with IDLE requested plays
		// LEANFORWARD_REVERSE.
		if (smartTransitions && curAnim != null && !curAnim.IsRunning) {
			if (curAnim.index == (int)BIKE_SPRITE_ANIM.FLIP180_START) {
				anim = BIKE_SPRITE_ANIM.FLIP180_END;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.FLIP180_END) {
				anim = BIKE_SPRITE_ANIM.AIRIDLE;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.LEANFORWARD) {
				anim = BIKE_SPRITE_ANIM.LEANFORWARD_REVERSE;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.LEANBACK) {
				anim = BIKE_SPRITE_ANIM.LEANBACK_REVERSE;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_START) {
				anim = BIKE_SPRITE_ANIM.STATIONARY_MIDDLE;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.STATIONARY_MIDDLE) {
				if (anim != BIKE_SPRITE_ANIM.STATIONARY_MIDDLE) {
					anim = BIKE_SPRITE_ANIM.STATIONARY_END;
				}
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_START) {
				anim = BIKE_SPRITE_ANIM.GRIND_MIDDLE;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.GRIND_MIDDLE) {
				anim = BIKE_SPRITE_ANIM.GRIND_END;
			} else if (curAnim.index == (int)BIKE_SPRITE_ANIM.LAND) {
				// A finished LAND is followed by IDLE unless air, jump, flip or a trick start is
				// requested; a ground anim asked for then interrupts IDLE on the next request.
				if (anim != BIKE_SPRITE_ANIM.AIRIDLE && anim != BIKE_SPRITE_ANIM.JUMP 
				    && anim != BIKE_SPRITE_ANIM.FLIP180_START 
				    && anim != BIKE_SPRITE_ANIM.THREESIXTY_START && anim != BIKE_SPRITE_ANIM.BARSPIN_START && anim != BIKE_SPRITE_ANIM.CANCAN_START && anim != BIKE_SPRITE_ANIM.DECADE_START 
				    && anim != BIKE_SPRITE_ANIM.NOHANDER_START && anim != BIKE_SPRITE_ANIM.SUPERMANSEATGRAB_START && anim != BIKE_SPRITE_ANIM.TABLETOP_START && anim != BIKE_SPRITE_ANIM.TAILWHIP_START
				    ) {
					anim = BIKE_SPRITE_ANIM.IDLE;
				}
			}
		}
		
		// With smartTransitions on, only IDLE, PEDAL and AIRIDLE can be interrupted while running;
		// any other anim must finish first.
		if (!smartTransitions || curAnim == null || !curAnim.IsRunning || curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE || curAnim.index == (int)BIKE_SPRITE_ANIM.PEDAL || curAnim.index == (int)BIKE_SPRITE_ANIM.AIRIDLE) {
			if (!inReverse) {
				superSprite.DoAnim ((int)anim);
			} else {
				// Reverse playback is applied to the sprite's current anim after it has been
				// started.
				superSprite.DoAnim ((int)anim);
				curAnim = GetCurAnim ();
				if (curAnim != null && curAnim.CurrentSprite != null) {
					curAnim.CurrentSprite.PlayAnimInReverse (curAnim.CurrentSprite.CurAnimIndex);
				}
			}
			return true;
		}
		
		
		// IDLE, PEDAL and AIRIDLE were already accepted above, so only a running LAND or reverse
		// lean is sped up here, and only for a request outside the low-priority set.
		if (curAnim != null && curAnim.CurrentSprite != null) {
			// if we are requesting an anim while playing another, less sexy, anim, do it fast
			if (anim != BIKE_SPRITE_ANIM.IDLE && anim != BIKE_SPRITE_ANIM.AIRIDLE && anim != BIKE_SPRITE_ANIM.PEDAL && anim != BIKE_SPRITE_ANIM.COMPRESS && anim != BIKE_SPRITE_ANIM.LEANFORWARD_REVERSE && anim != BIKE_SPRITE_ANIM.LEANBACK_REVERSE) {
				if (curAnim.index == (int)BIKE_SPRITE_ANIM.IDLE || curAnim.index == (int)BIKE_SPRITE_ANIM.PEDAL || curAnim.index == (int)BIKE_SPRITE_ANIM.AIRIDLE || curAnim.index == (int)BIKE_SPRITE_ANIM.LAND || curAnim.index == (int)BIKE_SPRITE_ANIM.LEANFORWARD_REVERSE || curAnim.index == (int)BIKE_SPRITE_ANIM.LEANBACK_REVERSE) {
					curAnim.CurrentSprite.SetFramerate (fasterAnimFPS);
				}
			}
		}
		// The request is not met now; the anim changes on a later call once the running one
		// finishes.
		return false;
	}
}
