/*
 * Shows challenge progress in up to three reward rows: two level-clear rows only for new members
 * and a treasure-hunt row for everyone. ShowPopup runs InitPopup, which wires the click handlers,
 * picks the member state and fills each row through UpdateUIState and SetupProgressUI. Sold-out
 * state is applied later by UpdateSoldOut, once the remaining-stock data reports it is
 * initialized. isTween blocks show and close while an animation runs, and TweenCompClose may open
 * the lobby treasure box after the popup hides.
 */
using UnityEngine;
using System;
using UniRx;
using DG.Tweening;

public class AwsChallengeProgressPopup : PopupSingleton<AwsChallengeProgressPopup>
{
  public enum UI_STATE
  {
    NONE = -1,
    NEW_MEMBER ,
    OLD_MEMBER  ,
	}


  [SerializeField]
  private GameObject Switch;
  [SerializeField]
  private PopupTween
  tween;
  [SerializeField]
  private UIAwsChallengeProgress
  ui;

  private bool isTween;


  private UI_STATE
  currentUIState = UI_STATE.NONE;

  #region Properties




  #endregion
  private readonly string TEXT_REMAIN_TIME = "Remaining time  {0}";

  /// <summary>
  /// Set only by the treasure row's Go button and read after the close animation, so the treasure
  /// box opens once the popup is hidden.
  /// </summary>
  private bool bMoveToTreasure = false;

  #region Main
  protected AwsChallengeProgressPopup() {}



  public void ShowPopup()
  {
    if (isTween)
      return;

    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.AWS_CHALLENGE_PROGRESS_ON;

    InitPopup();
    Switch.SetActive(true);
    GameUtils.ShowPopupBlocker(true);

    isTween = true;
    tween.ShowPopup(TweenComp);
  }


  void InitPopup()
  {
    bMoveToTreasure = false;
    // First() limits each subscription to one click; the subscriptions are made again on every
    // show.
    ui.uiBtnOK.OnClickAsObservable().First().Subscribe((_) => Close());

    // is_new_member equal to 1 maps to 0 (NEW_MEMBER); any other value maps to 1 (OLD_MEMBER).
    var state = GameGlobalData.awsChallengeInfo.is_new_member==1 ? 0 : 1;
    UpdateUIState((UI_STATE)state);


    ui.rowLv30    .ButtonGo.OnClickAsObservable().First().Subscribe((_) => {   GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level; POPUP_DEFINE.Add(POPUP_DEFINE.HOME_ON); Close(); });
    ui.rowLv100   .ButtonGo.OnClickAsObservable().First().Subscribe((_) => {   GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level; POPUP_DEFINE.Add(POPUP_DEFINE.HOME_ON); Close(); });
    ui.rowTreasure.ButtonGo.OnClickAsObservable().First().Subscribe((_) => {   bMoveToTreasure = true; Close(); });

    // 상태 정보초기화는 비동기로 온다..아..씨....
    GameGlobalData.awsChallengeReamin.initalized.Where(isInit => isInit == true).First().Subscribe((info)=>{
        UpdateSoldOut();
    });

    // AddTo ties this countdown subscription to the GameObject's lifetime.
    GameGlobalData.awsChallengeInfo.remain_time.Subscribe((int sec)=>{
        ui.SetRemainTime(string.Format(TEXT_REMAIN_TIME, GameUtils.SecToDHMS(sec)));
    }).AddTo(gameObject);
    
  }

  /// <summary>
  /// Only rows whose reward is unclaimed (flag 0) get a sold-out state, which is set when their
  /// remaining count is zero or below.
  /// </summary>
  private void UpdateSoldOut()
  {
    if(GameGlobalData.awsChallengeInfo.is_reward_level30.Value == 0)
    {
      ui.rowLv30    .SetSoldOut(GameGlobalData.awsChallengeReamin.level30_remain.Value <= 0);
    }
    if(GameGlobalData.awsChallengeInfo.is_reward_level100.Value == 0)
    {
      ui.rowLv100   .SetSoldOut(GameGlobalData.awsChallengeReamin.level100_remain.Value <= 0);
    }
    if(GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value == 0)
    {
      ui.rowTreasure.SetSoldOut(GameGlobalData.awsChallengeReamin.treasurehunt_remain.Value <= 0);
    }

    // With stock left and no reward yet, the Go button shows only if the player can reach the
    // treasure start level, and a just-cleared level counts one ahead. Example: game_level 9 with
    // isClearLevel true gives 10, so with treasure_start_level 10 bLess is false and the button
    // shows.
    if(GameGlobalData.awsChallengeReamin.treasurehunt_remain.Value > 0 && GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value == 0)
    {
      var level = Singleton<NetworkManager>.Instance.userInfo.game_level;
      if(GameGlobalData.isClearLevel)
        level = level+1;
      bool bLess = level < GameGlobalData.treasure_start_level; // 도달할 수 없는경우
      ui.rowTreasure.SetActiveGoButton(!bLess);
      ui.rowTreasure.SetActiveRewardIcon(false);
    }
  }

