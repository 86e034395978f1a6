/*
 * Runs the in-level option popup, which shows the current level number, the hint toggle, and
 * either the restart control or the treasure progress balls. From it the player can toggle hints,
 * retry or quit. ShowPopup and ShowPopupImmediate fill the view through InitPopup, set
 * POPUP_DEFINE.POPUP_STATE to OPTION and play the PopupTween open animation, while Close plays the
 * closing one and TweenCompClose resets the state. Every handler checks the shared isTween flag
 * and ignores input while an animation runs. ReStart and GameQuit report the abandoned level as a
 * failed result and pick the popup that comes next, mostly by queuing it with POPUP_DEFINE.Add.
 */
using System;
using Facebook.Unity;
using Firebase;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class InGameOptionPopup : PopupSingleton<InGameOptionPopup>
{
    /// <summary>
    /// Locale key for the level caption; its string is used with string.Format, so it must hold a
    /// {0} slot where InitPopup puts the level number.
    /// </summary>
    [Header("STRING_ID")] 
    [SerializeField] private string strID_Level;

    /// <summary>
    /// Root object of the popup: it is switched on before the open tween and off only when the
    /// close tween reports completion.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// True from the start of an open or close tween until its completion callback runs; every
    /// public handler returns early while it is set, so taps during an animation are dropped.
    /// </summary>
    private bool isTween = false;

    public Text levelText;

    public GameObject RestartObject;
    public GameObject TreasureObject;


    /// <summary>
    /// These three arrays are indexed 0 to 4 by SetCheckUI, so each must hold at least five entries
    /// or it throws.
    /// </summary>
    public GameObject[] ClearBallObject;
    public GameObject[] NoneClearBallObject;
    public GameObject[] ClearCheckObject;

    public GameObject HintOnObject;
    public GameObject HintOffObject;

    /// <summary>
    /// Draws treasure progress for a 1-based level: earlier steps get a check and a clear ball, the
    /// current step gets only a clear ball, and later steps get the uncleared ball. For example,
    /// level 3 checks indices 0 and 1, marks index 2 as current and shows uncleared balls at 3 and
    /// 4. Level 0 or lower shows five uncleared balls, and level 6 or higher checks all five.
    /// </summary>
    private void SetCheckUI(int level)
    {
        // Everything is switched off first so no state is left over from an earlier showing; the
        // second loop then turns on just the objects each index needs.
        for (int i = 0; i < 5; i++)
        {
            ClearBallObject[i].SetActive(false);
            NoneClearBallObject[i].SetActive(false);
            ClearCheckObject[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++)
        {
            if (i <= (level - 2))
            {
                ClearCheckObject[i].SetActive(true);
                ClearBallObject[i].SetActive(true);
            }

            if (i == (level - 1))
            {
                ClearBallObject[i].SetActive(true);
            }

            if (i > (level - 1))
            {
                NoneClearBallObject[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Refreshes the popup's contents each time it opens, so the caption, mode controls and hint
    /// toggle reflect the current global game data.
    /// </summary>
    private void InitPopup()
    {
        LocaleManager.Instance.UpdateFont(levelText);

        // Treasure levels hide the restart control and show the progress balls. Normal levels do
        // the reverse and leave the ball objects as they were.
        if (GameGlobalData.isTreauseLevel)
        {
            levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel.ToString());
            RestartObject.SetActive(false);
            TreasureObject.SetActive(true);

            SetCheckUI(GameGlobalData.NowPlayTreasureLevel);
        }
        else
        {
            levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel.ToString());
            RestartObject.SetActive(true);
            TreasureObject.SetActive(false);
        }

        // The object names run opposite to the flag: while isHint is true, HintOffObject is shown.
        // HintOffButton and HintOnButton set the same pairing.
        if (GameGlobalData.isHint)
        {
            HintOnObject.SetActive(false);
            HintOffObject.SetActive(true);
        }
        else
        {
            HintOnObject.SetActive(true);
            HintOffObject.SetActive(false);
        }


    }

    /// <summary>
    /// Opens the popup with an animated tween. Game time is left running here, unlike
    /// ShowPopupImmediate, which pauses it.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;
        isTween = true;

        // The shared blocker goes up before the tween. Only TweenCompClose lowers it, and only if
        // no other popup is still tracked.
        GameManager.Instance.popUpBlocker.SetActive(true);

        // Reports the hint setting the player is keeping as the popup opens. The toggle buttons
        // report "ON" or "OFF" separately.
        if (GameGlobalData.isHint == false)
        {
            FacebookManager.Instance.SendAppEventOptionPopup("KEEP-OFF");
        }
        else
        {
            FacebookManager.Instance.SendAppEventOptionPopup("KEEP-ON");
        }

        InitPopup();
        POPUP_DEFINE.POPUP_STATE = (int)POPUPID.OPTION;

        Switch.SetActive(true);

        // TweenComp clears isTween once the open animation ends; until then every button on this
        // popup is ignored.
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    /// <summary>
    /// Opens the popup without the animated tween and pauses the game once it is up; Close later
    /// restores the time scale to 1.
    /// </summary>
    public void ShowPopupImmediate()
    {
        if (isTween)
            return;

        isTween = true;

        GameManager.Instance.popUpBlocker.SetActive(true);
        
        InitPopup();
        POPUP_DEFINE.POPUP_STATE = (int)POPUPID.OPTION;

        Switch.SetActive(true);

        // Clearing isTween here, rather than through TweenComp, is what unlocks input. Setting
        // timeScale to 0 freezes scaled game time while the options are open.
        GetComponent<PopupTween>().ShowPopupimmediate(() =>
        {
            isTween = false;
            Time.timeScale = 0;
        });
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// Starts the closing animation. The time scale is restored first, so a pause set by
    /// ShowPopupImmediate ends as soon as closing begins.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;
        isTween = true;
        Time.timeScale = 1f;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Runs when the close tween ends: it hides the root, marks the popup state EMPTY and lowers
    /// the blocker only when POPUP_DEFINE.IsEmpty() is true.
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;

        if(POPUP_DEFINE.IsEmpty())
            GameManager.Instance.popUpBlocker.SetActive(false);
    }

    /// <summary>
    /// Retries the current level. It closes this popup, sends a failed result where needed, and
    /// queues either a quest-continue popup or a loading popup. For example, on a normal level with
    /// an empty quest list, game_level 20, TrophyIndex 0 and an unavailable one-clear event, it
    /// sends GameResult and queues IN_GAME_LOADING.
    /// </summary>
    public void ReStart()
    {
        if (isTween)
            return;

        // QuitIdx is 2 for a retry; GameQuit sets 1 for a quit.
        GameGlobalData.QuitIdx = 2;

        Time.timeScale = 1f;
        

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // Close is called before the branching, so its closing tween is already running when the
        // next popup is queued; it also sets isTween, so further taps are dropped.
        Close();
        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.RETRY_OPTION;
        if (GameGlobalData.isTreauseLevel)
        {
            // Treasure levels report through GameResulttBox with the treasure level number and
            // then always queue the treasure loading popup; no quest check applies here.
            NetworkManager.Instance.GameResulttBox(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel,
           MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3, false);

            POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING_TREASURE);
        }
        else if (NetworkManager.Instance.questInfoList == null)
        {
            // A null quest list and an empty one are handled the same way. At game_level 16 or
            // above, the continue popup is offered when a trophy is held or the one-clear event is
            // active with a step above 0 and QuestContinuePopup.IsNeedToShow() agrees. Otherwise
            // the failed result is sent and loading is queued.
            if (NetworkManager.Instance.userInfo.game_level >= 16)
            {
                if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0 && PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()))
                {
                    //retry stage quest new
                    PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 2;
                    POPUP_DEFINE.Add(POPUPID.ONECLEAR_QUEST_CONTINUE
                    );
                }
                else
                {
                    //quest 기 달성 compleate
                    //남은 퀘스트 없음
                    //quest off

                    //그냥 레벨 클리어
                    NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                       MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                    POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING
                    );
                }
            }
            else
            {
                //그냥 레벨 클리어
                NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                   MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING
                );
            }
        }
        else if (NetworkManager.Instance.questInfoList.Count == 0)
        {
            if (NetworkManager.Instance.userInfo.game_level >= 16)
            {
                if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0 && PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()))
                {
                    //retry stage quest new
                    PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 2;
                    POPUP_DEFINE.Add(
                    POPUPID.ONECLEAR_QUEST_CONTINUE);
                }
                else
                {
                    //quest 기 달성 compleate
                    //남은 퀘스트 없음
                    //quest off

                    //그냥 레벨 클리어
                    NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                       MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                    POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING
                    );
                }


            }
            else
            {
                //그냥 레벨 클리어
                NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                   MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING
                );
            }
        }
        else
        {
            // With quests present, the trophy or one-clear test comes first and the level gate
            // second: below level 16 the result is sent even when the test passes.
            if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0 && PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()))
            {

                if (NetworkManager.Instance.userInfo.game_level >= 16)
                {
                    Debug.Log("errrorr");

                    //retry stage quest new
                    PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 2;
                    POPUP_DEFINE.Add(
                    POPUPID.ONECLEAR_QUEST_CONTINUE);
                }
                else
                {
                    //그냥 레벨 클리어
                    NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                       MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                    POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING
                    );
                }
            }
            else
            {
                //ingame touch... lock... 
                GameManager.Instance.CheckQuest();

                // CheckQuest runs just before this test, so quest_cnt_1 to quest_cnt_3 are
                // current. Any positive count offers the continue popup regardless of game_level.
                if (GameManager.Instance.quest_cnt_1 > 0 || GameManager.Instance.quest_cnt_2 > 0 || GameManager.Instance.quest_cnt_3 > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0 && PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()))
                {
                    //하나라도 완료 하지 못한 퀘스트 있는 경우
                    PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 2;
                    POPUP_DEFINE.Add(
                    POPUPID.ONECLEAR_QUEST_CONTINUE
                    );
                }
                else
                {
                    // This is reached only when no quest count is positive. The trophy and
                    // one-clear test is evaluated again here, after CheckQuest.
                    if (NetworkManager.Instance.userInfo.game_level >= 16 && PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow())
                    {
                        if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0 && PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()))
                        {
                            //retry stage quest new
                            PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 2;
                            POPUP_DEFINE.Add(POPUPID.ONECLEAR_QUEST_CONTINUE
                            );
                        }
                        else
                        {
                            //quest 기 달성 compleate
                            //남은 퀘스트 없음
                            //quest off

                            //그냥 레벨 클리어
                            NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                               MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                            POPUP_DEFINE.Add(POPUPID.IN_GAME_LOADING
                            );
                        }

                    }
                    else
                    {
                        //ingame touch... lock... & point.....

                        //그냥 레벨 클리어
                        NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                           MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);

                        POPUP_DEFINE.Add(
                            POPUPID.IN_GAME_LOADING
                        );
                    }
                }
            }
        }
    }

    // ad_interstitial_quit
    private void CheckInterstitialOnQuit()
    {
        // ad_interstitial
        if (GameGlobalData.ad_interstitial_quit_use == 0)
        {
            // Decides whether an interstitial ad should follow the quit. Each check below that
            // fails logs its reason, sets ShowQuitInterstitial to false and returns, and the flag
            // is set true only when every check passes. The checks run in order: the feature
            // switch, the days since registration, the player's level, then the country.
            Debug.Log("[TP_AD] Interstitial at quit is off");
            GameGlobalData.ShowQuitInterstitial = false;
            return;
        }

        // ad_interstitial_since
        if (NetworkManager.Instance.userInfo.reg_since_ago < GameGlobalData.ad_interstitial_quit_since)
        {
            // The registration age is compared directly; for example, with
            // ad_interstitial_quit_since at 3, a player with reg_since_ago 2 gets no quit
            // interstitial.
            Debug.Log("[TP_AD] Interstitial not reg day");
            GameGlobalData.ShowQuitInterstitial = false;
            return;
        }

        // ad_interstitial_unlock
        if (NetworkManager.Instance.userInfo != null) //null pass
        {
            // A null userInfo skips only this level gate; the checks before and after still apply.
            if (NetworkManager.Instance.userInfo.game_level < GameGlobalData.ad_interstitial_quit_unlock)
            {
                Debug.Log("[TP_AD] Interstitial not enough level");
                GameGlobalData.ShowQuitInterstitial = false;
                return;
            }
        }

        // Exclude countries
        string countryCode = LocalDataManager.Instance.GetCountryCode().ToLower();
        // The country code is lower-cased before the lookup, so "US" is matched as "us" and the
        // exclusion list must hold lower-case codes. An empty code also suppresses the ad.
        if (string.IsNullOrEmpty(countryCode) || GameGlobalData.listInterstitialExcludeCountryQuit.Contains(countryCode))
        {
            Debug.Log("[TP_AD] Interstitial at quit is exclude : " + countryCode);
            GameGlobalData.ShowQuitInterstitial = false;
            return;
        }
        GameGlobalData.ShowQuitInterstitial = true;
    }

    /// <summary>
    /// Turns hints on even though the name says off: isHint becomes true and 0 is stored through
    /// SetHintData. HintOnButton is the inverse and stores 1.
    /// </summary>
    public void HintOffButton()
    {
        if (isTween)
            return;
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        HintOnObject.SetActive(false);
        HintOffObject.SetActive(true);
        GameGlobalData.isHint = true;

        FacebookManager.Instance.SendAppEventOptionPopup("ON");

        LocalDataManager.Instance.SetHintData(0);
    }

    /// <summary>
    /// Turns hints off: besides flipping the flag and the stored value to 1, it stops any hint
    /// currently showing through HintManager.
    /// </summary>
    public void HintOnButton()
    {
        if (isTween)
            return;
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        HintOnObject.SetActive(true);
        HintOffObject.SetActive(false);
        GameGlobalData.isHint = false;

        FacebookManager.Instance.SendAppEventOptionPopup("OFF");

        //end hint
        HintManager.Instance.StopHint();

        LocalDataManager.Instance.SetHintData(1);
    }

    /// <summary>
    /// Quits the current level. Treasure levels always go to the treasure continue popup. Normal
    /// levels first decide on a quit interstitial, then either offer the quest continue popup or
    /// send a failed result and show the loading popup directly.
    /// </summary>
    public void GameQuit()
    {
        if (isTween)
            return;

        Time.timeScale = 1f;
        GameGlobalData.QuitIdx = 1;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);


        if (GameGlobalData.isTreauseLevel)
        {
            // Leaving the level that failed last clears its failure streak. For example, after a
            // failure on treasure level 4, quitting level 4 resets the count to 0 and the level to
            // -1, while quitting level 5 leaves both alone.
            if (GameGlobalData.lastFailedLevel_Treasure == GameGlobalData.NowPlayTreasureLevel)
            {
                GameGlobalData.lastFailedCount_Treasure = 0;
                GameGlobalData.lastFailedLevel_Treasure = -1;
            }
        }
        else
        {
            if (GameGlobalData.lastFailedLevel == GameGlobalData.NowPlayLevel)
            {
                GameGlobalData.lastFailedCount = 0;
                GameGlobalData.lastFailedLevel = -1;
            }
        }

        if (GameGlobalData.isTreauseLevel)
        {
            // Treasure quits close the popup and hand off with index 0, where the normal branches
            // use continueIndex 3 for a quit and ReStart uses 2 for a retry.
            Close();

            PopupSingleton<TreasureContinuePopup>.Instance.index = 0;
            POPUP_DEFINE.Add(POPUPID.TREASURE_ONECLEAR_CONTINUE);

        }
        else
        {
            // Run before any branching, so ShowQuitInterstitial is decided by the time the result
            // is sent; treasure quits never reach it, and the flag keeps its earlier value there.
            CheckInterstitialOnQuit();

            Debug.Log("quit champ");

            if (NetworkManager.Instance.questInfoList == null)
            {
                if (NetworkManager.Instance.userInfo.game_level >= 16)
                {
                    // Unlike ReStart, the one-clear part of this test requires
                    // oneClearInfo.IsVaildLevel() and does not consult
                    // QuestContinuePopup.IsNeedToShow().
                    if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                    {
                        Close();

                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 3;

                        POPUP_DEFINE.Add(
                        POPUPID.ONECLEAR_QUEST_CONTINUE
                        );
                    }
                    else
                    {
                        // Close is not called on this path: POPUP_STATE is reset to EMPTY here
                        // directly, and the loading popup is shown at once instead of queued, so
                        // Switch stays active and isTween is not set.
                        POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;
                        // 그냥 레벨 클리어
                        NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                           MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                    }
                }
                else
                {
                    POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;
                    //그냥 레벨 클리어
                    NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                       MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                    PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                }
            }
            else if (NetworkManager.Instance.questInfoList.Count == 0)
            {
                //퀘스트 없는 경우
                if (NetworkManager.Instance.userInfo.game_level >= 16)
                {
                    if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                    {
                        Close();

                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 3;

                        POPUP_DEFINE.Add(
                        POPUPID.ONECLEAR_QUEST_CONTINUE
                        );
                    }
                    else
                    {
                        POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;

                        //그냥 레벨 클리어
                        NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                           MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                    }

                }
                else
                {
                    POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;
                    //그냥 레벨 클리어
                    NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                       MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                    PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                }
            }
            else
            {
                // With quests present, the trophy or one-clear test comes before the level gate:
                // below level 16 the failed result is sent even when the test passes.
                if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                {
                    if (NetworkManager.Instance.userInfo.game_level >= 16)
                    {
                        Close();

                        //retry stage quest new
                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 3;
                        POPUP_DEFINE.Add(
                        POPUPID.ONECLEAR_QUEST_CONTINUE);
                    }
                    else
                    {
                        POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;
                        //그냥 레벨 클리어
                        NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                           MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                    }
                }
                else
                {
                    //ingame touch... lock... 
                    GameManager.Instance.CheckQuest();

                    // CheckQuest refreshes quest_cnt_1 to quest_cnt_3 just above. Any positive
                    // count closes this popup and offers the continue popup regardless of
                    // game_level.
                    if (GameManager.Instance.quest_cnt_1 > 0 || GameManager.Instance.quest_cnt_2 > 0 || GameManager.Instance.quest_cnt_3 > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                    {
                        Close();

                        //하나라도 완료 하지 못한 퀘스트 있는 경우
                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 3;
                        POPUP_DEFINE.Add(
                        POPUPID.ONECLEAR_QUEST_CONTINUE
                        );
                    }
                    else
                    {
                        if (NetworkManager.Instance.userInfo.game_level >= 16)
                        {
                            // The trophy and one-clear test is evaluated again after CheckQuest
                            // for players at level 16 or above.
                            if (ScoreManager.Instance.TrophyIndex > 0 || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                            {
                                Close();

                                PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 3;
                                POPUP_DEFINE.Add(
                                POPUPID.ONECLEAR_QUEST_CONTINUE
                                );
                            }
                            else
                            {
                                POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;
                                //quest 기 달성 compleate
                                //남은 퀘스트 없음
                                //quest off

                                //그냥 레벨 클리어
                                NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                                   MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                                PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                            }

                        }
                        else
                        {
                            POPUP_DEFINE.POPUP_STATE = (int)POPUPID.EMPTY;
                            //ingame touch... lock... & point.....

                            //그냥 레벨 클리어
                            NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel,
                               MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3);


                            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
                        }
                    }
                }
            }
        }
    }
}
