using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's host on a fresh PlayerPrefs file (optionally holding saved values) and records what
/// the ad stand-in prints. Every test gets a new world: EngineHost.Reset runs in GameHost's constructor.
/// </summary>
public sealed class TestHost : IDisposable
{
    public readonly GameHost Host;
    public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public TestHost(string savedPrefs = "", bool launch = true)
    {
        foreach (var name in new[] { "AD_CHANNEL", "AD_VIDEO", "AD_INTERS", "AD_EXIT" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
        File.WriteAllText(PrefsFile, savedPrefs);
        Console.SetOut(output);
        Host = new GameHost(PrefsFile);
        if (launch)
        {
            Host.Launch();
        }
    }

    /// <summary>Runs commands, one a line, and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        var printed = "";
        foreach (var command in commands)
        {
            printed += Host.Run(command);
        }
        return printed;
    }

    /// <summary>What the stand-ins printed on standard output so far ([ad] lines).</summary>
    public string Output => output.ToString();

    public static T Find<T>(string objectName) where T : Component
    {
        return EngineHost.Find(objectName).GetComponent<T>();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PrefsFile);
    }
}
