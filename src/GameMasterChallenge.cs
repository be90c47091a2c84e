/*
 * Runs a timed challenge mode on top of the base game master, in which the player must do a
 * required list of tricks within one combo and reach flags in order before time runs out. A
 * triggered challenge halts the player and shows a start panel. Accepting it starts the countdown,
 * saves the player's pose for retries and resets the trick and checkpoint cursors. Trick and
 * checkpoint callbacks advance those cursors, and completion is checked when the last flag is
 * reached or a combo is awarded. Update counts the timer down, writes the progress text and fails
 * the challenge on timeout while keeping the retry data.
 */
using UnityEngine;

public class GameMasterChallenge : GameMaster
{
	
	//-------------------------------------------------------------------
	// Class Variables
	// ------------------------------------------------------------------
	private bool isChallengeOn							= false;
	/// <summary>
	/// True while the reference ghost run plays; OnGhostRunPlaybackFinished and TurnOffChallenge
	/// set it back to false.
	/// </summary>
	private bool isChallengeShowMe						= false;
	/// <summary>
	/// Seconds left, set from timeLimit on accept and counted down in Update only while the game is
	/// on and not paused or loading.
	/// </summary>
	private float challengeTimer						= 0;
	private ChallengePiecePH challengeInfo				= null;
	private ChallengePiece challengePiece				=null;
	/// <summary>
	/// These keep the last triggered challenge after TurnOffChallenge(true), so OnChallengeRetry
	/// can trigger it again after a timeout.
	/// </summary>
	private ChallengePiecePH retryChallengeInfo			= null;
	private ChallengePiece retryChallengePiece			=null;
	/// <summary>
	/// Shared index into trickToDo, typeToDo and paramToDo; when it equals trickToDo.Length, every
	/// required trick has been done.
	/// </summary>
	private int challengeTrickToDoIndex					= 0;
	/// <summary>
	/// Must equal the ID of the next flag to count, so flags only count in ID order.
	/// </summary>
	private int challengeCheckPointToDoIndex			= 0;
	/// <summary>
	/// Combo position of the last accepted trick; a trick only counts if its position is strictly
	/// greater. For example, after a trick is accepted at position 2, another report at position 2
	/// is ignored and one at position 3 is checked.
	/// </summary>
	private int challengeLatestAcceptedTrickPosition	= 0;
	/// <summary>
	/// Saved in OnChallengeAccepted; OnChallengeRetry moves the player back to this pose.
	/// </summary>
	private Vector3 challengeAcceptedPlayerPosition;
	private Quaternion challengeAcceptedPlayerRotation;
	private bool challengeAcceptedPlayerIsFlipped;
	private string challengeId							= string.Empty;
	/// <summary>
	/// Counts consecutive accepts of the same challenge ID and starts again at 1 when a different
	/// ID is accepted; TurnOffChallenge does not reset it.
	/// </summary>
	private int challengeAttempts						= 0;
    /// <summary>
    /// Input lock after a barrier: OnBarrierReached sets the timer to barrierTimeout, and Update
    /// re-enables input when it reaches zero, so input is off for about one second of unpaused
    /// play.
    /// </summary>
    private float barrierTimer = 0f;
    private float barrierTimeout = 1f;
    //-------------------------------------------------------------------
	// string resources
	// ------------------------------------------------------------------
	private string strA							= "A ";
	private string strAny						= "Any ";
	private string strAnyTrick					= "Any Trick";
	private string strAnyAirTrick				= "An Air Trick";
	private string strAnyGrindTrick				= "A Grind Trick";
	private string strAnyGroundTrick			= "A Ground Trick";
	/// <summary>
	/// {0:0} rounds to a whole number and {0:0.#} keeps at most one decimal, so 3 gives "A 3x Air
	/// Trick" and 2.5 gives "A 2.5 sec Grind Trick".
	/// </summary>
	private string strAnyAirTrickWithParam      = "A {0:0}x Air Trick";
	private string strAnyGrindTrickWithParam    = "A {0:0.#} sec Grind Trick";
	private string strAnyGroundTrickWithParam   = "A {0:0.#} sec Ground Trick";
	
