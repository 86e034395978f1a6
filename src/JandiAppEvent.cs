using System.Collections.Generic;

/// <summary>
/// A message posted to a Jandi incoming webhook (NetworkManager.SendAppEventToJandi, serialized with JsonFx).
/// </summary>
public class JandiAppEvent
{
    /// <summary>
    /// JsonFx turns these field names into the message's JSON keys, so renaming a field changes
    /// what the webhook receives.
    /// </summary>
    public string body;
    public string connectColor;
    public List<JandiConnectInfo> connectInfo;
}

/// <summary>
/// One titled line of a Jandi webhook message.
/// </summary>
public class JandiConnectInfo
{
    public string title;
    public string description;

    public JandiConnectInfo(string title, string description)
    {
        this.title = title;
        this.description = description;
    }
}
