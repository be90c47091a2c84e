/// <summary>A star, counted for the star objective and the star collector achievement.</summary>
public class StarPiece : CollectablePiece
{
    protected override COLLECTABLE_PIECE PieceType { get { return COLLECTABLE_PIECE.STAR; } }
    protected override void OnCollected(GameMaster gm) { gm.OnCollectedStarPiece(this); }
}
