/*
 * Decides whether a random booster can be offered for watching an ad, and records the booster
 * drawn. Initialize sets the limits and loads the first reward table entry with type 1 from
 * NetworkManager. IsBoosterAvailable then checks that table, player and level limits, the
 * remaining ad count and plays since the last ResetPlayCount. GetRandomBooster draws an id and
 * keeps it until ClearBooster resets it to -1.
 */
using UnityEngine;

public class InGameBoosterAdManager
{
    #region static constants
    public static int DEFAULT_AVAILABLE_AD_COUNT = 10;
    public static int DEFAULT_COIN_PRICE = 3;
    public static int DEFAULT_LEVEL_PLAY_COUNT = 3;
    public static int DEFAULT_LEVEL_LIMIT = 15;
    #endregion

    /// <summary>
    /// Starts at 0, so IsBoosterAvailable stays false until SetReaminAdCount sets a positive count.
    /// </summary>
    private int remainADCount = 0;
    public int coinPrice = DEFAULT_COIN_PRICE; 

    public int MaxAvailableShowCount = DEFAULT_AVAILABLE_AD_COUNT;
    public int LevelPlayCount = DEFAULT_LEVEL_PLAY_COUNT;
    public int LevelLimit = DEFAULT_LEVEL_LIMIT;

    private const int NO_BOOSTER = -1;
    private int earnBoosterID = NO_BOOSTER;
    private int nowPlayCount = 0;

    private AdRewardTable adRewardTable = new AdRewardTable();

    public int RemainAdCount { get { return remainADCount; } }

    /// <summary>
    /// Clamped at zero, so calls made after the count runs out leave it at 0.
    /// </summary>
    public void DecreaseRemainAdCount()
    {
        remainADCount = remainADCount - 1;
        if (remainADCount < 0)
            remainADCount = 0;
    }

    public void ClearBooster()
    {
        earnBoosterID = NO_BOOSTER;
    }
    
    public int EarnedBoosterID { get { return earnBoosterID; } }


    public void SetReaminAdCount(int count)
    {
        remainADCount = count;
    }

    public void IncreasePlayCount()
    {
        nowPlayCount = nowPlayCount + 1;
    }

    public void ResetPlayCount()
    {
        nowPlayCount = 0;
    }


    public void Initialize(int maxAdCount, int maxPlayCount, int lvLimit)
    {
        MaxAvailableShowCount = maxAdCount;
        LevelPlayCount = maxPlayCount;
        LevelLimit = lvLimit;

        var ret = Singleton<NetworkManager>.Instance.adRewardTable;
        // Only the first entry with type 1 is used; if none exists, adRewardTable stays empty and
        // IsBoosterAvailable returns false.
        var data = ret.Find(table =>
        {
            return table.type == 1;
        });

        if (data != null)
        {
            adRewardTable.Initialize(data);
        }
    }

    public void InitCoin(int coin)
    {
        coinPrice = coin;
    }
    

    /// <summary>
    /// All checks must pass. The player needs game_level &gt;= LevelLimit, reg_since_ago of at
    /// least 30 and a pay_count of 0, outside a tutorial. The level argument must also reach
    /// LevelLimit unless this is a treasure level. Example: with LevelPlayCount 3,
    /// IncreasePlayCount must have run three times since the last ResetPlayCount; LevelPlayCount 0
    /// skips that check.
    /// </summary>
    public bool IsBoosterAvailable(int level)
    {
        if (adRewardTable.RewardTableCount() == 0)
            return false;

        if (Singleton<NetworkManager>.Instance.userInfo.game_level < LevelLimit)
            return false;

        if (GameGlobalData.isTreauseLevel == false)
        {
            if (level < LevelLimit)  // 트리거 레벨이 아니면
                return false;
        }

        if (GameGlobalData.isTutorial == true)
            return false;

        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < 30)
            return false;

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            return false;

        if (remainADCount <= 0)
            return false;

        if (LevelPlayCount != 0 && nowPlayCount < LevelPlayCount)
            return false;

        return true;
    }
    
    /// <summary>
    /// Overwrites earnBoosterID, so EarnedBoosterID reports the latest draw until ClearBooster
    /// runs.
    /// </summary>
    public int GetRandomBooster()
    {
        earnBoosterID = adRewardTable.GetRandomBooster();
        return earnBoosterID;
    }
}
