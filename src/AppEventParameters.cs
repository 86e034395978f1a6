/// <summary>
/// Parameter-key constants for event dictionaries. Every value matches its name except LAST_LEVEL,
/// which maps to the key "LAST_EXAMINED_LEVEL".
/// </summary>
public class AppEventParameters
{
    public const string FROM_WHERE = "FROM_WHERE";
    public const string LEVEL = "LEVEL";
    public const string TREASURE_LEVEL = "TREASURE_LEVEL";


    public const string LEVEL_TYPE = "LEVEL_TYPE";
    public const string PLAYER_LEVEL = "PLAYER_LEVEL";
    public const string LAST_LEVEL = "LAST_EXAMINED_LEVEL";
    public const string CURRENT_COINS = "CURRENT_COINS";
    public const string CURRENT_LIVES = "CURRENT_LIVES";

    public const string ITEM_NAME = "ITEM_NAME";
    public const string ITEM_ID = "ITEM_ID";
    public const string TARGET_ITEM = "TARGET_ITEM";
    public const string TARGET_PRICE = "TARGET_PRICE";
}
