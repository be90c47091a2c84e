/*
 * Each test drives the program only through Harness commands ("set", "load", "tap", "wait") and
 * then reads back what was printed, through Last and Text, or inspects scene objects found with
 * Harness.Find. Preload picks the BEACH map, applies the caller's options and then loads scene 3,
 * so every test starts inside the preloader with its first frame already run. The tests cover
 * paging a cut-scene group forwards and back, the hand-off to scene 5 and its in-game cut scene,
 * the one-shot ending, the loading screen in other modes, skipping, and the timing of the particle
 * effects.
 */
using UnityEngine;
using Xunit;

public class CutSceneTests
{
    static Harness Preload(params string[] options)
    {
        // The options run after the map is chosen and before the load, so they are already in
        // effect when scene 3 starts and can override the map.
        Harness h = new Harness().Do("set SelectedMap BEACH").Do(options);
        return h.Do("load 3", "wait 0.1");
    }

    [Fact]
    public void ThePreloaderPlaysTheMapsGroupPageByPageThenTheGameAndItsInGameCutScene()
    {
        Harness h = Preload("set GameMode STORY");
        Assert.Equal("1/4", h.Last("Page Count"));
        Assert.Equal("Beach: the story goes on.", h.Last("Dialogue"));
        h.Do("tap Step Forward", "tap Step Forward");
        Assert.Equal("3/4", h.Last("Page Count"));
        // Last returns whatever sits between the quotes, so an empty string here means page 3 set
        // its Dialogue text to empty, not that nothing was printed.
        Assert.Equal("", h.Last("Dialogue"));
        h.Do("tap Step Back");
        Assert.Equal("2/4", h.Last("Page Count"));
        Assert.Equal("A rider arrives.", h.Last("Dialogue"));
        h.Do("tap Step Forward", "tap Step Forward");
        Assert.Equal("4/4", h.Last("Page Count"));
        // Reaching the last page leaves the preloader scene loaded; the game scene only follows
        // one step past 4/4.
        Assert.Equal(3, Engine.LoadedLevel);

        h.Do("tap Step Forward", "wait 0.2");
        Assert.Equal(5, Engine.LoadedLevel);
        Assert.Equal("Welcome to the Beach, rider.", h.Last("Dialogue"));
        Assert.Equal("1/2", h.Last("Page Count"));
        // active is the legacy GameObject flag, read here to show that the in-game cut scene turns
        // on its optional speaker head.
        Assert.True(Harness.Find<CutSceneManager>().optionalDialogueHeadNinja.gameObject.active);
        h.Do("tap Step Forward", "tap Step Forward", "wait 0.1");
        Assert.Equal("Beach Story", h.Last("Title"));
    }

    [Fact]
    public void TheEndingPlaysOnceWithFireworksThenTheMenuLoads()
    {
        Harness h = Preload("set GameMode STORY", "set ShowEndingSequence true");
        Assert.Equal("Ending: the story goes on.", h.Last("Dialogue"));
        // The flag is already cleared while the ending is still showing, which is why the reload
        // of scene 3 further down shows the Beach group again rather than the ending.
        Assert.False(GlobalGameOptions.GetShowEndingSequence());
        h.Do("tap Step Forward", "tap Step Forward", "tap Step Forward", "wait 0.1");
        CutSceneParticles particles = Harness.Find<CutSceneParticles>();
        Assert.True(particles.fireworks.emitCount > 0);
        Assert.True(particles.confetti.emitCount > 0);
        h.Do("tap Step Forward", "wait 0.1");
        Assert.Equal(1, Engine.LoadedLevel);

        h.Do("load 3", "wait 0.1");
        Assert.Equal("Beach: the story goes on.", h.Last("Dialogue"));
    }

    [Fact]
    public void OtherModesGetALoadingScreenThenTheGame()
    {
        Harness h = Preload("set GameMode TIMED");
        // The regex accepts any of the three loading-screen panel names, so the test does not
        // depend on which one is chosen.
        Assert.Matches("panel in: Loading Screen (General 1|General 2|Local Scores)", h.Text);
        Assert.Equal(5, Engine.LoadedLevel);
        Assert.Equal("Beach Timed Run", h.Last("Title"));
    }

    [Fact]
    public void SkipUnloadsTheGroupAndFinishes()
    {
        Harness h = Preload("set GameMode STORY");
        CutSceneManager manager = Harness.Find<CutSceneManager>();
        string pageAtFinish = null;
        int finishes = 0;
        // The callback records the page shown at the moment of finishing and counts its calls, so
        // any later Step Forward or second Skip that reached it would change both values.
        manager.SetCallbackOnFinishDelegate(() => { pageAtFinish = h.Last("Page Count"); finishes++; });
        h.Do("tap Skip", "tap Step Forward", "tap Skip", "wait 0.1");
        Assert.Equal("1/4", pageAtFinish);
        Assert.Equal("1/4", h.Last("Page Count"));
        // Skipping removes the group object itself, not just its controls panel.
        Assert.Null(Harness.Find<CutSceneGroup>());
        Assert.Contains("panel out: Cut Scene Controls", h.Text);
        Assert.Equal(1, finishes);
    }

    [Fact]
    public void ParticlesEmitForHalfASecondIgnoreASecondCallAndStopOnRestart()
    {
        Harness h = Preload("set GameMode STORY");
        CutSceneParticles particles = Harness.Find<CutSceneParticles>();
        particles.FireworksFX();
        h.Do("wait 0.2");
        Vector3 first = particles.fireworks.lastPosition;
        // A second call 0.2 s into the first burst must leave the emitter where it was and must
        // not restart the half-second timer.
        particles.FireworksFX();
        h.Do("wait 0.2");
        Assert.Equal(first, particles.fireworks.lastPosition);
        // After 0.4 s in total the burst has emitted for about 0.4 s; after a further 0.5 s it is
        // capped near 0.5 s.
        Assert.InRange(particles.fireworks.emittedSeconds, 0.35f, 0.45f);
        h.Do("wait 0.5");
        Assert.InRange(particles.fireworks.emittedSeconds, 0.45f, 0.5f);

        particles.ConfettiFX();
        h.Do("wait 0.1");
        // Confetti is placed at the top centre of the main camera's viewport, on its near clip
        // plane.
        Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f, Camera.main.nearClipPlane)), particles.confetti.lastPosition);
        int emitted = particles.confetti.emitCount;
        // Restart stops an emission that is still running, so the emit count must stay where it
        // was.
        particles.Restart();
        h.Do("wait 0.2");
        Assert.Equal(emitted, particles.confetti.emitCount);
    }
}
