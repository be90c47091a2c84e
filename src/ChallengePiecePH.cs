using UnityEngine;

/// <summary>
/// A challenge placed on the map: the tricks to do in order (typeToDo holds CHALLENGE_TRICK_TYPE numbers,
/// trickToDo and paramToDo the trick and its minimum at the same index), the time limit, the flags
/// (CheckPointPH, ids in collection order) and the trigger that starts it. collectableId is its place in its
/// difficulty's item mask and names its reference ghost run.
/// </summary>
public class ChallengePiecePH : MonoBehaviour
{
    public COLLECTABLE_PIECE pieceType = COLLECTABLE_PIECE.EASY_CHALLENGE;
    public int collectableId;
    public BIKE_TRICK[] trickToDo = new BIKE_TRICK[0];
    public int[] typeToDo = new int[0];
    public float[] paramToDo = new float[0];
    public float timeLimit = 30f;
    public string topic = string.Empty;
    public string message = string.Empty;
    public bool hasShowMe = true;
    public ChallengePiece trigger;
    public CheckPointPH[] checkPoints = new CheckPointPH[0];

    public string GetChallengeId()
    {
        MAP_ID mapId = GameMasterX.HasInstance() ? GameMasterX.Instance().GetMapId() : MAP_ID.NONE;
        return mapId + "-" + pieceType + "-" + collectableId;
    }

    public string GetChallengeMessage() { return message; }
    public int GetCollectableId() { return collectableId; }
    public int NumCheckPoints() { return checkPoints.Length; }

    /// <summary>Brings back every flag and shows those the challenge lets the rider see.</summary>
    public void SetUpChallenge()
    {
        foreach (CheckPointPH cp in checkPoints) cp.gameObject.active = true;
        RefreshVisibility();
    }

    public void TearDownChallenge()
    {
        foreach (CheckPointPH cp in checkPoints) cp.SetShown(false);
    }

    public void RefreshVisibility()
    {
        foreach (CheckPointPH cp in checkPoints)
            if (cp.gameObject.active) cp.RefreshVisibility();
    }

    public void OnCollected()
    {
        GlobalGameOptions.SetItemCollected(pieceType, collectableId);
    }

    /// <summary>The trigger shows while the mode uses this difficulty's challenges and it is not yet completed.</summary>
    public void RefreshCollectedStatus(bool withEffects)
    {
        bool show = GameMasterX.HasInstance() && GameMasterX.Instance().IsCollectablePiecesEnabled(pieceType)
            && GlobalGameOptions.IsItemVisible(pieceType, collectableId);
        trigger.collider.enabled = show;
        if (trigger.renderer != null) trigger.renderer.enabled = show;
    }
}
