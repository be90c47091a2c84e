/// <summary>A ticket piece, counted for the story level's ticket objective.</summary>
public class TicketPiece : CollectablePiece
{
    protected override COLLECTABLE_PIECE PieceType { get { return COLLECTABLE_PIECE.TICKET; } }
    protected override void OnCollected(GameMaster gm) { gm.OnCollectedTicketPiece(this); }
}
