using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the host's scenes on a fresh data folder and keeps what the stand-ins show.</summary>
public class Harness
{
    public readonly StringWriter Output = new StringWriter();
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "bmx-tests-" + Guid.NewGuid().ToString("N"));

    public Harness()
    {
        Boot();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(DataPath, true); } catch (IOException) { } };
    }

    /// <summary>Boots again on the same data folder, as a new start of the program would.</summary>
    public void Boot()
    {
        GlobalGameOptions.hasShownButtonRef = GlobalGameOptions.dbgSkipCutScenes = GlobalGameOptions.dbgSkipStartScreens = false;
        GlobalGameOptions.dbgDoRandomMap = GlobalGameOptions.dbgIsInvincible = GlobalGameOptions.dbgGhostRunAlwaysUnpack = false;
        GlobalGameOptions.dbgGhostRunPlaybackControls = false;
        GlobalGameOptions.dbgGameLength = 0f;
        Scenes.Boot(DataPath);
        Engine.Out = Output;
    }

    public string Text { get { return Output.ToString(); } }

    /// <summary>The last value a text showed.</summary>
    public string Last(string textName)
    {
        string key = " text " + textName + " = \"";
        string all = Output.ToString();
        int at = all.LastIndexOf(key);
        if (at < 0) return null;
        int start = at + key.Length;
        return all.Substring(start, all.IndexOf('\n', start) - start).TrimEnd('\r').TrimEnd('"');
    }

    /// <summary>Runs host commands, as typed into the program.</summary>
    public Harness Do(params string[] commands)
    {
        foreach (string c in commands) Program.Run(c);
        return this;
    }

    public static GameMaster GM { get { return GameMasterX.Instance(); } }

    /// <summary>On the simplified buttons (EASY): hold Jump to pedal and compress, let go to jump.</summary>
    public Harness RideAndJump(float pedalSeconds = 1.5f)
    {
        return Do("press Jump", "wait " + pedalSeconds, "release Jump", "wait 0.05");
    }

    public static T Find<T>() where T : Component
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }
}
