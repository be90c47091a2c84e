/*
 * Registers the scene builders and prefab factories with Engine, and holds the helpers every
 * builder uses. Boot must run first: it resets the engine, loads options, then registers the menu,
 * preloader and game scenes plus a map and cut-scene prefab per map. All objects come from Obj, so
 * each gets a local position at z 0 and an active flag. Panel hides its whole subtree after
 * filling it.
 */
using System;
using UnityEngine;

/// <summary>
/// The scenes and prefabs the engine would load from the game's project files, built in code with blank art:
/// 1 = the menu (not in this code: an empty scene), 3 = the preloader, 5 = the game. Boot registers them; the
/// tests call it too, so they run the scenes as the program joins them.
/// </summary>
public static partial class Scenes
{
    public static void Boot(string dataPath)
    {
        // The reset comes first, so options and registrations go into a fresh engine.
        Engine.Reset(dataPath);
        GlobalGameOptions.UpdateMemoryFromPlayerPrefs();
        Engine.RegisterScene(1, () => { });
        Engine.RegisterScene(3, BuildPreloader);
        Engine.RegisterScene(5, BuildGame);
        // Each iteration has its own id, so each lambda builds the map it was registered for.
        foreach (MAP_ID id in Enum.GetValues(typeof(MAP_ID)))
        {
            string file = Constants.GetMapFilename(id);
            // Maps with an empty filename get no prefabs.
            if (file.Length == 0) continue;
            Engine.RegisterPrefab("Maps/" + file, () => BuildMap(id));
            Engine.RegisterPrefab("CutScenes/" + file + " CutScenes", () => BuildCutScenes(Constants.GetMapTitle(id), false));
        }
        Engine.RegisterPrefab("CutScenes/Ending CutScenes", () => BuildCutScenes("Ending", true));
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the position, so x and y are relative to the parent.
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.active = active;
        return go;
    }

    static T Add<T>(string name, Transform parent, float x = 0f, float y = 0f, bool active = true) where T : Component
    {
        return Obj(name, parent, x, y, active).AddComponent<T>();
    }

    static SpriteText Text(string name, Transform parent, Camera cam, bool pixelPerfect = false)
    {
        SpriteText t = Add<SpriteText>(name, parent);
        t.renderCamera = cam;
        t.pixelPerfect = pixelPerfect;
        return t;
    }

    static UIButton Button(string name, Transform parent, Camera cam, float x = 0f, float y = 0f)
    {
        UIButton b = Add<UIButton>(name, parent, x, y);
        b.renderCamera = cam;
        // Buttons are always pixel-perfect, whereas texts default to not.
        b.pixelPerfect = true;
        return b;
    }

    static T Sprite<T>(string name, Transform parent, Camera cam, float x = 0f, float y = 0f) where T : SpriteRoot
    {
        T s = Add<T>(name, parent, x, y);
        s.renderCamera = cam;
        // Every sprite gets a Renderer; texts and buttons made here do not get one.
        s.gameObject.AddComponent<Renderer>();
        return s;
    }

    /// <summary>A panel, hidden until brought in, with its texts and buttons.</summary>
    static UIPanel Panel(string name, Transform parent, Camera cam, string[] texts, params string[] buttons)
    {
        UIPanel panel = Add<UIPanel>(name, parent, 0f, 0f, false);
        foreach (string t in texts) Text(t, panel.transform, cam);
        // Buttons sit at y -3, starting at x -4 and stepping 2: three buttons land at -4, -2 and
        // 0.
        for (int i = 0; i < buttons.Length; i++) Button(buttons[i], panel.transform, cam, -4f + 2f * i, -3f);
        // This hides the panel together with the texts and buttons just made active under it.
        panel.gameObject.SetActiveRecursively(false);
        return panel;
    }

    static Camera MakeCamera(string name, float x, string tag = "Untagged")
    {
        GameObject go = Obj(name, null, x, 0f);
        // The camera is placed 10 units behind the z 0 plane where Obj puts everything.
        go.transform.position = new Vector3(x, 0f, -10f);
        go.tag = tag;
        return go.AddComponent<Camera>();
    }

