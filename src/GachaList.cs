using System.Collections.Generic;

/// <summary>
/// The rewards each gacha machine can give (get_gacha answer).
/// </summary>
[System.Serializable]
public class GachaList
{
	/// <summary>
	/// May be null before get_gacha is answered. GachaInfoPopup then hides every reward icon.
	/// </summary>
	public List<GachaItem_Json> result;
}

/// <summary>
/// One reward of a gacha machine.
/// </summary>
[System.Serializable]
public class GachaItem_Json
{
	public int machine_type;	// 1: free gacha, 2: coin gacha
	public int tag;				// 1: shown on the machine
	public int reward_1;		// REWARD_ID of the reward
}
