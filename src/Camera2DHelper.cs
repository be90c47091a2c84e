using UnityEngine;

/// <summary>Carries a velocity for a camera target that has no Rigidbody of its own (a ghost's replayed speed).</summary>
public class Camera2DHelper : MonoBehaviour
{
    public Vector3 velocity;
}
