using UnityEngine;

/// <summary>
/// The saved options and progress, kept in PlayerPrefs. The options the scripts read are mirrored in memory:
/// UpdateMemoryFromPlayerPrefs loads them, each setter changes both the memory and PlayerPrefs (as a menu sets
/// them), and Flush saves PlayerPrefs. Progress (objectives, collected pieces, completed levels, unlocked tricks,
/// ghost-run scores) is read from and written to PlayerPrefs directly.
/// </summary>
public static class GlobalGameOptions
{
    // Session flags and debug switches: never saved.
    public static bool hasShownButtonRef;
    public static bool dbgSkipCutScenes;
    public static bool dbgSkipStartScreens;
    public static bool dbgDoRandomMap;
    public static float dbgGameLength;
    public static bool dbgIsInvincible;
    public static bool dbgGhostRunAlwaysUnpack;
    public static bool dbgGhostRunPlaybackControls;

    static GAME_MODE gameMode = GAME_MODE.STORY;
    static GAME_DIFFICULTY gameDifficulty = GAME_DIFFICULTY.EASY;
    static MAP_ID selectedMap = MAP_ID.BEACH;
    static PLAYER_CONTROLS_TYPE playerControlsType = PLAYER_CONTROLS_TYPE.BUTTONS;
    static CONTROLLER_HARDWARE controllerHardwareMode = CONTROLLER_HARDWARE.TOUCHSCREEN;
    static ACCELEROMETER_AXIS accelerometerAxis = ACCELEROMETER_AXIS.X;
    static bool showExtraHelp = true;
    static bool useNinjaSkin;
    static bool showEndingSequence;

    /// <summary>The air tricks of the trick button's eight directions and the grinds of the grind button's four.</summary>
    public static readonly BIKE_TRICK[] airTricks = { BIKE_TRICK.NOHANDER, BIKE_TRICK.SUPERMANSEATGRAB, BIKE_TRICK.THREESIXTY,
        BIKE_TRICK.TABLETOP, BIKE_TRICK.DECADE, BIKE_TRICK.TAILWHIP, BIKE_TRICK.BARSPIN, BIKE_TRICK.CANCAN };
    public static readonly BIKE_TRICK[] grindTricks = { BIKE_TRICK.FIFTYFIFTYGRIND, BIKE_TRICK.SMITHGRIND,
        BIKE_TRICK.FEEBLEGRIND, BIKE_TRICK.RAILRIDE };

    // Item visibility masks, one character a piece of a kind: '1' still there, '0' collected. A piece past the
    // end of its mask is still there.
    static MAP_ID maskMapId = MAP_ID.NONE;
    static readonly string[] realMasks = { "", "", "", "", "" };
    static readonly string[] ghostRunMasks = { "", "", "", "", "" };
    static bool useGhostRunMasks;

    public static void UpdateMemoryFromPlayerPrefs()
    {
        gameMode = (GAME_MODE)PlayerPrefs.GetInt("GameMode", (int)GAME_MODE.STORY);
        gameDifficulty = (GAME_DIFFICULTY)PlayerPrefs.GetInt("GameDifficulty", (int)GAME_DIFFICULTY.EASY);
        selectedMap = (MAP_ID)PlayerPrefs.GetInt("SelectedMap", (int)MAP_ID.BEACH);
        playerControlsType = (PLAYER_CONTROLS_TYPE)PlayerPrefs.GetInt("PlayerControlsType", (int)PLAYER_CONTROLS_TYPE.BUTTONS);
        controllerHardwareMode = (CONTROLLER_HARDWARE)PlayerPrefs.GetInt("ControllerHardwareMode", (int)CONTROLLER_HARDWARE.TOUCHSCREEN);
        accelerometerAxis = (ACCELEROMETER_AXIS)PlayerPrefs.GetInt("AccelerometerAxis", (int)ACCELEROMETER_AXIS.X);
        showExtraHelp = PlayerPrefs.GetInt("ShowExtraHelp", 1) == 1;
        useNinjaSkin = PlayerPrefs.GetInt("UseNinjaSkin", 0) == 1;
        showEndingSequence = PlayerPrefs.GetInt("ShowEndingSequence", 0) == 1;
    }

    public static void Flush()
    {
        PlayerPrefs.Save();
    }

