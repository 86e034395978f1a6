/// <summary>
/// Item ids of notice rewards; their counts are seconds.
/// </summary>
public enum Item_ID_Define
{
    /// <summary>
    /// Two ids carry the same unlimited-life reward, so a check for one misses the other.
    /// </summary>
    LIFE_1 = 10,    // unlimited life
    LIFE_2 = 11,    // unlimited life
    HEART = 13,     // medal buff
}
