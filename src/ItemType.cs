/// <summary>
/// Item ids of the start boosters chosen in the level info popup (same ids as the item shop: 6 UFO, 7 turtle, 8 rocket/move booster).
/// </summary>
public enum ItemType
{
    /// <summary>
    /// These values are item ids, not indices, so casting 0 to ItemType gives no named member.
    /// </summary>
    UFO = 6,
    TURTLE = 7,
    ROCKET = 8,
}
