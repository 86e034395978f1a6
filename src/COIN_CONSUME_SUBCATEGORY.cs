/// <summary>
/// What coins were spent on: SUB_CATEGORY of the COIN_CONSUMED_M_1 app event (FacebookManager.SendAppEventConsumeCoin).
/// </summary>
public enum COIN_CONSUME_SUBCATEGORY
{
    /// <summary>
    /// Values count up from 0 in declaration order, so new members go at the end.
    /// </summary>
    MOVE_PLUS,
    PUNCH_GUN,
    SAND_SHOVEL,
    CROSS_DART,
    NET_GUN,
    SPECIAL_UFO,
    SPECIAL_TURTLE,
    SPECIAL_MOVE_PLUS_3,
    SCISSORS,
    LEVEL_AD_BOOSTER,
    LIFE,
}
