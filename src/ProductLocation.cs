/// <summary>
/// Where a shop product was opened or listed from (GameGlobalData.CoinShopLocation, positionList).
/// </summary>
public enum ProductLocation
{
    /// <summary>
    /// NONE is 0, the default value of an unset field of this type.
    /// </summary>
    NONE = 0,
    NORMAL_SALE = 1,
}
