/// <summary>
/// Popup ids that the event managers register to be shown before the coin shop (ShowBeforeCoinshop).
/// </summary>
public static class POPUP_KEY
{
    /// <summary>The event sale popup (POPUP_DEFINE.POPUP_EVENT_SALE).</summary>
    public const int SVC_EVENTSALE = 83;
}
