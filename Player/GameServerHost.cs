using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;

// Starts the game server stand-in on this machine and points the game at it (HEXA_SERVER_URL), unless
// HEXA_SERVER_URL already names a server. HEXA_SERVER_PORT picks its port (default: a free one).
public static class GameServerHost
{
    static GameServer server;

    public static GameServer Server
    {
        get { return server; }
    }

    public static void EnsureRunning()
    {
        if (server != null || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HEXA_SERVER_URL")))
            return;
        int.TryParse(Environment.GetEnvironmentVariable("HEXA_SERVER_PORT"), out int port);
        server = new GameServer(Path.Combine(Application.persistentDataPath, "server"));
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", server.Start(port));
    }

    public static void Stop()
    {
        if (server == null)
            return;
        server.Stop();
        server = null;
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", null);
    }
}
