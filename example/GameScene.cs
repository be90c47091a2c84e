/*
 * Builds the game scene (5) in code: managers, cameras, the player's bike, the crash pieces, the
 * GUI, six control schemes, two ghost runs and six game-mode masters. BuildGame has to create
 * things in this order because later steps read what earlier ones made. The schemes are stored on
 * GuiManager before BuildGhostRun copies them, and both ghost runs exist before the local Mode
 * function hands them to every GameMaster. BuildBike is shared by the player and both ghosts, so
 * every bike has the same layout, and BuildGhostRun pairs each ghost part with the player's
 * matching part.
 */
using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>A bike's objects: the player's and each ghost's.</summary>
    class BikeParts
    {
        /// <summary>
        /// The bike's top object. The wheels and rider are its children; sub is a child too and
        /// holds the sprite object.
        /// </summary>
        public GameObject root;
        /// <summary>
        /// The wheels sit 0.55 either side of the root at height 0.35, and the rider sits 1.4 above
        /// it.
        /// </summary>
        public Transform sub, wheelF, wheelR, rider;
        public Renderer wheelRendererF, wheelRendererR;
        /// <summary>
        /// sprite and packed sit on the same object under sub, next to the SuperSprite.
        /// </summary>
        public BikeSprite sprite;
        public PackedSprite packed;
    }

    /// <summary>A bike with a SuperSprite of one blank anim per BIKE_SPRITE_ANIM, at 15 frames a second.</summary>
    static BikeParts BuildBike(string name, bool active)
    {
        // The root has no parent and starts at the origin. Every call in this file passes true for
        // active, the ghosts included.
        BikeParts b = new BikeParts { root = Obj(name, null, 0f, 0f, active) };
        b.sub = Obj("Sub", b.root.transform).transform;
        GameObject spriteGo = Obj(name + " Sprite", b.sub);
        b.packed = spriteGo.AddComponent<PackedSprite>();
        SuperSprite super = spriteGo.AddComponent<SuperSprite>();
        // The anims array has one slot per enum value.
        Array anims = Enum.GetValues(typeof(BIKE_SPRITE_ANIM));
        super.anims = new SuperSpriteAnim[anims.Length];
        foreach (BIKE_SPRITE_ANIM a in anims)
        {
            string n = a.ToString();
            // The first matching test wins: IDLE gets 15 frames, names ending in MIDDLE get 6,
            // COMPRESS and JUMP get 3, names starting with FLIP get 4, and everything else gets 5.
            // A name that both starts with FLIP and ends with MIDDLE gets 6, because the MIDDLE
            // test comes first.
            int frames = a == BIKE_SPRITE_ANIM.IDLE ? 15 : n.EndsWith("MIDDLE") ? 6 : a == BIKE_SPRITE_ANIM.COMPRESS || a == BIKE_SPRITE_ANIM.JUMP ? 3 : n.StartsWith("FLIP") ? 4 : 5;
            // Each anim goes in the slot of its enum value, so the values must run from 0 to count
            // minus 1 or this index falls outside the array. Every anim draws through the same
            // PackedSprite.
            super.anims[(int)a] = new SuperSpriteAnim { name = n, index = (int)a, frames = frames, CurrentSprite = b.packed };
        }
        // BikeSprite is added only after the SuperSprite's anims are filled in, and then it is
        // pointed at that SuperSprite.
        b.sprite = spriteGo.AddComponent<BikeSprite>();
        b.sprite.superSprite = super;
        // The two wheels mirror each other, 1.1 units apart.
        b.wheelF = Obj("Wheel F", b.root.transform, 0.55f, 0.35f).transform;
        b.wheelR = Obj("Wheel R", b.root.transform, -0.55f, 0.35f).transform;
        // These renderers are not stored on the bike's scripts here; BuildGame passes them to
        // BikeAnim and BuildGhostRun passes them to GhostRun.
        b.wheelRendererF = b.wheelF.gameObject.AddComponent<Renderer>();
        b.wheelRendererR = b.wheelR.gameObject.AddComponent<Renderer>();
        b.rider = Obj("Rider", b.root.transform, 0f, 1.4f).transform;
        return b;
    }

    /// <summary>
    /// A crash piece: inactive, with a Rigidbody and a PackedSprite, parented under the DeadPlayer.
    /// </summary>
    static GameObject DeadPiece(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, 0f, 0f, false);
        go.AddComponent<Rigidbody>();
        go.AddComponent<PackedSprite>();
        return go;
    }

    static void BuildGame()
    {
        // The managers sit at the scene root with no parent. specialFX and particles are kept in
        // locals for wiring further down.
        Add<UIManager>("UIManager", null);
        Add<UniversalSpriteAtlasLoader>("UniversalSpriteAtlasLoader", null);
        Add<UniversalSpriteTextSizer>("UniversalSpriteTextSizer", null);
        Add<Scoreboard>("Scoreboard", null);
        SpecialFX specialFX = Add<SpecialFX>("SpecialFX", null);
        Add<SoundFXManager>("SoundFXManager", null);
        ParticleManager particles = Add<ParticleManager>("ParticleManager", null);
        // Both particle systems are children of the ParticleManager's object.
        particles.collectedPieceParticles = Add<ParticleSystem>("Collected Piece Particles", particles.transform);
        particles.crashDustParticles = Add<ParticleSystem>("Crash Dust Particles", particles.transform);
        Add<PropManager>("PropManager", null);

        // Cameras: the player camera follows the rider; the trick reference has its own.
        Camera playerCam = MakeCamera("Main Camera", 0f, "MainCamera");
        // Each of the two world cameras gets a Camera2D. The player's Camera2D goes to CameraMan,
        // BikeTrick and the player's ghost run; the trick one goes only to the trick reference
        // run.
        Camera2D playerCamera = playerCam.gameObject.AddComponent<Camera2D>();
        Camera trickCam = MakeCamera("Trick Reference Camera", 0f);
        Camera2D trickCamera = trickCam.gameObject.AddComponent<Camera2D>();
        CameraMan cameraMan = Add<CameraMan>("CameraMan", null);
        cameraMan.playerCamera = playerCamera;
        // mainCameras holds both world cameras, with the player's first.
        cameraMan.mainCameras = new[] { playerCamera, trickCamera };

        // The player's bike.
        BikeParts player = BuildBike("Player BMX", true);
        // Gravity is turned off on the body.
        Rigidbody body = player.root.AddComponent<Rigidbody>();
        body.useGravity = false;
        // The box is centred 0.7 up and is 1.4 tall, so it spans y 0 to 1.4 from the root, up to
        // the rider's height.
        BoxCollider bodyCollider = player.root.AddComponent<BoxCollider>();
        bodyCollider.size = new Vector3(1.6f, 1.4f, 1f);
        bodyCollider.center = new Vector3(0f, 0.7f, 0f);
        // Bicycle, BikeAnim and BikeTrick share the root and are linked to one another by the
        // assignments below.
        Bicycle bicycle = player.root.AddComponent<Bicycle>();
        BikeAnim bikeAnim = player.root.AddComponent<BikeAnim>();
        BikeTrick bikeTrick = player.root.AddComponent<BikeTrick>();
        bicycle.wheelTransformF = player.wheelF;
        bicycle.wheelTransformR = player.wheelR;
        bicycle.subGO = player.sub;
        bicycle.bikeAnim = bikeAnim;
        bicycle.bikeTrick = bikeTrick;
        bicycle.specialFX = specialFX;
        // Only the player's PackedSprite is listed here.
        bicycle.sprites = new SpriteRoot[] { player.packed };
        bikeAnim.bicycle = bicycle;
        bikeAnim.bikeTrick = bikeTrick;
        bikeAnim.bikeSprite = player.sprite;
        bikeAnim.wheelRendererF = player.wheelRendererF;
        bikeAnim.wheelRendererR = player.wheelRendererR;
        bikeTrick.playerCamera = playerCamera;

        // DeadPlayer is at the scene root. The same instance goes to both ghost runs and to every
        // GameMaster.
        DeadPlayer dead = Add<DeadPlayer>("Dead Player", null);
        dead.head = DeadPiece("Head", dead.transform);
        dead.wheelF = DeadPiece("Wheel F", dead.transform);
        dead.wheelR = DeadPiece("Wheel R", dead.transform);

        // The GUI: panels that come in one at a time, the HUD, and each control scheme on its GUI camera.
        Camera guiCam = MakeCamera("GUI Camera", -1000f);
        // The GUI camera sits at x -1000, and the six scheme cameras sit at x 1000 to 6000. Their
        // panels are children placed at local 0, so each camera's buttons lie on its own stretch
        // of x.
        guiCam.gameObject.AddComponent<GuiCameraEnabler>();
        GuiManager gui = Add<GuiManager>("GUI - Mutex Panels", null);
        UIPanelManager panels = Add<UIPanelManager>("GUIPanelManager", gui.transform);
        gui.panelManager = panels;
        // BuildPanels reads gui.referenceTricks as the GuiManager holds it straight after
        // AddComponent, because nothing before this line assigns it. Its length sets how many Show
        // buttons the pause panel gets, and a null array throws there.
        BuildPanels(panels.transform, guiCam, gui.referenceTricks);
        gui.hud = Obj("HUD", gui.transform).transform;
        // The HUD texts render pixel-perfect on the GUI camera and start visible.
        foreach (string t in new[] { "Lives", "Score", "Best Combo", "Balance" }) Text(t, gui.hud, guiCam, true);
        // The three indicators and the Retry button are created hidden.
        foreach (string t in new[] { "PowerUp Indicator", "Bullet Time Indicator", "Turbo Indicator" }) Text(t, gui.hud, guiCam, true).gameObject.active = false;
        Button("Retry", gui.hud, guiCam, 0f, 2f).gameObject.active = false;
        // The cut-scene controls panel goes under the same UIPanelManager as the screens from
        // BuildPanels.
        BuildCutSceneManager(panels, guiCam);
        // The announcements stand in the world beside the rider, drawn by the player camera.
        Announcer announcer = Add<Announcer>("Announcer", null);
        // These texts are rendered by the player camera, not the GUI camera.
        foreach (string t in new[] { "Popup", "Countdown", "Time Remaining", "Combo", "Trick", "Combo Score", "Last Combo", "Last Trick",
                                     "Last Combo Score", "Challenge Combo", "CheckPoint Instruction", "CheckPoint Collected", "Powerup",
                                     "Simulation Input", "Replay" })
            Text(t, announcer.transform, playerCam, true);

        // Scheme turns each button name into a field name, for example "Brake" becomes brakeButton
        // and "Slide Pad" becomes pbfButton, so each type needs those public fields. Both stick
        // schemes use PlayerInputStick.
        gui.playerInputStandard = Scheme<PlayerInputStandard>("Standard", 1000f, bicycle, "Brake", "Flip", "Pedal", "Jump");
        gui.playerInputSimplified = Scheme<PlayerInputSimplified>("Simplified", 2000f, bicycle, "Brake", "Flip", "Jump");
        gui.playerInputStandardSliding = Scheme<PlayerInputStandardSliding>("Standard Sliding", 3000f, bicycle, "Slide Pad", "Jump");
        gui.playerInputSimplifiedSliding = Scheme<PlayerInputSimplifiedSliding>("Simplified Sliding", 4000f, bicycle, "Slide Pad");
        gui.playerInputStandardStick = Scheme<PlayerInputStick>("Standard Stick", 5000f, bicycle, "Brake", "Flip", "Pedal", "Jump", "Stick");
        gui.playerInputSimplifiedStick = Scheme<PlayerInputStick>("Simplified Stick", 6000f, bicycle, "Brake", "Flip", "Jump", "Stick");

        // The ghost runs: the player's ghost, and the trick reference with its own ghost and camera.
        GhostRun ghostRun = BuildGhostRun("GhostRun", "Ghost BMX", player, bicycle, gui, playerCamera, specialFX, dead);
        // The player's ghost is drawn half transparent.
        ghostRun.ghostColor = new Color(1f, 1f, 1f, 0.5f);
        // The trick reference has its own ghost bike, drawn by the trick camera.
        GhostRun trickReference = BuildGhostRun("Trick Reference GhostRun", "Trick Reference GhostBMX", player, bicycle, gui, trickCamera, specialFX, dead);
        trickReference.disableCameraOnFinish = true;

        // The game modes.
        GameMasterX x = Add<GameMasterX>("GameMasterX", null);
        // This local function creates a child of GameMasterX named after the type, adds that type
        // and casts it to GameMaster, which fails for a type that is not a GameMaster. It gives
        // every mode the same shared references. The boundary spans x -20 to 380 and y -10 to 50.
        GameMaster Mode(Type type, GAME_MODE mode)
        {
            GameMaster gm = (GameMaster)Obj(type.Name, x.transform).AddComponent(type);
            gm.gameMode = mode;
            gm.ghostRun = ghostRun;
            gm.trickReferenceGhost = trickReference;
            gm.boundary = new Rect(-20f, -10f, 400f, 60f);
            gm.playerBMX = bicycle;
            gm.rider = player.rider;
            gm.bikeTrick = bikeTrick;
            gm.deadPlayer = dead;
            return gm;
        }
        // Each result is cast back to its concrete type for GameMasterX's typed fields.
        x.competitionMode = (GameMasterCompetition)Mode(typeof(GameMasterCompetition), GAME_MODE.COMPETITION);
        x.freerideMode = (GameMasterFreeride)Mode(typeof(GameMasterFreeride), GAME_MODE.FREERIDE);
        x.ghostRecorderMode = (GameMasterGhostRecorder)Mode(typeof(GameMasterGhostRecorder), GAME_MODE.GHOST_RECORDER);
        x.playbackMode = (GameMasterPlayback)Mode(typeof(GameMasterPlayback), GAME_MODE.PLAYBACK);
        x.storyMode = (GameMasterStory)Mode(typeof(GameMasterStory), GAME_MODE.STORY);
        x.timedMode = (GameMasterTimed)Mode(typeof(GameMasterTimed), GAME_MODE.TIMED);
    }

    /// <summary>
    /// Builds a GhostRun at the scene root along with a new ghost bike from BuildBike. The
    /// player-side fields come from the player's parts and the ghost-side fields from the new bike,
    /// so the two sets line up part for part.
    /// </summary>
    static GhostRun BuildGhostRun(string name, string ghostName, BikeParts player, Bicycle bicycle, GuiManager gui, Camera2D camera, SpecialFX fx, DeadPlayer dead)
    {
        GhostRun g = Add<GhostRun>(name, null);
        BikeParts ghost = BuildBike(ghostName, true);
        g.guiManager = gui;
        g.myCamera = camera;
        g.specialFX = fx;
        g.playerTransform = player.root.transform;
        // This finds the Rigidbody only because BuildGame adds it to the player's root before
        // calling this; otherwise it gets null.
        g.playerRigidbody = player.root.GetComponent<Rigidbody>();
        g.playerBMX = bicycle;
        // bikeAnim and bikeTrick are read from the Bicycle, so they must already be assigned, as
        // BuildGame does.
        g.playerBikeAnim = bicycle.bikeAnim;
        g.playerSubGO = player.sub;
        g.playerSprite = player.sprite;
        g.bikeTrick = bicycle.bikeTrick;
        g.playerWheelTransformF = player.wheelF;
        g.playerWheelTransformR = player.wheelR;
        g.playerWheelRendererF = player.wheelRendererF;
        g.playerWheelRendererR = player.wheelRendererR;
        g.ghost = ghost.root;
        g.ghostTransform = ghost.root.transform;
        // The ghost's root gets a Camera2DHelper, stored as its velocity source.
        g.ghostVelocity = ghost.root.AddComponent<Camera2DHelper>();
        g.ghostSubGO = ghost.sub;
        g.ghostRider = ghost.rider;
        g.ghostSprite = ghost.sprite;
        g.ghostWheelTransformF = ghost.wheelF;
        g.ghostWheelTransformR = ghost.wheelR;
        g.ghostWheelRendererF = ghost.wheelRendererF;
        g.ghostWheelRendererR = ghost.wheelRendererR;
        g.deadPlayer = dead;
        // These copy whatever the GuiManager holds now, so they are null if the schemes have not
        // been built yet.
        g.playerInputStandard = gui.playerInputStandard;
        g.playerInputSimplified = gui.playerInputSimplified;
        g.playerInputStandardSliding = gui.playerInputStandardSliding;
        g.playerInputSimplifiedSliding = gui.playerInputSimplifiedSliding;
        g.playerInputStandardStick = gui.playerInputStandardStick;
        g.playerInputSimplifiedStick = gui.playerInputSimplifiedStick;
        return g;
    }

    /// <summary>
    /// A control scheme on its own GUI camera (10 world units tall on 480 x 320 pixels: 32 pixels a unit), with
    /// its hidden panel: the grind and trick buttons with their arrows and direction marks, a pause button, and
    /// the scheme's own buttons, each set on the field of the same name.
    /// </summary>
    static T Scheme<T>(string name, float x, Bicycle bicycle, params string[] buttons) where T : PlayerInputBase1
    {
        // Each scheme's camera sits at its own x, and the input component goes on that camera's
        // object.
        Camera cam = MakeCamera("GUI Camera " + name, x);
        cam.gameObject.AddComponent<GuiCameraEnabler>();
        T input = cam.gameObject.AddComponent<T>();
        input.bicycle = bicycle;
        // The control panel is a child of the camera and starts inactive.
        input.controlPanel = Add<UIPanel>("Controls " + name, cam.transform, 0f, 0f, false);
        Transform panel = input.controlPanel.transform;
        // The grind and trick buttons sit at (4, -3) and (6.5, -3), and every scheme has both.
        input.grindButton = Button("Grind", panel, cam, 4f, -3f);
        input.trickButton = Button("Trick", panel, cam, 6.5f, -3f);
        // Mark makes a PackedSprite under the given button, rendered by this scheme's camera.
        SpriteBase Mark(string n, UIButton on) { return Sprite<PackedSprite>(n, on.transform, cam); }
        input.grindPressedSprite = Mark("Grind Pressed", input.grindButton);
        input.grindUnlockedUpSprite = Mark("Grind Up", input.grindButton);
        input.grindUnlockedDownSprite = Mark("Grind Down", input.grindButton);
        input.grindUnlockedLeftSprite = Mark("Grind Left", input.grindButton);
        input.grindUnlockedRightSprite = Mark("Grind Right", input.grindButton);
        input.trickPressedSprite = Mark("Trick Pressed", input.trickButton);
        input.trickUnlockedUpSprite = Mark("Trick Up", input.trickButton);
        input.trickUnlockedUpLeftSprite = Mark("Trick Up Left", input.trickButton);
        input.trickUnlockedUpRightSprite = Mark("Trick Up Right", input.trickButton);
        input.trickUnlockedDownSprite = Mark("Trick Down", input.trickButton);
        input.trickUnlockedDownLeftSprite = Mark("Trick Down Left", input.trickButton);
        input.trickUnlockedDownRightSprite = Mark("Trick Down Right", input.trickButton);
        input.trickUnlockedLeftSprite = Mark("Trick Left", input.trickButton);
        input.trickUnlockedRightSprite = Mark("Trick Right", input.trickButton);
        // The pause button is created but not stored on the input.
        Button("Pause", panel, cam, 6.5f, 4f);
        for (int i = 0; i < buttons.Length; i++)
        {
            // The scheme's own buttons sit at y -3, starting at x -6.5 and stepping 2.5. With four
            // buttons they land at -6.5, -4, -1.5 and 1; a fifth lands at 3.5.
            UIButton b = Button(buttons[i], panel, cam, -6.5f + 2.5f * i, -3f);
            // The field name is the button name with its first letter lowered, spaces removed and
            // "Button" added: "Slide Pad" becomes slidePadButton, and the next line renames that
            // to pbfButton.
            string field = char.ToLowerInvariant(buttons[i][0]) + buttons[i].Substring(1).Replace(" ", "") + "Button";
            if (field == "slidePadButton") field = "pbfButton";
            // GetField looks only at public instance fields. If T lacks the field, it returns null
            // and this line throws.
            typeof(T).GetField(field).SetValue(input, b);
        }
        // Only types with a pbfButton field get the four pad sprites, placed under that button.
        // The button is read back from the field, so such a type needs "Slide Pad" in its list.
        if (typeof(T).GetField("pbfButton") != null)
            foreach (string look in new[] { "None", "Left", "Right", "Center" })
                typeof(T).GetField("pbfPressed" + look + "Sprite").SetValue(input, Mark("Pad " + look, (UIButton)typeof(T).GetField("pbfButton").GetValue(input)));
        // This deactivates the panel and every button and sprite under it, all of which Add
        // created active.
        input.controlPanel.gameObject.SetActiveRecursively(false);
        return input;
    }

    /// <summary>The screens GuiManager brings in, under "GUI - Mutex Panels/GUIPanelManager".</summary>
    static void BuildPanels(Transform panels, Camera cam, BIKE_TRICK[] referenceTricks)
    {
        // One shared empty list serves panels that have no texts.
        string[] none = new string[0];
        // Panel takes the text names first, then the button names. Each name becomes an object
        // name under the panel.
        Panel("Level Screen Start Story", panels, cam, new[] { "Title", "Objectives", "Count" }, "Continue");
        Panel("Level Screen End Story", panels, cam, new[] { "Objectives", "Count", "Result" }, "Restart", "Menu", "Ending");
        Panel("Level Screen Start Timed", panels, cam, new[] { "Title", "Ghost" }, "Continue", "Demo");
        Panel("Level Screen End Timed", panels, cam, new[] { "Score", "Scores" }, "Restart", "Menu", "Replay");
        Panel("Level Screen Start Freeride", panels, cam, new[] { "Title" }, "Continue");
        Panel("Level Screen End Freeride", panels, cam, new[] { "Score", "Best Combo" }, "Restart", "Menu");
        Panel("Level Screen Start Comp", panels, cam, new[] { "Title", "Runs" }, "Continue");
        Panel("Level Screen End Competition Run", panels, cam, new[] { "Run", "Score" }, "Next Run");
        Panel("Level Screen End Competition Podium", panels, cam, new[] { "Scores", "Result" }, "Restart", "Menu");
        Panel("Level Screen End Playback", panels, cam, new[] { "Result" }, "Restart", "Menu");
        Panel("Challenge Start", panels, cam, new[] { "Topic", "Text" }, "Accept", "Decline", "Show Me");
        // This makes six reference panels, one for each difficulty and control type, each with a
        // single Got It button.
        foreach (string difficulty in new[] { "Easy", "Hard" })
            foreach (string type in new[] { "Buttons", "Sliding", "Stick" })
                Panel("Controls Reference " + difficulty + " " + type + " Panel", panels, cam, none, "Got It");
        // Three fixed buttons plus one per reference trick. With two tricks there are five, and
        // the last sits at x 4.
        string[] pauseButtons = new string[3 + referenceTricks.Length];
        pauseButtons[0] = "Resume"; pauseButtons[1] = "Restart"; pauseButtons[2] = "Menu";
        for (int i = 0; i < referenceTricks.Length; i++)
            pauseButtons[3 + i] = "Show " + BikeTrick.GetTrickString(referenceTricks[i], 0f, BIKE_TRICK_STRING_STYLE.LONG);
        Panel("Pause Panel", panels, cam, new[] { "Text" }, pauseButtons);
        Panel("New Achievements", panels, cam, new[] { "List" }, "OK");
        Panel("Ghost Run Controls", panels, cam, new[] { "Progress" }, "Rewind", "Jump Back", "Jump Forward", "Speed Back", "Speed Forward");
        Panel("Mini Ghost Run Controls", panels, cam, none, "Rewind", "Speed Forward");
        Panel("Loading Panel", panels, cam, none);
        Panel("Mini Loading Panel", panels, cam, none);
    }
}
