using System;
using UnityEngine;

// The start: plays the game's scenes here, in Unity's place (see README). The first argument names the
// PlayerPrefs file; commands come from standard input, one a line.
public static class Program
{
    public static int Main(string[] args)
    {
        var host = new GameHost(args.Length > 0 ? args[0] : "playerprefs.txt");
        Console.Write(host.Launch());
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            Console.Write(host.Run(line));
        }
        return 0;
    }
}
