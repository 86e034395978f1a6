using System;
using System.IO;
using UnityEngine;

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
}