	//-------------------------------------------------------------------
	// Unity Callbacks ==================================================
	// ------------------------------------------------------------------
	public override void OnDestroy()
	{
		base.OnDestroy();
		challengeInfo 		= null;
		challengePiece = null;
		retryChallengeInfo 	= null;
		retryChallengePiece=null;
	}
	
	
	//-------------------------------------------------------------------
	// Class Methods (public) ===========================================
	// ------------------------------------------------------------------
	protected override void PrepareGame() //-> called by StartGame()
	{
		base.PrepareGame();
		
		TurnOffChallenge( false );
	}
	
	/// <summary>
	/// Tears down the active challenge's setup and resets the timer and cursors. allowRetry true
	/// keeps the retry pair for the retry button, and false clears it too.
	/// </summary>
	private void TurnOffChallenge( bool allowRetry=false )
	{
		if( challengeInfo != null)
		{
			challengeInfo.TearDownChallenge();
		}
		
		challengeInfo = null;
		challengePiece = null;
		if(!allowRetry)
		{
			retryChallengeInfo = null;
			retryChallengePiece = null;
		}
		
		isChallengeOn = false;
		isChallengeShowMe = false;
		challengeTimer = 0;
		challengeTrickToDoIndex = 0;
		challengeCheckPointToDoIndex = 0;
		challengeLatestAcceptedTrickPosition =0;
	}
	
	public override void CleanUp() //-> called by QuitGame()
	{
		base.CleanUp();
		
		TurnOffChallenge( false );
	}
	
	public virtual void Update()
	{
		// This early return also stops the barrier timer and the challenge timer while paused or
		// loading.
		if( !IsGameOn() || IsPaused() || IsQuiting() || IsLoading() )
			return;
		
        if (barrierTimer > 0f)
        {
            barrierTimer -= Time.deltaTime;
            if (barrierTimer <= 0f)
                EnablePlayerInput();
        }

		if( isChallengeOn )
		{
			challengeTimer -= Time.deltaTime;
			// Timeout path: it clears the HUD and awards the combo in progress.
			if( challengeTimer <= 0 )
			{
				Announcer.instance.AnnounceChallengeCombo( emptyString );
				Announcer.instance.AnnounceCheckPointInstruction( emptyString );
				Announcer.instance.AnnounceTimeRemaining( challengeTimer );
				bikeTrick.AwardCombo( true );
				// isChallengeOn is checked again after AwardCombo, so the failure popup, retry
				// button and teardown run only if the challenge is still on at that point.
				if( isChallengeOn == true )
				{
					Flurry.OnChallengeTimedOut( challengeId, challengeAttempts );
					Announcer.instance.ShowPopupTitleForChallengeFailed();
					guiManager.ShowRetryChallengeButton();
					TurnOffChallenge( true );
				}
			}
			else if( challengeTrickToDoIndex < challengeInfo.trickToDo.Length )
			{
				string msg =  string.Format("Do {0}/{1}: [#ff0055ff]", (challengeTrickToDoIndex+1), challengeInfo.typeToDo.Length);
				int i=0;
                for (i = challengeTrickToDoIndex; i < challengeInfo.typeToDo.Length && i < challengeTrickToDoIndex+2; ++i)
				{
					if (i == challengeTrickToDoIndex+1)
						msg += "[#ffffff44]";
					
					if (i == challengeTrickToDoIndex)
					{
						msg += GetChallengeTrickString(i, false, BIKE_TRICK_STRING_STYLE.LONG);
					}
					else
					{
						msg += " + "+GetChallengeTrickString(i, false, BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE);
					}
				}

				if (i < challengeInfo.typeToDo.Length)
					msg += " + ...";
				
				Announcer.instance.AnnounceTimeRemaining( challengeTimer );
				Announcer.instance.AnnounceChallengeCombo( msg );
				
			}
			else if( challengeTrickToDoIndex > 0 &&
					 challengeTrickToDoIndex == challengeInfo.trickToDo.Length )
			{
				Announcer.instance.AnnounceTimeRemaining( challengeTimer );
				Announcer.instance.AnnounceChallengeCombo( "[#ff0055ff]Now land safely" );
			}
			else
			{
				Announcer.instance.AnnounceTimeRemaining( challengeTimer );
			}
			
		}
	}
	
	
	
