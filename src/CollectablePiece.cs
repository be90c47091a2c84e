using UnityEngine;

/// <summary>
/// A piece the rider collects by riding through it (health, ticket, star). The id is its place in its map
/// group's item mask: a collected piece leaves the mask and is hidden, and stays hidden while the mask says so.
/// </summary>
public abstract class CollectablePiece : MonoBehaviour
{
    public int id;

    protected abstract COLLECTABLE_PIECE PieceType { get; }
    protected abstract void OnCollected(GameMaster gm);

    bool IsShowable()
    {
        return GameMasterX.HasInstance() && GameMasterX.Instance().IsCollectablePiecesEnabled(PieceType)
            && GlobalGameOptions.IsItemVisible(PieceType, id);
    }

    public void RefreshCollectedStatus(bool withEffects)
    {
        bool show = IsShowable();
        if (withEffects && collider.enabled && !show) GameMasterX.Instance().PlayCollectedPieceFX(transform.position, PieceType);
        collider.enabled = show;
        if (renderer != null) renderer.enabled = show;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Bicycle>() == null || !IsShowable() || !GameMasterX.Instance().IsGameOn()) return;
        GlobalGameOptions.SetItemCollected(PieceType, id);
        GameMasterX.Instance().PlayCollectedPieceFX(transform.position, PieceType);
        RefreshCollectedStatus(false);
        OnCollected(GameMasterX.Instance());
    }
}
