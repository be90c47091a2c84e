/*
 * The tests walk through the timed, freeride and competition screens by tapping buttons and
 * waiting, then check printed texts, panels and game master state. Timed loads PARK in TIMED mode
 * with a chosen length and stays on the start screen. Other tests call game master and scoreboard
 * methods directly to check how lives, trick achievements and the timed score table behave.
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
    static Harness Timed(float length)
    {
        return new Harness().Do("set GameMode TIMED", "set SelectedMap PARK", "set dbgGameLength " + length, "load 5", "wait 0.1");
    }

    [Fact]
    public void TimedRunCountsDownScoresRunsOutAndKeepsTheScoreInTheTable()
    {
        Harness h = Timed(6f);
        Assert.Contains("text Title = \"Park Timed Run\"", h.Text);
        // ShowExtraHelp is left on here, so Continue brings up the controls reference before the
        // countdown.
        h.Do("tap Continue", "wait 0.1");
        Assert.Contains("panel in: Controls Reference Easy Buttons Panel", h.Text);
        h.Do("tap Got It", "wait 1");
        Assert.Contains("text Countdown = \"3\"", h.Text);
        Assert.False(Harness.GM.IsGameOn());
        // The countdown lasts about 3 s; the game only starts once "Go!" shows.
        h.Do("wait 2.1");
        Assert.Contains("text Popup = \"Go!\"", h.Text);
        Assert.True(Harness.GM.IsGameOn());

        h.RideAndJump(2f).Do("tap Trick", "wait 1.5");
        int score = Harness.GM.bikeTrick.GetTotalScore();
        Assert.True(score > 0);
        Assert.Contains("text Score = \"Score: " + score + "\"", h.Text);

        // Six more seconds run past the end of the 6-second run.
        h.Do("wait 6");
        Assert.Contains("text Popup = \"Time Up!\"", h.Text);
        Assert.Contains("panel in: New Achievements", h.Text);
        Assert.Contains("High Jumper", h.Text);
        h.Do("tap OK", "wait 0.1");
        Assert.Contains("panel in: Level Screen End Timed", h.Text);
        Assert.Contains("text Scores = \"1. " + score + "\"", h.Text);
        // The score is kept in the EASY, PARK table, the first entry in that table.
        Assert.Equal(new[] { score }, Scoreboard.instance.GetTimedScores(GAME_DIFFICULTY.EASY, MAP_ID.PARK));

        h.Do("tap Restart", "wait 0.5");
        // Restart begins another countdown, which is the last thing printed.
        Assert.EndsWith("text Countdown = \"3\"", h.Text.Trim());
        h.Do("wait 3", "tap Pause", "wait 0.1", "tap Menu", "wait 0.1");
        Assert.Equal(1, Engine.LoadedLevel);
    }

    [Fact]
    public void PauseStopsTheClockUntilResumed()
    {
        // ShowExtraHelp is turned off before Continue, so the 3.5 s wait covers only the
        // countdown.
        Harness h = Timed(30f).Do("set ShowExtraHelp false", "tap Continue", "wait 3.5");
        h.Do("tap Pause", "wait 2");
        Assert.True(Harness.GM.IsPaused());
        Assert.Contains("panel in: Pause Panel", h.Text);
        // The clock shows 0:30 after 2 s paused, so it did not run; 1.1 s after resuming it shows
        // 0:29.
        Assert.Equal("0:30", h.Last("Time Remaining"));
        h.Do("tap Resume", "wait 1.1");
        Assert.False(Harness.GM.IsPaused());
        Assert.Equal("0:29", h.Last("Time Remaining"));
    }

    [Fact]
    public void CrashesCostLivesHealthGivesThemBackAndTheLastOneEndsTheRide()
    {
        Harness h = new Harness().Do("set GameMode FREERIDE", "set ShowExtraHelp false", "load 5", "wait 0.1");
        Assert.Contains("panel in: Level Screen Start Freeride", h.Text);
        h.Do("tap Continue", "wait 0.1");
        GameMaster gm = Harness.GM;
        Assert.True(gm.IsGameOn());

        // A short pedal with the trick held for 1.5 s lands the bike mid-trick, a non-fatal crash
        // that costs one of the three lives and loses the trick.
        h.RideAndJump(0.8f).Do("drag Trick 0 -40", "wait 1.5", "release Trick");
        Assert.Equal(2, gm.GetNumLives());
        Assert.Equal("NonFatalCrash", Harness.Find<SpecialFX>().lastFX);
        Assert.Contains("Lost: Tabletop", h.Text);

        // Pedalling on past x 18 picks up health and gives the lost life back.
        h.Do("press Jump", "wait 2.5");
        Assert.True(gm.playerBMX.transform.position.x > 18f);
        Assert.Equal(3, gm.GetNumLives());

        // InstantDeath drops lives to 0 at once; the game-over popup and end screen follow after
        // about 3 s.
        gm.InstantDeath();
        Assert.Equal(0, gm.GetNumLives());
        Assert.True(gm.deadPlayer.head.active);
        h.Do("wait 3.2");
        Assert.Contains("text Popup = \"Game Over\"", h.Text);
        Assert.Contains("panel in: Level Screen End Freeride", h.Text);
    }

    [Fact]
    public void LivesStayBetweenZeroAndMaxLivesAndNoMaxLivesNeverKills()
    {
        new Harness().Do("set GameMode FREERIDE", "set ShowExtraHelp false", "load 5", "wait 0.1", "tap Continue", "wait 0.1");
        GameMaster gm = Harness.GM;
        // Three AddLife calls from a full count stay clamped at maxLives.
        gm.AddLife(); gm.AddLife(); gm.AddLife();
        Assert.Equal(gm.maxLives, gm.GetNumLives());

        // With maxLives at 0, seven crashes leave lives at 0 without ending the game or showing
        // the dead player's head.
        gm.maxLives = 0;
        for (int i = 0; i < 7; i++) gm.OnPlayerCrash();
        Assert.Equal(0, gm.GetNumLives());
        Assert.True(gm.IsGameOn());
        Assert.False(gm.deadPlayer.head.active);
    }

    [Fact]
    public void LeavingTheLevelBoundsKills()
    {
        Harness h = new Harness().Do("set GameMode FREERIDE", "set ShowExtraHelp false", "load 5", "wait 0.1", "tap Continue", "wait 0.1");
        // Moving the bike to x 500, outside the level bounds, is a fatal crash within a frame.
        Harness.GM.playerBMX.Transport(new Vector3(500f, 0f, 0f), Quaternion.identity, false);
        h.Do("wait 0.1");
        Assert.Equal(0, Harness.GM.GetNumLives());
        Assert.False(Harness.GM.IsGameOn());
        Assert.Equal("FatalCrash", Harness.Find<SpecialFX>().lastFX);
    }

    [Fact]
    public void PendingTrickAchievementsAreDroppedOnACrashAndKeptWhenTheComboIsBanked()
    {
        new Harness().Do("set GameMode FREERIDE", "set ShowExtraHelp false", "load 5", "wait 0.1", "tap Continue", "wait 0.1");
        GameMaster gm = Harness.GM;
        gm.OnTrickPerformed(BIKE_TRICK.THREESIXTY, BIKE_TRICK_FAMILY.THREESIXTY, 3f, 300, 1);
        // A crash before the combo is awarded drops the trick's pending achievement, so the award
        // that follows grants nothing.
        gm.OnPlayerCrash();
        gm.OnComboAwarded();
        Assert.False(Scoreboard.IsAchieved(ACHIEVEMENT.SPIN_DOCTOR));

        gm.OnTrickPerformed(BIKE_TRICK.THREESIXTY, BIKE_TRICK_FAMILY.THREESIXTY, 3f, 300, 1);
        // Without a crash in between, awarding the combo grants the achievement and lists it as
        // new.
        gm.OnComboAwarded();
        Assert.True(Scoreboard.IsAchieved(ACHIEVEMENT.SPIN_DOCTOR));
        Assert.Contains(ACHIEVEMENT.SPIN_DOCTOR, Scoreboard.instance.GetNewAchievements(false));
    }

    [Fact]
    public void TimedScoresKeepTheBestFiveHighestFirst()
    {
        new Harness().Do("load 5", "wait 0.1");
        // Seven scores in mixed order leave only the best five, highest first.
        foreach (int s in new[] { 300, 100, 700, 200, 500, 600, 400 })
            Scoreboard.instance.UpdateTimedScores(GAME_MODE.TIMED, GAME_DIFFICULTY.NORMAL, MAP_ID.CITY, s);
        Assert.Equal(new[] { 700, 600, 500, 400, 300 }, Scoreboard.instance.GetTimedScores(GAME_DIFFICULTY.NORMAL, MAP_ID.CITY));
    }

    [Fact]
    public void CompetitionRunsItsRunsThenRanksThemOnThePodium()
    {
        // Of the three competition runs only the second does a jump and a trick, so runs 1 and 3
        // score 0 and run 2 is marked best on the podium.
        Harness h = new Harness().Do("set GameMode COMPETITION", "set ShowExtraHelp false", "set dbgGameLength 5", "load 5", "wait 0.1");
        Assert.Contains("panel in: Level Screen Start Comp", h.Text);
        h.Do("tap Continue", "wait 3.1");
        Assert.True(Harness.GM.IsGameOn());
        h.Do("wait 5.1", "wait 3");
        Assert.Contains("text Run = \"Run 1/3\"", h.Text);
        h.Do("tap Next Run", "wait 3.1").RideAndJump(2f).Do("tap Trick", "wait 3", "wait 3");
        int best = Harness.GM.bikeTrick.GetTotalScore();
        Assert.True(best > 0);
        h.Do("tap Next Run", "wait 3.1", "wait 5.1", "wait 3");
        if (h.Text.Contains("panel in: New Achievements")) h.Do("tap OK", "wait 0.1");
        Assert.Contains("panel in: Level Screen End Competition Podium", h.Text);
        Assert.Equal("Run 1: 0 / Run 2: " + best + " (best) / Run 3: 0", h.Last("Scores"));
        Assert.Equal("Best: " + best, h.Last("Result"));
    }
}
