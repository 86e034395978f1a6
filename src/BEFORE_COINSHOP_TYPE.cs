/// <summary>
/// Popups shown before the coin shop opens (ShowBeforeCoinshop), by popup id.
/// </summary>
public enum BEFORE_COINSHOP_TYPE
{
    /// <summary>
    /// The value must stay equal to the popup id it names.
    /// </summary>
    POP_OPTIMOVE = 85,      // POPUP_DEFINE.POPUP_OPTIMOVE_TARGETING
}
