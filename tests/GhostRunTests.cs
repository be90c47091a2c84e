/*
 * The tests record runs to tab-separated text files in the harness data folder, then check how
 * they are kept, replayed, sought through and read back. TimedRun plays PARK in TIMED mode for a
 * chosen length with one jump and one trick, waits a second past the end and dismisses the
 * achievements panel if it appears. Lines reads a file from the data folder and Ghost is the game
 * master's ghost run. A file has a header line (marker, mode, map, zero-padded game length and
 * further fields) followed by one line per sample, whose second and third fields the tests read as
 * time and x position.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GhostRunTests
{
    /// <summary>
    /// The kept run's file name carries its mode, difficulty and map, matching the TIMED, EASY,
    /// PARK query used below.
    /// </summary>
    const string KeptRun = "BMXGhostRun-TIMED-EASY-PARK.txt";

    /// <summary>A timed run on PARK with a jump and a trick, through to its end screen.</summary>
    static Harness TimedRun(Harness h = null, float length = 5f)
    {
        // dbgGameLength sets the run's length; the 3.1 s wait covers the countdown before riding.
        h = (h ?? new Harness()).Do("set GameMode TIMED", "set SelectedMap PARK", "set ShowExtraHelp false",
            "set dbgGameLength " + length, "load 5", "wait 0.1", "tap Continue", "wait 3.1");
        // Waiting a second past the length makes sure the end screen has come up.
        h.RideAndJump(2f).Do("tap Trick", "wait " + (length + 1f));
        // The achievements panel appears only on some runs and would block the end screen.
        if (h.Text.Contains("panel in: New Achievements")) h.Do("tap OK", "wait 0.1");
        return h;
    }

    static string[] Lines(Harness h, string file) { return File.ReadAllLines(Path.Combine(h.DataPath, file)); }
    static GhostRun Ghost { get { return Harness.GM.ghostRun; } }

    [Fact]
    public void ATimedRunIsRecordedKeptAndRunsBesideTheNextOne()
    {
        Harness h = TimedRun();
        int score = Harness.GM.bikeTrick.GetTotalScore();
        string[] lines = Lines(h, KeptRun);
        // The game length is zero-padded to six digits, 000005 for a 5-second run.
        Assert.Matches(@"^110906\tTIMED\tPARK\t000005\t00000[7-9]\t0\t0\t0$", lines[0]);
        Assert.InRange(lines.Length, 50, 80);
        // The kept run's score is stored under its file name.
        Assert.Equal(score, GlobalGameOptions.GetGhostRunScore(KeptRun));
        // The same run is also written as the latest run, line for line.
        Assert.Equal(lines, Lines(h, "BMXGhostRun-Latest.txt"));

        h.Do("tap Restart", "wait 3.1", "wait 1");
        Assert.True(Ghost.ghost.active);
        Assert.True(Ghost.IsPlaying());
        // The ghost riding beside the player is drawn half transparent, and the camera keeps
        // following the player, not the ghost.
        Assert.Equal(0.5f, Ghost.ghostSprites[0].color.a);
        Assert.True(Ghost.ghostTransform.position.x > 1f);
        Assert.Same(Harness.GM.playerBMX.transform, Harness.Find<CameraMan>().playerCamera.target);
    }

    [Fact]
    public void TheKeptRunIsReplacedOnlyByOneAtLeastAsGood()
    {
        Harness h = new Harness();
        File.WriteAllText(Path.Combine(h.DataPath, KeptRun), "110906\tTIMED\tPARK\t000005\t000005\t0\t0\t0\n");
        GlobalGameOptions.SetGhostRunScore(KeptRun, 1000f);
        // With 1000 stored, a query score of 999 finds a kept run and 1000 does not, so a new run
        // at least as good as the kept one counts as no better run existing.
        Assert.True(GhostRun.HasExistingGhostRunForLevel(GAME_MODE.TIMED, GAME_DIFFICULTY.EASY, MAP_ID.PARK, 999f));
        Assert.False(GhostRun.HasExistingGhostRunForLevel(GAME_MODE.TIMED, GAME_DIFFICULTY.EASY, MAP_ID.PARK, 1000f));
        // A header whose first field differs from 110906 is not counted as a kept run, even
        // against a query score of 0.
        File.WriteAllText(Path.Combine(h.DataPath, KeptRun), "110905\tTIMED\tPARK\t000005\t000005\t0\t0\t0\n");
        Assert.False(GhostRun.HasExistingGhostRunForLevel(GAME_MODE.TIMED, GAME_DIFFICULTY.EASY, MAP_ID.PARK, 0f));
    }

    [Fact]
    public void ReplayFollowsTheGhostWithItsControlsAndSeeksAcrossBatches()
    {
        Harness h = TimedRun(null, 8f);
        int score = Harness.GM.bikeTrick.GetTotalScore();
        // The header is skipped; each sample becomes its time and x position.
        float[][] samples = Lines(h, "BMXGhostRun-Latest.txt").Skip(1)
            .Select(l => l.Split('\t')).Select(p => new[] { float.Parse(p[1]), float.Parse(p[2]) }).ToArray();
        // XAt returns the x of the last sample at or before time t, which is where the ghost
        // should be if seeking lands on t.
        float XAt(float t) => samples.Last(s => s[0] <= t)[1];

        h.Do("tap Replay", "wait 1");
        Assert.Contains("panel in: Ghost Run Controls", h.Text);
        Assert.Same(Ghost.ghostTransform, Harness.Find<CameraMan>().playerCamera.target);
        // A second into the replay, Jump Forward must move the ghost more than 10 units to about
        // where it was near 6 s, with 0.5 units of leeway.
        h.Do("tap Jump Forward");
        float before = Ghost.ghostTransform.position.x;
        h.Do("wait 0.04");
        Assert.InRange(Ghost.ghostTransform.position.x, XAt(6.0f) - 0.5f, XAt(6.2f) + 0.5f);
        Assert.True(Ghost.ghostTransform.position.x > before + 10f);
        h.Do("tap Jump Back", "wait 0.04");
        // Jump Back returns it to about where it was near 1 s.
        Assert.InRange(Ghost.ghostTransform.position.x, XAt(1.0f) - 0.5f, XAt(1.2f) + 0.5f);
        h.Do("press Speed Forward", "wait 0.1");
        Assert.Equal(Constants.VERYFAST_TIME_SCALE, Time.timeScale);
        // Releasing Speed Forward and rewinding brings the ghost back near the start at normal
        // time scale.
        h.Do("release Speed Forward", "tap Rewind", "wait 0.1");
        Assert.True(Ghost.ghostTransform.position.x < 1f);
        Assert.Equal(1f, Time.timeScale);

        h.Do("wait 12");
        Assert.False(Ghost.IsPlaying());
        // After the replay runs out, the last panel line printed must be the timed end screen.
        Assert.EndsWith("panel in: Level Screen End Timed", h.Text.Trim().Split('\n').Where(l => l.Contains("panel")).Last().Trim());
        // Only output after the replay event is searched, so the combo score must be shown again
        // by the replay, not just by the original run.
        Assert.Contains("text Last Combo Score = \"+" + score + "\"", h.Text.Substring(h.Text.IndexOf("flurry OnReplayLatestGhostRun")));
    }

    [Fact]
    public void SamplesAfterTheLastLifeKeepTheLastPoseAndTheHeaderIsRewrittenInPlace()
    {
        Harness h = new Harness().Do("set GameMode TIMED", "set SelectedMap PARK", "set ShowExtraHelp false",
            "set dbgGameLength 30", "load 5", "wait 0.1", "tap Continue", "wait 3.1", "press Jump", "wait 1");
        // Losing the last life here leaves well over three seconds of samples recorded after the
        // death.
        Harness.GM.InstantDeath();
        h.Do("wait 4");
        string[] lines = Lines(h, "BMXGhostRun-Latest.txt");
        // The rewritten header must be exactly as wide as one for a 30-second run, since it is
        // written back in place over the original.
        Assert.Equal("110906\tTIMED\tPARK\t000030\t000001\t0\t0\t0".Length, lines[0].Length);
        Assert.Matches(@"\t00000[3-5]\t0\t0\t0$", lines[0]);
        string[][] samples = lines.Skip(1).Select(l => l.Split('\t')).ToArray();
        // Samples whose field 23 is "0" are treated as after the last life; the x of the last
        // sample before them is kept.
        string lastAlive = samples.Last(p => p[23] != "0")[2];
        string[][] dead = samples.Where(p => p[23] == "0").ToArray();
        Assert.True(dead.Length > 20);
        Assert.NotEqual("0", lastAlive);
        // Every later sample repeats that x, so the bike stays where it died instead of moving.
        Assert.All(dead, p => Assert.Equal(lastAlive, p[2]));
    }

    [Fact]
    public void ShowMePlaysTheChallengeReferenceUnpackedWithThePressesOnTheControls()
    {
        // dbgSkipCutScenes skips the story cut scenes, and holding Jump for 7 s leads into a
        // checkpoint whose Show Me is then tapped.
        Harness h = new Harness().Do("set GameMode STORY", "set SelectedMap BEACH", "set ShowExtraHelp false",
            "set dbgSkipCutScenes true", "load 5", "wait 0.1", "tap Continue", "wait 1.1", "press Jump", "wait 7", "release Jump",
            "tap Show Me", "wait 0.5");
        // The challenge reference is unpacked to a file named by difficulty, map and index.
        Assert.True(File.Exists(Path.Combine(h.DataPath, "BMXChallenge-EASY-BEACH-0.txt")));
        Assert.True(Ghost.IsPlaying());
        Assert.Equal(Color.cyan, Ghost.ghostSprites[0].color);
        Assert.Contains("panel in: Mini Ghost Run Controls", h.Text);
        Assert.Equal("Ok, Watch this", h.Last("CheckPoint Instruction"));
        PlayerInputSimplified controls = Harness.Find<PlayerInputSimplified>();
        // The reference presses the player's own controls in simulation mode, so the real player's
        // input is refused meanwhile.
        Assert.True(controls.IsSimulationMode());
        Assert.True(controls.jumpIsPressed);
        Assert.False(Harness.GM.CanAcceptPlayerInput());

        h.Do("wait 4");
        Assert.False(Ghost.IsPlaying());
        // When the reference ends, simulation mode and player input return, and the camera goes
        // back to the player.
        Assert.False(controls.IsSimulationMode());
        Assert.True(Harness.GM.CanAcceptPlayerInput());
        Assert.Same(Harness.GM.playerBMX.transform, Harness.Find<CameraMan>().playerCamera.target);
    }

    [Fact]
    public void TrickReferencePlaysOnItsOwnGhostWhilePausedAndAnObsoleteOrDamagedCopyIsUnpackedAfresh()
    {
        Harness h = new Harness().Do("set GameMode TIMED", "set ShowExtraHelp false", "load 5", "wait 0.1", "tap Continue", "wait 3.1");
        string copy = Path.Combine(h.DataPath, "BMXTrickRef-EASY-TAILWHIP.txt");
        // This copy's marker differs from 110906, so it must be reported obsolete and replaced.
        File.WriteAllText(copy, "100000\tTIMED\tBEACH\t000000\t000003\t0\t1\t0\n");
        h.Do("tap Pause", "tap Show Tailwhip");
        Assert.Contains("Ghostrun is obsolete", h.Text);
        GhostRun reference = Harness.GM.trickReferenceGhost;
        Assert.True(reference.IsPlaying());
        // The copy is rewritten with the current marker before it plays.
        Assert.StartsWith("110906", File.ReadAllLines(copy)[0]);
        Assert.Equal(Color.black, reference.ghostSprites[0].color);
        h.Do("wait 2");
        Assert.True(Harness.GM.IsPaused());
        // The reference ghost moves while the game stays paused, so it runs apart from the paused
        // game.
        Assert.True(reference.ghostTransform.position.x > 1f);
        h.Do("wait 3");
        Assert.False(reference.IsPlaying());
        Assert.Equal("Pause Panel", Harness.Find<GuiManager>().panelManager.CurrentPanel.name);

        // A copy that cannot be read is replaced too; the new first sample starts at time 0.
        File.WriteAllText(copy, "damaged\n");
        h.Do("tap Show Tailwhip", "wait 0.5");
        Assert.True(reference.IsPlaying());
        Assert.StartsWith("0\t", File.ReadAllLines(copy)[1]);
        // After resuming and pausing again, pause must still work once the reference has played.
        h.Do("tap Resume", "wait 5", "tap Pause");
        Assert.True(Harness.GM.IsPaused());
    }

    [Fact]
    public void TheDemoPlaysFromTheTimedStartScreen()
    {
        Harness h = new Harness().Do("set GameMode TIMED", "set SelectedMap PARK", "load 5", "wait 0.1", "tap Demo", "wait 2.5");
        Assert.True(Ghost.IsPlaying());
        Assert.True(Ghost.ghostTransform.position.x > 1f);
        // The demo's ghost takes the camera and, once it ends, the timed start screen is current
        // again.
        Assert.Same(Ghost.ghostTransform, Harness.Find<CameraMan>().playerCamera.target);
        h.Do("wait 4");
        Assert.False(Ghost.IsPlaying());
        Assert.Equal("Level Screen Start Timed", Harness.Find<GuiManager>().panelManager.CurrentPanel.name);
    }

    [Fact]
    public void PlaybackModePlaysTheKeptRunAndEndsOnItsScreen()
    {
        Harness h = TimedRun();
        h.Do("set GameMode PLAYBACK", "load 5", "wait 1");
        Assert.Equal(GAME_MODE.PLAYBACK, Harness.GM.GetGameMode());
        Assert.True(Ghost.IsPlaying());
        // In playback mode the player's bike is hidden and only the kept run plays.
        Assert.False(Harness.GM.playerBMX.gameObject.active);
        h.Do("wait 9");
        Assert.Equal("Park run played", h.Last("Result"));
    }

    [Fact]
    public void GhostRecorderKeepsATrickReferenceAndPlaysItBack()
    {
        Harness h = new Harness().Do("set GameMode GHOST_RECORDER", "set SelectedMap BEACH", "set ShowExtraHelp false",
            "load 5", "wait 0.1", "press Jump", "wait 2", "release Jump", "wait 0.05", "drag Trick 40 -40", "wait 0.1", "release Trick", "wait 1.5");
        Assert.Contains("recorded a trick reference", h.Text);
        string[] lines = Lines(h, "BMXGhostRun-Latest.txt");
        // A recorded trick reference ends its header with 0, 1, 0, as the trick-reference copy
        // written in another test does.
        Assert.EndsWith("\t0\t1\t0", lines[0]);
        // Each sample line of a trick reference has 61 tab-separated fields.
        Assert.Equal(50 + 10 + 1, lines[lines.Length - 1].Split('\t').Length);
        Assert.True(Ghost.IsPlaying());
        h.Do("wait 4");
        Assert.Equal("Reference recorded", h.Last("Result"));
    }

    [Fact]
    public void BothEulerFormsOfAWheelAngleReadAlike()
    {
        new Harness().Do("load 5");
        // The method is private, so it is reached through reflection.
        MethodInfo read = typeof(GhostRun).GetMethod("GetConsistentWheelRotX", BindingFlags.NonPublic | BindingFlags.Instance);
        GhostRun g = Harness.Find<GhostRun>();
        // (80, 180, 180) and (100, 0, 0) are the same rotation in two Euler forms, and both must
        // read as 100 degrees to three decimal places.
        Assert.Equal(100f, (float)read.Invoke(g, new object[] { new Vector3(80f, 180f, 180f) }), 3);
        Assert.Equal(100f, (float)read.Invoke(g, new object[] { new Vector3(100f, 0f, 0f) }), 3);
        Assert.Equal(100f, (float)read.Invoke(g, new object[] { Quaternion.Euler(100f, 0f, 0f).eulerAngles }), 3);
    }
}
