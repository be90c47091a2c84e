using UnityEngine;

/// <summary>
/// Ghost recorder, for making reference runs: the ride starts at once and is recorded as a trick reference
/// until the first combo is banked; accepting a challenge records a challenge reference instead, until the
/// challenge is complete. The recording is kept in the latest ghost-run file and played back for review.
/// </summary>
public class GameMasterGhostRecorder : GameMasterChallenge
{
    private bool recordingChallenge;
    private bool reviewing;

    protected override bool ShowStartLevelScreen() { return false; }

    protected override void OnReadyToBegin()
    {
        base.OnReadyToBegin();
        StartGame();
    }

    protected override void StartGame()
    {
        base.StartGame();
        recordingChallenge = false;
        reviewing = false;
        ghostRun.SaveTrickReferenceGhostRun();
    }

    public override bool IsCollectablePiecesEnabled(COLLECTABLE_PIECE type)
    {
        return type == COLLECTABLE_PIECE.EASY_CHALLENGE && GetGameDifficulty() == GAME_DIFFICULTY.EASY
            || type == COLLECTABLE_PIECE.NORMAL_CHALLENGE && GetGameDifficulty() == GAME_DIFFICULTY.NORMAL;
    }

    public override void OnChallengeAccepted()
    {
        base.OnChallengeAccepted();
        recordingChallenge = true;
        ghostRun.SaveChallengeReferenceGhostRun();
    }

    protected override bool CheckChallengeIsCompleted()
    {
        if (!base.CheckChallengeIsCompleted()) return false;
        FinishRecording("challenge");
        return true;
    }

    public override void OnComboAwarded()
    {
        base.OnComboAwarded();
        if (!recordingChallenge && IsGameOn()) FinishRecording("trick");
    }

    void FinishRecording(string kind)
    {
        ghostRun.FinishGhostRun(true, 0f);
        Debug.Log("recorded a " + kind + " reference in " + Application.persistentDataPath + "/BMXGhostRun-Latest.txt");
        EndGame();
        reviewing = true;
        ghostRun.PlayLatestReferenceGhostRun();
    }

    public override void OnGhostRunPlaybackFinished()
    {
        base.OnGhostRunPlaybackFinished();
        if (reviewing) guiManager.ShowEndPlaybackScreen("Reference recorded");
        reviewing = false;
    }
}
