using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>Starts the game in-process as the player does and runs typed commands against it.</summary>
public static class Play
{
    public static string SavesDir { get; private set; }

    /// <summary>A fresh engine and saves folder, then Startup until the Menu has started.</summary>
    public static string Start()
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(1);
        SavesDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = Host.SavesFolder(new[] { "--saves", SavesDir });
        return Capture(() => Host.Start(Assets.Load()));
    }

    /// <summary>Start, then the menu's slot button: the Map scene loaded and started.</summary>
    public static string ToMap() => Start() + Run("click MainMenu/Slot 0");

    /// <summary>Runs each line as typed on standard input, stopping at quit; returns what it printed.</summary>
    public static string Run(params string[] commands) => Capture(() =>
    {
        foreach (var command in commands)
            if (!Commands.Execute(command)) break;
    });

    static string Capture(Action action)
    {
        var output = new StringWriter();
        var previous = Commands.Out;
        Commands.Out = output;
        try { action(); }
        finally { Commands.Out = previous; }
        return output.ToString();
    }

    public static GameObject Find(string path) => Commands.Find(path);

    public static T Find<T>(string path) where T : Component => Commands.Find(path)?.GetComponent<T>();

    /// <summary>The text of the Text at path.</summary>
    public static string Text(string path) => Find<UnityEngine.UI.Text>(path).text;
}
