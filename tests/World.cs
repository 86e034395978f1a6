using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
        NewRun();
    }

    // The app started again on the same device: a new engine world, the same data folder (PlayerPrefs, saved files,
    // the server stand-in's state).
    public static void Restart()
    {
        EngineLoop.Reset();
        Scenes.Install();
        NewRun();
    }

    // The game's global flags and numbers (GameGlobalData) as they were before any test ran.
    static Dictionary<FieldInfo, object> firstGlobals;

    // A new run of the app: the game's global flags and numbers are back to their first values, the popup queue is
    // empty, and the singletons that Application.Quit marked as quitting may be made again.
    static void NewRun()
    {
        if (firstGlobals == null)
        {
            firstGlobals = new Dictionary<FieldInfo, object>();
            foreach (FieldInfo field in typeof(GameGlobalData).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly && (field.FieldType.IsValueType || field.FieldType == typeof(string)))
                    firstGlobals[field] = field.GetValue(null);
        }
        foreach (KeyValuePair<FieldInfo, object> first in firstGlobals)
            first.Key.SetValue(null, first.Value);
        POPUP_DEFINE.Clear();
        POPUP_DEFINE.POPUP_STATE = 0;
        foreach (Type type in Scenes.GameAssembly.GetTypes())
        {
            Type parent = type.BaseType;
            if (parent != null && parent.IsGenericType && !parent.ContainsGenericParameters)
                parent.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, false);
        }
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
