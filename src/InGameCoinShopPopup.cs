/*
 * Runs the coin shop popup. When it opens, it fills either a default or a sale price list from
 * NetworkManager data, and it shows a rewarded-video offer for free coins when the user qualifies.
 * Buy buttons send a product ID through InAppManager, report the store receipt to the game server
 * through NetworkManager, and play a coin earn effect once the server accepts it. The fields
 * isTween and isShowAd gate input while the popup animates or an ad is running. coinID,
 * coinProductID and GameGlobalData.coinPurchaseInfo carry one purchase from the button press
 * through to the async callbacks that finish it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;
using UnityEngine.UI;
using TapticPlugin;

public class InGameCoinShopPopup : PopupSingleton<InGameCoinShopPopup>
{
    public GameObject Switch;  //팝업이 기본 OFF인 부분을 켜주고 끌때 끄는 부분
    public GameObject Main;

    /// <summary>
    /// Price-list labels for the default list. The number in each name matches the cid of the
    /// coinList entry that SetDefaultList writes into it.
    /// </summary>
    public Text coinText1;
    public Text coinText2;
    public Text coinText3;
    public Text coinText4;
    public Text coinText5;
    public Text coinText2_IncludeHeart;
    public Text coinText3_IncludeHeart;
    public Text coinText4_IncludeHeart;
    public Text coinText5_IncludeHeart;
    public Text coinPriceText1;
    public Text coinPriceText2;
    public Text coinPriceText3;
    public Text coinPriceText4;
    public Text coinPriceText5;
    public Text saleRateText2;
    public Text saleRateText3;
    public Text saleRateText4;
    public Text saleRateText5;
    /// <summary>
    /// The popular badge is moved to the row whose entry has tag 1, and the vest badge to the row
    /// with tag 2. If several entries share a tag, the last one in the list sets the position. If
    /// no entry has the tag, the badge keeps its previous position.
    /// </summary>
    public RectTransform popularObject;
    public RectTransform vestObject;

    public Text adCoinNumText;

    /// <summary>
    /// Index 0..3 maps to cid 2..5. SetDefaultList turns on the standard variant and hides the
    /// include-heart variant for each row it fills.
    /// </summary>
    public GameObject[] includeHeartObject = new GameObject[4];
    public GameObject[] standardObject = new GameObject[4];

    private bool isTween; //팝업 트윈이 끝났는지
    private string coinProductID;//결제 유닛이름
    private int coinID;//코인 종류 1~5 (그 이외의 다른값=테이블 등록x)

    //FREE COIN
    public GameObject FreeCoinAdObj;
    public Text FreeCoinTime;
    /// <summary>
    /// InitPopup keeps exactly one of these two buttons active, depending on
    /// LifeManager.isCoinADWaiting.
    /// </summary>
    public GameObject GetAdBtnObj;
    public GameObject NoAdBtnObj;
    /// <summary>
    /// Only one of these two roots is shown, chosen by whether SetDefaultList or SetSaleList ran
    /// last.
    /// </summary>
    public GameObject DefaultObj;
    public GameObject SaleObj;


    /// <summary>
    /// OnSendBuyCoinSuccess indexes this array with coinID - 1, so it needs one start point for
    /// each cid from 1 to 5, in cid order.
    /// </summary>
    [Header("EarnEffect")]
    public Transform[] effectStartPos;

    //SALE
    public Text coinText1_Origin;
    public Text coinText2_Origin;
    public Text coinText3_Origin;
    public Text coinText4_Origin;
    public Text coinText5_Origin;
    public Text coinText1_Sale;
    public Text coinText2_Sale;
    public Text coinText3_Sale;
    public Text coinText4_Sale;
    public Text coinText5_Sale;
    /// <summary>
    /// Unlike the default list's percentage labels, these labels show the absolute bonus, coin
    /// minus ori_coin, prefixed with "+".
    /// </summary>
    public Text saleRateText1_Sale;
    public Text saleRateText2_Sale;
    public Text saleRateText3_Sale;
    public Text saleRateText4_Sale;
    public Text saleRateText5_Sale;
    public Text coinPriceText1_Sale;
    public Text coinPriceText2_Sale;
    public Text coinPriceText3_Sale;
    public Text coinPriceText4_Sale;
    public Text coinPriceText5_Sale;
    public RectTransform popularObject_Sale;
    public RectTransform vestObject_Sale;
    /// <summary>
    /// ShowPopup sets this label from coinSaleInfo.content_value with a "%" suffix, whenever
    /// coinSaleInfo exists.
    /// </summary>
    public Text SaleRateText;

    /// <summary>
    /// Attached to the open and close analytics events. Close resets it to null, so a caller must
    /// set it again before each opening.
    /// </summary>
    private Dictionary<string, object> appEventPayload = null;
    /// <summary>
    /// Set when a rewarded video starts and cleared three seconds later by AdPoolInit. While it is
    /// true, both the ad button and every buy button do nothing.
    /// </summary>
    private bool isShowAd;
    /// <summary>
    /// 외부에서 appevent manager에 넘겨줄 추가적인 data 설정.
    /// </summary>
    public void setAppEventPayload(Dictionary<string, object> p)
    {
        if (p != null)
        {
            appEventPayload = p;
        }
    }

    //광고 관련 텍스트
    void AdLoadFailed(GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        if (AdManager.Instance.IsAdBlocked())
        {
            OnAdBlocked();
        }
    }

    void OnReportToServerSuccess()
    {
        POPUP_DEFINE.Add(3);
        POPUP_DEFINE.Add(43);
        Close();
    }

    /// <summary>
    /// Passed as the failure callback of WatchingAdForCOIN. It queues two popup IDs and closes the
    /// shop.
    /// </summary>
    void OnReportToServerFail()
    {
        POPUP_DEFINE.Add(3);
        POPUP_DEFINE.Add(4);
        Close();
    }

    /// <summary>
    /// Reached from the ad button and from a failed ad load. It queues the popup IDs for the
    /// blocked-ad notice and then closes the shop.
    /// </summary>
    void OnAdBlocked()
    {
        POPUP_DEFINE.Add(3);
        POPUP_DEFINE.Add(44);
        Close();
    }

    void RegisterAdEvent()
    {
        AdManager.Instance.OnAdFailedToLoad += AdLoadFailed;
    }

    void UnregisterAdEvent()
    {
        AdManager.Instance.OnAdFailedToLoad -= AdLoadFailed;
    }


    /// <summary>
    /// Does nothing if an ad is already running. If ads are blocked, it routes to OnAdBlocked. If
    /// an ad is loaded, it subscribes RewardVideoResult before calling ShowAd, so the result event
    /// is not missed. When ads are neither blocked nor loaded, the press has no effect.
    /// </summary>
    public void OnShowAdButtonClick()
    {
        if (isShowAd == true)
        {
            return;
        }
        if (AdManager.Instance.IsAdBlocked())
        {
            OnAdBlocked();
        }
        else if (AdManager.Instance.IsAdLoaded())
        {
            AdManager.Instance.OnAdResult += RewardVideoResult;
            NetworkManager.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.START, GameGlobalData.NowPlayLevel);
            AdManager.Instance.ShowAd();
            Dictionary<string, string> evtPayload = new Dictionary<string, string> { { "ca_scene", "Coin Shop" } };
            AppEventManager.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", evtPayload, true, true);
            isShowAd = true;
            // Started by its string name, so renaming AdPoolInit would silently stop the flags
            // from being reset.
            StartCoroutine("AdPoolInit");
        }
    }

    /// <summary>
    /// Reopens the ad and buy buttons three seconds after an ad starts, by clearing isShowAd. It
    /// also clears isTween.
    /// </summary>
    IEnumerator AdPoolInit()
    {
        yield return new WaitForSeconds(3f);

        isShowAd = false;
        isTween = false;
    }

    /// <summary>
    /// Unsubscribes first, so the handler runs once for each ShowAd. A successful view sets the
    /// coin-ad waiting flag and records the current UTC timestamp in LifeManager. It then prepares
    /// AdRewardPopup for a store coin reward, reports the view to the server with only a failure
    /// callback, queues the reward popups and closes the shop. A failed view is only recorded in
    /// the statistics.
    /// </summary>
    void RewardVideoResult(bool result)
    {
        AdManager.Instance.OnAdResult -= RewardVideoResult;
        Debug.Log("[TP_AD] RewardVideoResult ingame " + result);
        if (result)
        {
            LifeManager.Instance.isCoinADWaiting = true;
            LifeManager.Instance.AdCoinLifeTick = GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
            PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.COIN;
            PopupSingleton<AdRewardPopup>.Instance.coinADLocation = AdRewardPopup.ADLocation.Store;
            NetworkManager.Instance.WatchingAdForCOIN(null, OnReportToServerFail);
            Dictionary<string, string> evtPayload = new Dictionary<string, string> { { "ca_scene", "Coin Shop" } };
            AppEventManager.Instance.LogAdTrackerEvent("ca_ad_rv_completed", evtPayload, true, true);
            POPUP_DEFINE.Add(3);
            POPUP_DEFINE.Add(43);
            Close();
        }
        else
        {
            NetworkManager.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.FAILED, GameGlobalData.NowPlayLevel);
        }
    }

    /// <summary>
    /// Every check must pass for the free-coin offer to appear. For example, a user with pay_count
    /// 1, or with ad_coin_available_cnt 0, never sees it. The same check decides in TweenCompClose
    /// whether a follow-up popup is queued.
    /// </summary>
    bool IsADAvailable()
    {
        if (AdManager.Instance.IsAdBlocked())
            return false;
        if (NetworkManager.Instance.userInfo.pay_count != 0)
            return false;
        if (NetworkManager.Instance.ad_coin_available_cnt <= 0)
            return false;
        if (NetworkManager.Instance.userInfo.reg_since_ago <= GameGlobalData.AD_For_Coin_SinceAgo)
            return false;
        if (NetworkManager.Instance.userInfo.game_level <= GameGlobalData.AD_For_Coin_UnlockLV)
            return false;

        return true;
    }

    /// <summary>
    /// Called from ShowPopup before the popup becomes visible, so the labels are filled before the
    /// tween starts. The ad impression is logged only when the watch button is actually offered,
    /// not while the coin ad is already waiting.
    /// </summary>
    public void InitPopup()
    {
        // AD COIN
        if (IsADAvailable())
        {
            FreeCoinAdObj.SetActive(true);
            adCoinNumText.text = GameGlobalData.ad_coin_reward.ToString();
            GetAdBtnObj.SetActive(!LifeManager.Instance.isCoinADWaiting);
            NoAdBtnObj.SetActive(LifeManager.Instance.isCoinADWaiting);

            if (!LifeManager.Instance.isCoinADWaiting)
            {
                NetworkManager.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayLevel);
            }
        }
        else
        {
            FreeCoinAdObj.SetActive(false);
        }

        //상품 업데이트
        if (NetworkManager.Instance.coinSaleInfo != null)
        {
            // The sale list is used only while the sale has time left. A missing sale info object,
            // or remain_time of zero or less, falls back to the default list.
            if (NetworkManager.Instance.coinSaleInfo.remain_time > 0)
            {
                SetSaleList();
            }
            else
            {
                SetDefaultList();
            }
        }
        else
        {
            SetDefaultList();
        }

        if (Version_TP.Instance.isDevVersion)
        {
        }
    }

    /// <summary>
    /// Walks coinList and writes each entry into the row that matches its cid. Entries with a cid
    /// outside 1..5 are skipped. Each cid always shows the store price of its own fixed product ID,
    /// the same ID its buy button purchases. Row 1 has no bonus-rate label. Rows 2..5 show
    /// sale_rate as "+N%".
    /// </summary>
    void SetDefaultList()
    {
        DefaultObj.SetActive(true);
        SaleObj.SetActive(false);

        for (int i = 0; i < NetworkManager.Instance.coinList.Count; i++)
        {
            if (NetworkManager.Instance.coinList[i].cid == 1)
            {
                coinText1.text = NetworkManager.Instance.coinList[i].coin.ToString();
                coinPriceText1.text = InAppManager.Instance.GetProductMoneyString("mc_coin_60");
                if (NetworkManager.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300f, 267f);
                }
                else if (NetworkManager.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300f, 267f);
                }
            }
            else if (NetworkManager.Instance.coinList[i].cid == 2)
            {
                standardObject[0].SetActive(true);
                includeHeartObject[0].SetActive(false);
                coinText2.text = NetworkManager.Instance.coinList[i].coin.ToString();
                coinPriceText2.text = InAppManager.Instance.GetProductMoneyString("mc_coin_110");
                if (NetworkManager.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300f, 169f);
                }
                else if (NetworkManager.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300f, 169f);
                }
                saleRateText2.text = "+" + NetworkManager.Instance.coinList[i].sale_rate.ToString() + "%";
            }
            else if (NetworkManager.Instance.coinList[i].cid == 3)
            {
                standardObject[1].SetActive(true);
                includeHeartObject[1].SetActive(false);
                coinText3.text = NetworkManager.Instance.coinList[i].coin.ToString();
                coinPriceText3.text = InAppManager.Instance.GetProductMoneyString("mc_coin_230");
                if (NetworkManager.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300f, 73f);
                }
                else if (NetworkManager.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300f, 73f);
                }
                saleRateText3.text = "+" + NetworkManager.Instance.coinList[i].sale_rate.ToString() + "%";
            }
            else if (NetworkManager.Instance.coinList[i].cid == 4)
            {
                standardObject[2].SetActive(true);
                includeHeartObject[2].SetActive(false);
                coinText4.text = NetworkManager.Instance.coinList[i].coin.ToString();
                coinPriceText4.text = InAppManager.Instance.GetProductMoneyString("mc_coin_500");
                if (NetworkManager.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300f, -54f);
                }
                else if (NetworkManager.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300f, -54f);
                }
                saleRateText4.text = "+" + NetworkManager.Instance.coinList[i].sale_rate.ToString() + "%";
            }
            else if (NetworkManager.Instance.coinList[i].cid == 5)
            {
                standardObject[3].SetActive(true);
                includeHeartObject[3].SetActive(false);
                coinText5.text = NetworkManager.Instance.coinList[i].coin.ToString();
                coinPriceText5.text = InAppManager.Instance.GetProductMoneyString("mc_coin_1100");
                if (NetworkManager.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300f, -230);
                }
                else if (NetworkManager.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300f, -230f);
                }
                saleRateText5.text = "+" + NetworkManager.Instance.coinList[i].sale_rate.ToString() + "%";
            }
        }
    }

    public GameObject[] SaleLineObj;
    public GameObject[] Origin;
    public GameObject[] SaleLabelObj;

    /// <summary>
    /// Falls back to the default list when there is no sale list. Rows are matched by cid. The
    /// strike-through arrays Origin, SaleLineObj and SaleLabelObj are instead indexed by the
    /// entry's position i in coinSaleList, so those arrays must follow the list's order and be at
    /// least as long as the list.
    /// </summary>
    void SetSaleList()
    {
        if (NetworkManager.Instance.coinSaleList == null)
        {
            SetDefaultList();
            return;
        }

        DefaultObj.SetActive(false);
        SaleObj.SetActive(true);

        for (int i = 0; i < NetworkManager.Instance.coinSaleList.Count; i++)
        {
            if (NetworkManager.Instance.coinSaleList[i].cid == 1)
            {
                coinText1_Sale.text = NetworkManager.Instance.coinSaleList[i].coin.ToString();
                coinText1_Origin.text = NetworkManager.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText1_Sale.text = InAppManager.Instance.GetProductMoneyString("tp_coin_60_sale");

                if (NetworkManager.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310f, 232f);
                }
                else if (NetworkManager.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310f, 232f);
                }

                // The bonus is the sale coin count minus the original count. For example, coin 70
                // with ori_coin 60 gives "+10".
                saleRateText1_Sale.text = "+" + (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin).ToString();

                // With no bonus, the original price, the strike line and the sale label are
                // hidden, and the coin text moves left to x -99. Otherwise all three are shown and
                // the text sits at x -21, beside the struck original. The same pattern repeats for
                // every row below.
                if (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    //SaleLabelObject
                    coinText1_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, 286);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    //SaleLabelObject
                    coinText1_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21, 286);
                }
            }
            else if (NetworkManager.Instance.coinSaleList[i].cid == 2)
            {
                coinText2_Sale.text = NetworkManager.Instance.coinSaleList[i].coin.ToString();
                coinText2_Origin.text = NetworkManager.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText2_Sale.text = InAppManager.Instance.GetProductMoneyString("tp_coin_110_sale");
                if (NetworkManager.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310f, 158f);
                }
                else if (NetworkManager.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310f, 158f);
                }
                saleRateText2_Sale.text = "+" + (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin).ToString();

                if (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    //SaleLabelObject
                    coinText2_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, 189);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    //SaleLabelObject
                    coinText2_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21, 189);
                }
            }
            else if (NetworkManager.Instance.coinSaleList[i].cid == 3)
            {
                coinText3_Sale.text = NetworkManager.Instance.coinSaleList[i].coin.ToString();
                coinText3_Origin.text = NetworkManager.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText3_Sale.text = InAppManager.Instance.GetProductMoneyString("tp_coin_230_sale");
                if (NetworkManager.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310f, 55f);
                }
                else if (NetworkManager.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310f, 55f);
                }
                saleRateText3_Sale.text = "+" + (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin).ToString();

                if (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    //SaleLabelObject
                    coinText3_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, 90);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    //SaleLabelObject
                    coinText3_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21, 90);
                }
            }
            else if (NetworkManager.Instance.coinSaleList[i].cid == 4)
            {
                coinText4_Sale.text = NetworkManager.Instance.coinSaleList[i].coin.ToString();
                coinText4_Origin.text = NetworkManager.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText4_Sale.text = InAppManager.Instance.GetProductMoneyString("tp_coin_500_sale");
                if (NetworkManager.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310f, -65f);
                }
                else if (NetworkManager.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310f, -65f);
                }
                saleRateText4_Sale.text = "+" + (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin).ToString();

                if (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    //SaleLabelObject
                    coinText4_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, -41);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    //SaleLabelObject
                    coinText4_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21, -41);
                }
            }
            else if (NetworkManager.Instance.coinSaleList[i].cid == 5)
            {
                coinText5_Sale.text = NetworkManager.Instance.coinSaleList[i].coin.ToString();
                coinText5_Origin.text = NetworkManager.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText5_Sale.text = InAppManager.Instance.GetProductMoneyString("tp_coin_1100_sale");
                if (NetworkManager.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310f, -230);
                }
                else if (NetworkManager.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310f, -230f);
                }
                saleRateText5_Sale.text = "+" + (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin).ToString();

                if (NetworkManager.Instance.coinSaleList[i].coin - NetworkManager.Instance.coinSaleList[i].ori_coin == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    //SaleLabelObject
                    coinText5_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, -205);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    //SaleLabelObject
                    coinText5_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21, -205);
                }
            }
        }
    }
    private int prevCoin;

    /// <summary>
    /// Ignored while a tween is running. It picks the scene's blocker and analytics event, marks
    /// the popup state, and subscribes to ad load failures. If the store is not ready and the
    /// network is reachable, it starts store initialisation. It fills the contents and then tweens
    /// in. isTween stays true until TweenComp is called back.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Lobby.Instance.PopupBlocker.SetActive(true);
            Lobby.Instance.SetTopUIDepth(0);
            AppEventManager.Instance.LogFirebaseEvent("OPEN_COIN_SHOP", appEventPayload, true);
        }
        else
        {
            GameManager.Instance.popUpBlocker.SetActive(true);
            GameManager.Instance.CoinUI.SetActive(true);
            AppEventManager.Instance.LogFirebaseEvent("OPEN_COIN_SHOP_INGAME", appEventPayload, true);
        }
        POPUP_DEFINE.POPUP_STATE = 3;

        if (NetworkManager.Instance.coinSaleInfo != null)
        {
            SaleRateText.text = NetworkManager.Instance.coinSaleInfo.content_value + "%";
        }

        RegisterAdEvent();
        if (InAppManager.Instance.IsReady == false && Application.internetReachability != NetworkReachability.NotReachable)
        {
            InAppManager.Instance.IniyIAP();
        }
        InitPopup();
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }


    /// <summary>
    /// Callback from PopupTween at the end of the opening animation. It re-enables input.
    /// </summary>
    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// Ignored while a tween is running, so a close during the opening animation is dropped. The ad
    /// handler is unsubscribed right away, but the popup state and blockers are only reset in
    /// TweenCompClose after the closing animation.
    /// </summary>
    public void Close()
    {
        if (isTween)
        {
            return;
        }
        UnregisterAdEvent();
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        AppEventManager.Instance.LogFirebaseEvent("CLOSE_COIN_SHOP_INGAME", appEventPayload, true);
        appEventPayload = null;
    }


    /// <summary>
    /// Resets the popup state and hides the content. If the free-coin ad is still available and not
    /// yet waiting, popup 63 is queued. Blockers are hidden only when POPUP_DEFINE is empty, so a
    /// popup queued here or by the ad flow keeps the blocker up for the next popup.
    /// </summary>
    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = false;
        Switch.SetActive(false);

        if (IsADAvailable() && LifeManager.Instance.isCoinADWaiting == false)
            POPUP_DEFINE.Add(63);

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            if (POPUP_DEFINE.IsEmpty())
            {
                Lobby.Instance.PopupBlocker.SetActive(false);
            }
            Lobby.Instance.SetTopUIDepth(1);
        }
        else
        {
            GameManager.Instance.CoinUI.SetActive(false);
            //복수의 팝업이 있다면 가장마지막일것
            if (POPUP_DEFINE.IsEmpty())
            {
                GameManager.Instance.popUpBlocker.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each default-list button pairs a cid with its store product ID. These pairs must match the
    /// IDs SetDefaultList uses for the displayed prices.
    /// </summary>
    public void Buy1Button()
    {
        BuyCoin(1, "mc_coin_60");
    }
    public void Buy2Button()
    {
        BuyCoin(2, "mc_coin_110");
    }
    public void Buy3Button()
    {
        BuyCoin(3, "mc_coin_230");
    }
    public void Buy4Button()
    {
        BuyCoin(4, "mc_coin_500");
    }
    public void Buy5Button()
    {
        BuyCoin(5, "mc_coin_1100");
    }

    /// <summary>
    /// Sale buttons use the same cids with the sale product IDs and pass isSale, which routes a
    /// successful store purchase to OnSaleCoinIAPSuccessed.
    /// </summary>
    public void Buy1Button_Sale()
    {
        BuyCoin(1, "tp_coin_60_sale", true);
    }
    public void Buy2Button_Sale()
    {
        BuyCoin(2, "tp_coin_110_sale", true);
    }
    public void Buy3Button_Sale()
    {
        BuyCoin(3, "tp_coin_230_sale", true);
    }
    public void Buy4Button_Sale()
    {
        BuyCoin(4, "tp_coin_500_sale", true);
    }
    public void Buy5Button_Sale()
    {
        BuyCoin(5, "tp_coin_1100_sale", true);
    }

    /// <summary>
    /// Clears any earlier purchase info first, so a failed lookup leaves none rather than stale
    /// data. The lookup uses coinList even for sale purchases. The price is stored in hundredths
    /// and formatted with "#.##", so a price of 199 gives "1.99" and 150 gives "1.5".
    /// </summary>
    void SetPurchaseCoinInfo(int cid, bool isSale)
    {
        GameGlobalData.coinPurchaseInfo = null;

        CoinList_Json data = NetworkManager.Instance.coinList.Find(info => info.cid == cid);

        if (data == null)
        {
            return;
        }
        string costStr = ((float)data.price * 0.01).ToString("#.##");

        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(data.coin, costStr, cid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);
    }

    /// <summary>
    /// Rejects presses during a tween or while an ad is running. It stores the product and cid for
    /// the async callbacks, records tracking info, and shows the loading overlay, which every
    /// success or failure callback later hides. The success handler depends on isSale, and the
    /// failure handler is shared.
    /// </summary>
    void BuyCoin(int _coinID, string _productID, bool isSale = false)
    {
        if (isTween || isShowAd == true)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        coinProductID = _productID;
        coinID = _coinID;
        GameGlobalData.productID = coinProductID;


        SetPurchaseCoinInfo(coinID, isSale);

        NetworkManager.Instance.ShowLoadingAnimation(true, true);

        if (!isSale)
        {
            InAppManager.Instance.PurchaseItem(_productID, this.OnCoinIAPSuccessed, this.OnCoinIAPFailed);
        }
        else
        {
            InAppManager.Instance.PurchaseItem(_productID, this.OnSaleCoinIAPSuccessed, this.OnCoinIAPFailed);
        }
    }

    /// <summary>
    /// Sale purchases send the receipt to the sale endpoint. They neither raise the stored purchase
    /// report value nor advance the purchase step before the server replies.
    /// </summary>
    void OnSaleCoinIAPSuccessed(PurchaseEventArgs e)
    {
        GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK_SALE;
        GameGlobalData.productSpecific = coinProductID;

        NetworkManager.Instance.SendBuyCoinSale(e, coinProductID, coinID, this.OnSendBuyCoinSuccess, this.OnSendBuyCoinFail);
    }

    void OnCoinIAPSuccessed(PurchaseEventArgs e)
    {
        GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
        GameGlobalData.productSpecific = coinProductID;

        // Keeps the highest cid ever bought. For example, with 2 stored, buying cid 4 stores 4,
        // and buying cid 1 afterwards leaves it at 4.
        if (coinID > LocalDataManager.Instance.GetPurchaseReportCoin()) { LocalDataManager.Instance.SetPurchaseReportCoin(coinID); }

        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }

        NetworkManager.Instance.SendBuyCoin(e, coinProductID, coinID, this.OnSendBuyCoinSuccess, this.OnSendBuyCoinFail);
    }

    /// <summary>
    /// A store-side failure hides the loading overlay, logs the store's failure reason, marks the
    /// tracked purchase as failed, and shows the failure popup with the IAP type.
    /// </summary>
    void OnCoinIAPFailed(Product item, PurchaseFailureReason r)
    {
        NetworkManager.Instance.ShowLoadingAnimation(false, false);
        FacebookManager.Instance.SendAppEventIAPFail(r.ToString());

        SendCoinPurchaseFailEvent();

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
    }

    /// <summary>
    /// Runs for both normal and sale purchases once the server accepts the receipt. It marks the
    /// tracked purchase as succeeded and then discards it. It then plays a coin flight from the
    /// bought row's start point to the current scene's coin counter. The flight is skipped for a
    /// cid outside 1..5 or one that is not in coinList.
    /// </summary>
    void OnSendBuyCoinSuccess()
    {
        NetworkManager.Instance.ShowLoadingAnimation(false, false);

        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
            GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
            GameGlobalData.productSpecific = coinProductID;
            GameGlobalData.coinPurchaseInfo = null;
        }
        if (coinID <= 5 && 1 <= coinID)
        {
            CoinList_Json data = NetworkManager.Instance.coinList.Find(info => info.cid == coinID);

            if (data == null)
            {
                return;
            }

            int numberOfGold = 1;

            // Caps the number of flying coins. For example, 10 coins gives 1 sprite, 230 gives 23
            // sprites (230 / 10), and 1100 gives 73 sprites (integer 1100 / 15).
            if (data.coin <= 10) numberOfGold = 1;
            else if (data.coin < 500) numberOfGold = data.coin / 10;
            else numberOfGold = data.coin / 15;


            // The effect duration is derived from the sprite count, so the emission time grows
            // with the number of flying coins.
            float time = GoodsEarnManager.Instance.GetTotalEmmisionTime(numberOfGold);

            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {

                GoodsEarnManager.Instance.ShowEarnEffect(Lobby.Instance.CoinPos, Goods.Type.COIN, numberOfGold, LocalDataManager.Instance.var.EarnCoinScaleLobby, effectStartPos[coinID - 1].position, Lobby.Instance.CoinPos.position, time, LocalDataManager.Instance.var.EarnAroundTime, LocalDataManager.Instance.var.EarnMoveToTime);
            }
            else
            {
                GoodsEarnManager.Instance.ShowEarnEffect(GamePlay.Instance.CoinPos, Goods.Type.COIN, numberOfGold, LocalDataManager.Instance.var.EarnCoinScaleInGame, effectStartPos[coinID - 1].position, GamePlay.Instance.CoinPos.position, time, LocalDataManager.Instance.var.EarnAroundTime, LocalDataManager.Instance.var.EarnMoveToTime);
            }
        }
    }

    /// <summary>
    /// A server-side rejection after a successful store payment. It shows the failure popup with
    /// the GameServer type rather than the IAP type.
    /// </summary>
    void OnSendBuyCoinFail()
    {
        NetworkManager.Instance.ShowLoadingAnimation(false, false);

        SendCoinPurchaseFailEvent();

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }

    /// <summary>
    /// Acts only while purchase info is being tracked. It records the failure step and then drops
    /// the info, so a later callback cannot report the same purchase again.
    /// </summary>
    void SendCoinPurchaseFailEvent()
    {
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
            GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
            GameGlobalData.productSpecific = coinProductID;
            GameGlobalData.coinPurchaseInfo = null;
        }
    }
}
