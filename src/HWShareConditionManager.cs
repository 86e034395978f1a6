/*
 * Tracks six streak counters for sharing, one success and one fail counter for each of the normal,
 * treasure and champ modes, each created with a target of 3. Every Increase method bumps its
 * counter only for players whose game_level is above GameGlobalData.share_function_popup_level,
 * and IsNoMoreMoveClear uses the same gate when it is read. SetActivated pushes one activation
 * value to all six counters. ChangeSuccessConditionCount and ChangeFailConditionCount push a new
 * target to the three counters of one group and record it for the target properties.
 */
using UnityEngine;

public class HWShareConditionManager
{
    /// <summary>
    /// Changed only through SetActivated, which also passes the value to all six counters.
    /// </summary>
    private bool isActivated = false;

    /// <summary>
    /// Starting targets for both groups; the Change*ConditionCount methods can replace them at run
    /// time.
    /// </summary>
    private static readonly int CONTINUOUS_SUCCESS_COUNT = 3;
    private static readonly int CONTINUOUS_FAIL_COUNT = 3;

    /// <summary>
    /// Records the target last pushed to the three success counters so SuccessTargetCount can
    /// report it; starts at 3.
    /// </summary>
    private int successTargetCount = CONTINUOUS_SUCCESS_COUNT;
    private int failTargetCOunt = CONTINUOUS_FAIL_COUNT;

    private ConditionCounter normalSuccessCounter;
    private ConditionCounter treasureSuccessCounter;
    private ConditionCounter champSuccessCounter;

    private ConditionCounter normalFailCounter;
    private ConditionCounter treasureFailCounter;
    private ConditionCounter champFailCounter;

    /// <summary>
    /// Raw flag written by SetNoMoreMoveClear; callers read it through IsNoMoreMoveClear, which
    /// applies the level gate.
    /// </summary>
    private bool isNoMoreMoveClear = false;

    #region Create Func
    /// <summary>
    /// Every counter starts at the default target of 3; targets change later only through
    /// ChangeSuccessConditionCount and ChangeFailConditionCount.
    /// </summary>
    public HWShareConditionManager()
    {
        normalSuccessCounter = new ConditionCounter(CONTINUOUS_SUCCESS_COUNT, "Normal Success");
        treasureSuccessCounter = new ConditionCounter(CONTINUOUS_SUCCESS_COUNT, "Treasure Success");
        champSuccessCounter = new ConditionCounter(CONTINUOUS_SUCCESS_COUNT, "Champ Success");

        normalFailCounter = new ConditionCounter(CONTINUOUS_FAIL_COUNT, "Normal Fail");
        treasureFailCounter = new ConditionCounter(CONTINUOUS_FAIL_COUNT, "Treasure Fail");
        champFailCounter = new ConditionCounter(CONTINUOUS_FAIL_COUNT, "Champ Fail");
    }
    #endregion

    #region Properties

    public bool IsActivated { get { return isActivated; } }

    public ConditionCounter NormalSuccess { get { return normalSuccessCounter; } }
    /// <summary>
    /// Counts only for players past the share level and uses a strict greater-than test: with
    /// share_function_popup_level 10, a player at game_level 10 is ignored and one at 11 is
    /// counted. The five sibling Increase methods use the same test.
    /// </summary>
    public void IncreaseNormalSuccessCount()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            normalSuccessCounter.IncreaseCount();
        }
    }


    public ConditionCounter TreasureSuccess { get { return treasureSuccessCounter; } }
    public void IncreaseTreasureSuccessCount()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            treasureSuccessCounter.IncreaseCount();
        }
    }

    public ConditionCounter ChampSuccess { get { return champSuccessCounter; } }
    public void IncreaseChampSuccessCount()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            champSuccessCounter.IncreaseCount();
        }
    }

    public ConditionCounter NormalFail { get { return normalFailCounter; } }
    public void IncreaseNormalFailCount()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            normalFailCounter.IncreaseCount();
        }
    }

    public ConditionCounter TreasureFail { get { return treasureFailCounter; } }
    public void IncreaseTreasureFailCount()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            treasureFailCounter.IncreaseCount();
        }
    }

    public ConditionCounter ChampFail { get { return champFailCounter; } }
    public void IncreaseChampFailCount()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            champFailCounter.IncreaseCount();
        }
    }

    /// <summary>
    /// Uses the complement (&lt;=) of the Increase methods' test, so at or below the share level
    /// this returns false even when the flag was set.
    /// </summary>
    public bool IsNoMoreMoveClear
    {
        get
        {
            if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level)
            {
                return false;
            }

            return isNoMoreMoveClear;
        }
    }
    /// <summary>
    /// Stores the flag with no level check; the gate is applied only when the property is read.
    /// </summary>
    public void SetNoMoreMoveClear(bool bValue)
    {
        isNoMoreMoveClear = bValue;
        if ( isNoMoreMoveClear == true )
        {
            Debug.Log("[HW] 남은 무브 0 으로 클리어 ");
        }
    }
    #endregion

    /// <summary>
    /// Sends one value to all six counters so the success and fail groups always share the same
    /// activation state.
    /// </summary>
    public void SetActivated(bool bActivate)
    {
        Debug.LogFormat("[HW] SetActivated : {0}", bActivate);
        isActivated = bActivate;

        normalSuccessCounter.SetActivate(isActivated);
        treasureSuccessCounter.SetActivate(isActivated);
        champSuccessCounter.SetActivate(isActivated);

        normalFailCounter.SetActivate(isActivated);
        treasureFailCounter.SetActivate(isActivated);
        champFailCounter.SetActivate(isActivated);
    }

    public int SuccessTargetCount { get { return successTargetCount; } }
    public int FailTargetCount { get { return failTargetCOunt; } }

    /// <summary>
    /// Updates the stored target and the three success counters together; the fail counters keep
    /// their own target. No range check is made on value.
    /// </summary>
    public void ChangeSuccessConditionCount(int value)
    {
        Debug.LogFormat("[HW] ChangeSuccessCount : {0}", value);
        successTargetCount = value;

        normalSuccessCounter.SetCondition(value);
        treasureSuccessCounter.SetCondition(value);
        champSuccessCounter.SetCondition(value);
    }

    /// <summary>
    /// Same pattern as the success version, but it touches only the three fail counters and
    /// FailTargetCount.
    /// </summary>
    public void ChangeFailConditionCount(int value)
    {
        Debug.LogFormat("[HW] ChangeFailCount : {0}", value);

        failTargetCOunt = value;

        normalFailCounter.SetCondition(value);
        treasureFailCounter.SetCondition(value);
        champFailCounter.SetCondition(value);
    }
}
