/// <summary>
/// Popup ids used by the level fail and treasure result popups.
/// </summary>
public class PopupDefine
{
    /// <summary>
    /// POPUP_DEFINE.POPUP_STATE values of those popups and the popups they queue after a failed level
    /// (the ids DropManager dispatches in the game scene).
    /// </summary>
    public static class PopUpIndex
    {
        /// <summary>
        /// 0 is the "no popup" value of POPUP_DEFINE.POPUP_STATE, not POPUP_DEFINE.POPUP_NONE (-1).
        /// The ids below are literals, so they only match POPUP_DEFINE as long as both sides hold
        /// the same numbers; changing one does not change the other.
        /// </summary>
        public const int NONE = 0;

        /// <summary>Level info popup, shown again to retry the level (POPUP_DEFINE.POPUP_LEVELINFO).</summary>
        public const int IN_GAME_FREE_LIFE = 1;

        /// <summary>Life shop: buy lives to play on (POPUP_DEFINE.POPUP_LIFESHOP).</summary>
        public const int GAME_START_EARN_LIFE = 7;

        /// <summary>The level fail popup (POPUP_DEFINE.POPUP_LEVELFAIL).</summary>
        public const int LEVEL_FAIL = 21;

        /// <summary>Free life popup for a player out of lives (POPUP_DEFINE.POPUP_FREELIFE).</summary>
        public const int OUT_GAME_LACK_LIFE = 26;

        /// <summary>Start item recommendation (POPUP_DEFINE.POPUP_ITEMRECOMMEND).</summary>
        public const int RECOM_START_LIFE = 49;

        /// <summary>Treasure level clear popup (POPUP_DEFINE.POPUP_TREASURELEVELCLEAR).</summary>
        public const int LEVEL_TREASURE_CLEAR = 53;

        /// <summary>Treasure level fail popup (POPUP_DEFINE.POPUP_TREASURELEVELFAIL).</summary>
        public const int LEVEL_TREASURE_FAIL = 54;
    }
}
