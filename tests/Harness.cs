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
    }

    /// <summary>Boots again on the same data folder, as a new start of the program would.</summary>
    public void Boot()
    {
        Scenes.Boot(DataPath);
        Engine.Out = Output;
    }

    public string Text { get { return Output.ToString(); } }

    /// <summary>Runs host commands, as typed into the program.</summary>
    public Harness Do(params string[] commands)
    {
        foreach (string c in commands) Program.Run(c);
        return this;
    }

    public static T Find<T>() where T : Component
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }
}
