using System;
using System.IO;
using UnityEngine;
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
}
