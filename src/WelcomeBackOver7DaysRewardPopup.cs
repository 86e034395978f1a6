/*
 * Runs the claim step of the over-7-days welcome-back reward: it loads reward data, spawns a five-
 * or seven-item box effect, and leads the player through tap-to-open, an open animation and a
 * claim button that sends a request to the server. On success it grants the items, sends an app
 * event, sets remain_time to 24 times GameConstant.ONE_HOUR, sets the global flag the inform popup
 * reads to play its completed effect, and queues the inform popup unless day 3 was claimed. On
 * failure it queues a retry popup and closes. Showing and closing follow the same isTween guard
 * and popup-state check as the inform popup.
 */
using DG.Tweening;
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using LanroRo.Popups;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class WelcomeBackOver7DaysRewardPopup : PopupSingleton<WelcomeBackOver7DaysRewardPopup>
{
  private bool isTween;
  private static int popupID = (int)POPUP_DEFINE.POPUP_TYPE.WELCOMEBACK_OVER_7_DAYS_REFWARD;
  
  private WelcomebackRewardInfo rewardInfo;
  private RewardInfo nowRewardInfo;
  private int nowRewardDay = -1;

  private static readonly string prefabWelcomebackBox = "Popup_WelcomeBack_Box";
  private static readonly string prefabFX_BoxOpen_5 = "FX_WelcomeBoxOpenA";
  private static readonly string prefabFX_BoxOpen_7 = "FX_WelcomeBoxOpenB";
  
  [SerializeField]
  private GameObject Switch;
  
  private UIWelcomeback7DaysBox uiBox;
  private Animator animatorBox;
  private GameObject goBoxOpenFX;

  private readonly float playTime_FX_WelcomeBoxIdle = 1.5f;
  private readonly float playTime_FX_WelcomeBoxOpened = 1.0f;

  protected WelcomeBackOver7DaysRewardPopup() { }

  public void ShowPopup()
  {
    if (isTween)
    {
      return;
    }
    isTween = true;
    // The state is set before InitPopup so that a failure inside it, which resets the state, can
    // be seen by the check below.
    POPUP_DEFINE.POPUP_STATE = popupID;
    InitPopup();
    if (POPUP_DEFINE.POPUP_STATE != popupID)
    {
      return;
    }

    Switch.SetActive(true);
    GameUtils.ShowPopupBlocker(true);
    
    isTween = false;
  }

  private void InitPopup()
  {
    if (!CreateWelcombackBoxUI())
    {
      OnCloseTweenCompleted();
      return;
    }

    if (!Singleton<NetworkManager>.Instance.TryToGetWelcomeOver7Days(ref rewardInfo))
    {
      OnCloseTweenCompleted();
      return;
    }
    
    // days_num is the day whose rewards this popup grants; nowRewardInfo holds that day's entry.
    this.nowRewardDay = rewardInfo.days_num;
    this.nowRewardInfo = rewardInfo.rewardInfo.Find(item => item.days == this.nowRewardDay);
    InitRewardBoxUI();
  }

  public void Close()
  {
    if (isTween)
    {
      return;
    }
    isTween = true;
    OnCloseTweenCompleted();
  }

  private void OnCloseTweenCompleted()
  {
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE_EMPTY;
    isTween = false;
    
    Switch.SetActive(false);
    if (POPUP_DEFINE.IsEmpty())
    {
      GameUtils.ShowPopupBlocker(false);
    }
  }

  private bool CreateWelcombackBoxUI()
  {
    if (uiBox != null)
    {
      return true;
    }

    uiBox = GameUtils.CreateUI<UIWelcomeback7DaysBox>(prefabWelcomebackBox);
    if (uiBox == null)
    {
      return false;
    }
    
    uiBox.transform.SetParent(Switch.transform);
    uiBox.transform.localPosition = Vector3.zero;
    uiBox.transform.localScale = Vector3.one;
    
    return true;
  }

  private void InitRewardBoxUI()
  {
    int rewardTypeCount;
    
    // A zero reward_7 marks a five-item day, which picks both the item count and the effect
    // prefab.
    if (nowRewardInfo.reward_7 == 0)          // 5 個
    {
      rewardTypeCount = 5;
      goBoxOpenFX = GameUtils.CreateFX(prefabFX_BoxOpen_5);
    }
    else
    {
      rewardTypeCount = 7;
      goBoxOpenFX = GameUtils.CreateFX(prefabFX_BoxOpen_7);
    }

    // animatorBox is assigned only here, and RewardBoxOpenProcess drives it.
    if (goBoxOpenFX != null)
    {
      goBoxOpenFX.transform.SetParent(uiBox.FxPivot);
      goBoxOpenFX.transform.localPosition = Vector3.zero;
      goBoxOpenFX.transform.localScale = Vector3.one;
      animatorBox = goBoxOpenFX.GetComponent<Animator>();
    }
    
    FXWelcomebackRewardBox fxBox = goBoxOpenFX.GetComponent<FXWelcomebackRewardBox>();
    SetIconAndDesc(fxBox.listImgTxtPair[0], nowRewardInfo.reward_1, nowRewardInfo.reward_1_num);
    SetIconAndDesc(fxBox.listImgTxtPair[1], nowRewardInfo.reward_2, nowRewardInfo.reward_2_num);
    SetIconAndDesc(fxBox.listImgTxtPair[2], nowRewardInfo.reward_3, nowRewardInfo.reward_3_num);
    SetIconAndDesc(fxBox.listImgTxtPair[3], nowRewardInfo.reward_4, nowRewardInfo.reward_4_num);
    SetIconAndDesc(fxBox.listImgTxtPair[4], nowRewardInfo.reward_5, nowRewardInfo.reward_5_num);
    // Slots 5 and 6 are filled only when the day has seven rewards and the effect exposes exactly
    // seven pairs.
    if (rewardTypeCount == 7 && fxBox.listImgTxtPair.Count == 7)
    {
      SetIconAndDesc(fxBox.listImgTxtPair[5], nowRewardInfo.reward_6, nowRewardInfo.reward_6_num);
      SetIconAndDesc(fxBox.listImgTxtPair[6], nowRewardInfo.reward_7, nowRewardInfo.reward_7_num);
    }

    // Only the tap button is shown at first; the claim button stays hidden until the open
    // animation has played.
    uiBox.BtnTapToOpen.OnClickAsObservable().First().Subscribe(_ =>
      {
        OnTapToOpenClick();
      });
    uiBox.SetActiveBtnTapToOpen(true);

    uiBox.BtnClaim.OnClickAsObservable().First().Subscribe(_ =>
    {
      OnClaimClick();
    });
    uiBox.SetActiveBtnClaim(false);
  }

  private void SetIconAndDesc(ImageTextPair pair, int iid, int count)
  {
    pair.imgIcon.sprite = GameUtils.GetItemIcon(iid);
    pair.txtCount.text = GameUtils.RewardCountToString(count);

    bool bLock = false;
    int unlockLevel = 0;
    
    // For a locked item the lock icon is shown and the label gets the unlock level, looked up in
    // NetworkManager.itemList by iid; for an unlocked item the icon is hidden and the label is
    // left as it was.
    bLock = GameUtils.IsItemLocked(iid);
    if (bLock)
    {
      unlockLevel = Singleton<NetworkManager>.Instance.itemList.Find(item => item.iid == iid).unlock_level;
    }
    pair.goLockIcon.SetActive(bLock);
    if (bLock)
    {
      pair.txtUnlockLV.text = string.Format("LV {0}", unlockLevel);
    }
  }

  private void OnTapToOpenClick()
  {
    uiBox.SetActiveBtnTapToOpen(false);

    // Hides the tap button first so the open sequence cannot start twice.
    StartCoroutine(RewardBoxOpenProcess());
  }

  IEnumerator RewardBoxOpenProcess()
  {
    // The idle state hash is recorded before the Claim trigger; the loop then waits frame by frame
    // until layer 0 reports another state, which means the open animation has begun.
    var stateInfo = animatorBox.GetCurrentAnimatorStateInfo(0);
    var idleNameHash = stateInfo.shortNameHash;
    var newNameHash = idleNameHash;

    animatorBox.SetTrigger("Claim");

    while (newNameHash == idleNameHash)
    {
      yield return null;
      newNameHash = animatorBox.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }
    
    AudioManager.PlayEffect(SoundCommon.WELCOMEBACK_BOX_OPEN, false);
    // After the open sound, waits playTime_FX_WelcomeBoxOpened (1 s) before the claim button
    // shows.
    yield return new WaitForSeconds(playTime_FX_WelcomeBoxOpened);
    
    uiBox.SetActiveBtnClaim(true);
  }

  private void OnClaimClick()
  {
    // Connect server
    Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
    // The loading animation stays up until OnClaimResult hides it.
    Singleton<NetworkManager>.Instance.SendClaimWelcomebackOver7Days(OnClaimResult);
  }

  private void OnClaimResult(bool result)
  {
    Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

    // On failure nothing is granted: a retry popup is queued and this popup closes through the
    // state reset alone.
    if (result == false)
    {
      POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.FAIL_PLEASE_RETRY);
      
      OnCloseTweenCompleted();
      return;
    }
    
    // Reward process
    EarnRewardHandler(nowRewardInfo);
    SendAppEvent();

    // Resets the countdown that the inform popup shows and sets the one-shot flag that makes it
    // play the completed effect.
    rewardInfo.remain_time = (int)GameConstant.ONE_HOUR * 24;
    GameGlobalData.showWelcomebackCompleteFX = true;
    
    // Days 1 and 2 queue the inform popup to show progress; after day 3 none is queued.
    if (this.nowRewardDay != 3)
    {
      POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_TYPE.WELCOMEBACK_OVER_7_DAYS_INFORM);
    }
    Close();
  }

  private void SendAppEvent()
  {
    var data = new Dictionary<string, object>();    
    
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_APP_VERSION);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);

    // Tags the event with the claimed day, e.g. "D7+2" for day 2.
    data["WELCOMEBACK_REWARD_TYPE"] = "D7+" + this.nowRewardDay;
    
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLATFORM);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_UID);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);

    Singleton<FacebookManager>.Instance.SendAppEvent("WELCOMEBACK_REWARD_RECEIVED_M", valueToSum: 0, eventParameters: data);
  }
    
  private void EarnRewardHandler(RewardInfo reward)
  {
    GameUtils.EarnItemByIID(reward.reward_1, reward.reward_1_num);
    GameUtils.EarnItemByIID(reward.reward_2, reward.reward_2_num);
    GameUtils.EarnItemByIID(reward.reward_3, reward.reward_3_num);
    GameUtils.EarnItemByIID(reward.reward_4, reward.reward_4_num);
    GameUtils.EarnItemByIID(reward.reward_5, reward.reward_5_num);
    // Rewards 6 and 7 are granted only when reward_6 is nonzero; rewards 1–5 are always granted.
    if (reward.reward_6 != 0)
    {
      GameUtils.EarnItemByIID(reward.reward_6, reward.reward_6_num);
      GameUtils.EarnItemByIID(reward.reward_7, reward.reward_7_num);
    }
  }
}