	//-------------------------------------------------------------------
	// Class Methods (protected) ========================================
	// ------------------------------------------------------------------
	
	protected string GetChallengeTrickString( int i, bool prefixWithA=false, BIKE_TRICK_STRING_STYLE trickStringStyle = BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE)
	{
		switch( (CHALLENGE_TRICK_TYPE)challengeInfo.typeToDo[i] )
		{
		case CHALLENGE_TRICK_TYPE.ANY_TRICK:
			return strAnyTrick;
			
		case CHALLENGE_TRICK_TYPE.ANY_AIRTRICK:
			return ( challengeInfo.paramToDo[i] > 1 ) ? 
				string.Format( strAnyAirTrickWithParam, challengeInfo.paramToDo[i]) : strAnyAirTrick;
			
		case CHALLENGE_TRICK_TYPE.ANY_GRINDTRICK:
            return (challengeInfo.paramToDo[i] > 0) ?
				string.Format( strAnyGrindTrickWithParam, challengeInfo.paramToDo[i]) : strAnyGrindTrick;
			
		case CHALLENGE_TRICK_TYPE.ANY_GROUNDTRICK:
            return (challengeInfo.paramToDo[i] > 0) ?
				string.Format( strAnyGroundTrickWithParam, challengeInfo.paramToDo[i]) : strAnyGroundTrick;
			
		case CHALLENGE_TRICK_TYPE.BIKE_TRICK:
			return ( prefixWithA == true ) ? 
				strA + BikeTrick.GetTrickString( challengeInfo.trickToDo[i], challengeInfo.paramToDo[i],trickStringStyle ) :
				BikeTrick.GetTrickString( challengeInfo.trickToDo[i], challengeInfo.paramToDo[i],trickStringStyle ) ;
			
		default:
            return strAnyTrick;
		}
	}
	
	/// <summary>
	/// The param threshold applies before any type test, including ANY_TRICK. For example, with
	/// paramToDo 2.0, a grind with param 1.5 fails even though the family matches; unknown types
	/// log in the editor and fail.
	/// </summary>
	protected bool TrickMeetsChallengeRequirement( int i, BIKE_TRICK trick, 
										 BIKE_TRICK_FAMILY trick_family,
										 float param )
	{
		if( param >= challengeInfo.paramToDo[i] )
		{
			switch( (CHALLENGE_TRICK_TYPE)challengeInfo.typeToDo[i] )
			{
			case CHALLENGE_TRICK_TYPE.ANY_TRICK:		return true;
			case CHALLENGE_TRICK_TYPE.ANY_AIRTRICK:		return BikeTrick.GetTrickFamilyType(trick_family) == BIKE_TRICK_TYPE.AIRTRICK;
			case CHALLENGE_TRICK_TYPE.ANY_GRINDTRICK:	return BikeTrick.GetTrickFamilyType(trick_family) == BIKE_TRICK_TYPE.GRINDTRICK;
			case CHALLENGE_TRICK_TYPE.ANY_GROUNDTRICK:	return BikeTrick.GetTrickFamilyType(trick_family) == BIKE_TRICK_TYPE.GROUNDTRICK;
			case CHALLENGE_TRICK_TYPE.BIKE_TRICK:		return trick == challengeInfo.trickToDo[i];
			default:
				if (Application.isEditor)
		 			Debug.LogError("Unknown CHALLENGE_TRICK_TYPE: " + challengeInfo.typeToDo[i]);
				break;
			}
		}
		
		return false;
	}
	
	public override bool IsChallengeOn()
	{
		return isChallengeOn;
	}
	
	public override ChallengePiecePH GetChallengeInfo()
	{
		return challengeInfo;
	}
	
