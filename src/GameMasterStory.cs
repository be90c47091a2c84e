/*
 * Runs story mode: each level has a checklist of objectives (ticket pieces, challenges, stars),
 * and the run ends as soon as every main objective is done. CheckLevelObjectives does the central
 * work. Once per run it loads the saved completion flags, then recounts the main and optional
 * objectives, saves any newly met ones and can build the coloured text used by the start, pause
 * and end screens. The collection and challenge callbacks call it and end the game when it reports
 * no main objectives left. EndGame shows popups and schedules End three seconds later, which shows
 * new achievements and then the end screen. PrepareGame clears the counters and the loaded flag,
 * so the next check reloads the saved state.
 */
using UnityEngine;

public class GameMasterStory : GameMasterChallenge
{
    private float countdownTime = 0.0F;
    private int numMainObjectivesRemaining = 0;
    private int numMainObjectivesComplete = 0;
    private int numOptionalObjectivesRemaining = 0;
    private int numOptionalObjectivesComplete = 0;
    private string objectivesString = null;
    private string objectivesCountString = null;
    /// <summary>
    /// Completion flags for this run, seeded from saved state on the first check, so that only
    /// objectives met during the run play the completion sound and get saved again.
    /// </summary>
    private bool completedObjectiveCollectTicket = false;
    private bool completedObjectiveCollectStar = false;
    private bool completedObjectiveCompleteChallenge = false;
    /// <summary>
    /// False means the next CheckLevelObjectives call must reload the three flags above from
    /// GlobalGameOptions.
    /// </summary>
    private bool hasCheckedObjectives = false;
    private bool flurrySessionStarted = false;
    
    /// <summary>
    /// Markup colour tags put in front of each objective line; completed lines use the first and
    /// unfinished lines the second.
    /// </summary>
    private string completedColorTag = "[#ffffff88]";
    private string uncompletedColorTag = "[#ff4400ff]";
    
    
    
    public override void Awake()
    {
        base.Awake();
        
        objectivesString = emptyString;
        objectivesCountString = emptyString;
        numMainObjectivesRemaining = 0;
        numMainObjectivesComplete = 0;
        numOptionalObjectivesRemaining = 0;
        numOptionalObjectivesComplete = 0;
    }

    protected override void PrepareGame()
    {
        base.PrepareGame();
        
        // The analytics session starts only once for this component, even though PrepareGame runs
        // again on every restart; OnDestroy ends it.
        if (!flurrySessionStarted)
        {
            flurrySessionStarted = true;
            Flurry.StartStorySession();
        }
        
        // Cancels an End call still pending from a previous EndGame, so a restart within its
        // three-second delay does not pop the end screen over the new run.
        CancelInvoke("End");
        countdownTime = 0.0F;
        numMainObjectivesRemaining = 0;
        numMainObjectivesComplete = 0;
        numOptionalObjectivesRemaining = 0;
        numOptionalObjectivesComplete = 0;
        // Forces the saved flags to be reloaded, so objectives finished in the previous run count
        // as already complete and do not replay the sound.
        hasCheckedObjectives = false;
        completedObjectiveCollectTicket = false;
        completedObjectiveCollectStar = false;
        completedObjectiveCompleteChallenge = false;
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        
        if (flurrySessionStarted)
        {
            Flurry.EndStorySession();
        }
    }

    protected override void OnReadyToBegin()
    {
        base.OnReadyToBegin();
        // Update counts this second down and calls StartGame when it runs out.
        countdownTime = 1.0F;
    }
    
    public override bool IsCollectablePiecesEnabled(COLLECTABLE_PIECE type)
    {
        switch (type)
        {
        case COLLECTABLE_PIECE.HEALTH: return true;
        case COLLECTABLE_PIECE.STAR: return true;
        case COLLECTABLE_PIECE.TICKET: return true;
        // Challenge pieces appear only for the matching difficulty; any other difficulty gets
        // none.
        case COLLECTABLE_PIECE.EASY_CHALLENGE: return (GetGameDifficulty() == GAME_DIFFICULTY.EASY);
        case COLLECTABLE_PIECE.NORMAL_CHALLENGE: return (GetGameDifficulty() == GAME_DIFFICULTY.NORMAL);
        default: return false;
        }
    }
    
    public override Color GetSkinColor()
    {
        return Color.white;
    }

    public override string GetPausedMenuText()
    {
        // Rebuilds the objective text on each pause, so it shows the current counts.
        CheckLevelObjectives(true);
        
        return objectivesString;
    }
    
    public override void Update()
    {
        base.Update();

        if (IsPaused() || IsQuiting() || IsLoading())
            return;
        
        if (IsGameOn())
        {
        }
        else
        {
            // The countdown runs only before the game starts; EndGame zeroes it, so it cannot
            // start the game again after the end. For example, with 1.0 s and 0.016 s frames,
            // StartGame is called on about the 63rd frame.
            if (countdownTime > 0.0F)
            {
                countdownTime -= Time.deltaTime;
                if (countdownTime <= 0.0F)
                {
                    Announcer.instance.ClearAnnouncements();
                    StartGame();
                }
            }
        }
    }
    
    
    #region GameMaster Virtual Functions
    
