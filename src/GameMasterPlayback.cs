/// <summary>
/// Playback: no riding; the level's kept timed run plays with the ghost-run controls, then the playback end
/// screen offers it again (Restart) or the menu.
/// </summary>
public class GameMasterPlayback : GameMaster
{
    protected override bool ShowStartLevelScreen() { return false; }

    protected override void OnReadyToBegin()
    {
        base.OnReadyToBegin();
        playerBMX.Disable();
        ghostRun.PlayGhostRunForLevel(GAME_MODE.TIMED, GetGameDifficulty(), GetMapId());
        if (!ghostRun.IsPlaying())
            guiManager.ShowEndPlaybackScreen("No run kept for " + GetMapTitle());
    }

    public override void OnGhostRunPlaybackFinished()
    {
        base.OnGhostRunPlaybackFinished();
        guiManager.ShowEndPlaybackScreen(GetMapTitle() + " run played");
    }
}
