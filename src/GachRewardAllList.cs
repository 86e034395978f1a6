using System.Collections.Generic;

/// <summary>
/// The set_gacha answer: the drawn rewards and the gacha state after the draw.
/// </summary>
[System.Serializable]
public class GachRewardAllList
{
	public int sale_pay_gacha;			// 1: the next coin gacha is on sale
	public int paid_gacha_count;		// coin gachas played so far
	public int gacha_remain_time;		// seconds until the next free gacha
	/// <summary>
	/// One entry for each reward drawn by this set_gacha call.
	/// </summary>
	public List<GachRewardList> reward;
}
