using UnityEngine;

/// <summary>A barrier: where the mode shows it, riding into it stops the rider and shows its instruction.</summary>
public class BarrierPH : MonoBehaviour
{
    public string instruction = string.Empty;

    public void RefreshVisibility(bool withEffects)
    {
        bool shown = GameMasterX.HasInstance() && GameMasterX.Instance().IsBarrierShowable(this);
        collider.enabled = shown;
        if (renderer != null) renderer.enabled = shown;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Bicycle>() != null && GameMasterX.HasInstance() && GameMasterX.Instance().IsGameOn())
            GameMasterX.Instance().OnBarrierReached(this);
    }
}
