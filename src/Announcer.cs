/*
 * Shows HUD announcements on child SpriteTexts that Awake finds by name, one slot per entry in
 * textNames. Every announce method goes through Say, which sets a slot's text and arms its timer.
 * Update counts armed timers down and blanks each text when its timer runs out. The static
 * instance is set in Awake and cleared when this object is destroyed, so callers check Exists
 * before using it.
 */
using UnityEngine;

/// <summary>
/// Puts announcements on screen as texts: the countdown, the time remaining, combos, challenge prompts and
/// popup titles. Each text is a child SpriteText named after its announcement; popups, last combos, collected
/// checkpoints and simulated button presses clear themselves after a while.
/// </summary>
public class Announcer : MonoBehaviour
{
    public static Announcer instance;

    public float popupTime = 2f;
    public float lastComboTime = 2f;
    public float simulationInputTime = 0.5f;
    public string[] compliments = { "Sweet!", "Awesome!", "Rad!", "Sick!", "Gnarly!" };

    /// <summary>
    /// The order here fixes the index shared by texts and timers.
    /// </summary>
    private static readonly string[] textNames = { "Popup", "Countdown", "Time Remaining", "Combo", "Trick", "Combo Score",
        "Last Combo", "Last Trick", "Last Combo Score", "Challenge Combo", "CheckPoint Instruction", "CheckPoint Collected",
        "Powerup", "Simulation Input", "Replay" };
    private SpriteText[] texts;
    private float[] timers;

    void Awake()
    {
        instance = this;
        texts = new SpriteText[textNames.Length];
        timers = new float[textNames.Length];
        for (int i = 0; i < textNames.Length; i++)
        {
            // Children are matched by exact name. A missing child leaves its slot null; that
            // slot's timer still runs, but its text is never touched.
            Transform t = transform.Find(textNames[i]);
            if (t != null) texts[i] = t.GetComponent<SpriteText>();
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool Exists()
    {
        return instance != null;
    }

    void Say(string textName, string message, float clearAfter = 0f)
    {
        // textName must be one of textNames; otherwise IndexOf returns -1 and indexing the arrays
        // throws.
        int i = System.Array.IndexOf(textNames, textName);
        if (texts[i] != null) texts[i].Text = message;
        // A clearAfter of 0 leaves the timer idle, so the text stays until replaced. Any new
        // message also cancels a clear that was pending for that slot.
        timers[i] = clearAfter;
    }

    void Update()
    {
        for (int i = 0; i < timers.Length; i++)
        {
            // Timers at or below zero are idle and skipped.
            if (timers[i] <= 0f) continue;
            timers[i] -= Time.deltaTime;
            // For example, with popupTime 2, a popup is blanked on the first frame after about two
            // seconds of deltaTime have added up.
            if (timers[i] <= 0f && texts[i] != null) texts[i].Text = string.Empty;
        }
    }

    public void Restart()
    {
        ClearAnnouncements();
    }

    public void ClearAnnouncements()
    {
        // Going through Say also zeroes every timer, so no pending clear fires afterwards.
        foreach (string n in textNames) Say(n, string.Empty);
    }

    public void AnnounceCountDown(int seconds) { Say("Countdown", seconds.ToString()); }

    /// <summary>Whole seconds rounded up, as m:ss.</summary>
    public void AnnounceTimeRemaining(float seconds)
    {
        // Seconds round up and negatives clamp to zero, so 61.2 becomes 62 and shows "1:02", while
        // -3 shows "0:00".
        int s = Mathf.CeilToInt(Mathf.Max(seconds, 0f));
        Say("Time Remaining", string.Format("{0}:{1:00}", s / 60, s % 60));
    }
    public void ClearTimeRemaining() { Say("Time Remaining", string.Empty); }

    public void AnnounceChallengeCombo(string message) { Say("Challenge Combo", message); }
    public void AnnounceCheckPointInstruction(string message) { Say("CheckPoint Instruction", message); }
    public void AnnounceCheckPointCollected(string message) { Say("CheckPoint Collected", message, popupTime); }

    /// <summary>The running combo. rightSide is the side of the rider the caller worked out; the HUD texts here stay in place.</summary>
    public void AnnounceCurrentCombo(bool rightSide, string combo, string trick, string comboScore)
    {
        Say("Combo", combo);
        Say("Trick", trick);
        Say("Combo Score", comboScore);
    }

    void LastCombo(string textName, string message)
    {
        // A finished combo blanks the running combo texts before the timed last-combo text
        // appears.
        Say("Combo", string.Empty);
        Say("Trick", string.Empty);
        Say("Combo Score", string.Empty);
        Say(textName, message, lastComboTime);
    }
    public void AnnounceLastComboStringWon(string s) { LastCombo("Last Combo", s); }
    public void AnnounceLastTrickStringWon(string s) { LastCombo("Last Trick", s); }
    /// <summary>
    /// Won scores get a "+" prefix, and lost scores (the method below) get "-".
    /// </summary>
    public void AnnounceLastComboScoreWon(string s) { LastCombo("Last Combo Score", "+" + s); }
    public void AnnounceLastComboStringLost(string s) { LastCombo("Last Combo", "Lost: " + s); }
    public void AnnounceLastTrickStringLost(string s) { LastCombo("Last Trick", "Lost: " + s); }
    public void AnnounceLastComboScoreLost(string s) { LastCombo("Last Combo Score", "-" + s); }

    public void AnnouncePowerupActivated(string powerup) { Say("Powerup", powerup); }
    public void AnnounceReplay() { Say("Replay", "Replay"); }

    public void AnnounceSimulationButtonInput(string input, Color colour)
    {
        int i = System.Array.IndexOf(textNames, "Simulation Input");
        // The colour is set only here and Say never resets it, so the slot keeps it for later
        // messages.
        if (texts[i] != null) texts[i].SetColor(colour);
        Say("Simulation Input", input, simulationInputTime);
    }

    void Popup(string title) { Say("Popup", title, popupTime); }
    public void ShowPopupTitleForGo() { Popup("Go!"); }
    public void ShowPopupTitleForTimeUp() { Popup("Time Up!"); }
    public void ShowPopupTitleForGameOver() { Popup("Game Over"); }
    public void ShowPopupTitleForNiceCombo() { Popup("Nice Combo!"); }
    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so every compliment can be picked and the
    /// index stays in range.
    /// </summary>
    public void ShowPopupTitleForRandomCompliment() { Popup(compliments[Random.Range(0, compliments.Length)]); }
    public void ShowPopupTitleForChallengeComplete() { Popup("Challenge Complete"); }
    public void ShowPopupTitleForChallengeFailed() { Popup("Challenge Failed"); }
    public void ShowPopupTitleForMainObjectivesComplete() { Popup("Main Objectives Complete"); }
    public void ShowPopupTitleForAllObjectivesComplete() { Popup("All Objectives Complete"); }
}
