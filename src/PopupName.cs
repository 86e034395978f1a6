/// <summary>
/// Popup states used by the message box, the mini map and the Mother's Day popup (POPUP_DEFINE.POPUP_STATE values).
/// </summary>
public enum PopupName
{
    /// <summary>
    /// The values are not consecutive or ordered, and each must keep its number, so add new names
    /// without renumbering the existing ones.
    /// </summary>
    NONE = 0,

    /// <summary>Alert that the lives are already full, shown over the message box (POPUP_DEFINE.POPUP_FULLLIFE).</summary>
    AlertMessage = 23,

    /// <summary>Connection alert queued when the message box needs the network (POPUP_DEFINE.POPUP_CONNECTION).</summary>
    Message = 4,

    /// <summary>The lobby message box (POPUP_DEFINE.POPUP_MESSAGE).</summary>
    Lobby = 10,

    /// <summary>The stage mini map (POPUP_DEFINE.POPUP_MINIMAP).</summary>
    MiniMap = 47,

    /// <summary>Mother's Day welcome popup; no other popup uses this state.</summary>
    WelcomeMothersDay = 92,
}