    /// <summary>
    /// Returns the base result whether or not the game ends; the game ends only when the challenge
    /// is done and no main objectives remain.
    /// </summary>
    protected override bool CheckChallengeIsCompleted()
    {
        if (base.CheckChallengeIsCompleted())
        {
            if (CheckLevelObjectives())
            {
                EndGame();
            }
            
            return true;
        }
        
        return false;
    }
    
    public override void OnPlayerDie()
    {
        base.OnPlayerDie();
        EndGame();
    }
    
    public override void OnCollectedTicketPiece(TicketPiece piece)
    {
        base.OnCollectedTicketPiece(piece);
        
        if (CheckLevelObjectives())
        {
            EndGame();
        }
    }
    
    public override void OnCollectedStarPiece(StarPiece piece)
    {
        base.OnCollectedStarPiece(piece);
        
        // A star ends the game only when no main objectives remain and the star objective is also
        // complete, whether finished earlier or just now. On easy, where stars are optional, this
        // keeps the level going until the stars are done.
        if (CheckLevelObjectives() && completedObjectiveCollectStar)
        {
            EndGame();
        }
    }

    protected override void EndGame()
    {
        base.EndGame();
        
        // Zero lives means the run ended by death, so the game-over title is shown as well as any
        // objective title.
        if (numLives == 0)
        {
            Announcer.instance.ShowPopupTitleForGameOver();
        }

        // Recounts without building text. All counts at zero shows the all-complete title; main
        // done with optional left shows the main-complete title; otherwise no objective title is
        // shown.
        CheckLevelObjectives();
        if (numMainObjectivesRemaining == 0 && numOptionalObjectivesRemaining == 0)
        {
            Announcer.instance.ShowPopupTitleForAllObjectivesComplete();
        }
        else if (numMainObjectivesRemaining == 0)
        {
            Announcer.instance.ShowPopupTitleForMainObjectivesComplete();
        }
        
        countdownTime = 0.0F;
        
        Invoke("End",3.0F);
    }

    #endregion
    
    
    void End()
    {
        // New achievements are shown first, and ShowEndLevelScreen is passed as the callback that
        // runs after them.
        guiManager.ShowNewAchievements(new GuiManager.AchievementsListContinue(ShowEndLevelScreen),true);
    }

    protected override bool ShowStartLevelScreen()
    {
        base.ShowStartLevelScreen();

        CheckLevelObjectives(true);
        guiManager.ShowStartStoryLevelScreen(GetMapTitle()+" Story", objectivesString,objectivesCountString);
        Announcer.instance.ClearAnnouncements();

        return true;
    }

