/// <summary>
/// Reward ids of the gacha (GachRewardList.reward_id, GachaItem_Json.reward_1).
/// Oil is unlimited life; the counts of every reward here are seconds.
/// The oil rewards are also the costume wear items 10 ~ 12 that end with unlimited life (LifeManager).
/// </summary>
public enum REWARD_ID
{
    /// <summary>
    /// These ids are stored in gacha data and must not be renumbered. Values 10 to 12 also match
    /// the costume items.
    /// </summary>
    GACHA_OFF_OIL_30_MINUTE = 10,
    GACHA_OIL_30_MINUTE = 11,
    GACHA_OIL_60_MINUTE = 12,

    GACHA_TURTLE_60_SECOND_PERSMIN = 13,
    GACHA_TURTLE_60_SECOND = 14,
    GACHA_TURTLE_5_MINUTE_PERSMIN = 15,

    GACHA_UFO_60_SECOND_PERSMIN = 16,
    GACHA_UFO_60_SECOND_PEASMIN = 17,
    GACHA_UFO_5_MINUTE_PERSMIN = 18,

    GACHA_ONEMORE = 19,
    GACHA_ONEMORE_30_SECOND = 20,

    GACHA_ROCKET_10_SECOND = 21,
    GACHA_ROCKET_10_SECOND_OTHERPICO = 22,
    GACHA_ROCKET_10_SECOND_OTHERPICO_PERS = 23,
}
