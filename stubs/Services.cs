// Stand-ins for the analytics service (Flurry) and the ad service (Advertise): no service is reached; each
// call is written as a line with its arguments.
using UnityEngine;

public static class Flurry
{
    static void Log(string call, params object[] args)
    {
        string[] parts = new string[args.Length];
        for (int i = 0; i < args.Length; i++) parts[i] = args[i] is Object o ? o.name : System.Convert.ToString(args[i]);
        Engine.Print("flurry " + call + "(" + string.Join(", ", parts) + ")");
    }
    public static void StartStorySession() { Log("StartStorySession"); }
    public static void EndStorySession() { Log("EndStorySession"); }
    public static void StartTimedSession() { Log("StartTimedSession"); }
    public static void EndTimedSession() { Log("EndTimedSession"); }
    public static void OnLoadLevel() { Log("OnLoadLevel"); }
    public static void OnReplayLatestGhostRun() { Log("OnReplayLatestGhostRun"); }
    public static void OnChallengeAccepted(string id, int attempts) { Log("OnChallengeAccepted", id, attempts); }
    public static void OnChallengeCompleted(string id, int attempts) { Log("OnChallengeCompleted", id, attempts); }
    public static void OnChallengeTimedOut(string id, int attempts) { Log("OnChallengeTimedOut", id, attempts); }
    public static void OnChallengeDeclined(string id) { Log("OnChallengeDeclined", id); }
    public static void OnChallengeShowMe(string id) { Log("OnChallengeShowMe", id); }
    public static void OnEndTimedRun(Object bicycle, Object bikeTrick) { Log("OnEndTimedRun", bicycle, bikeTrick); }
}

public static class Advertise
{
    public static void HideTopOfScreenBanner() { Engine.Print("advertise HideTopOfScreenBanner()"); }
}