    void ShowEndLevelScreen()
    {
        CheckLevelObjectives(true);
        // The third argument is true while the player has lives left. The fourth is true only when
        // main objectives are done and the whole story is not yet marked complete.
        guiManager.ShowEndStoryLevelScreen(objectivesString,objectivesCountString, GetNumLives()>0, numMainObjectivesRemaining==0 && !GlobalGameOptions.IsStoryCompleted());
        Announcer.instance.ClearAnnouncements();
    }
    
    
    /// <summary>
    /// Recounts the objectives for the current map and returns true when none of the main ones
    /// remain, which also marks the level's story complete. Each objective counts as complete if it
    /// is cached, saved, or its counter has reached the target. The first time one completes in a
    /// run, it plays a sound and is saved. With wantStrings, it also fills objectivesString and
    /// objectivesCountString; without it, objectivesString keeps only its header.
    /// </summary>
    bool CheckLevelObjectives(bool wantStrings = false)
    {
        if (!hasCheckedObjectives)
        {
            // Before we set all completion stats, remember which ones were
            // already complete from earlier runs.
            hasCheckedObjectives = true;
            completedObjectiveCollectTicket = GlobalGameOptions.IsObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COLLECT_TICKET);
            completedObjectiveCollectStar = GlobalGameOptions.IsObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COLLECT_STAR);
            completedObjectiveCompleteChallenge = GlobalGameOptions.IsObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COMPLETE_CHALLENGE);
        }
        

        objectivesString = "[#44ff00ff]Main Objectives:\n";
        objectivesCountString = emptyString;
        
        numMainObjectivesRemaining = 0;
        numMainObjectivesComplete = 0;
        numOptionalObjectivesRemaining = 0;
        numOptionalObjectivesComplete = 0;
        
        string completeStr = completedColorTag;

        if (GetMapObjectiveNumTickets()>0)
        {
            // Any of the three conditions is enough. For example, with a target of 5 tickets and 5
            // collected, the count test passes even if nothing was saved before.
            if (completedObjectiveCollectTicket
                || GlobalGameOptions.IsObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COLLECT_TICKET)
                || GlobalGameOptions.GetNumCollectedTicketTokens(GetMapId()) >= GetMapObjectiveNumTickets())
            {
                // The sound and the save happen only on the transition within this run; later
                // checks just count the objective.
                if (!completedObjectiveCollectTicket)
                {
                    soundFXManager.PlayCompletedObjectiveFX();
                    GlobalGameOptions.SetObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COLLECT_TICKET,true);
                    completedObjectiveCollectTicket = true;
                }
                
                numMainObjectivesComplete += 1;
                completeStr = completedColorTag;
            }
            else
            {
                numMainObjectivesRemaining += 1;
                completeStr = uncompletedColorTag;
            }
            if (wantStrings)
            {
                // {3,-2} left-aligns the target in two characters, so 3 of 5 reads as "3/5  Ticket
                // Pieces" after the colour tag.
                objectivesString += string.Format("{0}{2}/{3,-2} {1}\n",
                    completeStr, // color tag
                    "Ticket Pieces",
                    GlobalGameOptions.GetNumCollectedTicketTokens(GetMapId()),
                    GetMapObjectiveNumTickets()
                    );
            }
        }

        if (GetMapObjectiveNumChallenges() > 0)
        {
            if (completedObjectiveCompleteChallenge
                || GlobalGameOptions.IsObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COMPLETE_CHALLENGE)
                || GlobalGameOptions.GetNumCompletedChallenges(GetMapId()) >= GetMapObjectiveNumChallenges())
            {
                if (!completedObjectiveCompleteChallenge)
                {
                    soundFXManager.PlayCompletedObjectiveFX();
                    GlobalGameOptions.SetObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COMPLETE_CHALLENGE,true);
                    completedObjectiveCompleteChallenge = true;
                }
                
                numMainObjectivesComplete += 1;
                completeStr = completedColorTag;
            }
            else
            {
                numMainObjectivesRemaining += 1;
                completeStr = uncompletedColorTag;
            }
            if (wantStrings)
            {
                objectivesString += string.Format("{0}{2}/{3,-2} {1}\n",
                    completeStr, // color tag
                    "Challenges Done",
                    GlobalGameOptions.GetNumCompletedChallenges(GetMapId()),
                    GetMapObjectiveNumChallenges()
                    );
            }
        }

        if (GetMapObjectiveNumStars() > 0)
        {
            if (completedObjectiveCollectStar
                || GlobalGameOptions.IsObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COLLECT_STAR)
                || GlobalGameOptions.GetNumCollectedStars(GetMapId()) >= GetMapObjectiveNumStars())
            {
                if (!completedObjectiveCollectStar)
                {
                    soundFXManager.PlayCompletedObjectiveFX();
                    GlobalGameOptions.SetObjectiveComplete(GetMapId(),OBJECTIVE_TYPE.COLLECT_STAR,true);
                    completedObjectiveCollectStar = true;
                }

                // On easy, stars count toward the optional objectives and never block the level;
                // on other difficulties they are a main objective.
                if (GetGameDifficulty() == GAME_DIFFICULTY.EASY)
                {
                    numOptionalObjectivesComplete += 1;
                }
                else
                {
                    numMainObjectivesComplete += 1;
                }
                completeStr = completedColorTag;
            }
            else
            {
                if (GetGameDifficulty() == GAME_DIFFICULTY.EASY)
                {
                    numOptionalObjectivesRemaining += 1;
                }
                else
                {
                    numMainObjectivesRemaining += 1;
                }
                completeStr = uncompletedColorTag;
            }
            if (wantStrings)
            {
                // On easy, the star line goes under its own optional heading, after the main list.
                if (GetGameDifficulty() == GAME_DIFFICULTY.EASY)
                {
                    objectivesString += string.Format("\n[#44ff00ff]Optional:\n{0}\x0010\x0010{2}/{3,-2} {1}\n",
                        completeStr, // color tag
                        "Stars Collected",
                        GlobalGameOptions.GetNumCollectedStars(GetMapId()),
                        GetMapObjectiveNumStars()
                        );
                }
                else
                {
                    objectivesString += string.Format("{0}{2}/{3,-2} {1}\n",
                        completeStr, // color tag
                        "Stars Collected",
                        GlobalGameOptions.GetNumCollectedStars(GetMapId()),
                        GetMapObjectiveNumStars()
                        );
                }
            }
        }

        if (wantStrings)
        {
            // The second test is a separate if, so a count of two or more keeps the plural text.
            // Exactly one gives the singular text. Zero gives all-complete or main-complete,
            // depending on whether optional objectives remain.
            if (numMainObjectivesRemaining > 1)
            {
                objectivesCountString = string.Format("{0} Main Objectives Remaining",numMainObjectivesRemaining);
            }
            if (numMainObjectivesRemaining == 1)
            {
                objectivesCountString = string.Format("{0} Main Objective Remaining",numMainObjectivesRemaining);
            }
            else if (numMainObjectivesRemaining == 0 && numOptionalObjectivesRemaining == 0)
            {
                objectivesCountString = "All Objectives Complete";
            }
            else if (numMainObjectivesRemaining == 0)
            {
                objectivesCountString = "Main Objectives Complete";
            }
        }
        
        // Finishing the main objectives is enough to mark the level's story complete; optional
        // stars are not needed.
        if (numMainObjectivesRemaining == 0)
        {
            GlobalGameOptions.SetLevelStoryComplete(GetMapId(),true,false);
            return true;
        }
        return false;
    }
}