    public static GAME_MODE GetGameMode() { return gameMode; }
    public static void SetGameMode(GAME_MODE mode) { gameMode = mode; PlayerPrefs.SetInt("GameMode", (int)mode); }
    /// <summary>The mode GameMasterX runs: the saved one.</summary>
    public static GAME_MODE GetSmartGameMode() { return gameMode; }

    public static GAME_DIFFICULTY GetGameDifficulty() { return gameDifficulty; }
    public static void SetGameDifficulty(GAME_DIFFICULTY d) { gameDifficulty = d; PlayerPrefs.SetInt("GameDifficulty", (int)d); }

    public static MAP_ID GetSelectedMapId() { return selectedMap; }
    public static void SetSelectedMap(MAP_ID id) { selectedMap = id; PlayerPrefs.SetInt("SelectedMap", (int)id); }

    public static PLAYER_CONTROLS_TYPE GetPlayerControlsType() { return playerControlsType; }
    public static void SetPlayerControlsType(PLAYER_CONTROLS_TYPE t) { playerControlsType = t; PlayerPrefs.SetInt("PlayerControlsType", (int)t); }

    public static CONTROLLER_HARDWARE GetControllerHardwareMode() { return controllerHardwareMode; }
    public static void SetControllerHardwareMode(CONTROLLER_HARDWARE h) { controllerHardwareMode = h; PlayerPrefs.SetInt("ControllerHardwareMode", (int)h); }

    public static ACCELEROMETER_AXIS GetAccelerometerAxis() { return accelerometerAxis; }
    public static void SetAccelerometerAxis(ACCELEROMETER_AXIS a) { accelerometerAxis = a; PlayerPrefs.SetInt("AccelerometerAxis", (int)a); }

    public static bool GetShowExtraHelp() { return showExtraHelp; }
    public static void SetShowExtraHelp(bool b) { showExtraHelp = b; PlayerPrefs.SetInt("ShowExtraHelp", b ? 1 : 0); }

    public static bool GetUseNinjaSkin() { return useNinjaSkin; }
    public static void SetUseNinjaSkin(bool b) { useNinjaSkin = b; PlayerPrefs.SetInt("UseNinjaSkin", b ? 1 : 0); }

    public static bool GetShowEndingSequence() { return showEndingSequence; }
    /// <summary>Asking for the ending completes the story, so the end screens stop offering it.</summary>
    public static void SetShowEndingSequence(bool b)
    {
        showEndingSequence = b;
        PlayerPrefs.SetInt("ShowEndingSequence", b ? 1 : 0);
        if (b) PlayerPrefs.SetInt("StoryCompleted", 1);
    }

    // ---- story progress ----

    public static bool IsStoryCompleted() { return PlayerPrefs.GetInt("StoryCompleted", 0) == 1; }

    /// <summary>Marks a map's story level (and, with storyCompleted, the whole story) complete.</summary>
    public static void SetLevelStoryComplete(MAP_ID mapId, bool complete, bool storyCompleted)
    {
        PlayerPrefs.SetInt("StoryComplete-" + mapId, complete ? 1 : 0);
        if (storyCompleted) PlayerPrefs.SetInt("StoryCompleted", 1);
    }

    /// <summary>Only story levels are completed; the other modes have no completion.</summary>
    public static bool IsLevelComplete(GAME_MODE mode, GAME_DIFFICULTY difficulty, MAP_ID mapId)
    {
        return mode == GAME_MODE.STORY && PlayerPrefs.GetInt("StoryComplete-" + mapId, 0) == 1;
    }

    public static bool IsObjectiveComplete(MAP_ID mapId, OBJECTIVE_TYPE type)
    { return PlayerPrefs.GetInt("Objective-" + mapId + "-" + type, 0) == 1; }
    public static void SetObjectiveComplete(MAP_ID mapId, OBJECTIVE_TYPE type, bool complete)
    { PlayerPrefs.SetInt("Objective-" + mapId + "-" + type, complete ? 1 : 0); }

