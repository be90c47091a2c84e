using UnityEngine;

/// <summary>
/// Freeride: ride the map with no clock, scoring combos into a total and keeping the best combo. Health pieces
/// are out; the ride ends when the rider dies (last life or out of bounds), with the freeride end screen.
/// </summary>
public class GameMasterFreeride : GameMaster
{
    protected override void PrepareGame()
    {
        base.PrepareGame();
        CancelInvoke("End");
    }

    protected override bool ShowStartLevelScreen()
    {
        guiManager.ShowStartFreerideScreen(GetMapTitle() + " Freeride");
        Announcer.instance.ClearAnnouncements();
        return true;
    }

    protected override void OnReadyToBegin()
    {
        base.OnReadyToBegin();
        Announcer.instance.ShowPopupTitleForGo();
        StartGame();
    }

    public override bool IsCollectablePiecesEnabled(COLLECTABLE_PIECE type) { return type == COLLECTABLE_PIECE.HEALTH; }
    public override bool ShouldShowComboScore() { return true; }
    public override bool ShouldShowTotalScore() { return true; }
    public override bool ShouldShowBestComboScore() { return true; }

    public override void OnPlayerDie()
    {
        base.OnPlayerDie();
        EndGame();
    }

    protected override void EndGame()
    {
        if (!IsGameOn()) return;
        base.EndGame();
        Announcer.instance.ShowPopupTitleForGameOver();
        Invoke("End", 3f);
    }

    void End()
    {
        guiManager.ShowNewAchievements(new GuiManager.AchievementsListContinue(ShowEndLevelScreen), true);
    }

    void ShowEndLevelScreen()
    {
        guiManager.ShowEndFreerideScreen(bikeTrick.GetTotalScore(), bestComboScore, bestComboLength);
        Announcer.instance.ClearAnnouncements();
    }
}
