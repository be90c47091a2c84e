using UnityEngine;

/// <summary>The trigger of a challenge: riding into it offers the challenge.</summary>
public class ChallengePiece : MonoBehaviour
{
    public ChallengePiecePH challengeInfo;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Bicycle>() != null && GameMasterX.HasInstance())
            GameMasterX.Instance().OnChallengeTriggered(this, challengeInfo);
    }
}
