/*
 * Offers to double a quest medal reward by watching a rewarded ad, showing the current medal count
 * and twice that value. ShowPopup stores the quest; ShowAdButton subscribes RewardVideoResult to
 * AdManager.OnAdResult and shows the ad, and a successful result sets isShowR and closes. When the
 * close tween ends, TweenCompClose passes isShowR to QuestPopup.GetMedal, so GetMedal runs on
 * every close, with true only after a completed ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class QeustMoreRewardPopup : PopupSingleton<QeustMoreRewardPopup>
{
    protected QeustMoreRewardPopup() { }

    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Enabled only after the open tween finishes and disabled before closing starts.
    /// </summary>
    public GameObject BlockerObject;

    bool isTween;

    public Text originMedalText;
    public Text afterMedalText;

    bool isShowR;
    private QuestInfo_Json boostQuestInfo;

    /// <summary>
    /// Blocks repeat ad requests; cleared by the TweenComple coroutine two seconds after the ad is
    /// shown, not by the ad result.
    /// </summary>
    bool isShowAd;

    public void ShowPopup(QuestInfo_Json questInfo)
    {
        if (isTween)
            return;

        boostQuestInfo = questInfo;

        isShowR = false;
        BlockerObject.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = 64;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        originMedalText.text = boostQuestInfo.q_reward_1_num.ToString();
        // Example: q_reward_1_num 15 shows 15 and 30.
        afterMedalText.text = (boostQuestInfo.q_reward_1_num * 2).ToString();

        isTween = true;
        Switch.SetActive(true);
        NetworkManager.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, GameConstant.ADActionType.IMPRESSION, NetworkManager.Instance.userInfo.game_level);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        BlockerObject.SetActive(true);
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;

        BlockerObject.SetActive(false);

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Sets POPUP_STATE to 36 rather than 0 and clears the stored quest, so an ad result arriving
    /// afterwards skips the quest-specific logs.
    /// </summary>
    public void TweenCompClose()
    {
        boostQuestInfo = null;

        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 36;

        if (isShowR)
        {
            QuestPopup.Instance.GetMedal(true);
        }
        else
        {
            QuestPopup.Instance.GetMedal(false);
        }
    }

    public void ShowAdButton()
    {
        if (isShowAd) return;

        if (AdManager.Instance.IsAdLoaded())
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("ca_scene", "Quest Multiple Reward");
            AppEventManager.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", param, true, true);

            AdManager.Instance.OnAdResult += RewardVideoResult;
            NetworkManager.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, GameConstant.ADActionType.START, NetworkManager.Instance.userInfo.game_level);


            if (boostQuestInfo != null)
            {
                FacebookManager.Instance.SendAppEventQuestAdStarted(GameConstant.QuestADType.Quest_Reward_X2,
                    boostQuestInfo.qid, boostQuestInfo.q_type, boostQuestInfo.q_goal);
                NetworkManager.Instance.SetAdLog(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE,
                    true, boostQuestInfo.qid, boostQuestInfo.q_type.ToString(), string.Empty);
            }

            isShowAd = true;
            AdManager.Instance.ShowAd();
            StartCoroutine("TweenComple");
        }
    }

    IEnumerator TweenComple()
    {
        yield return new WaitForSeconds(2f);
        isShowAd = false;
    }

    /// <summary>
    /// Unsubscribes first, so each ShowAdButton call handles at most one result. The lobby BGM
    /// restarts whatever the result. Success zeroes ad_honor_double_available_cnt and closes with
    /// isShowR set; failure only logs and leaves the popup open.
    /// </summary>
    void RewardVideoResult(bool result)
    {
        AdManager.Instance.OnAdResult -= RewardVideoResult;

        if (GameGlobalData.lobbyBGMIDX == 0)
        {
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
        }
        else
        {
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
        }
        if (result)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("ca_scene", "Quest Multiple Reward");
            AppEventManager.Instance.LogAdTrackerEvent("ca_ad_rv_completed", param, true, true);
            NetworkManager.Instance.ad_honor_double_available_cnt = 0;
            if (boostQuestInfo != null)
            {
                FacebookManager.Instance.SendAppEventQuestAdFinished(GameConstant.QuestADType.Quest_Reward_X2, 
                    boostQuestInfo.qid, boostQuestInfo.q_type, boostQuestInfo.q_goal);
                NetworkManager.Instance.SetAdLog(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, 
                    false, boostQuestInfo.qid, boostQuestInfo.q_type.ToString(), string.Empty);
            }
            isShowR = true;
            Close();
        }
        else
        {
            NetworkManager.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, GameConstant.ADActionType.FAILED, NetworkManager.Instance.userInfo.game_level);
        }
    }


}