  /// <summary>
  /// Level rows show only for NEW_MEMBER, while the treasure row is set up in both states. Cleared
  /// counts are the stored level minus one, or 0 when userInfo is null.
  /// </summary>
  void UpdateUIState(UI_STATE newState)
  {
    currentUIState = newState;
    ui.rowLv30.SetActiveRow(currentUIState == UI_STATE.NEW_MEMBER);
    ui.rowLv100.SetActiveRow(currentUIState == UI_STATE.NEW_MEMBER);
    if(currentUIState == UI_STATE.NEW_MEMBER)
    {
      var clearLevel = Singleton<NetworkManager>.Instance.userInfo != null ? Singleton<NetworkManager>.Instance.userInfo.game_level - 1 : 0;
      var isRewarded30 = false;
      var isRewarded100 = false;
      if(GameGlobalData.awsChallengeInfo != null)
      {
        isRewarded30 = GameGlobalData.awsChallengeInfo.is_reward_level30.Value == 1;
        isRewarded100 = GameGlobalData.awsChallengeInfo.is_reward_level100.Value == 1;
      }
      SetupProgressUI(ui.rowLv30,isRewarded30, clearLevel, GameGlobalData.aws_levelClearGoal_50,GameGlobalData.awsChallengeReamin.level30_remain.Value == 0);
      SetupProgressUI(ui.rowLv100,isRewarded100,clearLevel, GameGlobalData.aws_levelClearGoal_150,GameGlobalData.awsChallengeReamin.level100_remain.Value == 0);
    }
    ui.rowTreasure.SetActiveRow(true);
    {
      var clearLevel = Singleton<NetworkManager>.Instance.userInfo != null ? Singleton<NetworkManager>.Instance.userInfo.game_level_tbox - 1 : 0;
      var isRewardedTbox = false;
      if(GameGlobalData.awsChallengeInfo != null)
      {
        isRewardedTbox = GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value == 1;
      }
      SetupProgressUI(ui.rowTreasure,isRewardedTbox, clearLevel, GameGlobalData.aws_treasureClearGoal_5,GameGlobalData.awsChallengeReamin.treasurehunt_remain.Value == 0);
    }
  }

  /// <summary>
  /// Clamps the count to 0..maxLevel, then shows the reward icon if rewarded or the Go button if
  /// not. Example: 57 with maxLevel 50 gives slider 1.0 and text "50/50"; -1 gives 0 and "0/50".
  /// </summary>
  private void SetupProgressUI(UIAwsChallengeProgressRow row,bool isRewarded,int currentLevel,int maxLevel, bool isSoldOut)
  {
    if(currentLevel < 0) currentLevel = 0;
    if(currentLevel >  maxLevel) currentLevel = maxLevel;

    {
      row.SetActiveRewardIcon(isRewarded);
      row.SetActiveGoButton(!isRewarded);
      row.SetActiveSoldOutIcon(false);
      row.SetActiveSliderValue(currentLevel / (float)maxLevel);
      GameUtils.tempStringBuilder.Length = 0;
      GameUtils.tempStringBuilder.AppendFormat("{0}/{1}", Mathf.Min(currentLevel,maxLevel),maxLevel);
      row.SetProgressText(GameUtils.tempStringBuilder.ToString());
    }
  }




  void TweenComp()
  {
    isTween = false;
  }

  public void Close()
  {
    if (isTween)
      return;

    isTween = true;
    tween.ClosePopup(TweenCompClose);
  }

  /// <summary>
  /// The shared blocker is hidden only when no other popup remains queued.
  /// </summary>
  void TweenCompClose()
  {
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
    isTween = false;
    Switch.SetActive(false);

    if (POPUP_DEFINE.IsEmpty())
      GameUtils.ShowPopupBlocker(false);

    if(bMoveToTreasure)
      Singleton<Lobby>.Instance.CilckTreasureBoxButton();
  }


  #endregion

}
