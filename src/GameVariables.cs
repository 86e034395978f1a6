/*
 * Holds tuning values for the earn animations of hearts, coins and medals, for quest rewards and
 * for the item shop, stored as a Unity ScriptableObject asset whose fields are edited in the
 * Inspector, where the Header attributes group them.
 */
using System;
using UnityEngine;

[Serializable]
public class CountValuePair
{
	public int count;

	public float time;
}

public class GameVariables : ScriptableObject
{
	public float EarnAroundRadius;

	public float EarnAroundTime;

	public float EarnMoveToTime;

	public float EarnAlphaInTime;

	public float EarnAlphaWaitTime;

	public float EarnAlphaOutTime;

	[Header("Heart")]
	public float EarnHeartScaleLobby;

	public float EarnHeartScaleInGame;

	public float EarnHeartAlpha;

	public CountValuePair EarnHeartShop;

	public CountValuePair EarnHeartAD;

	[Header("Coin")]
	public float EarnCoinScaleLobby;

	public float EarnCoinScaleInGame;

	public float EarnCoinAlpha;

	public CountValuePair[] EarnCoinShop;

	public CountValuePair EarnCoinQuest;

	public CountValuePair EarnCoinLeague;

	[Header("Medal")]
	public float EarnMedalScaleLobby;

	public float EarnMedalScaleInGame;

	public float EarnMedalAlpha;

	/// <summary>
	/// These are plain arrays; nothing in this class ties one array's length to another's.
	/// </summary>
	public int[] EarnMedalLimitsQuest;

	public CountValuePair[] EarnMedalQuest;

	public int[] EarnMedalLimitsClear;

	public CountValuePair[] EarnMedalClear;

	public CountValuePair EarnMedalFailed;

	[Header("QuestReward")]
	public float QuestRewardScale;

	public CountValuePair QuestReward;

	[Header("ItemShop")]
	public float ItemShopScaleLobby;

	public float ItemShopScaleInGame;

	public CountValuePair[] ItemShop;

	public float ItemShopMoveSpeed;
}
