using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements and local timed scores, saved in PlayerPrefs. Trick achievements are first marked pending and
/// only become permanent when committed (a banked combo); a crash clears them. Achievements marked for the first
/// time are kept as this round's new ones.
/// </summary>
public class Scoreboard : MonoBehaviour
{
    public static Scoreboard instance;

    public int numTimedScores = 5;

    private readonly List<ACHIEVEMENT> pending = new List<ACHIEVEMENT>();
    private readonly List<ACHIEVEMENT> newAchievements = new List<ACHIEVEMENT>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void Restart()
    {
        pending.Clear();
        newAchievements.Clear();
    }

    public static bool IsAchieved(ACHIEVEMENT a)
    {
        return PlayerPrefs.GetInt("Achievement-" + a, 0) == 1;
    }

    public void MarkAchievement(ACHIEVEMENT a, bool achieved)
    {
        if (achieved && !IsAchieved(a)) newAchievements.Add(a);
        PlayerPrefs.SetInt("Achievement-" + a, achieved ? 1 : 0);
    }

    public void MarkPendingAchievement(ACHIEVEMENT a, bool achieved)
    {
        if (!achieved) pending.Remove(a);
        else if (!pending.Contains(a)) pending.Add(a);
    }

    public void CommitPendingAchievements()
    {
        foreach (ACHIEVEMENT a in pending) MarkAchievement(a, true);
        pending.Clear();
    }

    public void ClearPendingAchievements()
    {
        pending.Clear();
    }

    /// <summary>Achievements first marked since Restart; with clear, the list starts over.</summary>
    public List<ACHIEVEMENT> GetNewAchievements(bool clear)
    {
        List<ACHIEVEMENT> list = new List<ACHIEVEMENT>(newAchievements);
        if (clear) newAchievements.Clear();
        return list;
    }

    static string ScoresKey(GAME_MODE mode, GAME_DIFFICULTY difficulty, MAP_ID mapId)
    {
        return "Scores-" + mode + "-" + difficulty + "-" + mapId;
    }

    static List<int> LoadScores(string key)
    {
        List<int> scores = new List<int>();
        foreach (string s in PlayerPrefs.GetString(key, "").Split(','))
            if (s.Length > 0) scores.Add(int.Parse(s));
        return scores;
    }

    /// <summary>Keeps the best numTimedScores scores, highest first.</summary>
    public void UpdateTimedScores(GAME_MODE mode, GAME_DIFFICULTY difficulty, MAP_ID mapId, int score)
    {
        string key = ScoresKey(mode, difficulty, mapId);
        List<int> scores = LoadScores(key);
        scores.Add(score);
        scores.Sort((a, b) => b.CompareTo(a));
        if (scores.Count > numTimedScores) scores.RemoveRange(numTimedScores, scores.Count - numTimedScores);
        PlayerPrefs.SetString(key, string.Join(",", scores));
    }

    public int[] GetTimedScores(GAME_DIFFICULTY difficulty, MAP_ID mapId)
    {
        return LoadScores(ScoresKey(GAME_MODE.TIMED, difficulty, mapId)).ToArray();
    }
}
