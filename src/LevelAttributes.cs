/*
 * Per-map values set in the inspector: the map id and the story level's objective counts. The
 * Objective accessors return the fields unchanged.
 */
using UnityEngine;

/// <summary>What a map is and what its story level asks for.</summary>
public class LevelAttributes : MonoBehaviour
{
    public MAP_ID mapId;
    public int numTicketsToCollect = 3;
    public int numStarsToCollect = 2;
    public int numEasyChallengesToComplete = 1;
    public int numNormalChallengesToComplete = 1;

    public int ObjectiveNumTickets() { return numTicketsToCollect; }
    public int ObjectiveNumStars() { return numStarsToCollect; }
    public int ObjectiveNumEasyChallenges() { return numEasyChallengesToComplete; }
    public int ObjectiveNumNormalChallenges() { return numNormalChallengesToComplete; }
}
