using System;
using System.Collections.Generic;

/// <summary>
/// Answer of the treasure map check: the treasure levels, their sub levels, the rewards and the time left.
/// </summary>
[Serializable]
public class TreasureCheckInfo
{
    public List<tBoxGameInfo_Json> tboxGameRankList;        // treasure levels
    public List<tBoxSubGameInfo_Json> subTboxGameList;      // sub levels of the treasure levels
    public int tboxRemainTime;                              // seconds until the treasure map closes
    public List<TreasureRewardsInfo> tboxRewardList;        // rewards per treasure level
    public int tboxID;                                      // id of the running treasure map
}

/// <summary>
/// Rewards of one treasure level: up to five reward types (TreasureRewardIconImage index + 1, 0 = none) with their counts.
/// </summary>
[Serializable]
public class TreasureRewardsInfo
{
    public int gid;             // treasure level
    /// <summary>
    /// A reward_N of 0 marks an empty slot. TreasureRewardInfoPopup counts the non-zero ones and
    /// reads reward_1 up to that count, so filled slots must start at reward_1 with no gaps.
    /// </summary>
    public int reward_1;
    public int reward_1_num;
    public int reward_2;
    public int reward_2_num;
    public int reward_3;
    public int reward_3_num;
    public int reward_4;
    public int reward_4_num;
    public int reward_5;
    public int reward_5_num;
}

/// <summary>
/// Rewards handed out when a treasure level is cleared.
/// </summary>
[Serializable]
public class TreasureResult_Json
{
    public List<TreasureRewardInfo> rewardInfo;
}

/// <summary>
/// One reward of a cleared treasure level.
/// </summary>
[Serializable]
public class TreasureRewardInfo
{
    public int reward_type;     // reward type (TreasureRewardIconImage index + 1)
    /// <summary>
    /// This is text, unlike the int reward_N_num fields of TreasureRewardsInfo.
    /// </summary>
    public string reward_value; // count, as the server sends it
}
