using UnityEngine;

/// <summary>The game's sounds. There is no audio device here, so it keeps what it was asked to play.</summary>
public class SoundFXManager : MonoBehaviour
{
    public string lastSound = string.Empty;
    public int soundCount;

    void Play(string sound)
    {
        lastSound = sound;
        soundCount++;
    }

    public void PlayCollectedPieceFX(COLLECTABLE_PIECE type) { Play("Collected" + type); }
    public void PlayCompletedObjectiveFX() { Play("CompletedObjective"); }
    public void PlayTimeStartFX() { Play("TimeStart"); }
}
