/*
 * Loading scene 5 after choosing a mode and a map must start that mode on that map, put the player
 * at the level's spawn point and point the camera at the player, with no exception printed.
 */
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void LoadingTheGameSceneStartsTheSavedModesRoundOnItsMap()
    {
        GAME_MODE mode = GAME_MODE.TIMED;
        MAP_ID map = MAP_ID.PARK;
        Harness h = new Harness().Do("set GameMode " + mode, "set SelectedMap " + map, "load 5", "wait 0.5");

        GameMaster gm = GameMasterX.Instance();
        Assert.Equal(mode, gm.GetGameMode());
        Assert.Equal(map, gm.GetMapId());
        LevelAttributes level = Harness.Find<LevelAttributes>();
        Assert.Equal(map, level.mapId);
        Assert.Equal(level.transform.Find("PlayerSpawnPoint").position, gm.playerBMX.transform.position);
        Assert.Same(gm.playerBMX.transform, Harness.Find<CameraMan>().playerCamera.target);
        Assert.DoesNotContain("exception", h.Text);
    }
}
