using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the tricks of the current combo and banks them. Each trick is an entry at its place in the combo:
/// counted tricks (air tricks, flips) add one to their count per increment, timed ones (grinds, manuals, endos)
/// carry their seconds, big and long air their height and air time. Every change is reported to the GameMaster
/// (OnTrickPerformed) and announced. A banked combo scores the sum of its entries times its length and is added
/// to the total (OnComboAwarded); a lost one scores nothing.
/// </summary>
public class BikeTrick : MonoBehaviour
{
    public int pointsPerIncrement = 100;
    public int pointsPerFlip = 250;
    public int pointsPerSecond = 100;
    public int pointsPerAirMetre = 50;
    public float minBigAirHeight = 2.5f;
    public float minLongAirTime = 1.0f;
    public Camera2D playerCamera;

    private class Entry { public BIKE_TRICK trick; public float param; public int score; }
    private readonly List<Entry> combo = new List<Entry>();
    private bool lastEntryClosed;
    private int totalScore;
    private int finalComboScore;
    private int finalComboLength;

    static readonly Dictionary<BIKE_TRICK, string> names = new Dictionary<BIKE_TRICK, string> {
        { BIKE_TRICK.NONE, "" }, { BIKE_TRICK.BIGAIR, "Big Air" }, { BIKE_TRICK.LONGAIR, "Long Air" },
        { BIKE_TRICK.NOHANDER, "No Hander" }, { BIKE_TRICK.SUPERMANSEATGRAB, "Superman Seat Grab" },
        { BIKE_TRICK.THREESIXTY, "360" }, { BIKE_TRICK.TABLETOP, "Tabletop" }, { BIKE_TRICK.DECADE, "Decade" },
        { BIKE_TRICK.TAILWHIP, "Tailwhip" }, { BIKE_TRICK.BARSPIN, "Barspin" }, { BIKE_TRICK.CANCAN, "Can Can" },
        { BIKE_TRICK.FIFTYFIFTYGRIND, "50-50 Grind" }, { BIKE_TRICK.SMITHGRIND, "Smith Grind" },
        { BIKE_TRICK.FEEBLEGRIND, "Feeble Grind" }, { BIKE_TRICK.RAILRIDE, "Rail Ride" },
        { BIKE_TRICK.BACKFLIP, "Backflip" }, { BIKE_TRICK.FRONTFLIP, "Frontflip" },
        { BIKE_TRICK.MANUAL, "Manual" }, { BIKE_TRICK.ENDO, "Endo" } };

    public void Restart()
    {
        combo.Clear();
        totalScore = finalComboScore = finalComboLength = 0;
    }

    public int GetTotalScore() { return totalScore; }
    public int GetFinalComboScore() { return finalComboScore; }
    public int GetComboLength() { return finalComboLength; }
    public bool HasCombo() { return combo.Count > 0; }

    static bool IsTimed(BIKE_TRICK trick)
    {
        BIKE_TRICK_TYPE type = GetTrickFamilyType(GetTrickFamily(trick));
        return type != BIKE_TRICK_TYPE.AIRTRICK || trick == BIKE_TRICK.LONGAIR;
    }

    /// <summary>The next increment of a trick starts a new entry even when it is the same trick as the last.</summary>
    public void CloseTrick() { lastEntryClosed = true; }

    Entry Current(BIKE_TRICK trick)
    {
        if (combo.Count > 0 && !lastEntryClosed && combo[combo.Count - 1].trick == trick) return combo[combo.Count - 1];
        Entry e = new Entry { trick = trick };
        combo.Add(e);
        lastEntryClosed = false;
        return e;
    }

    /// <summary>One more pass of a counted trick (BikeAnim calls this for each trick phase it plays).</summary>
    public void AddIncrementalTrickToCombo(BIKE_TRICK trick)
    {
        Entry e = Current(trick);
        e.param += 1f;
        e.score += trick == BIKE_TRICK.BACKFLIP || trick == BIKE_TRICK.FRONTFLIP ? pointsPerFlip : pointsPerIncrement;
        Report(e);
    }

    /// <summary>A timed trick has lasted this long; it is reported each time another half second is reached.</summary>
    public void AddTimedTrickToCombo(BIKE_TRICK trick, float seconds)
    {
        Entry e = Current(trick);
        bool halfSecondMore = e.param == 0f || (int)(seconds * 2f) > (int)(e.param * 2f);
        e.param = seconds;
        e.score = (int)(seconds * pointsPerSecond);
        if (halfSecondMore) Report(e);
    }

    /// <summary>On landing: big air and long air join the combo when high or long enough.</summary>
    public void AddAirToCombo(float height, float airTime)
    {
        if (height >= minBigAirHeight)
        {
            Entry e = Current(BIKE_TRICK.BIGAIR);
            e.param = height;
            e.score = (int)(height * pointsPerAirMetre);
            Report(e);
        }
        if (airTime >= minLongAirTime)
        {
            Entry e = Current(BIKE_TRICK.LONGAIR);
            e.param = airTime;
            e.score = (int)(airTime * pointsPerSecond);
            Report(e);
        }
        CloseTrick();
    }

