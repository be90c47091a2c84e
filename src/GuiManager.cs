/*
 * Awake wires every button once, finding each by its path under panelManager, under the HUD or on
 * a scheme's control panel, and Wire quietly skips any path that finds nothing. The GameMaster
 * drives the screens through the public Show and Hide methods, and taps on them call back into it.
 * Show writes name/value text pairs into a panel before bringing it in. The live controls of the
 * current PLAYER_CONTROLS_MODE are kept apart from the simulation-mode panels used while a ghost
 * run plays. The achievements flow holds its continuation in achievementsContinue until OK is
 * tapped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's screens. Panels under "GUIPanelManager" come in one at a time; the HUD's texts, indicators and
/// retry button stand beside them; each control scheme's panel is shown on its own. Panel texts and buttons are
/// found by their object names, and each button's input delegate calls the GameMaster's public API (a tap, or a
/// press and release for the ghost-run speed buttons).
/// </summary>
public class GuiManager : MonoBehaviour
{
    /// <summary>
    /// Callback for when the achievements list is finished: run on OK, or at once when there is
    /// nothing new to show.
    /// </summary>
    public delegate void AchievementsListContinue();

    public UIPanelManager panelManager;
    public Transform hud;
    /// <summary>
    /// Any scheme may be left unset; every loop over Inputs skips null entries.
    /// </summary>
    public PlayerInputStandard playerInputStandard;
    public PlayerInputSimplified playerInputSimplified;
    public PlayerInputStandardSliding playerInputStandardSliding;
    public PlayerInputSimplifiedSliding playerInputSimplifiedSliding;
    public PlayerInputStick playerInputStandardStick;
    public PlayerInputStick playerInputSimplifiedStick;
    /// <summary>The moves the pause panel can show a reference of (every air trick and grind), each with a "Show &lt;name&gt;" button.</summary>
    public BIKE_TRICK[] referenceTricks = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(GlobalGameOptions.airTricks, GlobalGameOptions.grindTricks));

    /// <summary>
    /// Set by ShowNewAchievements, then taken and cleared by AchievementsDone.
    /// </summary>
    private AchievementsListContinue achievementsContinue;

    /// <summary>
    /// Looked up again on every access, never cached.
    /// </summary>
    static GameMaster GM { get { return GameMasterX.Instance(); } }

    /// <summary>
    /// A new array on each read, so it always holds the current field values.
    /// </summary>
    PlayerInputBase1[] Inputs
    {
        // Indexed by PLAYER_CONTROLS_MODE.
        get { return new PlayerInputBase1[] { playerInputStandard, playerInputSimplified, playerInputStandardSliding,
                                              playerInputSimplifiedSliding, playerInputStandardStick, playerInputSimplifiedStick }; }
    }

    /// <summary>
    /// Runs once. A renamed scene object leaves its button without a handler, with no error,
    /// because every lookup goes by child name.
    /// </summary>
    void Awake()
    {
        // Every start screen's Continue hides the panel and lets the GameMaster go on with
        // startup.
        Tap("Level Screen Start Story/Continue", Continue);
        Tap("Level Screen Start Timed/Continue", Continue);
        Tap("Level Screen Start Timed/Demo", PlayDemo);
        Tap("Level Screen Start Freeride/Continue", Continue);
        Tap("Level Screen Start Comp/Continue", Continue);
        // Every end screen and the pause panel share child names for Restart and Menu, so one loop
        // wires them all.
        foreach (string screen in new[] { "Level Screen End Story", "Level Screen End Timed", "Level Screen End Freeride",
                                          "Level Screen End Competition Podium", "Level Screen End Playback", "Pause Panel" })
        {
            // The panels are hidden first so the end screen is not left over the new round.
            Tap(screen + "/Restart", () => { HidePanels(); GM.Restart(); });
            Tap(screen + "/Menu", () => GM.QuitToMenu());
        }
        Tap("Level Screen End Story/Ending", () => GM.ShowEndingSequence());
        Tap("Level Screen End Timed/Replay", () => GM.ReplayGhostRun());
        Tap("Level Screen End Competition Run/Next Run", () => { HidePanels(); GM.NextRound(); });
        Tap("Challenge Start/Accept", () => { HidePanels(); GM.OnChallengeAccepted(); });
        Tap("Challenge Start/Decline", () => { HidePanels(); GM.OnChallengeDeclined(); });
        Tap("Challenge Start/Show Me", () => GM.OnChallengeShowMe());
        Tap("New Achievements/OK", AchievementsDone);
        Tap("Pause Panel/Resume", Resume);
        foreach (BIKE_TRICK trick in referenceTricks)
        {
            // Each lambda gets its own copy of the trick, so each button plays its own move.
            BIKE_TRICK t = trick;
            // The button name must match the trick's long string at time 0, giving "Pause
            // Panel/Show " followed by that string.
            Tap("Pause Panel/Show " + BikeTrick.GetTrickString(t, 0f, BIKE_TRICK_STRING_STYLE.LONG), () => ShowTrickReference(t));
        }
        // Both ghost-run panels use the same button names. The speed buttons are holds: true on
        // press, false when the press ends.
        foreach (string panel in new[] { "Ghost Run Controls", "Mini Ghost Run Controls" })
        {
            Tap(panel + "/Rewind", () => GM.ghostRun.Rewind());
            Tap(panel + "/Jump Back", () => GM.ghostRun.JumpBackward());
            Tap(panel + "/Jump Forward", () => GM.ghostRun.JumpForward());
            Hold(panel + "/Speed Back", b => GM.ghostRun.SpeedBackward(b));
            Hold(panel + "/Speed Forward", b => GM.ghostRun.SpeedForward(b));
        }
        // Only direct children of the panel manager are checked, so a reference panel nested
        // deeper gets no handler.
        foreach (Transform t in panelManager.transform)
            if (t.name.StartsWith("Controls Reference")) Tap(t.name + "/Got It", () => { HidePanels(); GM.Resume(); });
        // Retry lives on the HUD, not under the panel manager, so it is wired directly. It hides
        // itself before the retry starts.
        Wire(hud.Find("Retry"), () => { hud.Find("Retry").gameObject.active = false; GM.OnChallengeRetry(); }, null);
        // Each scheme's control panel has its own Pause button, all going to the same handler.
        foreach (PlayerInputBase1 input in Inputs)
            if (input != null) Wire(input.controlPanel.transform.Find("Pause"), Pause, null);
    }

    // ---- helpers ----

    void Tap(string path, System.Action onTap) { Wire(panelManager.transform.Find(path), onTap, null); }
    /// <summary>
    /// No tap handler here; only the press and its end are reported.
    /// </summary>
    void Hold(string path, System.Action<bool> onHold) { Wire(panelManager.transform.Find(path), null, onHold); }

    /// <summary>
    /// A null transform returns quietly, which is what lets optional buttons be absent.
    /// </summary>
    static void Wire(Transform t, System.Action onTap, System.Action<bool> onHold)
    {
        if (t == null) return;
        t.GetComponent<UIButton>().SetInputDelegate(delegate (ref POINTER_INFO ptr)
        {
            // A tap and a hold can be wired together; each check runs independently on the same
            // event.
            if (onTap != null && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) onTap();
            if (onHold != null && ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) onHold(true);
            // A quick tap sends only false, with no true before it. RELEASE_OFF also ends the
            // hold, so dragging off the button does not leave the speed stuck on.
            if (onHold != null && (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
                                   || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)) onHold(false);
        });
    }

    /// <summary>
    /// Unlike Tap and SetText, this expects the panel to exist.
    /// </summary>
    UIPanel Panel(string name) { return panelManager.transform.Find(name).GetComponent<UIPanel>(); }

    /// <summary>
    /// The pairs are child name then text. For example, Show("X", "Title", "A", "Count", "3") sets
    /// X/Title to "A" and X/Count to "3", then brings X in with the new text already set.
    /// </summary>
    void Show(string panel, params string[] textsAndValues)
    {
        // An odd trailing element is ignored. With five strings, i runs 0 and 2 and then stops at
        // 4.
        for (int i = 0; i + 1 < textsAndValues.Length; i += 2) SetText(panelManager.transform.Find(panel + "/" + textsAndValues[i]), textsAndValues[i + 1]);
        panelManager.BringIn(Panel(panel));
    }

    /// <summary>
    /// A missing child is skipped. The transform must carry a SpriteText.
    /// </summary>
    static void SetText(Transform t, string text)
    {
        if (t != null) t.GetComponent<SpriteText>().Text = text;
    }

    /// <summary>
    /// The path is relative to the panel manager; a missing object is ignored.
    /// </summary>
    void SetButtonShown(string path, bool shown)
    {
        Transform t = panelManager.transform.Find(path);
        if (t != null) t.gameObject.active = shown;
    }

    /// <summary>
    /// Turns an enum name into display words. For example, "BIG_AIR" becomes "big_air", then
    /// ["big", "air"], then "Big Air". A doubled underscore gives an empty word, which is kept
    /// as-is, so the result has two spaces.
    /// </summary>
    static string Title(string enumName)
    {
        string[] words = enumName.ToLowerInvariant().Split('_');
        for (int i = 0; i < words.Length; i++) if (words[i].Length > 0) words[i] = char.ToUpperInvariant(words[i][0]) + words[i].Substring(1);
        return string.Join(" ", words);
    }

    /// <summary>
    /// Shared by all the start screens' Continue buttons.
    /// </summary>
    void Continue() { HidePanels(); GM.ContinueStartup(); }

    /// <summary>
    /// The mode is cast to int and used as an index, so the order in Inputs must match the enum.
    /// </summary>
    PlayerInputBase1 CurrentInput() { return Inputs[(int)GM.GetPlayerControlsMode()]; }

    // ---- game flow ----

    public void Restart()
    {
        // Puts every panel, control and HUD element back to its start-of-round state.
        HidePanels();
        HideGameControls();
        hud.Find("Retry").gameObject.active = false;
        HidePowerUpTimeIndicator();
        HideBulletTimeIndicator();
        HideTurboTimeIndicator();
        SetText(hud.Find("Best Combo"), string.Empty);
        SetText(hud.Find("Balance"), string.Empty);
        // Modes that show a total start at "Score: 0"; the others show a blank score.
        if (GM.ShouldShowTotalScore()) ShowScore(0); else ShowScoreString(string.Empty);
    }

    public void HidePanels()
    {
        // Goes through the panel manager, which dismisses its current panel.
        panelManager.Dismiss();
    }

    public void ShowGameControls()
    {
        // Other schemes are dismissed even when they are in simulation mode, unlike
        // HideGameControls.
        PlayerInputBase1 current = CurrentInput();
        foreach (PlayerInputBase1 input in Inputs)
            if (input != null && input != current) input.controlPanel.Dismiss();
        // The panel is brought in only when it is hidden or is showing a simulation. It is then
        // switched back to live input. An already-live panel is left as it is.
        if (!current.controlPanel.gameObject.active || current.IsSimulationMode())
        {
            current.controlPanel.BringIn();
            current.SetSimulationMode(false);
        }
    }

    /// <summary>
    /// Simulation panels stay up, so a ghost run keeps showing its inputs.
    /// </summary>
    public void HideGameControls()
    {
        foreach (PlayerInputBase1 input in Inputs)
            if (input != null && !input.IsSimulationMode()) input.controlPanel.Dismiss();
    }

    /// <summary>The scheme's reference; where it has been removed (DbgObjectKiller), the game goes on as from its button.</summary>
    public void ShowControlsReference()
    {
        // Any difficulty other than EASY reads as "Hard". An enum name SIMPLIFIED_STICK with EASY
        // would give "Controls Reference Easy Simplified Stick Panel".
        string difficulty = GM.GetGameDifficulty() == GAME_DIFFICULTY.EASY ? "Easy" : "Hard";
        string panel = "Controls Reference " + difficulty + " " + Title(GlobalGameOptions.GetPlayerControlsType().ToString()) + " Panel";
        if (panelManager.transform.Find(panel) == null) GM.Resume();
        else Show(panel);
    }

    void Pause()
    {
        // Ignored when no game is running or the game is already paused, so a second tap does not
        // show the panel again.
        if (!GM.IsGameOn() || GM.IsPaused()) return;
        GM.SetPaused(true);
        HideGameControls();
        // The panel's Text child gets the GameMaster's pause text.
        Show("Pause Panel", "Text", GM.GetPausedMenuText());
    }

    /// <summary>
    /// Used by the pause panel's Resume button.
    /// </summary>
    void Resume()
    {
        HidePanels();
        GM.SetPaused(false);
        // Controls come back only when the GameMaster accepts input again.
        if (GM.CanAcceptPlayerInput()) ShowGameControls();
    }

    /// <summary>
    /// Plays a move's reference on the trick reference ghost (its bundled copy unpacked first where the data folder
    /// has none yet) and flashes its direction on the controls.
    /// </summary>
    void ShowTrickReference(BIKE_TRICK trick)
    {
        // The panel showing now is brought in again after the reference starts, so the player goes
        // back to it.
        UIPanel shown = panelManager.CurrentPanel;
        // It must be unpacked before playing, since play reads the unpacked copy.
        GM.trickReferenceGhost.UnpackTrickReferenceGhostRun(GM.GetGameDifficulty(), trick.ToString());
        GM.trickReferenceGhost.PlayTrickReferenceGhostRun(GM.GetGameDifficulty(), trick.ToString());
        // Grind-family moves hint the grind button; every other move hints the trick button.
        if (BikeTrick.GetTrickFamilyType(BikeTrick.GetTrickFamily(trick)) == BIKE_TRICK_TYPE.GRINDTRICK) CurrentInput().HintGrindButtonPress(trick);
        else CurrentInput().HintTrickButtonPress(trick);
        if (shown != null) panelManager.BringIn(shown);
    }

    void PlayDemo()
    {
        // Same pattern as ShowTrickReference: the panel that was showing comes back after the demo
        // starts.
        UIPanel shown = panelManager.CurrentPanel;
        GM.ghostRun.PlayDemoForLevel(GM.GetGameMode(), GM.GetGameDifficulty(), GM.GetMapId());
        if (shown != null) panelManager.BringIn(shown);
    }

    /// <summary>
    /// markSeen is passed on as GetNewAchievements' clear flag.
    /// </summary>
    public void ShowNewAchievements(AchievementsListContinue onContinue, bool markSeen)
    {
        List<string> names = new List<string>();
        foreach (ACHIEVEMENT a in Scoreboard.instance.GetNewAchievements(markSeen)) names.Add(Title(a.ToString()));
        // With nothing new, no panel appears, the continuation runs at once, and
        // achievementsContinue is left untouched.
        if (names.Count == 0)
        {
            onContinue();
            return;
        }
        achievementsContinue = onContinue;
        // One achievement per line.
        Show("New Achievements", "List", string.Join("\n", names));
    }

    void AchievementsDone()
    {
        HidePanels();
        // The field is cleared before the call, so a continuation that opens a new achievements
        // list keeps its own callback.
        AchievementsListContinue next = achievementsContinue;
        achievementsContinue = null;
        if (next != null) next();
    }

    // ---- screens ----

    public void ShowStartStoryLevelScreen(string title, string objectives, string count)
    { Show("Level Screen Start Story", "Title", title, "Objectives", objectives, "Count", count); }

    public void ShowEndStoryLevelScreen(string objectives, string count, bool survived, bool endingReady)
    {
        // The Result text depends only on survived.
        Show("Level Screen End Story", "Objectives", objectives, "Count", count, "Result", survived ? "Level Survived" : "Wiped Out");
        // Ending is shown only when endingReady is true.
        SetButtonShown("Level Screen End Story/Ending", endingReady);
    }

    public void ShowStartTimedScreen(string title)
    {
        float ghostScore = GhostRun.GetGhostRunScoreForLevel(GM.GetGameMode(), GM.GetGameDifficulty(), GM.GetMapId());
        // The ghost line appears only for a positive score and is rounded to a whole number. For
        // example, 1234.6 gives "Ghost to beat: 1235".
        Show("Level Screen Start Timed", "Title", title, "Ghost", ghostScore > 0f ? string.Format("Ghost to beat: {0:0}", ghostScore) : string.Empty);
    }

    public void ShowEndTimedLevelScreen(int[] scores, int score, bool canReplay)
    {
        string table = string.Empty;
        // For example, {900, 750} gives "1. 900\n2. 750" once the trailing newline is trimmed. An
        // empty array leaves the Scores text blank.
        for (int i = 0; i < scores.Length; i++) table += string.Format("{0}. {1}\n", i + 1, scores[i]);
        Show("Level Screen End Timed", "Score", "Score: " + score, "Scores", table.TrimEnd('\n'));
        SetButtonShown("Level Screen End Timed/Replay", canReplay);
    }

    public void ShowStartFreerideScreen(string title) { Show("Level Screen Start Freeride", "Title", title); }

    public void ShowEndFreerideScreen(int score, int bestComboScore, int bestComboLength)
    {
        Show("Level Screen End Freeride", "Score", "Score: " + score,
             "Best Combo", string.Format("Best Combo: {0} ({1} tricks)", bestComboScore, bestComboLength));
    }

    /// <summary>
    /// For example, 3 gives "3 runs, best run wins".
    /// </summary>
    public void ShowStartCompetitionScreen(string title, int runs)
    { Show("Level Screen Start Comp", "Title", title, "Runs", runs + " runs, best run wins"); }

    public void ShowEndCompetitionRunScreen(int run, int runs, int score)
    { Show("Level Screen End Competition Run", "Run", string.Format("Run {0}/{1}", run, runs), "Score", "Score: " + score); }

    public void ShowEndCompetitionPodiumScreen(int[] runScores, int bestRun)
    {
        string table = string.Empty;
        // bestRun must index into runScores. For example, {300, 500} with bestRun 1 gives "Run 1:
        // 300\nRun 2: 500 (best)" and "Best: 500".
        for (int i = 0; i < runScores.Length; i++) table += string.Format("Run {0}: {1}{2}\n", i + 1, runScores[i], i == bestRun ? " (best)" : "");
        Show("Level Screen End Competition Podium", "Scores", table.TrimEnd('\n'), "Result", "Best: " + runScores[bestRun]);
    }

    public void ShowEndPlaybackScreen(string result) { Show("Level Screen End Playback", "Result", result); }

    public void ShowChallengeStartPanel(string topic, string text, bool hasShowMe)
    {
        Show("Challenge Start", "Topic", topic, "Text", text);
        SetButtonShown("Challenge Start/Show Me", hasShowMe);
    }

    public void HideChallengeStartPanel()
    {
        // Dismisses only when this panel is the current one, so another screen is not closed by
        // mistake.
        if (panelManager.CurrentPanel == Panel("Challenge Start")) panelManager.Dismiss();
    }

    /// <summary>
    /// Activates the button and all its children; Restart and the button's own tap deactivate only
    /// the root.
    /// </summary>
    public void ShowRetryChallengeButton() { hud.Find("Retry").gameObject.SetActiveRecursively(true); }

    public void ShowLoadingPanel() { Show("Loading Panel"); }
    public void ShowMiniLoadingPanel() { Show("Mini Loading Panel"); }

    // ---- HUD ----

    public void ShowNumLives(int lives) { SetText(hud.Find("Lives"), "Lives: " + lives); }

    /// <summary>
    /// Also stores the text on the ghost run's data holder; ShowScoreString alone only updates the
    /// HUD.
    /// </summary>
    public void ShowScore(int score)
    {
        string text = "Score: " + score;
        GhostRun.dataHolder.scoreString = text;
        ShowScoreString(text);
    }

    public void ShowScoreString(string text) { SetText(hud.Find("Score"), text); }

    public void ShowBestComboScore(int score, int length)
    { SetText(hud.Find("Best Combo"), string.Format("Best Combo: {0} ({1} tricks)", score, length)); }

    void Indicator(string name, bool shown) { hud.Find(name).gameObject.active = shown; }
    /// <summary>
    /// The label is the name without " Indicator", and the value is shown as a percent. For
    /// example, "Bullet Time Indicator" with 0.42 gives "Bullet Time 42%".
    /// </summary>
    void IndicatorValue(string name, float value) { SetText(hud.Find(name), string.Format("{0} {1:0%}", name.Replace(" Indicator", ""), value)); }
    public void ShowPowerUpTimeIndicator() { Indicator("PowerUp Indicator", true); }
    public void HidePowerUpTimeIndicator() { Indicator("PowerUp Indicator", false); }
    public void SetPowerUpTimeIndicatorValue(float v) { IndicatorValue("PowerUp Indicator", v); }
    public void ShowBulletTimeIndicator() { Indicator("Bullet Time Indicator", true); }
    public void HideBulletTimeIndicator() { Indicator("Bullet Time Indicator", false); }
    public void SetBulletTimeIndicatorValue(float v) { IndicatorValue("Bullet Time Indicator", v); }
    public void ShowTurboTimeIndicator() { Indicator("Turbo Indicator", true); }
    public void HideTurboTimeIndicator() { Indicator("Turbo Indicator", false); }
    public void SetTurboTimeIndicatorValue(float v) { IndicatorValue("Turbo Indicator", v); }

    /// <summary>
    /// One decimal place; for example, 0.37 gives "Balance: 0.4".
    /// </summary>
    public void ShowGhostRunDeviceBalanceIndicator(float tilt) { SetText(hud.Find("Balance"), string.Format("Balance: {0:0.0}", tilt)); }

    // ---- ghost runs ----

    public void ShowGhostRunControls() { Show("Ghost Run Controls"); }
    public void ShowMiniGhostRunControls() { Show("Mini Ghost Run Controls"); }

    public void HideGhostRunControls()
    {
        // Dismisses only when one of the two ghost-run panels is the current one.
        UIPanel current = panelManager.CurrentPanel;
        if (current == Panel("Ghost Run Controls") || current == Panel("Mini Ghost Run Controls")) panelManager.Dismiss();
        // Each scheme in simulation mode goes back to live input and its panel is hidden.
        foreach (PlayerInputBase1 input in Inputs)
            if (input != null && input.IsSimulationMode())
            {
                input.SetSimulationMode(false);
                input.controlPanel.Dismiss();
            }
        // A reference may play on the player's own scheme; where the round goes on, its live controls come back.
        if (GM.CanAcceptPlayerInput()) ShowGameControls();
    }

    /// <summary>The progress bar, in steps of a tenth.</summary>
    public void SetGhostRunProgressValue(float progress)
    { SetText(panelManager.transform.Find("Ghost Run Controls/Progress"), string.Format("{0:0%}", Mathf.Floor(Mathf.Clamp01(progress) * 10f) / 10f)); }

    /// <summary>
    /// Does nothing when this scheme is already simulating and visible, so the panel is not brought
    /// in twice.
    /// </summary>
    void ShowSimulation(PlayerInputBase1 input)
    {
        if (input.IsSimulationMode() && input.controlPanel.gameObject.active) return;
        // Other schemes' panels are left up; ShowGameControls is what clears them later.
        input.controlPanel.BringIn();
        input.SetSimulationMode(true);
    }
    /// <summary>
    /// Each wrapper fixes the scheme to use; the field must be set.
    /// </summary>
    public void ShowSimulationStandardControls() { ShowSimulation(playerInputStandard); }
    public void ShowSimulationSimplifiedControls() { ShowSimulation(playerInputSimplified); }
    public void ShowSimulationStandardSlidingControls() { ShowSimulation(playerInputStandardSliding); }
    public void ShowSimulationSimplifiedSlidingControls() { ShowSimulation(playerInputSimplifiedSliding); }
    public void ShowSimulationStandardStickControls() { ShowSimulation(playerInputStandardStick); }
    public void ShowSimulationSimplifiedStickControls() { ShowSimulation(playerInputSimplifiedStick); }
}
