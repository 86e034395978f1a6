/// <summary>
/// In which scene a popup queued before the coin shop may be shown.
/// </summary>
public enum USE_POPUP_TYPE
{
    /// <summary>
    /// ALL is value 0, so a field left unset allows any scene.
    /// </summary>
    ALL,
    LOBBY_ONLY,
    INGAME_ONLY,
}
