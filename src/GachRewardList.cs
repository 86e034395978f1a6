/// <summary>
/// One reward drawn from the gacha (set_gacha answer).
/// </summary>
[System.Serializable]
public class GachRewardList
{
	public int mid;				// gacha machine id
	public int reward_id;		// REWARD_ID of the reward
	/// <summary>
	/// Read the unit from reward_id: a plain count, or a duration in seconds.
	/// </summary>
	public int reward_num;		// count, or seconds for buffs and unlimited life
}
