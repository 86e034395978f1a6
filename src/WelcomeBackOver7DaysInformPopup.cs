/*
 * Shows an information popup for the over-7-days welcome-back reward track: it fetches reward data
 * from NetworkManager, marks three daily boxes as opened, current or closed, previews the next
 * day's rewards in seven slots, and counts down the remaining time each frame. ShowPopup sets the
 * shared popup state and then calls InitPopup. If a step of InitPopup fails, OnCloseTweenCompleted
 * resets that state to empty, and ShowPopup sees the change and returns before activating Switch.
 * isTween blocks re-entry while Show or Close runs. The countdown runs from Update only after
 * StartRemainTimer sets bReaminTimer, and it lowers remain_time on the rewardInfo object held
 * here.
 */
using DG.Tweening;
using JsonFx.Json;
using LanroRo.Popups;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class WelcomeBackOver7DaysInformPopup : PopupSingleton<WelcomeBackOver7DaysInformPopup>
{
  // 已領取狀態，1 開啟，0 關閉
  public enum eBoxType
  {
    // 未領取
    CLOSED = 0,
    // 已領取
    OPENED
  }

  /// <summary>
  /// Set while ShowPopup or Close is running, and both return at once while it is set;
  /// OnCloseTweenCompleted and the end of ShowPopup clear it.
  /// </summary>
  private bool isTween;
  private static int popupID = (int)POPUP_DEFINE.POPUP_TYPE.WELCOMEBACK_OVER_7_DAYS_INFORM;

  private WelcomebackRewardInfo rewardInfo;
  private RewardInfo nowRewardInfo;
  /// <summary>
  /// Taken from days_num and used as the most recently claimed day when the boxes are laid out; it
  /// stays -1 until InitPopup gets reward data.
  /// </summary>
  private int nowRewardDay = -1;

  private static readonly string prefabWelcomebackpopup = "Popup_WelcomeBack_D7";
  private static readonly string prefabFX_Completed = "FX_WelcomeCompleted";
  
  [SerializeField]
  private GameObject Switch;
  
  private UIWelcomeback7DaysPopup uiPopup;
  private GameObject goFxCompleted;

  /// <summary>
  /// Once set it is never cleared here, so Update keeps calling UpdateRemainTimer, which stops
  /// changing anything once remain_time is 0 or below.
  /// </summary>
  private bool bReaminTimer = false;
  private float elapsedTime;
  private int elapsedSec;

  protected WelcomeBackOver7DaysInformPopup() { }

  public void ShowPopup()
  {
    if (isTween)
    {
      return;
    }
    isTween = true;

    // The state is set before InitPopup so that a failure inside it can reset the state to empty;
    // the check below uses that change to find out that init failed.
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
    if (!CreateWelcombackOver7UI())
    {
      OnCloseTweenCompleted();
      return;
    }

    // rewardInfo is filled through ref; on false the popup is closed and the state is reset.
    if (!Singleton<NetworkManager>.Instance.TryToGetWelcomeOver7Days(ref rewardInfo))
    {
      OnCloseTweenCompleted();
      return;
    }

    this.nowRewardDay = rewardInfo.days_num;
    this.nowRewardInfo = rewardInfo.rewardInfo.Find(item => item.days == this.nowRewardDay);
    InitProgressPopupUI();
  }

  void Update()
  {
    if (bReaminTimer)
    {
      UpdateRemainTimer();
    }
  }

  void UpdateRemainTimer()
  {
    if (rewardInfo != null && rewardInfo.remain_time > 0)
    {
      // Uses unscaled time so the countdown keeps running when Time.timeScale is changed.
      this.elapsedTime += Time.unscaledDeltaTime;
      if (this.elapsedTime >= 1.0f)
      {
        // Only whole seconds are taken off and the fraction is kept: with 1.3 s gathered,
        // remain_time drops by 1 and 0.3 s carries over; a long frame of 2.7 s takes off 2 and
        // keeps 0.7.
        this.elapsedSec = (int)Mathf.Floor(this.elapsedTime);
        rewardInfo.remain_time -= this.elapsedSec;
        this.elapsedTime -= this.elapsedSec;

        SetReaminTimeText();
      }
    }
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
    // Resets the shared state before hiding; the blocker is hidden only when POPUP_DEFINE reports
    // that it is empty.
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE_EMPTY;
    isTween = false;
    
    Switch.SetActive(false);
    if (POPUP_DEFINE.IsEmpty())
    {
      GameUtils.ShowPopupBlocker(false);
    }
  }

  private bool CreateWelcombackOver7UI()
  {
    if (uiPopup != null)
    {
      return true;
    }

    // Created once and cached, so later calls return true at once; it is placed under Switch at
    // the origin with unit scale.
    uiPopup = GameUtils.CreateUI<UIWelcomeback7DaysPopup>(prefabWelcomebackpopup);
    if (uiPopup == null)
    {
      return false;
    }
    
    uiPopup.transform.SetParent(Switch.transform);
    uiPopup.transform.localPosition = Vector3.zero;
    uiPopup.transform.localScale = Vector3.one;
    
    return true;
  }

  private void InitProgressPopupUI()
  {
    StartRemainTimer();

    // 七天獎勵
    int nextDay = this.nowRewardDay + 1;
    // There are only three boxes, so once the current day is 3 (nextDay 4) there is nothing to
    // preview and all seven slots are hidden.
    if (nextDay > 3)
    {
      for (int i = 0; i < 7; ++i)
      {
        uiPopup.SetActiveImageTextPair(i, false);
      }
    }
    else
    {
      RewardInfo d4_6 = rewardInfo.rewardInfo.Find(item => item.days == nextDay);
      // A zero reward_7 selects the five-item layout: slots 0 and 3 are hidden and rewards 1–5
      // fill slots 1, 2, 4, 5 and 6; otherwise rewards 1–7 fill slots 0–6 in order.
      if (d4_6.reward_7 == 0)          // 5 個
      {
        uiPopup.SetActiveImageTextPair(0, false);
        uiPopup.InitImageText(1, GameUtils.GetItemIcon(d4_6.reward_1), GameUtils.RewardCountToString(d4_6.reward_1_num));
        uiPopup.InitImageText(2, GameUtils.GetItemIcon(d4_6.reward_2), GameUtils.RewardCountToString(d4_6.reward_2_num));
        uiPopup.SetActiveImageTextPair(3, false);
        uiPopup.InitImageText(4, GameUtils.GetItemIcon(d4_6.reward_3), GameUtils.RewardCountToString(d4_6.reward_3_num));
        uiPopup.InitImageText(5, GameUtils.GetItemIcon(d4_6.reward_4), GameUtils.RewardCountToString(d4_6.reward_4_num));
        uiPopup.InitImageText(6, GameUtils.GetItemIcon(d4_6.reward_5), GameUtils.RewardCountToString(d4_6.reward_5_num));
      }
      else
      {
        uiPopup.InitImageText(0, GameUtils.GetItemIcon(d4_6.reward_1), GameUtils.RewardCountToString(d4_6.reward_1_num));
        uiPopup.InitImageText(1, GameUtils.GetItemIcon(d4_6.reward_2), GameUtils.RewardCountToString(d4_6.reward_2_num));
        uiPopup.InitImageText(2, GameUtils.GetItemIcon(d4_6.reward_3), GameUtils.RewardCountToString(d4_6.reward_3_num));
        uiPopup.InitImageText(3, GameUtils.GetItemIcon(d4_6.reward_4), GameUtils.RewardCountToString(d4_6.reward_4_num));
        uiPopup.InitImageText(4, GameUtils.GetItemIcon(d4_6.reward_5), GameUtils.RewardCountToString(d4_6.reward_5_num));
        uiPopup.InitImageText(5, GameUtils.GetItemIcon(d4_6.reward_6), GameUtils.RewardCountToString(d4_6.reward_6_num));
        uiPopup.InitImageText(6, GameUtils.GetItemIcon(d4_6.reward_7), GameUtils.RewardCountToString(d4_6.reward_7_num));
      }
    }

    // Example with nowRewardDay 2: box 1 (i+1=1) is opened with its completed icon, box 2 is
    // opened as the current day, and box 3 stays closed and gets the arrow as the next to claim.
    for (int i = 0; i < 3; i++)
    {
      UIWelcomeback7DaysRewardBox box = uiPopup.GetBox(i);
      box.SetDayText(string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_WelcomeBack_Login_D7+_Day"), i + 1));

      if (i + 1 < this.nowRewardDay)         // 已領取寶箱
      {
        box.SetBoxImage(Singleton<ImageManager>.Instance.WelcomebackRewardBox[(int)eBoxType.OPENED]);
        box.SetActiveCompletedIcon(true);
        box.SetActiveArror(false);
      }
      else if (i + 1 == this.nowRewardDay)    // 已領取，且為最後一個獎勵
      {
        box.SetBoxImage(Singleton<ImageManager>.Instance.WelcomebackRewardBox[(int)eBoxType.OPENED]);
        
        // This is a one-shot flag that the reward popup sets after a claim; clearing it here
        // creates the effect only once, but an effect kept in goFxCompleted from an earlier call
        // is moved and replayed again.
        if (GameGlobalData.showWelcomebackCompleteFX)
        {
          goFxCompleted = GameUtils.CreateFX(prefabFX_Completed);
          GameGlobalData.showWelcomebackCompleteFX = false;
        }

        if (goFxCompleted != null)
        {
          box.SetActiveCompletedIcon(false);
          
          goFxCompleted.transform.SetParent(box.FXCompletedPivot);
          goFxCompleted.transform.localPosition = Vector3.zero;
          goFxCompleted.transform.localScale = Vector3.one;
          // The effect is hidden at first and shown one second later, together with the completion
          // sound, through a UniRx timer.
          goFxCompleted.gameObject.SetActive(false);

          Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
          {
            goFxCompleted.SetActive(true);
            AudioManager.PlayEffect(SoundCommon.WELCOMEBACK_COMPLETE, false);
          });
        }
        else
        {
          box.SetActiveCompletedIcon(true);
        }
        
        box.SetActiveArror(false);
      }
      else                                    // 未領取，預設值
      {
        box.SetBoxImage(Singleton<ImageManager>.Instance.WelcomebackRewardBox[(int)eBoxType.CLOSED]);
        box.SetActiveCompletedIcon(false);

        // The arrow marks only the box right after the current day.
        if (i + 1 == nowRewardDay + 1)  // 將領取寶箱
        {
          box.SetActiveArror(true);
        }
      }
    }

    // First() makes each subscription fire on one click only; both buttons lead to Close.
    uiPopup.BtnContinue.OnClickAsObservable().First().Subscribe(_ =>
    {
      OnContinueClick();
    });

    uiPopup.BtnClose.OnClickAsObservable().First().Subscribe(_ =>
    {
      OnCloseClick();
    });
  }

  private void OnContinueClick()
  {
    Close();
  }

  private void OnCloseClick()
  {
    Close();
  }

  private void StartRemainTimer()
  {
    if (rewardInfo == null)
    {
      return;
    }

    // The timer starts only while time remains; at 0 or below the remaining-time text is not set
    // here.
    if (rewardInfo.remain_time > 0)
    {
      bReaminTimer = true;
      SetReaminTimeText();
    }
  }

  private void SetReaminTimeText()
  {
    uiPopup.SetReaminTime(GameUtils.MakeHourTimeString(rewardInfo.remain_time));
  }
}
