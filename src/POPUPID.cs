/// <summary>
/// In-game popup ids of the option popup: its own state and the popups it queues with POPUP_DEFINE.Add
/// (the ids DropManager dispatches).
/// </summary>
public static class POPUPID
{
    /// <summary>
    /// 0 is what POPUP_DEFINE.IsDisplayed reads as no popup shown. It is not the empty-queue result
    /// of GetNextPopup, which is POPUP_DEFINE.POPUP_NONE (-1).
    /// </summary>
    public const int EMPTY = 0;

    /// <summary>Level info popup: retrying a level goes through it (POPUP_DEFINE.POPUP_LEVELINFO).</summary>
    public const int IN_GAME_LOADING = 1;

    /// <summary>The in-game option popup itself (POPUP_DEFINE.POPUP_INGAMEOPTION).</summary>
    public const int OPTION = 17;

    /// <summary>Quest / one-clear continue popup (POPUP_DEFINE.POPUP_QUESTCONINUE).</summary>
    public const int ONECLEAR_QUEST_CONTINUE = 37;

    /// <summary>Treasure level info popup: retrying a treasure level (POPUP_DEFINE.POPUP_TREASURELEVELINFO).</summary>
    public const int IN_GAME_LOADING_TREASURE = 51;

    /// <summary>Treasure continue popup (POPUP_DEFINE.POPUP_TREASURECONTINUE).</summary>
    public const int TREASURE_ONECLEAR_CONTINUE = 66;
}
