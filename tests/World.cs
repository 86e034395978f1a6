using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// A fresh world for a test: the engine stand-in reset, an empty data folder, the start's scenes installed.
public static class World
{
    public static void Fresh()
    {
        string folder = Path.Combine(Path.GetTempPath(), "hexa-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HEXA_DATA_DIR", folder);
        EngineLoop.Reset();
        Scenes.Install();
    }

    // A fresh world with the server stand-in running (stop it with GameServerHost.Stop()), the login scene loaded and
    // the guest button pressed; returns once the Lobby scene is loaded.
    public static void LoginAsGuest()
    {
        Fresh();
        GameServerHost.EnsureRunning();
        SceneManager.LoadScene(Scenes.First);
        EngineLoop.RunFor(3f);
        Commands.Click("guestLoginButton");
        for (int i = 0; i < 120 && SceneManager.ActiveSceneName != "Lobby"; i++)
            EngineLoop.RunFor(0.5f);
        if (SceneManager.ActiveSceneName != "Lobby")
            throw new InvalidOperationException("the guest login did not reach the Lobby");
    }
}
