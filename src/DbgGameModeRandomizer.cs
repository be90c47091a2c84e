/*
 * On Start, overwrites the global difficulty, game mode and selected map with random choices, each
 * of which can be switched off. Integer Random.Range excludes its upper bound, so each switch
 * picks evenly among its cases.
 */
using UnityEngine;

public class DbgGameModeRandomizer : MonoBehaviour
{
    public GAME_MODE overrideMode;

    public bool doDifficulty = true;
    public bool doMode = true;
    public bool doMap = true;

    private void Start()
    {
        Debug.LogWarning("DbgGameModeRandomizer is on");

        if(doDifficulty)
        {
            // Range(0, 2) yields 0 or 1, so only EASY and NORMAL are chosen.
            switch(Random.Range(0, 2))
            {
                case 0:
                    GlobalGameOptions.SetGameDifficulty(GAME_DIFFICULTY.EASY);
                    break;
                case 1:
                    GlobalGameOptions.SetGameDifficulty(GAME_DIFFICULTY.NORMAL);
                    break;
            }
        }

        if(doMode)
        {
            switch(Random.Range(0, 4))
            {
                case 0:
                    GlobalGameOptions.SetGameMode(GAME_MODE.STORY);
                    break;
                case 1:
                    GlobalGameOptions.SetGameMode(GAME_MODE.FREERIDE);
                    break;
                case 2:
                    GlobalGameOptions.SetGameMode(GAME_MODE.TIMED);
                    break;
                case 3:
                    GlobalGameOptions.SetGameMode(GAME_MODE.COMPETITION);
                    break;
            }
        }
        else if(overrideMode != GAME_MODE.FREERIDE)
        {
            // With doMode off, overrideMode is applied unless it is FREERIDE, which leaves the
            // current mode unchanged.
            GlobalGameOptions.SetGameMode(overrideMode);
        }

        if(doMap)
        {
            // Range(0, 7) yields 0 to 6, one value per map case.
            switch(Random.Range(0, 7))
            {
                case 0:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.BEACH);
                    break;
                case 1:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.PARK);
                    break;
                case 2:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.SCHOOL);
                    break;
                case 3:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.CITY);
                    break;
                case 4:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.HALFPIPE);
                    break;
                case 5:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.MEGARAMP);
                    break;
                case 6:
                    GlobalGameOptions.SetSelectedMap(MAP_ID.BMXGAMES);
                    break;
            }
        }
    }
}
