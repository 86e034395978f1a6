/*
 * Presents the continue offer during a treasure run: five stage slots show cleared or uncleared
 * balls for GameGlobalData.NowPlayTreasureLevel, and the treasure icons appear only after the open
 * tween ends. The index field picks which of two button groups is visible. Close ends the run by
 * sending the result to NetworkManager and then showing either the loading popup or the fail
 * effect, while ContinueButton and Close2 only hide the popup. BuyContinueButton either hides the
 * popup and adds entries to POPUP_DEFINE or starts an item purchase, and Close3 hides the popup
 * and grants five moves. Every entry point except Close3 is guarded by isTween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TreasureContinuePopup : PopupSingleton<TreasureContinuePopup>
{
    public GameObject Switch;
    public GameObject Main;

    bool isTween = false;

    public GameObject[] ClearBallObject;
    public GameObject[] NoneClearBallObject;
    public GameObject[] ClearCheckObject;

    public GameObject[] TreasureIconObj;


    public GameObject continuObj;
    public GameObject continuCoinObj;

    /// <summary>
    /// 0 shows continuObj and makes Close open the loading popup; any other value shows
    /// continuCoinObj and makes Close play the fail effect instead.
    /// </summary>
    public int index;

    public Text txtContinueCoin;

    protected TreasureContinuePopup()
    {
    }

    /// <summary>
    /// Expects at least five entries in each array. For level 3, slots 0 to 2 get a clear ball and
    /// slots 3 and 4 an uncleared one; level 0 or below leaves all five uncleared, and 5 or above
    /// marks all five cleared.
    /// </summary>
    void SetCheckUI(int level)
    {
        for (int i = 0; i < 5; i++)
        {
            ClearBallObject[i].SetActive(false);
            NoneClearBallObject[i].SetActive(false);
            ClearCheckObject[i].SetActive(false);
            TreasureIconObj[i].SetActive(false);             
        }

        for (int i = 0; i < 5; i++)
        {
            if(i <= level-1)
            {
                ClearBallObject[i].SetActive(true);
            }
            if (i > level-1)
            {
                NoneClearBallObject[i].SetActive(true);
            }
        }

    }

    void InitPopup()
    {
        // Shows the bundle_1_price of the item with iid 1; if the list has no such item, the label
        // keeps its previous text.
        if (NetworkManager.Instance.itemList.Find(Item => Item.iid == 1) != null)
        {
            txtContinueCoin.text = NetworkManager.Instance.itemList.Find(Item => Item.iid == 1).bundle_1_price.ToString();
        }

        SetCheckUI(GameGlobalData.NowPlayTreasureLevel);
    }
    public void ShowPopup()
    {
        if (isTween)
            return;

        if (index == 0)
        {
            continuObj.SetActive(true);
            continuCoinObj.SetActive(false);
        }
        else
        {
            continuObj.SetActive(false);
            continuCoinObj.SetActive(true);
        }

        isTween = true;

        GameManager.Instance.popUpBlocker.SetActive(true);

        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.TreasureContinue;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);

    }

    void TweenComp()
    {
        isTween = false;

        // The icons are revealed only once the open animation has completed, so they appear on the
        // panel that is already visible.
        ShowIconAnimation();
    }

    void ShowIconAnimation()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i <= GameGlobalData.NowPlayTreasureLevel-1)
            {
                TreasureIconObj[i].SetActive(true);
            }
        }
    }


    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.None;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }

        if (index == 0)
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, true, false);

        }
        else
        {
            // 실패 연출
            SlideManager.Instance.ShowFailEffect();

        }
            // The run result is sent in both branches, carrying NowPlayTreasureLevel and the move
            // and item counters read from the managers.
            NetworkManager.Instance.GameResulttBox(false,ScoreManager.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel, MoveManager.Instance.moveCount, GameManager.Instance.addMoveCnt, GameManager.Instance.item1Cnt, GameManager.Instance.item2Cnt, GameManager.Instance.item3Cnt, GameManager.Instance.item4Cnt, GameManager.Instance.item5Cnt, 3, true);
    }

    public void ContinueButton()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }

    void TweenCompClose1()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.None;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }

    public void BuyContinueButton()
    {
        if (isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

     
         // When offline, the popup closes, and both this popup's entry and the error entry are
         // added to POPUP_DEFINE.
         if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close2();
            POPUP_DEFINE.Add(POPUP_DEFINE.TreasureContinue);
            POPUP_DEFINE.Add(POPUP_DEFINE.Error);

        }
        else
        {
            for (int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
            {
                // Only the item with iid 1 is compared with the player's coins; if that item is
                // missing from itemList, no check fails and the purchase request goes ahead.
                if (NetworkManager.Instance.itemList[i].iid == 1 && NetworkManager.Instance.userInfo.coin < NetworkManager.Instance.itemList[i].bundle_1_price)
                {
                    Close2();
                    POPUP_DEFINE.Add(POPUP_DEFINE.TreasureContinue);


                    Dictionary<string, object> eventValue = new Dictionary<string, object>
                    {

                        { "FROM_WHERE", "Treausure Continue Popup" },
                        { "PLAYER_LEVEL", NetworkManager.Instance.userInfo.game_level},
                        { "LEVEL", GameGlobalData.NowPlayLevel},
                        { "CURRENT_COINS" , NetworkManager.Instance.userInfo.coin},
                        { "CURRENT_LIVES", NetworkManager.Instance.userInfo.life},
                    };
                    string gameMode = "Normal";
                    // Treasure is tested first, so when both flags are set the mode is reported as
                    // Treasure and TREASURE_LEVEL is included.
                    if (GameGlobalData.isTreauseLevel)
                    {
                        gameMode = "Treasure";
                        eventValue.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
                    }
                    else if (GameGlobalData.isChallenge)
                    {
                        gameMode = "Challenge";
                    }

                    eventValue.Add("LEVEL_TYPE", gameMode);


                    PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(eventValue);

                    POPUP_DEFINE.Add(POPUP_DEFINE.BuyCoin);


                    return;
                }
            }

            // isTween stays true after the request and blocks every guarded button until a close
            // callback clears it; Close3 skips the guard, so it can still run in this state.
            isTween = true;
            NetworkManager.Instance.ItemBuy(1, 1, "normal");
        }
    }

    public void Close2()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose2);
    }

    void TweenCompClose2()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.None;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }

    public void Close3()
    {
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose3);
    }
    public void TweenCompClose3()
    {
        isTween = false;
       
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.None;
        // Unlike the other close callbacks, this one lowers the blocker without checking
        // POPUP_DEFINE.IsEmpty(), hides CoinUI, reports the coin use and adds five moves.
        GameManager.Instance.popUpBlocker.SetActive(false);
        GameManager.Instance.CoinUI.SetActive(false);
        FacebookManager.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Success_Use_Coin);
        MoveManager.Instance.Add5MoveCount();
    }
}
