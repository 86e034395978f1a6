/// <summary>
/// The game's log calls: passes them on to UnityEngine.Debug.
/// </summary>
public static class Debug
{
    /// <summary>
    /// This class is in the global namespace, so Debug.Log in global-namespace code resolves here
    /// even under using UnityEngine. The enclosing namespace is searched before using directives.
    /// </summary>
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogFormat(format, args);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogErrorFormat(format, args);
    }
}
