/*
 * Moves the camera toward a point offset from its target and led along x by the target's velocity,
 * easing there each LateUpdate or jumping there through Snap on Restart or a snapping SetTarget.
 */
using UnityEngine;

/// <summary>
/// A side-on camera that follows its target, leading it by the target's velocity (its Rigidbody's, or the
/// Camera2DHelper a ghost carries).
/// </summary>
public class Camera2D : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = new Vector3(0f, 1.5f, -10f);
    public float followSpeed = 5f;
    public float lookAhead = 0.3f;

    public void SetTarget(Transform t, bool snap)
    {
        target = t;
        if (snap) Snap();
    }

    public void Restart()
    {
        Snap();
    }

    void Snap()
    {
        if (target != null) transform.position = Wanted();
    }

    /// <summary>
    /// Needs a non-null target: a Camera2DHelper's velocity wins over a Rigidbody's; with
    /// velocity.x 10 and lookAhead 0.3 the point sits 3 units ahead.
    /// </summary>
    Vector3 Wanted()
    {
        Vector3 velocity = Vector3.zero;
        Camera2DHelper helper = target.GetComponent<Camera2DHelper>();
        if (helper != null) velocity = helper.velocity;
        else if (target.GetComponent<Rigidbody>() != null) velocity = target.GetComponent<Rigidbody>().velocity;
        return target.position + offset + new Vector3(velocity.x * lookAhead, 0f, 0f);
    }

    public bool IsTargetOnRightSide()
    {
        return target != null && target.position.x > transform.position.x;
    }

    void LateUpdate()
    {
        if (target == null) return;
        // Each frame closes followSpeed times deltaTime of the remaining gap.
        transform.position = Vector3.Lerp(transform.position, Wanted(), followSpeed * Time.deltaTime);
    }
}
