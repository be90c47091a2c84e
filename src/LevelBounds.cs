using UnityEngine;

/// <summary>
/// The map's playable area. It hands its rectangle to the GameMaster's boundary and ends the run
/// (OnOutOfBounds) when the rider leaves it while the game is on.
/// </summary>
public class LevelBounds : MonoBehaviour
{
    public Rect bounds = new Rect(-20f, -10f, 400f, 60f);
    private bool wasOutside;

    void Start()
    {
        if (GameMasterX.HasInstance()) GameMasterX.Instance().boundary = bounds;
    }

    void Update()
    {
        if (!GameMasterX.HasInstance()) return;
        GameMaster gm = GameMasterX.Instance();
        bool outside = gm.IsGameOn() && !gm.IsWithinBoundary(gm.GetPlayerPosition());
        if (outside && !wasOutside) gm.OnOutOfBounds();
        wasOutside = outside;
    }
}
