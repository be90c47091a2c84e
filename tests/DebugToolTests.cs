/*
 * Each test attaches a debug component to a loaded game and compares the lines it prints with
 * counts worked out independently. Game loads scene 5 in TIMED mode with the extra help turned
 * off. Count totals objects of one type that match a predicate, either among scene objects only or
 * also among loaded assets such as prefabs. The tests cover the pixel-perfect counts, the wrong
 * GUI camera report, the mode and map randomizer, the object killer, and the delayed enabling of a
 * GUI camera.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class DebugToolTests
{
    static Harness Game()
    {
        return new Harness().Do("set GameMode TIMED", "set ShowExtraHelp false", "load 5", "wait 0.1");
    }

    static int Count<T>(bool includingAssets, System.Func<T, bool> which) where T : Object
    {
        // FindObjectsOfTypeIncludingAssets also returns prefabs and other loaded assets, so its
        // counts exceed the scene-only ones whenever a prefab holds the type.
        Object[] found = includingAssets ? Object.FindObjectsOfTypeIncludingAssets(typeof(T)) : Object.FindObjectsOfType(typeof(T));
        // Both find calls return Object[], so the elements are cast before the predicate can read
        // their fields.
        return found.Cast<T>().Count(which);
    }

    [Fact]
    public void PixelPerfectCountsCoverTheSceneAndThenThePrefabsToo()
    {
        // The "add" command attaches the tool, and the 0.1 s wait lets it run and print before the
        // counts are compared.
        Harness h = Game().Do("add DbgFindPixelPerfectObjects", "wait 0.1");
        int on = Count<SpriteRoot>(false, s => s.pixelPerfect), off = Count<SpriteRoot>(false, s => !s.pixelPerfect);
        Assert.True(on > 0 && off > 0);
        Assert.Contains(string.Format("error: Found {0} SpriteRoots with PixelPerfect, and {1} without.", on, off), h.Text);
        int allOn = Count<SpriteRoot>(true, s => s.pixelPerfect), allOff = Count<SpriteRoot>(true, s => !s.pixelPerfect);
        // Strictly greater in both columns shows that the second report really counted prefabs,
        // with and without the flag.
        Assert.True(allOn > on && allOff > off);
        Assert.Contains(string.Format("error: Found {0} SpriteRoots incl Prefabs with PixelPerfect, and {1} without.", allOn, allOff), h.Text);
        Assert.Contains(string.Format("error: Found {0} SpriteText with PixelPerfect, and {1} without.",
            Count<SpriteText>(false, s => s.pixelPerfect), Count<SpriteText>(false, s => !s.pixelPerfect)), h.Text);
    }

    [Fact]
    public void WrongGuiCameraRefsAreCountedAgainstTheCorrectCamera()
    {
        Harness h = Game();
        // The camera of the first UIButton under the panel manager is taken as the correct GUI
        // camera.
        Camera gui = Harness.Find<GuiManager>().panelManager.GetComponentsInChildren<UIButton>()[0].renderCamera;
        // The tool is built in code so that correctCamera is set before it first runs during the
        // wait below.
        DbgFindWrongGUICameraRefs tool = new GameObject("tool").AddComponent<DbgFindWrongGUICameraRefs>();
        tool.correctCamera = gui;
        h.Do("wait 0.1");
        int wrong = Count<SpriteText>(false, s => s.renderCamera != gui);
        int ok = Count<SpriteText>(false, s => s.renderCamera == gui);
        // Both counts must be non-zero so the message proves the tool tells the two kinds apart.
        Assert.True(ok > 0 && wrong > 0);
        Assert.Contains(string.Format("error: Found {0} SpriteText with incorrect camera, and {1} ok.", wrong, ok), h.Text);
    }

    [Fact]
    public void TheRandomizerDrawsOnlyTheModesAndMapsItKnowsOrTheOverride()
    {
        Harness h = new Harness().Do("load 1");
        // A fixed seed makes the 30 draws repeat the same way on every run.
        Random.seed = 7;
        for (int i = 0; i < 30; i++)
        {
            // A new randomizer is added on each pass; the 0.04 s wait lets it pick a mode and a
            // map before the checks.
            h.Do("add DbgGameModeRandomizer", "wait 0.04");
            Assert.Contains(GlobalGameOptions.GetGameMode(), new[] { GAME_MODE.STORY, GAME_MODE.FREERIDE, GAME_MODE.TIMED, GAME_MODE.COMPETITION });
            Assert.NotEqual(MAP_ID.NONE, GlobalGameOptions.GetSelectedMapId());
        }
        Assert.Contains("warning: DbgGameModeRandomizer is on", h.Text);
        DbgGameModeRandomizer tool = new GameObject("tool").AddComponent<DbgGameModeRandomizer>();
        tool.doMode = false;
        // PLAYBACK is not among the four modes drawn at random, so seeing it proves that the
        // override is used when doMode is false.
        tool.overrideMode = GAME_MODE.PLAYBACK;
        h.Do("wait 0.04");
        Assert.Equal(GAME_MODE.PLAYBACK, GlobalGameOptions.GetGameMode());
    }

    [Fact]
    public void TheObjectKillerRemovesTheListedObjectsOnceAndTheRunGoesOn()
    {
        // The killer acts only when its entry is clicked, after the timed game has loaded.
        Harness h = new Harness().Do("set GameMode TIMED", "load 5", "wait 0.1", "add DbgObjectKiller", "click Object Killer", "wait 0.1");
        // Any transform serves here, because a Find path that starts with "/" searches from the
        // root of the hierarchy.
        Transform any = Harness.Find<CameraMan>().transform;
        Assert.Null(any.Find("/GameMasterX/GameMasterStory"));
        Assert.Null(any.Find("/Trick Reference GhostRun"));
        Assert.Null(any.Find("/GUI - Mutex Panels/GUIPanelManager/Challenge Start"));
        Assert.Null(any.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Easy Buttons Panel"));
        Assert.NotNull(any.Find("/GameMasterX/GameMasterTimed"));
        // The killer disables itself once it has acted, so it removes the objects only once.
        Assert.False(Harness.Find<DbgObjectKiller>().enabled);
        // The run must still count down, start and let the bike pick up speed with those panels
        // and objects gone.
        h.Do("tap Continue", "wait 3.2", "press Jump", "wait 1");
        Assert.True(Harness.GM.IsGameOn());
        Assert.True(Harness.GM.playerBMX.GetSpeed() > 5f);
        Assert.DoesNotContain("exception", h.Text);
    }

    [Fact]
    public void AGuiCameraDrawsNothingUntilItsSecondLateUpdate()
    {
        new Harness().Do("load 5");
        Camera gui = Harness.Find<GuiCameraEnabler>().camera;
        // No wait follows the load, so the culling mask is read before any frame has updated the
        // camera.
        Assert.Equal(0, gui.cullingMask);
        Engine.Frame();
        Assert.Equal(0, gui.cullingMask);
        Engine.Frame();
        // On the second frame the mask becomes -1, every layer, and the enabler disables itself.
        Assert.Equal(-1, gui.cullingMask);
        Assert.False(gui.GetComponent<GuiCameraEnabler>().enabled);
    }
}
