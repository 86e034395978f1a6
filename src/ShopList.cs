using System.Collections.Generic;

/// <summary>
/// Packages and coin items of the shop (shopInfo of the game data).
/// </summary>
[System.Serializable]
public class ShopList
{
    /// <summary>
    /// Serializable, so Unity's serializers fill these public fields.
    /// </summary>
    public List<PackageList_Json> shopPackageList;
    public List<CoinList_Json> shopCoinList;
}
