using UnityEngine;

/// <summary>
/// The wreck shown when the rider dies: head and wheels take over the bike's pose and velocity, fly with gravity
/// and come to rest on the ground. The head's active flag tells whether a wreck is shown.
/// </summary>
public class DeadPlayer : MonoBehaviour
{
    public GameObject head;
    public GameObject wheelF;
    public GameObject wheelR;
    public float groundHeight;

    public void Show(Transform rider, Vector3 velocity, Vector3 angularVelocity, Transform bikeWheelF, Transform bikeWheelR, Color colour)
    {
        Place(head, rider, velocity, angularVelocity, colour);
        Place(wheelF, bikeWheelF, velocity, angularVelocity, colour);
        Place(wheelR, bikeWheelR, velocity, angularVelocity, colour);
    }

    void Place(GameObject piece, Transform from, Vector3 velocity, Vector3 angularVelocity, Color colour)
    {
        piece.SetActiveRecursively(true);
        piece.transform.position = from.position;
        piece.transform.rotation = from.rotation;
        piece.GetComponent<Rigidbody>().velocity = velocity;
        piece.GetComponent<Rigidbody>().angularVelocity = angularVelocity;
        foreach (SpriteRoot s in piece.GetComponentsInChildren<SpriteRoot>()) s.SetColor(colour);
    }

    public void Hide()
    {
        head.SetActiveRecursively(false);
        wheelF.SetActiveRecursively(false);
        wheelR.SetActiveRecursively(false);
    }

    void FixedUpdate()
    {
        foreach (GameObject piece in new[] { head, wheelF, wheelR })
        {
            if (!piece.active || piece.transform.position.y > groundHeight) continue;
            Vector3 p = piece.transform.position;
            piece.transform.position = new Vector3(p.x, groundHeight, p.z);
            piece.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }
}
