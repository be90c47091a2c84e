/*
 * Awake records each direct child's local position and rotation in parallel lists that share one
 * index. Restart writes them back and reactivates each prop's whole object tree.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps the props placed under it and puts each back where it started when a round restarts.</summary>
public class PropManager : MonoBehaviour
{
    public static PropManager instance;

    private readonly List<Transform> props = new List<Transform>();
    private readonly List<Vector3> startPositions = new List<Vector3>();
    private readonly List<Quaternion> startRotations = new List<Quaternion>();

    void Awake()
    {
        instance = this;
        // Only children present at Awake are tracked.
        foreach (Transform prop in transform)
        {
            props.Add(prop);
            startPositions.Add(prop.localPosition);
            startRotations.Add(prop.localRotation);
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool Exists()
    {
        return instance != null;
    }

    public void Restart()
    {
        for (int i = 0; i < props.Count; i++)
        {
            // Destroyed props are skipped; the lists are never shortened, so the indices stay
            // aligned.
            if (props[i] == null) continue;
            props[i].localPosition = startPositions[i];
            props[i].localRotation = startRotations[i];
            props[i].gameObject.SetActiveRecursively(true);
        }
    }
}
