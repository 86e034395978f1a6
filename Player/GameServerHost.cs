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
        LoadShippedLevels(server);
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", server.Start(port));
    }

    // The server has the levels that ship with the game (Resources/InitData/GameLevelData: a 4-byte length, then
    // BZip2), as the game's own server has, so that game_start answers the same boards.
    static void LoadShippedLevels(GameServer server)
    {
        string file = Path.Combine(Resources.Root, "InitData", "GameLevelData.bytes");
        if (!File.Exists(file))
            return;
        byte[] data = File.ReadAllBytes(file);
        using (var input = new MemoryStream(data, 4, data.Length - 4))
        using (var output = new MemoryStream())
        {
            ICSharpCode.SharpZipLib.BZip2.BZip2.Decompress(input, output, false);
            server.LoadLevels(System.Text.Encoding.UTF8.GetString(output.ToArray()));
        }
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
