/// <summary>
/// A Graph API friend list (/me/friends, /me/invitable_friends), as FacebookManager reads it with JsonFx.
/// </summary>
public class FB_Friends
{
    /// <summary>
    /// The field names mirror the JSON keys, which is how JsonFx maps them; renaming one leaves it
    /// empty.
    /// </summary>
    public FB_Friends_Data[] data;
}

/// <summary>
/// One friend of a Graph API friend list.
/// </summary>
public class FB_Friends_Data
{
    public string id;
    public string name;
    public Picture picture;

    // "picture": {"data": {"url": ...}}
    public class Picture
    {
        public PictureData data;
    }

    public class PictureData
    {
        public string url;
    }
}
