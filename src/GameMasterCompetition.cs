/*
 * Runs a competition of timed runs: after PrepareRound and OnReadyToBegin a countdown ticks in
 * Update until StartGame, then the run clock ticks until the clock or a death calls EndGame.
 * EndGame records the run's total score and schedules EndRun three seconds later, which shows the
 * run screen or, once numRuns scores are kept, the new achievements and then the podium of all
 * runs with the best one marked.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Competition: numRuns timed runs on the map, each opened by a countdown and closed by the clock or a death.
/// After each run the run screen shows its score and moves on (NextRound); after the last, the podium ranks the
/// runs and the best run is the result.
/// </summary>
public class GameMasterCompetition : GameMaster
{
    public int numRuns = 3;
    public float runLength = 60f;

    private float runTime;
    private float countdownTime;
    private readonly List<int> runScores = new List<int>();

    protected override void PrepareGame()
    {
        base.PrepareGame();
        // Cancels an EndRun still pending from a run ended before the game was prepared again, so
        // it cannot show a screen over the new game.
        CancelInvoke("EndRun");
        runScores.Clear();
    }

    protected override void PrepareRound()
    {
        base.PrepareRound();
        countdownTime = 0f;
    }

    protected override bool ShowStartLevelScreen()
    {
        guiManager.ShowStartCompetitionScreen(GetMapTitle() + " Competition", numRuns);
        Announcer.instance.ClearAnnouncements();
        return true;
    }

    protected override void OnReadyToBegin()
    {
        base.OnReadyToBegin();
        runTime = GetGameLength();
        countdownTime = GlobalGameOptions.dbgSkipStartScreens ? 0.1f : 3f;
    }

    public override float GetGameLength()
    {
        return GlobalGameOptions.dbgGameLength != 0 ? GlobalGameOptions.dbgGameLength : runLength;
    }

    public override bool ShouldShowComboScore() { return true; }
    public override bool ShouldShowTotalScore() { return true; }

    void Update()
    {
        if (IsPaused() || IsQuiting() || IsLoading())
            return;
        if (!IsGameOn())
        {
            // Zero means no countdown is running: before OnReadyToBegin sets it, and after EndGame
            // clears it.
            if (countdownTime <= 0f) return;
            countdownTime -= Time.deltaTime;
            if (countdownTime > 0f)
            {
                // Shows whole seconds rounded up: 2.4 s left shows 3.
                Announcer.instance.AnnounceCountDown(Mathf.CeilToInt(countdownTime));
                return;
            }
            Announcer.instance.ClearAnnouncements();
            Announcer.instance.ShowPopupTitleForGo();
            StartGame();
            return;
        }
        runTime -= Time.deltaTime;
        Announcer.instance.AnnounceTimeRemaining(runTime);
        if (runTime <= 0f) EndGame();
    }

    public override void OnPlayerDie()
    {
        base.OnPlayerDie();
        EndGame();
    }

    protected override void EndGame()
    {
        // Only a run that is on is ended and scored.
        if (!IsGameOn()) return;
        base.EndGame();
        if (numLives == 0) Announcer.instance.ShowPopupTitleForGameOver();
        else Announcer.instance.ShowPopupTitleForTimeUp();
        runScores.Add(bikeTrick.GetTotalScore());
        countdownTime = 0f;
        Invoke("EndRun", 3f);
    }

    void EndRun()
    {
        Announcer.instance.ClearAnnouncements();
        if (runScores.Count < numRuns)
            guiManager.ShowEndCompetitionRunScreen(round, numRuns, runScores[runScores.Count - 1]);
        else
            guiManager.ShowNewAchievements(new GuiManager.AchievementsListContinue(ShowPodium), true);
    }

    void ShowPodium()
    {
        int best = 0;
        // Keeps the first of equal best scores, since only a strictly higher score replaces it;
        // scores 400, 700, 700 give index 1.
        for (int i = 1; i < runScores.Count; i++) if (runScores[i] > runScores[best]) best = i;
        guiManager.ShowEndCompetitionPodiumScreen(runScores.ToArray(), best);
    }
}
