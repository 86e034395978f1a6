/*
 * Shows the reward popup for one reached challenge moment, taken from Info, which must be set
 * before ShowPopup. InitPopup marks that moment's reward flag as 1 in the shared challenge info,
 * so the progress popup later shows the row as rewarded. It then fills the text through
 * UpdateUIState and makes the earn button open Info.url and close.
 */
using UnityEngine;
using System;
using UniRx;
using DG.Tweening;

public class AwsChallengeRewardPopup : PopupSingleton<AwsChallengeRewardPopup>
{
    public enum UI_STATE
    {
        NONE = -1
        ,LV30_CLEAR
        ,LV100_CLEAR
        ,TREASURE_CLEAR
    }

    /// <summary>
    /// Pairs the reached moment with the link the earn button opens.
    /// </summary>
    public class PopupInfo
    {
        public AWSChallenge.MOMENT_TYPE moment;
        public string url;
        public PopupInfo(AWSChallenge.MOMENT_TYPE _moment, string _url)
        {
            moment = _moment;
            url = _url;
        }
    }


    public GameObject Switch;
    [SerializeField]
    private PopupTween
    tween;
    [SerializeField]
    private UIAwsChallengeReward
    ui;

    private bool isTween;

    PopupInfo info;
    public PopupInfo Info {get=>info; set=>info = value;}

    private UI_STATE
    currentUIState = UI_STATE.NONE;

    #region Properties


    #endregion
    private readonly string TEXT_CLEAR_LEVEL     = "Clear {0} levels";
    private readonly string TEXT_CLEAR_TREASURE  = "Clear {0} levels of the Treasure Hunt";

    #region Main
    protected AwsChallengeRewardPopup() {}


    public void ShowPopup()
    {
        if (isTween)
        return;

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.AWS_CHALLENGE_REWARD_ON;

        InitPopup();
        Switch.SetActive(true);
        GameUtils.ShowPopupBlocker(true);

        isTween = true;
        // Clears the shared request flag for this popup as it is shown.
        GameGlobalData.NeedToRewardPopup = false;
        tween.ShowPopup(TweenComp);
    }


  void InitPopup()
  {
    // level50 maps to LV30_CLEAR, level150 to LV100_CLEAR and treasure5 to TREASURE_CLEAR; any
    // other moment leaves the state and the flags unchanged.
    if(Info.moment == AWSChallenge.MOMENT_TYPE.level50)
    {
        GameGlobalData.awsChallengeInfo.is_reward_level30.Value = 1;
        UpdateUIState(UI_STATE.LV30_CLEAR);
    }
    else
    if(Info.moment == AWSChallenge.MOMENT_TYPE.level150)
    {
        GameGlobalData.awsChallengeInfo.is_reward_level100.Value = 1;
        UpdateUIState(UI_STATE.LV100_CLEAR);
    }
    else
    if(Info.moment == AWSChallenge.MOMENT_TYPE.treasure5)
    {
        GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value = 1;
        UpdateUIState(UI_STATE.TREASURE_CLEAR);
    }
    // First() handles a single click; a new subscription is made on each show.
    ui.uiBtnEarnReward.OnClickAsObservable().First().Subscribe((_) => 
    {
        Application.OpenURL(Info.url);
        Close();
    });
  }

  /// <summary>
  /// Returns early when the state matches the last one, and the state persists across shows, so
  /// showing the same moment twice does not call SetRewardInfo again. Each case passes its goal and
  /// a format string with one placeholder for it.
  /// </summary>
  void UpdateUIState(UI_STATE newState)
  {
    if(currentUIState == newState)
      return;
    currentUIState = newState;
    if(currentUIState == UI_STATE.LV30_CLEAR)
    {
        ui.SetRewardInfo(GameGlobalData.aws_levelClearGoal_50
                            , 3
                            ,TEXT_CLEAR_LEVEL);
    }
    else
    if(currentUIState == UI_STATE.LV100_CLEAR)
    {
        ui.SetRewardInfo(GameGlobalData.aws_levelClearGoal_150
                            , 10
                            , TEXT_CLEAR_LEVEL);
    }
    else
    if(currentUIState == UI_STATE.TREASURE_CLEAR)
    {
        ui.SetRewardInfo(GameGlobalData.aws_treasureClearGoal_5
                            , 10
                            , TEXT_CLEAR_TREASURE);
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

  void TweenCompClose()
  {
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
    isTween = false;
    Switch.SetActive(false);

    if (POPUP_DEFINE.IsEmpty())
      GameUtils.ShowPopupBlocker(false);
  }


  #endregion

}
