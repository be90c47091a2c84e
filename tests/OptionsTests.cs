/*
 * Options set and flushed must survive a fresh boot on the same data folder. A second Harness uses
 * its own new folder and shows the default STORY mode, proving the values come from disk and not
 * from memory; h.Boot then reloads them from h's folder.
 */
using UnityEngine;
using Xunit;

public class OptionsTests
{
    [Fact]
    public void SavedOptionsOutliveAFlushAndAFreshLoad()
    {
        Harness h = new Harness();
        GlobalGameOptions.SetGameMode(GAME_MODE.TIMED);
        GlobalGameOptions.SetGameDifficulty(GAME_DIFFICULTY.NORMAL);
        GlobalGameOptions.SetSelectedMap(MAP_ID.PARK);
        GlobalGameOptions.SetPlayerControlsType(PLAYER_CONTROLS_TYPE.SLIDING);
        GlobalGameOptions.Flush();

        new Harness();
        Assert.Equal(GAME_MODE.STORY, GlobalGameOptions.GetGameMode());
        h.Boot();

        Assert.Equal(GAME_MODE.TIMED, GlobalGameOptions.GetGameMode());
        Assert.Equal(GAME_DIFFICULTY.NORMAL, GlobalGameOptions.GetGameDifficulty());
        Assert.Equal(MAP_ID.PARK, GlobalGameOptions.GetSelectedMapId());
        Assert.Equal(PLAYER_CONTROLS_TYPE.SLIDING, GlobalGameOptions.GetPlayerControlsType());
    }
}
