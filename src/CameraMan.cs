using UnityEngine;

/// <summary>Switches the game's cameras: the player camera follows the rider, the others are off while loading.</summary>
public class CameraMan : MonoBehaviour
{
    public Camera2D playerCamera;
    public Camera2D[] mainCameras;

    public void DisableMainCameras()
    {
        foreach (Camera2D c in mainCameras) c.gameObject.active = false;
    }

    public void EnablePlayerCamera()
    {
        playerCamera.gameObject.active = true;
    }

    public void Restart()
    {
        playerCamera.Restart();
    }

    public void SetTarget(Transform target, bool snap)
    {
        playerCamera.SetTarget(target, snap);
    }
}
