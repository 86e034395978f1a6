/// <summary>
/// Event-name constants whose values equal their identifiers. They cover opening and closing the
/// coin shop and the starter pack, each with an _INGAME variant, plus coin purchase attempt and
/// abort.
/// </summary>
public class AppEventNames
{
    public const string OPEN_COIN_SHOP = "OPEN_COIN_SHOP";
    public const string CLOSE_COIN_SHOP = "CLOSE_COIN_SHOP";
    public const string OPEN_STARTERPACK = "OPEN_STARTERPACK";
    public const string CLOSE_STARTERPACK = "CLOSE_STARTERPACK";

    public const string OPEN_COIN_SHOP_INGAME = "OPEN_COIN_SHOP_INGAME";
    public const string CLOSE_COIN_SHOP_INGAME = "CLOSE_COIN_SHOP_INGAME";
    public const string OPEN_STARTERPACK_INGAME = "OPEN_STARTERPACK_INGAME";
    public const string CLOSE_STARTERPACK_INGAME = "CLOSE_STARTERPACK_INGAME";

    public const string COIN_PURCHASE_ATTEMPT = "COIN_PURCHASE_ATTEMPT";
    public const string COIN_PURCHASE_ABORT = "COIN_PURCHASE_ABORT";
}
