/// <summary>A health piece: collecting it gives a life back.</summary>
public class HealthPiece : CollectablePiece
{
    protected override COLLECTABLE_PIECE PieceType { get { return COLLECTABLE_PIECE.HEALTH; } }
    protected override void OnCollected(GameMaster gm) { gm.OnCollectedHealthPiece(this); }
}
