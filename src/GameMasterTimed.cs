/*
 * Runs the timed mode: after a three-second countdown (0.1 s with the debug skip flag), the player
 * scores tricks until the game length runs out or they die. Update first runs the countdown, then
 * drains gameTime, announces it and calls EndGame at zero. EndGame records the score, reports the
 * run to analytics and schedules End three seconds later. End finishes the ghost recording and
 * shows achievements, then the end screen. The end screen can also be reached when ghost playback
 * finishes after the game is over.
 */
using UnityEngine;

public class GameMasterTimed : GameMaster
{
    public float gameLength = 120.0F;
    
    private float gameTime = 0.0F;
    private float countdownTime = 0.0F;
    private bool didHideBanner = false;
    private bool flurrySessionStarted = false;
    private bool kamcordStarted = false; 
    
    
    public override void Awake()
	{
        base.Awake();
	}
    
    protected override void PrepareGame()
    {
        base.PrepareGame();
        
        if (!flurrySessionStarted)
        {
            flurrySessionStarted = true;
            Flurry.StartTimedSession();
        }

        // Cancels an End still pending from the previous run, so a quick restart is not followed
        // by that run's end screen.
        CancelInvoke("End");
        countdownTime = 0.0F;
        didHideBanner = false;
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        
        if (flurrySessionStarted)
        {
            Flurry.EndTimedSession();
        }
    }

    protected override void OnReadyToBegin()
    {
        base.OnReadyToBegin();

        // The clock is filled here, before the countdown, so ShouldShowBanner sees the full length
        // while waiting.
        gameTime = GetGameLength();
        
        countdownTime = (GlobalGameOptions.dbgSkipStartScreens) ? 0.1F : 3.0F;
    }
    
    protected override void StartGame()
    {
        base.StartGame();

        ghostRun.StartGhostRun();
        soundFXManager.PlayTimeStartFX();
    }
    
    public new void Update()
    {
        if (IsPaused() || IsQuiting() || IsLoading())
            return;
        
        if (IsGameOn())
        {
        }
        else
        {
            if (countdownTime > 0.0F)
            {
                countdownTime -= Time.deltaTime;
                if (countdownTime <= 0.0F)
                {
                    Announcer.instance.ClearAnnouncements();
                    
                    Announcer.instance.ShowPopupTitleForGo();
                    
                    StartGame();
                }
                else
                {
                    // The announced number is rounded up, so 2.4 s left shows 3.
                    Announcer.instance.AnnounceCountDown(Mathf.CeilToInt(countdownTime));
                }
            }
            return;
        }
        
        gameTime -= Time.deltaTime;
        Announcer.instance.AnnounceTimeRemaining(gameTime);
        
        
        // The banner shows while 90 or more seconds remain, which is the first 30 s of a 120 s
        // run. It is hidden once when that stops, and the flag is reset if it should show again.
        if (! ShouldShowBanner())
        {
            if (!didHideBanner)
            {
                Advertise.HideTopOfScreenBanner();
                didHideBanner = true;
            }
        }
        else
        {
            didHideBanner = false;
        }
        
        if (gameTime <= 0.0F)
        {
            EndGame();
            return;
        }
    }
    
    
    #region GameMaster Virtual Functions

    public override float GetGameLength()
    {
        // A non-zero debug length overrides the inspector value gameLength.
        return (GlobalGameOptions.dbgGameLength != 0) ? GlobalGameOptions.dbgGameLength : gameLength;
    }

    public override bool ShouldShowComboScore() { return true; }
    public override bool ShouldShowTotalScore() { return true; }
    public override bool ShouldShowBanner()
    {
        return (gameTime >= 90);
    }
    
    public override void OnComboAwarded()
    {
        base.OnComboAwarded();
        
        // Each threshold is tested separately, so one large combo can mark all three achievements
        // at once.
        if (bikeTrick.GetTotalScore() >= ACHIEVEMENT_REQUIREMENT.SCORE_NEEDED_FOR_BIG_SCORE_1)
        {
            Scoreboard.instance.MarkAchievement(ACHIEVEMENT.TIMED_BIG_SCORE_1,true);
        }
        if (bikeTrick.GetTotalScore() >= ACHIEVEMENT_REQUIREMENT.SCORE_NEEDED_FOR_BIG_SCORE_2)
        {
            Scoreboard.instance.MarkAchievement(ACHIEVEMENT.TIMED_BIG_SCORE_2,true);
        }
        if (bikeTrick.GetTotalScore() >= ACHIEVEMENT_REQUIREMENT.SCORE_NEEDED_FOR_BIG_SCORE_3)
        {
            Scoreboard.instance.MarkAchievement(ACHIEVEMENT.TIMED_BIG_SCORE_3,true);
        }
    }
    
    public override void OnPlayerDie()
    {
        base.OnPlayerDie();
        EndGame();
    }
    
    public override void OnGhostRunPlaybackFinished()
    {
        base.OnGhostRunPlaybackFinished();
        
        // Shows the end screen only after the game has ended and no restart is under way.
        if (!IsGameOn() && !IsRestarting())
        {
            ShowEndLevelScreen();
        }
    }
    
    protected override void EndGame()
    {
        base.EndGame();

        if (numLives == 0)
        {
            Announcer.instance.ShowPopupTitleForGameOver();
        }
        else
        {
            Announcer.instance.ShowPopupTitleForTimeUp();
        }

        
        Scoreboard.instance.UpdateTimedScores(GetGameMode(),GetGameDifficulty(),GetMapId(),bikeTrick.GetTotalScore());
            
        Flurry.OnEndTimedRun(playerBMX, bikeTrick);

        countdownTime = 0.0F;
        
        Invoke("End",3.0F);
    }
    
    #endregion
    
    void End()
    {
        // When no existing ghost run is reported for this mode, difficulty, map and score, the
        // recording is finished with true and the score; otherwise it is finished with false and
        // 0.
        if (!GhostRun.HasExistingGhostRunForLevel(GetGameMode(),GetGameDifficulty(),GetMapId(),bikeTrick.GetTotalScore()))
        {
            ghostRun.FinishGhostRun(true,bikeTrick.GetTotalScore());
        }
        else
        {
            ghostRun.FinishGhostRun(false, 0.0F);
        }
        
        guiManager.ShowNewAchievements(new GuiManager.AchievementsListContinue(ShowEndLevelScreen),true);
    }
    
    
    protected override bool ShowStartLevelScreen()
    {
        base.ShowStartLevelScreen();

        // guiManager and the Announcer are checked before use here, unlike in ShowEndLevelScreen.
        if (guiManager)
        {
            guiManager.ShowStartTimedScreen(GetMapTitle()+" Timed Run");
        }
        
        if (Announcer.Exists())
        {
            Announcer.instance.ClearAnnouncements();
        }

        return true;
    }

    void ShowEndLevelScreen()
    {
        guiManager.ShowEndTimedLevelScreen(Scoreboard.instance.GetTimedScores(GetGameDifficulty(),GetMapId()), bikeTrick.GetTotalScore(),!didKamcordRecordGhostRun);
        Announcer.instance.ClearAnnouncements();
    }
}
