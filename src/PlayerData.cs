/// <summary>
/// Player data indexes.
/// </summary>
public class PlayerData
{
    // The slots of GameGlobalData.aryItemUseHistory by the older item names (GameGlobalData.CalcItemHistoryPrice);
    // the same slots as ITEM_USE_HISTORY_TYPE.
    public enum ITEM_HISTORY_INDEX
    {
        /// <summary>
        /// These values are cast from ITEM_USE_HISTORY_TYPE, so renumbering that enum renumbers
        /// these slots too. Indexes already stored as ints keep their old numbers.
        /// </summary>
        HAMMER = (int)ITEM_USE_HISTORY_TYPE.PUNCH_GUN,
        SANDSHOVEL = (int)ITEM_USE_HISTORY_TYPE.SHOVEL,
        RESCUE = (int)ITEM_USE_HISTORY_TYPE.DART,
        LIFT = (int)ITEM_USE_HISTORY_TYPE.NET_GUN,
        SCISSORS = (int)ITEM_USE_HISTORY_TYPE.SISSORS,
        CONTINUE = (int)ITEM_USE_HISTORY_TYPE.MOVE_PACK,
        MOVE3 = (int)ITEM_USE_HISTORY_TYPE.MOVE3,
        UFO = (int)ITEM_USE_HISTORY_TYPE.UFO,
        TURTLE = (int)ITEM_USE_HISTORY_TYPE.TURTLE,
    }
}
