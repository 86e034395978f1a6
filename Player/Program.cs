using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does what Unity's player would do for these scripts. It loads the first scene (the login scene unless
// another is named), runs frames on the virtual clock, and reads one typed command a line (see Commands).
public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Install();
        GameServerHost.EnsureRunning();
        Application.Offline = Environment.GetEnvironmentVariable("HEXA_OFFLINE") == "1";

        string first = args.Length > 0 ? args[0] : Scenes.First;
        SceneManager.LoadScene(first);
        EngineLoop.RunFor(1f);

        var commands = new Commands(Console.Out);
        Console.Out.WriteLine("scene " + SceneManager.ActiveSceneName + " loaded; type help for the commands");
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (!commands.Run(line))
                break;
        }
        GameServerHost.Stop();
        return 0;
    }
}
