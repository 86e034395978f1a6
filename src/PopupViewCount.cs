using System;
using System.Collections.Generic;

/// <summary>
/// How many more times a popup may open by itself this session (Lobby.DecreseViewCount).
/// </summary>
[Serializable]
public class PopupViewCount
{
    public int name;        // popup id
    public int count;       // views left
}

/// <summary>
/// The popup view counts, kept on the device as JSON (LocalDataManager.SetPopupViewCountJson).
/// </summary>
[Serializable]
public class PopupViewCountList
{
    /// <summary>
    /// The list starts empty rather than null, so a fresh instance can be added to or serialized
    /// straight away.
    /// </summary>
    public List<PopupViewCount> list = new List<PopupViewCount>();
}
