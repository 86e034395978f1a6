/// <summary>
/// The in-game items whose use is counted this session: the index of each in GameGlobalData.aryItemUseHistory.
/// </summary>
public enum ITEM_USE_HISTORY_TYPE
{
    /// <summary>
    /// Each value is an array index, so values must stay dense from 0.
    /// </summary>
    PUNCH_GUN = 0,
    SHOVEL = 1,
    DART = 2,
    NET_GUN = 3,
    SISSORS = 4,
    MOVE_PACK = 5,      // +5 moves bought when the moves run out
    MOVE3 = 6,          // +3 moves booster
    UFO = 7,
    TURTLE = 8,
}