    public static int GetNumCollectedTicketTokens(MAP_ID mapId) { return CountCollected(SavedMask(mapId, COLLECTABLE_PIECE.TICKET)); }
    public static int GetNumCollectedStars(MAP_ID mapId) { return CountCollected(SavedMask(mapId, COLLECTABLE_PIECE.STAR)); }
    public static int GetNumCollectedStarsTotal()
    {
        int total = 0;
        foreach (MAP_ID id in System.Enum.GetValues(typeof(MAP_ID))) total += GetNumCollectedStars(id);
        return total;
    }
    /// <summary>Challenges of the current difficulty completed on a map.</summary>
    public static int GetNumCompletedChallenges(MAP_ID mapId)
    {
        return CountCollected(SavedMask(mapId, gameDifficulty == GAME_DIFFICULTY.EASY ? COLLECTABLE_PIECE.EASY_CHALLENGE : COLLECTABLE_PIECE.NORMAL_CHALLENGE));
    }

    // ---- tricks: all unlocked until locked ----

    public static bool IsTrickUnlocked(BIKE_TRICK trick) { return PlayerPrefs.GetInt("TrickLocked-" + trick, 0) == 0; }
    public static void SetTrickUnlocked(BIKE_TRICK trick, bool unlocked) { PlayerPrefs.SetInt("TrickLocked-" + trick, unlocked ? 0 : 1); }
    public static int GetNumUnlockedTricks() { return CountUnlocked(airTricks); }
    public static int GetNumUnlockedGrinds() { return CountUnlocked(grindTricks); }
    static int CountUnlocked(BIKE_TRICK[] tricks)
    {
        int n = 0;
        foreach (BIKE_TRICK t in tricks) if (IsTrickUnlocked(t)) n++;
        return n;
    }

    // ---- ghost runs ----

    public static float GetGhostRunScore(string fileName) { return PlayerPrefs.GetFloat("GhostRunScore-" + fileName, 0f); }
    public static void SetGhostRunScore(string fileName, float score) { PlayerPrefs.SetFloat("GhostRunScore-" + fileName, score); }

    // ---- item visibility masks ----

    static string SavedMask(MAP_ID mapId, COLLECTABLE_PIECE piece) { return PlayerPrefs.GetString("Collected-" + mapId + "-" + piece, ""); }

    static int CountCollected(string mask)
    {
        int n = 0;
        foreach (char c in mask) if (c == '0') n++;
        return n;
    }

    /// <summary>
    /// Loads the real masks of a map from its saved progress. Health pieces are not saved: they are all back
    /// in every run.
    /// </summary>
    public static void InitRealItemVisibilityMasks(MAP_ID mapId)
    {
        maskMapId = mapId;
        foreach (COLLECTABLE_PIECE piece in System.Enum.GetValues(typeof(COLLECTABLE_PIECE)))
            realMasks[(int)piece] = piece == COLLECTABLE_PIECE.HEALTH ? "" : SavedMask(mapId, piece);
    }

    public static string GetRealItemVisibilityMaskAsString(COLLECTABLE_PIECE piece) { return realMasks[(int)piece]; }

    /// <summary>While on, pieces show as a ghost run's recorded masks say, not as the real ones.</summary>
    public static void SetUseGhostRunItemVisibilityMasks(bool use) { useGhostRunMasks = use; }

    public static void SetGhostRunItemVisibilityMaskFromString(COLLECTABLE_PIECE piece, string mask, bool withEffects)
    {
        mask = mask ?? "";
        if (ghostRunMasks[(int)piece] == mask) return;
        ghostRunMasks[(int)piece] = mask;
        if (GameMasterX.HasInstance()) GameMasterX.Instance().RefreshVisibleCollectables(piece, withEffects);
    }

    /// <summary>Whether the piece with this index in its group is still there, by the masks in use.</summary>
    public static bool IsItemVisible(COLLECTABLE_PIECE piece, int index)
    {
        string mask = useGhostRunMasks ? ghostRunMasks[(int)piece] : realMasks[(int)piece];
        return index >= mask.Length || mask[index] == '1';
    }

    /// <summary>Takes a piece out of the real mask and saves it with the map's progress (health excepted).</summary>
    public static void SetItemCollected(COLLECTABLE_PIECE piece, int index)
    {
        char[] mask = realMasks[(int)piece].PadRight(index + 1, '1').ToCharArray();
        mask[index] = '0';
        realMasks[(int)piece] = new string(mask);
        if (piece != COLLECTABLE_PIECE.HEALTH)
            PlayerPrefs.SetString("Collected-" + maskMapId + "-" + piece, realMasks[(int)piece]);
    }
}