	/// <summary>
	/// Only the flag whose ID equals the cursor is current, and none is current once all flags are
	/// collected.
	/// </summary>
	public override bool IsCheckPointCurrent( CheckPointPH checkPointInfo )
	{
		if( IsChallengeOn() == true &&
			challengeCheckPointToDoIndex < challengeInfo.NumCheckPoints() && 
			checkPointInfo.GetCheckPointID() == challengeCheckPointToDoIndex )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Shows the current flag and the next two; with the cursor at 3, IDs 3, 4 and 5 are visible.
	/// </summary>
	public override bool IsCheckPointShowable( CheckPointPH checkPointInfo )
	{	
		if( IsChallengeOn() == true && 
			challengeCheckPointToDoIndex < challengeInfo.NumCheckPoints() && 
			( checkPointInfo.GetCheckPointID() >= challengeCheckPointToDoIndex && 
			  checkPointInfo.GetCheckPointID() <= challengeCheckPointToDoIndex+2))
		{
			return true;
		}
		return false;
	}
	
	public override bool IsBarrierShowable( BarrierPH barrierInfo )
	{
		return true;	
	}
	
	/// <summary>
	/// Ignored while a challenge runs or the game is off. It sets both the active and the retry
	/// references, then freezes the player until the panel is answered through accept, decline or
	/// show-me.
	/// </summary>
	public override void OnChallengeTriggered( ChallengePiece c, ChallengePiecePH info )
	{
		if( IsChallengeOn() == true || IsGameOn() == false )
			return;
		
		challengeInfo = info;
		challengePiece = c;
		retryChallengeInfo = info;
		retryChallengePiece=c;
		
		DisablePlayerInput();
		HaltPlayer(true);
		AskToAcceptChallenge();
	}

	/// <summary>
	/// Moves the player to the last accepted pose first. Because a timeout cleared isChallengeOn,
	/// the new trigger is not blocked.
	/// </summary>
	public override void OnChallengeRetry()
	{
		playerBMX.Transport( challengeAcceptedPlayerPosition, challengeAcceptedPlayerRotation, challengeAcceptedPlayerIsFlipped );
		if( retryChallengePiece != null && retryChallengeInfo != null )
		{
			OnChallengeTriggered( retryChallengePiece, retryChallengeInfo );
		}
	}
	
	/// <summary>
	/// Builds the panel text from the optional message, the trick list and the limits. With three
	/// tricks it reads "Perform a 3 combo of ..." with entries joined by " + "; a single trick uses
	/// the "A" prefix, and with no tricks no trick line is written.
	/// </summary>
	private void AskToAcceptChallenge()
	{
		if( challengeInfo != null )
		{
			Announcer.instance.ClearAnnouncements();

			string strAnnouncement = emptyString;
			if( challengeInfo.GetChallengeMessage().Length > 0 )
			{
				strAnnouncement += challengeInfo.GetChallengeMessage() + "\n\n";
			}
			if( challengeInfo.trickToDo.Length == 1 )
			{
				strAnnouncement += string.Format( "Perform [#ff0055ff]{0}.  ", 
												GetChallengeTrickString( 0, true, BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE ));
			}
			else if ( challengeInfo.trickToDo.Length > 1 )
			{
				int i=0;
				strAnnouncement += "Perform a "+ challengeInfo.trickToDo.Length + " combo of [#ff0055ff]";
				for( i=0; i<challengeInfo.trickToDo.Length; i++)
				{
					if( i > 0 )
						strAnnouncement += " + ";
					strAnnouncement += GetChallengeTrickString( i,false, BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE);
				}
				strAnnouncement +=  "\n\n";
			}
			
			if( challengeInfo.NumCheckPoints() > 0)
			{
				strAnnouncement += string.Format( "[#ffffffff]Collect [#ff0055ff]{0:0} flags.  " + 
                                                  "[#ffffffff]You Have [#ff0055ff]{1:0} sec.\n\n", challengeInfo.NumCheckPoints(), challengeInfo.timeLimit );
			}
			else
			{
				strAnnouncement += string.Format( "[#ffffffff]You Have [#ff0055ff]{0:0} sec.\n\n", challengeInfo.timeLimit );
			}

			guiManager.ShowChallengeStartPanel( challengeInfo.topic, strAnnouncement, challengeInfo.hasShowMe );
		}
	}
	
	/// <summary>
	/// Stops the bike dead and locks input for barrierTimeout; with a timeout of zero or less,
	/// input is left enabled.
	/// </summary>
	public override void OnBarrierReached( BarrierPH barrier )
	{
		base.OnBarrierReached( barrier );
		playerBMX.rigidbody.velocity = new Vector3( 0, 0, 0);
		
        barrierTimer = barrierTimeout;
        if (barrierTimer > 0f)
        {
            DisablePlayerInput();
        }
		Announcer.instance.AnnounceCheckPointInstruction( barrier.instruction );
	}
	
	/// <summary>
	/// A crash resets trick progress only; flags already collected and the timer are kept.
	/// </summary>
	public override void OnPlayerCrash()
	{
		base.OnPlayerCrash();
		
		challengeTrickToDoIndex = 0;
		challengeLatestAcceptedTrickPosition = 0;
		
	}
	
	/// <summary>
	/// Attempts go up only when the same ID is accepted again. The pose is saved here while the
	/// player is still halted at the trigger, before control is handed back.
	/// </summary>
	public override void OnChallengeAccepted()
	{
		if( challengeInfo.GetChallengeId() != challengeId )
		{
			challengeId = challengeInfo.GetChallengeId();
			challengeAttempts = 1;
		}
		else
			++challengeAttempts;
		
		Flurry.OnChallengeAccepted( challengeId, challengeAttempts );
		
		isChallengeOn = true;
		challengeTimer = challengeInfo.timeLimit;
		challengeTrickToDoIndex = 0;
		challengeLatestAcceptedTrickPosition = 0;
		challengeCheckPointToDoIndex = 0;
		
		// make all trigger, checkpoints, and coins show up if needed
		challengeInfo.SetUpChallenge();
		
		guiManager.ShowGameControls();
		
		challengeAcceptedPlayerPosition = playerBMX.transform.position;
		challengeAcceptedPlayerRotation = playerBMX.transform.rotation;
		challengeAcceptedPlayerIsFlipped = playerBMX.IsFlipped();
		
		EnablePlayerInput();
		HaltPlayer( false );
	}
	
	/// <summary>
	/// challengeInfo stays set, but isChallengeOn stays false, so Update and the trick and
	/// checkpoint callbacks ignore it.
	/// </summary>
	public override void OnChallengeDeclined()
	{
		Flurry.OnChallengeDeclined( challengeInfo.GetChallengeId() );
		
		guiManager.ShowGameControls();
		EnablePlayerInput();
		HaltPlayer( false );
	}
	
	/// <summary>
	/// Keeps the player frozen while the reference ghost plays; OnGhostRunPlaybackFinished gives
	/// control back.
	/// </summary>
	public override void OnChallengeShowMe()
	{
		Flurry.OnChallengeShowMe( challengeInfo.GetChallengeId() );
		
		isChallengeShowMe = true;
		playerBMX.SetStationary( true );
		DisablePlayerInput();
		HaltPlayer( true ); 
		ghostRun.PlayChallengeReferenceGhostRun( GetGameDifficulty(), GetMapId(), challengeInfo.GetCollectableId());
		
	}
	
	public override bool IsDoingChallengeShowMe()
	{
		return isChallengeShowMe;
	}
	
	/// <summary>
	/// When show-me is active, hides the panel and refreshes challenge collectables for the ghost
	/// run.
	/// </summary>
	public override void OnGhostRunPlaybackStarted()
	{
		base.OnGhostRunPlaybackStarted();
		
		if( isChallengeShowMe )
		{
			guiManager.HideChallengeStartPanel();
			RefreshVisibleCollectables( COLLECTABLE_PIECE.EASY_CHALLENGE, false );
			RefreshVisibleCollectables( COLLECTABLE_PIECE.NORMAL_CHALLENGE, false );
			Announcer.instance.AnnounceCheckPointInstruction( "Ok, Watch this" );
		}
	}
	
	/// <summary>
	/// Undoes the show-me freeze and points the camera back at the player.
	/// </summary>
	public override void OnGhostRunPlaybackFinished()
	{
		base.OnGhostRunPlaybackFinished();
		
		if( isChallengeShowMe )
		{
			EnablePlayerInput();
			HaltPlayer( false );
			isChallengeShowMe = false;
			RefreshVisibleCollectables( COLLECTABLE_PIECE.EASY_CHALLENGE, false );
			RefreshVisibleCollectables( COLLECTABLE_PIECE.NORMAL_CHALLENGE, false );
			cameraMan.SetTarget( playerBMX.transform, false );
			guiManager.ShowGameControls();
		}
		
	}
		
	/// <summary>
	/// Both cursors must be at their ends; a challenge with no flags meets the checkpoint half from
	/// the start.
	/// </summary>
	private bool IsChallengeCompleted()
	{
		return( challengeInfo != null &&
				challengeTrickToDoIndex == challengeInfo.trickToDo.Length && 
				challengeCheckPointToDoIndex == challengeInfo.NumCheckPoints() );
	}
	
	
	/// <summary>
	/// OnCollected and the analytics call run before TurnOffChallenge, which nulls challengeInfo.
	/// The refresh calls pass true to remove the finished challenge from the map.
	/// </summary>
	protected virtual bool CheckChallengeIsCompleted()
	{
		if( IsChallengeCompleted())
		{
			challengeInfo.OnCollected();
			Flurry.OnChallengeCompleted( challengeId, challengeAttempts );
			TurnOffChallenge( false );
			Announcer.instance.AnnounceChallengeCombo( emptyString );		
			Announcer.instance.AnnounceCheckPointInstruction( emptyString );		
			Announcer.instance.ShowPopupTitleForChallengeComplete();
			Announcer.instance.ClearTimeRemaining();
			
			// remove the challenge from the map
			RefreshVisibleCollectables( COLLECTABLE_PIECE.EASY_CHALLENGE, true );
			RefreshVisibleCollectables( COLLECTABLE_PIECE.NORMAL_CHALLENGE, true );
			RefreshVisibleProps( true );
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The base handler runs first, then only the current flag advances the cursor and is
	/// deactivated. Completion is checked on the last flag, and if tricks remain it is checked
	/// again when a combo is awarded.
	/// </summary>
	public override void OnCheckPointReached( CheckPointPH checkPoint )
	{
		base.OnCheckPointReached( checkPoint );
		if( IsCheckPointCurrent( checkPoint ) )
		{
			++challengeCheckPointToDoIndex;
			Announcer.instance.AnnounceCheckPointCollected( string.Format( "{0}/{1}", 
							challengeCheckPointToDoIndex, challengeInfo.NumCheckPoints()));
			Announcer.instance.AnnounceCheckPointInstruction( checkPoint.instruction );
			checkPoint.gameObject.active = false;
			challengeInfo.RefreshVisibility();
			
			if( challengeCheckPointToDoIndex == challengeInfo.NumCheckPoints() )
			{
				CheckChallengeIsCompleted();
			}
		}
	}
	
	/// <summary>
	/// If a combo ends with tricks still missing, the sequence starts over, so all required tricks
	/// must fall in one combo. If tricks are done but flags remain, the trick cursor stays at its
	/// end.
	/// </summary>
	public override void OnComboAwarded()
	{
		base.OnComboAwarded();
		if( IsChallengeOn() )
		{
			if( challengeTrickToDoIndex == challengeInfo.trickToDo.Length)
			{
				CheckChallengeIsCompleted();
			}
			else
			{
				// failed to complete all tricks, so re-start
				challengeLatestAcceptedTrickPosition = 0;
				challengeTrickToDoIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Advances the trick cursor by at most one per reported trick, and only for tricks later in
	/// the combo than the last accepted one.
	/// </summary>
	public override void OnTrickPerformed( BIKE_TRICK trick, 
										   BIKE_TRICK_FAMILY trick_family,
										float param, 
									  	int   score,
										int positionInCombo )
	{
		base.OnTrickPerformed( trick, trick_family, param, score, positionInCombo );
		if( IsChallengeOn() && 
			challengeTrickToDoIndex < challengeInfo.trickToDo.Length &&
			challengeLatestAcceptedTrickPosition < positionInCombo )
		{
			if( TrickMeetsChallengeRequirement( challengeTrickToDoIndex, trick, trick_family, param) )
			{
				challengeLatestAcceptedTrickPosition = positionInCombo;
				++challengeTrickToDoIndex;
			}
		}
	}
}
