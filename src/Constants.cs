/// <summary>
/// Game-wide constants and the map tables: file names of the map prefabs ("Maps/&lt;filename&gt;", and the
/// cut-scene group "CutScenes/&lt;filename&gt; CutScenes") and the titles the screens show.
/// </summary>
public static class Constants
{
    public const float NORMAL_TIME_SCALE = 1.0f;
    public const float SLOW_TIME_SCALE = 0.65f;
    public const float FAST_TIME_SCALE = 1.5f;
    public const float VERYFAST_TIME_SCALE = 3.0f;
    public const float FIXED_DELTA_TIME = 0.02f;

    public static string focusString = "Focus";
    public static string adrenalineString = "Adrenaline";

    public static string GetMapFilename(MAP_ID mapId)
    {
        switch (mapId)
        {
            case MAP_ID.BEACH: return "Beach";
            case MAP_ID.PARK: return "Park";
            case MAP_ID.SCHOOL: return "School";
            case MAP_ID.CITY: return "City";
            case MAP_ID.HALFPIPE: return "HalfPipe";
            case MAP_ID.MEGARAMP: return "MegaRamp";
            case MAP_ID.BMXGAMES: return "BMXGames";
            default: return string.Empty;
        }
    }

    public static string GetMapTitle(MAP_ID mapId)
    {
        switch (mapId)
        {
            case MAP_ID.HALFPIPE: return "Half Pipe";
            case MAP_ID.MEGARAMP: return "Mega Ramp";
            case MAP_ID.BMXGAMES: return "BMX Games";
            case MAP_ID.NONE: return "None";
            default: return GetMapFilename(mapId);
        }
    }

    /// <summary>Every story map has its own cut-scene group; other modes have none.</summary>
    public static bool HasCutScene(GAME_MODE gameMode, MAP_ID mapId)
    {
        return gameMode == GAME_MODE.STORY && GetMapFilename(mapId).Length > 0;
    }
}

/// <summary>
/// What an achievement asks for: heights in metres, air, grind, manual and endo times in seconds, spins and pogo
/// hops as counts, combos as their length, scores in points.
/// </summary>
public static class ACHIEVEMENT_REQUIREMENT
{
    public const float PARAM_NEEDED_FOR_BIGAIR = 2.6f;
    public const float PARAM_NEEDED_FOR_LONGAIR = 1.0f;
    public const float PARAM_NEEDED_FOR_POGO = 5f;
    public const float PARAM_NEEDED_FOR_SPIN_DOCTOR = 3f;
    public const float PARAM_NEEDED_FOR_LONG_MANUAL = 5f;
    public const float PARAM_NEEDED_FOR_LONG_ENDO = 3f;
    public const float PARAM_NEEDED_FOR_LONG_GRIND = 3f;
    public const int PARAM_NEEDED_FOR_BIG_COMBO_1 = 5;
    public const int PARAM_NEEDED_FOR_BIG_COMBO_2 = 10;
    public const int SCORE_NEEDED_FOR_BIG_SCORE_1 = 5000;
    public const int SCORE_NEEDED_FOR_BIG_SCORE_2 = 15000;
    public const int SCORE_NEEDED_FOR_BIG_SCORE_3 = 30000;
    public const int TOTAL_STAR_COUNT = 14;
}
