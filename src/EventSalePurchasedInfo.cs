/// <summary>
/// An event sale package the player already bought (ev_labor_purchase_list).
/// </summary>
[System.Serializable]
public class EventSalePurchasedInfo
{
    /// <summary>
    /// InitPopup compares this with PackageList_Json.pid to show a slot as already bought.
    /// </summary>
    public int pay_id;              // pid of the bought package
}
