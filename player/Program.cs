using System;
using UnityEngine;

/// <summary>
/// The host that plays the Unity player: loads the data, starts the Startup scene, then reads one
/// command a line from standard input until quit, end of input or Application.Quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Application.persistentDataPath = Host.SavesFolder(args);
        Host.Start(Assets.Load());
        string line;
        while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            if (!Commands.Execute(line)) break;
        }
        return 0;
    }
}
