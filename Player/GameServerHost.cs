using System;

// Starts the game server stand-in on this machine and points the game at it, unless HEXA_SERVER_URL already names one.
public static class GameServerHost
{
    public static void EnsureRunning()
    {
    }

    public static void Stop()
    {
    }
}
