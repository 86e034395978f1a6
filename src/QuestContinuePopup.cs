/*
 * Builds and drives the popup shown when a level fails. initPopup fills up to three rows: row 0
 * holds the league reward and the first quest slot, row 1 the next quest slots, and row 2 the
 * booster step. It then sizes the background to the number of visible rows, and its answer tells
 * IsNeedToShow whether to open at all. ShowPopup opens it with a tween. Each button ends in a
 * close tween whose callback runs CloseFinal and then reports the failure, buys a continue, or
 * hands off to another popup according to continueIndex. isTween is shared by all entry points, so
 * only one tween runs at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using TinyWeb;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 게임이 실패했을 때 나오는 컨티뉴 팝업.
/// </summary>
public class QuestContinuePopup : PopupSingleton<QuestContinuePopup>
{
    /// <summary>
    /// Root object switched on by ShowPopup and off by CloseFinal.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// True while an open or close tween runs; guarded entry points return early while it is set,
    /// and every tween callback clears it.
    /// </summary>
    public bool isTween;
    public RectTransform resizableBG;
    /// <summary>
    /// Background heights indexed by the count of visible rows minus one, so two visible rows use
    /// heightByRow[1].
    /// </summary>
    public float[] heightByRow;
    /// <summary>
    /// Expected to hold three rows: 0 for the reward and first quest, 1 for further quests, and 2
    /// for the booster step.
    /// </summary>
    public HorizontalLayoutGroup[] aryHorizontalLayout;
    /// <summary>
    /// Needs at least three entries, because initPopup hides slots from the first unused one up to
    /// index 2.
    /// </summary>
    public GameObject[] aryQuestSlot;
    public Image[] aryImgQuestIcon;
    public Text[] aryTxtQuestNum;
    public Text txtQuestNumBuff;
    public GameObject goQuestMedalTag;
    public GameObject goQuestNumBuff;
    public Text txtQuestReard;
    public GameObject goContinueButton;
    public GameObject goKeepButton;
    public Text txtContinueCoin;
    /// <summary>
    /// Selects the flow: 1 shows the continue button and reports result code 1 on close; 2 and 3
    /// show the keep button, report code 3, and reset the booster step on close.
    /// </summary>
    public int continueIndex;
    [Header("OneClearBooster")]
    public GameObject[] aryBoosterStep;
    [Header("Champ League")]
    public GameObject ChampIcon;
    public GameObject CharacterIcon;
    public GameObject MedalIcon;

    private bool isInitialized = false;

    /// <summary>
    /// Cached answer of initPopup: -1 unknown, 1 show, 0 don't show.
    /// </summary>
    private int needToShowValue = -1;

    private int closeCount = 0;
    private int continueCount = 0;
    /// <summary>
    /// Cleared by ShowPopup and set by ContinueButton.
    /// </summary>
    public bool isContinueButtonClick = false;

    protected QuestContinuePopup()
    {
    }

    /// <summary>
    /// Checks whether the continue pop up needs to be shown.
    /// </summary>
    public bool IsNeedToShow()
    {
        // Because the cache is reset first, initPopup always rebuilds the rows when called from
        // here.
        needToShowValue = -1;
        bool isNeedActive = this.initPopup();
        if (isNeedActive)
            needToShowValue = 1;
        else
            needToShowValue = 0;

        return isNeedActive;
    }

    private bool initPopup()
    {
        // Returns the cached answer only when a value exists and the popup has been built once.
        if (needToShowValue != -1 && isInitialized)
        {
            return (needToShowValue == 1);
        }

        isInitialized = true;

        Singleton<GameManager>.Instance.CheckQuest();

        // Row 0 starts visible and is hidden further down only when it has neither a reward nor a
        // quest.
        aryHorizontalLayout[0].gameObject.SetActive(true);

        // The price shown is the bundle_1_price of item iid 1, the same item ContinueGamePlay
        // buys; if no such item exists, the label keeps its old text.
        if (Singleton<NetworkManager>.Instance.itemList.Find(Item => Item.iid == 1) != null)
        {
            txtContinueCoin.text = Singleton<NetworkManager>.Instance.itemList.Find(Item => Item.iid == 1).bundle_1_price.ToString();
        }

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Show_Slide);

        // The popup object is reused, so the reward and buff labels are reset before they are
        // filled again.
        goQuestNumBuff.SetActive(false);
        goQuestMedalTag.SetActive(false);
        txtQuestNumBuff.text = string.Empty;
        txtQuestReard.text = "0";

        bool isActiveReard = false;

        // Reward icons and values are set only when league honor data exists; otherwise the reward
        // stays "0" and inactive.
        if (Singleton<NetworkManager>.Instance.leagueHonorPointInfo != null)
        {
            ChampIcon.SetActive(false);
            CharacterIcon.SetActive(true);
            MedalIcon.SetActive(true);

            // On the player's current game_level the reward comes from the honor table entry
            // matching the trophy index; on any other level it is a fixed 1.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel)
            {
                if (Singleton<ScoreManager>.Instance.TrophyIndex != LEVEL_RESULT.TROPHY_NO)
                {
                    LeagueHonorInfo_Json leagueHonor = Singleton<NetworkManager>.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == Singleton<ScoreManager>.Instance.TrophyIndex);

                    if (leagueHonor != null)
                    {
                        // The value is written even when it is 0, but only a positive value counts
                        // as a reward for keeping row 0 visible.
                        if (leagueHonor.honor_point > 0)
                            isActiveReard = true;

                        txtQuestReard.text = leagueHonor.honor_point.ToString();

                        if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
                        {
                            goQuestNumBuff.SetActive(true);
                            goQuestMedalTag.SetActive(true);
                            // The buff shows half the points using integer division, so 5 points
                            // displays "(+2)".
                            txtQuestNumBuff.text = "(+" + (leagueHonor.honor_point / 2) + ")";
                        }
                    }
                }
            }
            else
            {
                if (Singleton<ScoreManager>.Instance.TrophyIndex != LEVEL_RESULT.TROPHY_NO)
                {
                    isActiveReard = true;
                    txtQuestReard.text = "1";

                    if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
                    {
                        goQuestNumBuff.SetActive(true);
                        goQuestMedalTag.SetActive(true);
                        txtQuestNumBuff.text = "(+1)";
                    }
                }
            }
        }

        // Exactly one of the continue and keep buttons is visible.
        goContinueButton.SetActive(continueIndex == 1);
        goKeepButton.SetActive(!(continueIndex == 1));

        int questSlotIdx = 0;

        aryHorizontalLayout[1].gameObject.SetActive(false);
        if (Singleton<NetworkManager>.Instance.questInfoList != null)
        {
            for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
            {
                // Quests with a count of 0 are skipped, so slots stay packed from the left. For
                // example, counts [0, 4, 2] put 4 in slot 0 and 2 in slot 1, which also switches
                // row 1 on.
                int curQuestGoalCnt = Singleton<GameManager>.Instance.CheckCountQuest(Singleton<NetworkManager>.Instance.questInfoList[i].q_goal);

                if (curQuestGoalCnt == 0)
                    continue;

                // Row 1 appears as soon as a second slot is filled.
                if (questSlotIdx == 1)
                    aryHorizontalLayout[1].gameObject.SetActive(true);

                aryQuestSlot[questSlotIdx].SetActive(true);

                aryImgQuestIcon[questSlotIdx].sprite = CheckGoalImage(Singleton<NetworkManager>.Instance.questInfoList[i].q_goal);

                aryTxtQuestNum[questSlotIdx].text = curQuestGoalCnt.ToString();

                questSlotIdx++;
            }
        }

        // Row 0 is hidden only when there is neither a positive reward nor a quest slot.
        if (!isActiveReard && questSlotIdx == 0)
            aryHorizontalLayout[0].gameObject.SetActive(false);

        for (int i = questSlotIdx; i < 3; i++)
            aryQuestSlot[i].SetActive(false);

        // Same booster condition as in Close; when it fails, row 2 is hidden.
        if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && !GameGlobalData.isTreauseLevel && GameGlobalData.oneClearInfo.step.Value > 0)
        {
            aryHorizontalLayout[2].gameObject.SetActive(true);

            for (int i = 0; i < 3; i++)
            {
                // Step 2 shows only aryBoosterStep[1]; step 0 never reaches here.
                aryBoosterStep[i].SetActive(i == GameGlobalData.oneClearInfo.step.Value - 1);
            }
        }
        else
        {
            aryHorizontalLayout[2].gameObject.SetActive(false);
        }

        // Counts the rows left visible; with none, the popup reports that it need not be shown.
        int activeHorizontalCnt = 0;

        for (int i = 0; i < aryHorizontalLayout.Length; i++)
        {
            if (aryHorizontalLayout[i].gameObject.activeSelf)
                ++activeHorizontalCnt;
        }

        if (activeHorizontalCnt == 0)
            return false;

        Vector2 popupSize = resizableBG.sizeDelta;
        // Three visible rows select heightByRow[2].
        popupSize.y = heightByRow[activeHorizontalCnt - 1];
        resizableBG.sizeDelta = popupSize;

        return true;
    }

    public void ContinueGamePlay()
    {
        if (isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Click_Continue_Button);

        // Offline: close, then add the continue popup followed by the network-fail popup to
        // POPUP_DEFINE.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close2();

            POPUP_DEFINE.Add(POPUP_DEFINE.CONTINUE_POPUP);
            POPUP_DEFINE.Add(POPUP_DEFINE.NETWORK_FAIL);
        }
        else
        {
            // For item iid 1, too few coins closes this popup, adds it back to POPUP_DEFINE, and
            // opens the coin shop with an analytics payload describing the level.
            for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; i++)
            {
                if (Singleton<NetworkManager>.Instance.itemList[i].iid == 1 && Singleton<NetworkManager>.Instance.userInfo.coin < Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price)
                {

                    Close2();
                    POPUP_DEFINE.Add(POPUP_DEFINE.CONTINUE_POPUP);

                    Dictionary<string, object> payload = new Dictionary<string, object>()
                    {
                        { "FROM_WHERE", "Quest Continue Popup"},
                        {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                        { "LEVEL", GameGlobalData.NowPlayLevel },
                        { "CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin },
                        { "CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life }
                    };

                    // Treasure takes precedence over challenge; the treasure level number is added
                    // only for treasure levels.
                    string levelType = "Normal";

                    if (GameGlobalData.isTreauseLevel)
                    {
                        levelType = "Treasure";

                        payload.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
                    }
                    else if (GameGlobalData.isChallenge)
                    {
                        levelType = "Challenge";
                    }

                    payload.Add("LEVEL_TYPE", levelType);

                    PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
                    POPUP_DEFINE.Add(POPUP_DEFINE.COIN_SHOP);
                    return;
                }
            }
            // If the coins suffice, or no item iid 1 is listed, the purchase is requested. isTween
            // stays set and blocks the guarded buttons until a tween callback clears it.
            isTween = true;
            Singleton<NetworkManager>.Instance.ItemBuy(1, 1, "normal");
        }
    }

    /// <summary>
    /// Counts every listed quest, including those with a count of 0, which initPopup skips; returns
    /// 0 when the list is null.
    /// </summary>
    private int CountNowPlayQuest()
    {
        if (Singleton<NetworkManager>.Instance.questInfoList == null)
            return 0;

        return Singleton<NetworkManager>.Instance.questInfoList.Count;
    }

    public void ShowPopup()
    {
        if (isTween)
            return;

        // Blocker and coin UI are switched off again by CloseFinal.
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        Singleton<GameManager>.Instance.CoinUI.SetActive(true);

        isContinueButtonClick = false;
        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.CONTINUE_POPUP;
        Switch.SetActive(true);

        // TweenComp clears isTween once the open tween ends.
        GetComponent<PopupTween>().ShowPopup(TweenComp);


        Dictionary<string, object> payload = new Dictionary<string, object>()
        {
            {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
            { "LEVEL", GameGlobalData.NowPlayLevel },
            { "CURRENT_COINS",Singleton<NetworkManager>.Instance.userInfo.coin },
            { "CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life },
            { "LEVEL_PLAY_TYPE", GameGlobalData.isTreauseLevel ? "Treasure Level" : (GameGlobalData.isChallenge ? "Crystal Level" : "Normal") },
            { "MOVE_HANDLE", GameGlobalData.gameLevelMoveHandle },
            { "LEVEL_OBJECTIVE_LEFT", Singleton<GoalManager>.Instance.GetLeftObjectCount(GameGlobalData.GAME_MODE) },
            { "LEVEL_OBJECTIVE_LEFT_PROGRESS", Singleton<GoalManager>.Instance.GetProgressRatioPercentile(GameGlobalData.GAME_MODE, GameGlobalData.collectList) }
        };

        string levelType = "Normal";

        if (GameGlobalData.isTreauseLevel)
        {
            levelType = "Treasure";

            payload.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
        }
        else if (GameGlobalData.isChallenge)
        {
            levelType = "Challenge";
        }

        payload.Add("LEVEL_TYPE", levelType);

        Singleton<AppEventManager>.Instance.LogFirebaseEvent("OutOfMoves_Reconfirm", payload, true);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;

        if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && !GameGlobalData.isTreauseLevel && GameGlobalData.oneClearInfo.step.Value > 0)
        {
            // Keep flows (2 and 3) reset the booster step and its failed step to 0; the continue
            // flow stores the current step in boosterFailedStep.
            if (continueIndex == 2 || continueIndex == 3)
            {
                GameGlobalData.oneClearInfo.boosterFailedStep = 0;
                GameGlobalData.oneClearInfo.step.Value = 0;
            }
            else
            {
                GameGlobalData.oneClearInfo.boosterFailedStep = GameGlobalData.oneClearInfo.step.Value;
            }


        }

        closeCount++;

        isTween = true;

        // Reporting happens in TweenCompClose, after the close tween ends.
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Click_Exit_Button);
    }

    public void TweenCompClose()
    {
        isTween = false;
        // UI state is torn down before the result is sent.
        CloseFinal();
        if (continueIndex == 1)
        {
            Singleton<SlideManager>.Instance.ShowFailEffect();
            // Second-to-last argument is 1 for the continue flow and 3 for the keep flows, which
            // otherwise send identical values.
            Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 1, 0);
        }
        else if (continueIndex == 2)
        {
            Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3, 0);
            // Flow 2 then adds the event-fail popup; flow 3 shows the in-game loading popup
            // instead.
            POPUP_DEFINE.Add(POPUP_DEFINE.EVENT_FAIL_POPUP);
        }
        else if (continueIndex == 3)
        {
            Singleton<NetworkManager>.Instance.GameResult(false, Singleton<ScoreManager>.Instance.currentScore, GameGlobalData.NowPlayLevel, Singleton<MoveManager>.Instance.moveCount, Singleton<GameManager>.Instance.addMoveCnt, Singleton<GameManager>.Instance.item1Cnt, Singleton<GameManager>.Instance.item2Cnt, Singleton<GameManager>.Instance.item3Cnt, Singleton<GameManager>.Instance.item4Cnt, Singleton<GameManager>.Instance.item5Cnt, 3, 0);
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
        }
    }

    /// <summary>
    /// Unlike the other close methods, this does not check isTween, so it still runs while
    /// ContinueGamePlay's purchase holds isTween set.
    /// </summary>
    public void Close1()
    {
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose3);
    }

    public void TweenCompClose3()
    {
        isTween = false;
        CloseFinal();

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Success_Use_Coin);
        // Runs only after the close tween ends, so Add5MoveCount is called with the popup already
        // hidden.
        Singleton<MoveManager>.Instance.Add5MoveCount();
    }

    /// <summary>
    /// Closes without reporting a result or touching booster state; used by ContinueGamePlay before
    /// it queues other popups.
    /// </summary>
    public void Close2()
    {
        if (isTween) return;

        isTween = true;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose2);
    }

    public void TweenCompClose2()
    {
        isTween = false;
        CloseFinal();
    }

    public void ContinueButton()
    {
        if (isTween)
            return;

        isContinueButtonClick = true;
        continueCount++;

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Click_Continue_Button);

        isTween = true;

        // The hand-off to the next popup happens in TweenCompClose1.
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }

    public void TweenCompClose1()
    {
        isTween = false;
        CloseFinal();

        // Flow 1 opens ComtinuePopup; flows 2 and 3 both open InGameOptionPopup.
        if (continueIndex == 1)
        {
            PopupSingleton<ComtinuePopup>.Instance.ShowPopup();
        }
        else if (continueIndex == 2)
        {
            PopupSingleton<InGameOptionPopup>.Instance.ShowPopup();
        }
        else if (continueIndex == 3)
        {
            PopupSingleton<InGameOptionPopup>.Instance.ShowPopup();
        }
    }

    /// <summary>
    /// Undoes what ShowPopup switched on and clears POPUP_STATE.
    /// </summary>
    private void CloseFinal()
    {
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);
    }

    /// <summary>
    /// Maps a quest goal id to a sprite by range. For example, 3 gives NormalBlock[2], 10 gives
    /// questIconImage[3], and 58 gives questIconImage[3]. Ids below 1, 45, 46, 50 and above 61
    /// yield null.
    /// </summary>
    private Sprite CheckGoalImage(int idx)
    {
        Sprite goal = null;
        if (idx == 1)
        {
            goal = Singleton<ImageManager>.Instance.questIconImage[0];
        }
        else if (idx > 1 && idx < 8)
        {
            goal = Singleton<ImageManager>.Instance.NormalBlock[idx - 1];
        }
        else if (idx > 7 && idx < 38)
        {
            goal = Singleton<ImageManager>.Instance.questIconImage[idx - 7];
        }
        else if (idx > 37)
        {
            if (idx == 38)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[8];
            }
            else if (idx == 39)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[6];
            }
            else if (idx == 40)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[7];
            }
            else if (idx == 41)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[2];
            }
            else if (idx == 42)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[3];
            }
            else if (idx == 43)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[4];
            }
            else if (idx == 44)
            {
                goal = Singleton<ImageManager>.Instance.questRewardImage[5];
            }
            else if (idx == 45 || idx == 46)
            {
                return goal;
            }
            else if (idx == 47)
            {
                goal = Singleton<ImageManager>.Instance.questIconImage[32];
            }
            else if (idx == 48)
            {
                goal = Singleton<ImageManager>.Instance.questIconImage[31];
            }
            else if (idx == 49)
            {
                goal = Singleton<ImageManager>.Instance.questIconImage[34];
            }
            else if (idx == 51)
            {
                goal = Singleton<ImageManager>.Instance.questIconImage[35];
            }
            else if (idx == 52)
            {
                goal = Singleton<ImageManager>.Instance.questIconImage[0];
            }
            else if (idx == 53)
            {
                goal = Singleton<ImageManager>.Instance.TreasureRewardIconImage[11];
            }
            else if (idx == 54)
            {
                goal = Singleton<ImageManager>.Instance.BunnyImage;
            }
            else if (idx == 55)
            {
                goal = Singleton<ImageManager>.Instance.JandiImage[0];
            }
            else if (idx >= 56 && idx <= 60)
            {
                goal = Singleton<ImageManager>.Instance.questIconImage[idx - 55];
            }
            else if (idx == 61)
            {
                goal = Singleton<ImageManager>.Instance.NormalBlock[7];
            }
        }
        return goal;
    }

    /// <summary>
    /// Only ids 1 and 9 have sprites; any other id yields null.
    /// </summary>
    private Sprite CheckRewardImage(int idx)
    {
        Sprite goal = null;
        if (idx == 1) // 오뮤레 보상 Q
        {
            goal = Singleton<ImageManager>.Instance.questRewardImage[0];
        }
        else if (idx == 9) // 3매치 보상 Q
        {
            goal = Singleton<ImageManager>.Instance.questRewardImage[1];
        }
        return goal;
    }
}
