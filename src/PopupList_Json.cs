using System;

/// <summary>
/// One entry of the server-driven popup list (GameData.popupList); the client reads no field of it.
/// </summary>
[Serializable]
public class PopupList_Json
{
}