    static BoxCollider Trigger(GameObject go, float width, float height)
    {
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.size = new Vector3(width, height, 1f);
        // The box is lifted by half its height so its bottom sits at the object's origin: a height
        // of 2 spans 0 to 2.
        c.center = new Vector3(0f, height / 2f, 0f);
        return c;
    }

    // ---- the preloader (3) ----

    static void BuildPreloader()
    {
        Add<UIManager>("UIManager", null);
        Add<UniversalSpriteAtlasLoader>("UniversalSpriteAtlasLoader", null);
        Add<UniversalSpriteTextSizer>("UniversalSpriteTextSizer", null);
        Camera main = MakeCamera("Main Camera", 0f, "MainCamera");
        CutSceneParticles particles = Add<CutSceneParticles>("Cut Scene Particles", null);
        particles.fireworks = Add<ParticleSystem>("Fireworks", particles.transform);
        particles.confetti = Add<ParticleSystem>("Confetti", particles.transform);
        UIPanelManager cutScenePanels = Add<UIPanelManager>("Cut Scene Panels", null);
        BuildCutSceneManager(cutScenePanels, main);

        CutScenePlayerAndGamePreloader preloader = Add<CutScenePlayerAndGamePreloader>("Preloader", null);
        preloader.gameObject.AddComponent<UIPanelManager>();
        // This finds the CutSceneManager made by BuildCutSceneManager above, so that call must
        // come first.
        preloader.cutsceneManager = UnityEngine.Object.FindObjectOfType(typeof(CutSceneManager)) as CutSceneManager;
        preloader.loadingScreen = Obj("Loading Screen", null, 0f, 0f, false);
        Text("Loading", preloader.loadingScreen.transform, main).Text = "Loading...";
        preloader.loadingScreen.SetActiveRecursively(false);
        // Each loading screen is a hidden panel under the preloader with one Tip text.
        UIPanel Screen(string n) { UIPanel p = Panel("Loading Screen " + n, preloader.transform, main, new[] { "Tip" }); return p; }
        preloader.generalPreloadScreens = new[] { Screen("General 1"), Screen("General 2") };
        preloader.storyPreloadScreen = Screen("Story");
        preloader.competitionPreloadScreen = Screen("Competition");
        preloader.onlinescoresPreloadScreen = Screen("Online Scores");
        preloader.localscoresPreloadScreen = Screen("Local Scores");
        preloader.icadePreloadScreen = Screen("iCade");
        preloader.kamcordPreloadScreen = Screen("Kamcord");
    }

    /// <summary>The cut-scene controls panel (dialogue, page count, speakers' heads, step and skip buttons).</summary>
    static CutSceneManager BuildCutSceneManager(UIPanelManager panels, Camera cam)
    {
        CutSceneManager m = Add<CutSceneManager>("CutSceneManager", null);
        m.panelManager = panels;
        m.cutsceneControlsPanel = Panel("Cut Scene Controls", panels.transform, cam, new string[0], "Step Back", "Step Forward", "Skip");
        Transform controls = m.cutsceneControlsPanel.transform;
        // The buttons are found by the exact names just passed to Panel.
        m.stepBackwardButton = controls.Find("Step Back").GetComponent<UIButton>();
        m.stepForwardButton = controls.Find("Step Forward").GetComponent<UIButton>();
        m.skipButton = controls.Find("Skip").GetComponent<UIButton>();
        // The dialogue and page-count texts each get a TimedFadeText on the same object.
        m.dialogueText = Text("Dialogue", controls, cam).gameObject.AddComponent<TimedFadeText>();
        m.pageCountText = Text("Page Count", controls, cam).gameObject.AddComponent<TimedFadeText>();
        TimedFadeSprite Head(string n) { return Sprite<PackedSprite>("Head " + n, controls, cam).gameObject.AddComponent<TimedFadeSprite>(); }
        m.optionalDialogueHeadPlayer = Head("Player");
        m.optionalDialogueHeadNinja = Head("Ninja");
        m.optionalDialogueHeadMcgreedy = Head("Mcgreedy");
        return m;
    }
}
