/// <summary>
/// Kinds of results kept while the server cannot be reached (OfflineDataManager).
/// Each name is a key of the game_offline_sync params holding the list of that kind; max is the number of kinds.
/// </summary>
public enum EnumOfflineDataType
{
    game_start,
    game_end,
    item_use,
    game_start_tbox,
    game_end_tbox,
    /// <summary>
    /// Not a kind: it must stay last so its value equals the number of kinds.
    /// </summary>
    max,
}
