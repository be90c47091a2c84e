/*
 * Drives a story-mode beach level through a Harness that runs text commands (set, load, wait, tap,
 * press, release), then checks the harness log, GlobalGameOptions progress and GameMaster state.
 * Story builds the common starting point, Put teleports the bike to a given x, and
 * IntoTheChallenge parks it at x 69.5, where the challenge offer is expected. Assertions read the
 * accumulated log through h.Text and single values through h.Last, so command order within each
 * test matters.
 */
using UnityEngine;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// The difficulty enum is joined into the command text, giving for example "set GameDifficulty
    /// NORMAL"; help and cutscenes are switched off before "load 5" so play starts without
    /// intervening screens.
    /// </summary>
    static Harness Story(GAME_DIFFICULTY difficulty = GAME_DIFFICULTY.EASY)
    {
        return new Harness().Do("set GameMode STORY", "set SelectedMap BEACH", "set GameDifficulty " + difficulty,
            "set ShowExtraHelp false", "set dbgSkipCutScenes true", "load 5", "wait 0.1");
    }

    static GameMaster GM { get { return Harness.GM; } }
    static Bicycle Bike { get { return GM.playerBMX; } }

    /// <summary>
    /// The bike keeps its rotation and is placed on the y = 0, z = 0 line; the 0.05 s wait gives
    /// whatever sits at that x time to react before the caller asserts.
    /// </summary>
    static void Put(Harness h, float x)
    {
        Bike.Transport(new Vector3(x, 0f, 0f), Bike.transform.rotation, false);
        h.Do("wait 0.05");
    }

    [Fact]
    public void StoryLevelCollectsItsPiecesCompletesItsObjectivesAndOffersTheEnding()
    {
        Harness h = Story();
        Assert.Equal("Beach Story", h.Last("Title"));
        Assert.Equal("2 Main Objectives Remaining", h.Last("Count"));
        // After Continue, holding Jump for 7 s is expected to carry the bike past every ticket
        // piece and both stars, stopping it at the challenge offer with speed 0.
        h.Do("tap Continue", "wait 1.1", "press Jump", "wait 7", "release Jump");
        Assert.Equal(3, GlobalGameOptions.GetNumCollectedTicketTokens(MAP_ID.BEACH));
        Assert.Equal(2, GlobalGameOptions.GetNumCollectedStars(MAP_ID.BEACH));
        Assert.Equal(5, GM.GetNumLives());
        Assert.False(GameObject.FindObjectOfType(typeof(TicketPiece)) is TicketPiece t && t.renderer.enabled);
        Assert.True(GlobalGameOptions.IsObjectiveComplete(MAP_ID.BEACH, OBJECTIVE_TYPE.COLLECT_TICKET));
        Assert.Contains("panel in: Challenge Start", h.Text);
        Assert.Equal(0f, Bike.GetSpeed());
        Assert.Contains("You Have [#ff0055ff]20 sec.", h.Last("Text"));

        h.Do("tap Accept", "wait 1");
        Assert.Equal("Do 1/1: [#ff0055ff]An Air Trick", h.Last("Challenge Combo"));
        Assert.Equal(0f, Bike.GetSpeed());
        // The trick is tapped while airborne after the ride-and-jump, which should satisfy the
        // single "An Air Trick" step and finish the last objective.
        h.RideAndJump(1f).Do("tap Trick", "wait 1.5", "press Jump", "wait 3");
        Assert.Contains("text Popup = \"Challenge Complete\"", h.Text);
        Assert.Equal(1, GlobalGameOptions.GetNumCompletedChallenges(MAP_ID.BEACH));
        Assert.True(GlobalGameOptions.IsLevelComplete(GAME_MODE.STORY, GAME_DIFFICULTY.EASY, MAP_ID.BEACH));
        Assert.Contains("text Popup = \"All Objectives Complete\"", h.Text);

        h.Do("wait 3.2");
        // Whether the achievements panel appears depends on stored progress, so it is dismissed
        // only when the log shows it.
        if (h.Text.Contains("panel in: New Achievements")) h.Do("tap OK", "wait 0.1");
        Assert.Equal("All Objectives Complete", h.Last("Count"));
        Assert.True(Harness.Find<GuiManager>().panelManager.transform.Find("Level Screen End Story/Ending").gameObject.active);
        h.Do("tap Ending", "wait 0.1");
        // The Ending button loads level 3, which shows the closing dialogue and marks the story
        // completed.
        Assert.Equal(3, Engine.LoadedLevel);
        Assert.Contains("text Dialogue = \"Ending: the story goes on.\"", h.Text);
        Assert.True(GlobalGameOptions.IsStoryCompleted());

        // After a reboot, reloading the level shows that progress persisted: 3/3 pieces counted
        // and collected pieces still hidden.
        h.Boot();
        h.Do("set dbgSkipCutScenes true", "load 5", "wait 0.1");
        Assert.StartsWith("[#44ff00ff]Main Objectives: / [#ffffff88]3/3  Ticket Pieces", h.Last("Objectives"));
        foreach (TicketPiece piece in GameObject.FindObjectsOfType(typeof(TicketPiece)))
            Assert.False(piece.renderer.enabled);
    }

    [Fact]
    public void PausingAStoryLevelShowsItsObjectives()
    {
        Harness h = Story().Do("tap Continue", "wait 1.1", "tap Pause", "wait 0.1");
        Assert.StartsWith("[#44ff00ff]Main Objectives: / [#ff4400ff]0/3  Ticket Pieces", h.Last("Text"));
    }

    [Fact]
    public void ObjectivesAreCountedOnceAndStarsAreOptionalOnEasy()
    {
        Harness h = Story().Do("tap Continue", "wait 1.1");
        SoundFXManager sound = Harness.Find<SoundFXManager>();
        // Visiting the three piece positions completes the ticket objective. Revisiting x 33
        // afterwards may add only one more sound, so the completion is not counted again.
        foreach (float x in new[] { 10f, 25f, 40f }) Put(h, x);
        Assert.Equal("CompletedObjective", sound.lastSound);
        int sounds = sound.soundCount;
        Put(h, 33f);
        Assert.Equal(sounds + 1, sound.soundCount);

        // With one of two stars, an easy story level already counts as complete, and play
        // continues.
        GlobalGameOptions.SetItemCollected(COLLECTABLE_PIECE.EASY_CHALLENGE, 0);
        Assert.Contains("1/2  Stars Collected", GM.GetPausedMenuText());
        Assert.True(GlobalGameOptions.IsLevelComplete(GAME_MODE.STORY, GAME_DIFFICULTY.EASY, MAP_ID.BEACH));
        Assert.Equal(1, GlobalGameOptions.GetNumCollectedStars(MAP_ID.BEACH));
        Assert.True(GM.IsGameOn());
    }

    static Harness IntoTheChallenge(GAME_DIFFICULTY difficulty)
    {
        Harness h = Story(difficulty).Do("tap Continue", "wait 1.1");
        Put(h, 69.5f);
        return h;
    }

    [Fact]
    public void ChallengeTimesOutThenRetryPutsTheBikeBackAndASecondAcceptCountsAnAttempt()
    {
        Harness h = IntoTheChallenge(GAME_DIFFICULTY.NORMAL);
        Assert.Equal("Normal Challenge", h.Last("Topic"));
        Assert.Contains("Perform a 2 combo of [#ff0055ff]Tailwhip + An Air Trick", h.Last("Text"));
        // Pedalling for 1 s and then idling for 19.5 s outlasts the timer; the failure is logged
        // with attempt number 1, and the bike has rolled past x 72.
        h.Do("tap Accept", "press Pedal", "wait 1", "release Pedal", "wait 19.5");
        Assert.Contains("text Popup = \"Challenge Failed\"", h.Text);
        Assert.Contains("flurry OnChallengeTimedOut(BEACH-NORMAL_CHALLENGE-0, 1)", h.Text);
        Assert.True(Bike.transform.position.x > 72f);

        h.Do("tap Retry", "wait 0.1");
        // Retry returns the bike to the challenge start within one decimal place, and the second
        // Accept logs attempt 2.
        Assert.Equal(69.5f, Bike.transform.position.x, 1);
        Assert.Equal("panel in: Challenge Start", h.Text.Trim().Substring(h.Text.Trim().LastIndexOf("panel")));
        h.Do("tap Accept", "wait 0.1");
        Assert.Contains("flurry OnChallengeAccepted(BEACH-NORMAL_CHALLENGE-0, 2)", h.Text);
    }

    [Fact]
    public void ATrickCountsOnlyAfterTheLastAcceptedPositionAndFlagsOnlyInOrder()
    {
        Harness h = IntoTheChallenge(GAME_DIFFICULTY.NORMAL).Do("tap Accept", "wait 0.1");
        // Two tailwhip reports move the combo on by only one step, to 2/2. The barspin then
        // completes it, leaving "Now land safely".
        GM.OnTrickPerformed(BIKE_TRICK.TAILWHIP, BIKE_TRICK_FAMILY.TAILWHIP, 1f, 100, 1);
        GM.OnTrickPerformed(BIKE_TRICK.TAILWHIP, BIKE_TRICK_FAMILY.TAILWHIP, 2f, 200, 1);
        h.Do("wait 0.05");
        Assert.StartsWith("Do 2/2: ", h.Last("Challenge Combo"));
        GM.OnTrickPerformed(BIKE_TRICK.BARSPIN, BIKE_TRICK_FAMILY.BARSPIN, 1f, 100, 2);
        h.Do("wait 0.05");
        Assert.Equal("[#ff0055ff]Now land safely", h.Last("Challenge Combo"));

        ChallengePiecePH info = GM.GetChallengeInfo();
        // Checkpoints count only in order: reaching index 1 first records nothing, while index 0
        // gives "1/2" and deactivates that checkpoint.
        GM.OnCheckPointReached(info.checkPoints[1]);
        Assert.Null(h.Last("CheckPoint Collected"));
        GM.OnCheckPointReached(info.checkPoints[0]);
        Assert.Equal("1/2", h.Last("CheckPoint Collected"));
        Assert.False(info.checkPoints[0].gameObject.active);
    }

    [Fact]
    public void DeclineLetsTheRiderRideOn()
    {
        Harness h = IntoTheChallenge(GAME_DIFFICULTY.EASY).Do("tap Decline", "wait 0.1");
        Assert.Contains("flurry OnChallengeDeclined(BEACH-EASY_CHALLENGE-0)", h.Text);
        Assert.False(GM.IsChallengeOn());
        h.Do("press Jump", "wait 1");
        Assert.True(Bike.transform.position.x > 72f);
    }

    [Fact]
    public void TheBarrierStopsTheBikeAndGivesInputBackAfterItsTimeout()
    {
        // Jumping and then moving the bike to x 129 reaches the gate: input is blocked and speed
        // drops below 1, and control returns within one more second.
        Harness h = Story().Do("tap Continue", "wait 1.1", "press Jump", "wait 0.5");
        Put(h, 129f);
        h.Do("wait 0.3");
        Assert.Equal("Wait for the gate", h.Last("CheckPoint Instruction"));
        Assert.False(GM.CanAcceptPlayerInput());
        Assert.True(Bike.GetSpeed() < 1f);
        h.Do("wait 1");
        Assert.True(GM.CanAcceptPlayerInput());
    }
}