    void Report(Entry e)
    {
        if (GameMasterX.HasInstance())
            GameMasterX.Instance().OnTrickPerformed(e.trick, GetTrickFamily(e.trick), e.param, e.score, combo.IndexOf(e) + 1);
        GhostRun.dataHolder.comboString = ComboString();
        GhostRun.dataHolder.trickString = GetTrickString(e.trick, e.param, BIKE_TRICK_STRING_STYLE.LONG);
        GhostRun.dataHolder.comboScoreString = ShowsScore() ? ComboScoreString() : string.Empty;
        if (Announcer.Exists())
            Announcer.instance.AnnounceCurrentCombo(playerCamera != null && playerCamera.IsTargetOnRightSide(),
                GhostRun.dataHolder.comboString, GhostRun.dataHolder.trickString, GhostRun.dataHolder.comboScoreString);
    }

    static bool ShowsScore() { return GameMasterX.HasInstance() && GameMasterX.Instance().ShouldShowComboScore(); }

    string ComboString()
    {
        List<string> parts = new List<string>();
        foreach (Entry e in combo) parts.Add(GetTrickString(e.trick, e.param, BIKE_TRICK_STRING_STYLE.LONG));
        return string.Join(" + ", parts);
    }

    int ComboSum()
    {
        int sum = 0;
        foreach (Entry e in combo) sum += e.score;
        return sum;
    }

    string ComboScoreString() { return ComboSum() + " x " + combo.Count; }

    /// <summary>Ends the combo: banked into the total when won, dropped when lost (a crash).</summary>
    public void AwardCombo(bool won)
    {
        if (combo.Count == 0) return;
        string comboText = ComboString();
        Entry last = combo[combo.Count - 1];
        string trickText = GetTrickString(last.trick, last.param, BIKE_TRICK_STRING_STYLE.LONG);
        int score = ComboSum() * combo.Count;
        string scoreText = ShowsScore() ? score.ToString() : string.Empty;
        int length = combo.Count;
        combo.Clear();
        if (won)
        {
            GhostRun.dataHolder.lastComboStringWon = comboText;
            GhostRun.dataHolder.lastTrickStringWon = trickText;
            GhostRun.dataHolder.lastComboScoreWon = scoreText;
            if (Announcer.Exists())
            {
                Announcer.instance.AnnounceLastComboStringWon(comboText);
                Announcer.instance.AnnounceLastTrickStringWon(trickText);
                if (scoreText.Length > 0) Announcer.instance.AnnounceLastComboScoreWon(scoreText);
            }
            finalComboScore = score;
            finalComboLength = length;
            totalScore += score;
            if (GameMasterX.HasInstance()) GameMasterX.Instance().OnComboAwarded();
        }
        else
        {
            GhostRun.dataHolder.lastComboStringLost = comboText;
            GhostRun.dataHolder.lastTrickStringLost = trickText;
            GhostRun.dataHolder.lastComboScoreLost = scoreText;
            if (Announcer.Exists())
            {
                Announcer.instance.AnnounceLastComboStringLost(comboText);
                Announcer.instance.AnnounceLastTrickStringLost(trickText);
                if (scoreText.Length > 0) Announcer.instance.AnnounceLastComboScoreLost(scoreText);
            }
        }
    }

    public static BIKE_TRICK_FAMILY GetTrickFamily(BIKE_TRICK trick)
    {
        return (BIKE_TRICK_FAMILY)System.Enum.Parse(typeof(BIKE_TRICK_FAMILY), trick.ToString());
    }

    public static BIKE_TRICK_TYPE GetTrickFamilyType(BIKE_TRICK_FAMILY family)
    {
        switch (family)
        {
            case BIKE_TRICK_FAMILY.RAILRIDE: case BIKE_TRICK_FAMILY.FIFTYFIFTYGRIND: case BIKE_TRICK_FAMILY.FEEBLEGRIND:
            case BIKE_TRICK_FAMILY.SMITHGRIND: case BIKE_TRICK_FAMILY.TOOTHPICKGRIND: case BIKE_TRICK_FAMILY.ICEPICKGRIND:
            case BIKE_TRICK_FAMILY.GRINDTRANSFER:
                return BIKE_TRICK_TYPE.GRINDTRICK;
            case BIKE_TRICK_FAMILY.MANUAL: case BIKE_TRICK_FAMILY.ENDO: case BIKE_TRICK_FAMILY.POGO: case BIKE_TRICK_FAMILY.FRONTPOGO:
                return BIKE_TRICK_TYPE.GROUNDTRICK;
            default:
                return BIKE_TRICK_TYPE.AIRTRICK;
        }
    }

    /// <summary>
    /// A trick's name with its parameter: a count (LONG "Tailwhip x2", dialogue "2x Tailwhip"), seconds
    /// ("Manual 1.5s", "1.5 sec Manual") or, for big air, metres ("Big Air 3.1m", "3.1m Big Air"). A parameter
    /// of 0 (or 1 for a count) gives the plain name.
    /// </summary>
    public static string GetTrickString(BIKE_TRICK trick, float param, BIKE_TRICK_STRING_STYLE style)
    {
        string name = names[trick];
        bool dialogue = style == BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE;
        if (trick == BIKE_TRICK.BIGAIR)
            return param <= 0f ? name : dialogue ? string.Format("{0:0.#}m {1}", param, name) : string.Format("{0} {1:0.0}m", name, param);
        if (IsTimed(trick))
            return param <= 0f ? name : dialogue ? string.Format("{0:0.#} sec {1}", param, name) : string.Format("{0} {1:0.0}s", name, param);
        return param <= 1f ? name : dialogue ? string.Format("{0:0}x {1}", param, name) : string.Format("{0} x{1:0}", name, param);
    }
}
