using UnityEngine;

/// <summary>
/// Root object of the app; tools that must stay for the whole run (the debugger) are parented to it.
/// </summary>
public class GameStart : Singleton<GameStart>
{
    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create it with new.
    /// </summary>
    protected GameStart()
    {
    }
}
