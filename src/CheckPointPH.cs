/*
 * Shows or hides a flag by turning its collider and renderer on or off as GameMasterX's
 * IsCheckPointShowable decides, on Start and on request, and reports the bicycle riding into it to
 * GameMasterX.
 */
using UnityEngine;

/// <summary>A challenge flag: shown while the challenge shows it, reached by riding through it.</summary>
public class CheckPointPH : MonoBehaviour
{
    public int checkPointId;
    public string instruction = string.Empty;

    public int GetCheckPointID() { return checkPointId; }

    void Start()
    {
        RefreshVisibility();
    }

    public void RefreshVisibility()
    {
        SetShown(GameMasterX.HasInstance() && GameMasterX.Instance().IsCheckPointShowable(this));
    }

    public void SetShown(bool shown)
    {
        // A hidden flag's collider is off, so it raises no trigger.
        collider.enabled = shown;
        if (renderer != null) renderer.enabled = shown;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Bicycle>() != null && GameMasterX.HasInstance())
            GameMasterX.Instance().OnCheckPointReached(this);
    }
}
