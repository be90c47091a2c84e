/*
 * CollectedPieceFX and CrashDustFX queue bursts. Each Update emits from every queued burst for
 * that frame's time and drops it once its time runs out. instance points at the most recently
 * awakened manager and is cleared only by that same one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays the level's particle bursts: each one emits from its particle system for burstTime seconds.</summary>
public class ParticleManager : MonoBehaviour
{
    public static ParticleManager instance;

    public ParticleSystem collectedPieceParticles;
    public ParticleSystem crashDustParticles;
    public float burstTime = 0.5f;

    private class Burst { public ParticleSystem particles; public Vector3 position; public float timeLeft; }
    private readonly List<Burst> bursts = new List<Burst>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool Exists()
    {
        return instance != null;
    }

    /// <summary>Stops every running burst.</summary>
    public void Restart()
    {
        bursts.Clear();
    }

    public void CollectedPieceFX(COLLECTABLE_PIECE type, Vector3 position)
    {
        bursts.Add(new Burst { particles = collectedPieceParticles, position = position, timeLeft = burstTime });
    }

    public void CrashDustFX(Transform t)
    {
        // The position is copied at the call, so the dust stays put if the transform moves.
        bursts.Add(new Burst { particles = crashDustParticles, position = t.position, timeLeft = burstTime });
    }

    void Update()
    {
        // The loop runs over a copy because removing from the list while enumerating it would
        // throw.
        foreach (Burst b in bursts.ToArray())
        {
            b.particles.EmitParticles(b.position, Quaternion.identity, Time.deltaTime);
            b.timeLeft -= Time.deltaTime;
            // For example, a burstTime of 0.5 at 0.02 s per frame lasts about 25 frames.
            if (b.timeLeft <= 0f) bursts.Remove(b);
        }
    }
}
