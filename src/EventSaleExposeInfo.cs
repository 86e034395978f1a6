/// <summary>
/// Whether and how the event sale is shown to the player (ev_labor_expose_info).
/// </summary>
[System.Serializable]
public class EventSaleExposeInfo
{
    public string group;            // target group of the player: "a" ~ "h", empty when not targeted
    public int pack_remain_time;    // seconds left of the sale
}
