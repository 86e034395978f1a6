/*
 * Shows and hides a challenge info popup through a PopupTween, marking the global popup state on
 * open and clearing it on close. The isTween flag ignores ShowPopup and Close while a tween runs,
 * and the tween callbacks reset it.
 */
using UnityEngine;
using System;
using UniRx;
using DG.Tweening;

public class AwsChallengeInfoPopup : PopupSingleton<AwsChallengeInfoPopup>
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
  private UIAwsChallengeInfo
  ui;

  private bool isTween;

  private UI_STATE
  currentUIState = UI_STATE.NONE;

  #region Properties




  #endregion

  #region Main
  protected AwsChallengeInfoPopup() {}



  public void ShowPopup()
  {
    if (isTween)
      return;

    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.AWS_CHALLENGE_INFO_ON;

    InitPopup();
    Switch.SetActive(true);
    GameUtils.ShowPopupBlocker(true);

    isTween = true;
    tween.ShowPopup(TweenComp);
  }


  void InitPopup()
  {
    // First() completes the subscription after one click, so each show adds a fresh one-shot
    // handler.
    ui.uiBtnOK.OnClickAsObservable().First().Subscribe((_) => Close());

    // is_new_member of 1 maps to NEW_MEMBER (0); any other value maps to OLD_MEMBER (1).
    var state = GameGlobalData.awsChallengeInfo.is_new_member==1 ? 0 : 1;
    UpdateUIState((UI_STATE)state);
  }

  void UpdateUIState(UI_STATE newState)
  {
    ui.SetActiveSoldoutLv30           (GameGlobalData.awsChallengeReamin.level30_remain.Value <= 0);
    ui.SetActiveSoldoutLv100          (GameGlobalData.awsChallengeReamin.level100_remain.Value <= 0);
    ui.SetActiveSoldoutTreasure       (GameGlobalData.awsChallengeReamin.treasurehunt_remain.Value <= 0);
    // Soldout markers refresh on every call, but descriptions change only on a new state; starting
    // from NONE makes the first call apply them.
    if(currentUIState == newState)
      return;
    currentUIState = newState;
    ui.SetActiveDescLv30              (currentUIState == UI_STATE.NEW_MEMBER);
    ui.SetActiveDescLv100             (currentUIState == UI_STATE.NEW_MEMBER);
    ui.SetActiveDescTreasure          (true);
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

  void TweenCompClose()
  {
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
    isTween = false;
    Switch.SetActive(false);

    // The blocker stays up while any other popup is still registered.
    if (POPUP_DEFINE.IsEmpty())
      GameUtils.ShowPopupBlocker(false);
  }


  #endregion

}
