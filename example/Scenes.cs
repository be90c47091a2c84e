using UnityEngine;

/// <summary>
/// The scenes and prefabs the engine would load from the game's project files, built in code with blank art.
/// Boot registers them; the tests call it too, so they run the scenes as the program joins them.
/// </summary>
public static partial class Scenes
{
    public static void Boot(string dataPath)
    {
        Engine.Reset(dataPath);
        GlobalGameOptions.UpdateMemoryFromPlayerPrefs();
    }
}
