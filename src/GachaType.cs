/// <summary>
/// Kind of gacha draw, sent as "flag" of set_gacha. Free and coin draws match the machine_type of the machines.
/// </summary>
public enum GachaType
{
    /// <summary>
    /// Values 1 and 2 must stay equal to machine_type and to GachaInfoPopup.TYPE.
    /// </summary>
    FREE_GACHA = 1,             // free machine
    PAY_GACHA = 2,              // coin machine
    /// <summary>
    /// Has no machine of its own; it is sent only as a set_gacha flag.
    /// </summary>
    REWARD_FREE_PREMIUM = 3,    // coin machine draw given free as an event sale reward
}
