/*
 * Runs the coin shop popup, which has a default price list, a timed sale list and a free-coin
 * rewarded ad. ShowPopup registers the ad-failure handler, starts IAP if needed, fills the rows
 * through InitPopup and tweens the popup open; Close and TweenCompClose undo that and restore
 * lobby state. A buy button goes through BuyCoin, which stores coinID and coinProductID, fills
 * GameGlobalData.coinPurchaseInfo and calls InAppManager.PurchaseItem. The store callback then
 * forwards the purchase to the game server, and a server success plays the coin earn effect.
 * isTween and isShowAd are shared guards that block clicks while a tween runs or just after an ad
 * starts.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using DG.Tweening;

/// <summary>
/// Most fields are Inspector-assigned UI references; the default layout and the sale layout each
/// have their own set of five rows, chosen by product cid 1 to 5.
/// </summary>
public class CoinShopPopup : PopupSingleton<CoinShopPopup>
{
	/// <summary>
	/// Root object that ShowPopup turns on and TweenCompClose turns off after the closing tween
	/// ends.
	/// </summary>
	public GameObject Switch;
	public GameObject Main;

    //일반 상점
	public Text coinText1, coinText2, coinText3, coinText4, coinText5;
	public Text coinText2_IncludeHeart, coinText3_IncludeHeart, coinText4_IncludeHeart, coinText5_IncludeHeart;
	public Text coinPriceText1, coinPriceText2, coinPriceText3, coinPriceText4, coinPriceText5;
	public Text saleRateText2, saleRateText3, saleRateText4, saleRateText5;

	/// <summary>
	/// Badges moved beside whichever default row has tag 1 or tag 2; x stays at -300 and only y
	/// changes per row.
	/// </summary>
	public RectTransform popularObject,vestObject;
    /// <summary>
    /// Four slots for cids 2 to 5 (index is cid minus 2); SetDefaultList shows the standard variant
    /// and hides the include-heart one, and cid 1 has no slot.
    /// </summary>
    public GameObject[] includeHeartObject = new GameObject[4];
    public GameObject[] standardObject = new GameObject[4];
	/// <summary>
	/// Set true by ShowPopup and Close and cleared by the tween completion callbacks; while true,
	/// ShowPopup, Close and BuyCoin return at once.
	/// </summary>
	public bool isTween;

	//광고 보상 관련
    public Text adCoinNumText;
	/// <summary>
	/// Written by BuyCoin and read later by the asynchronous store and server callbacks, so only
	/// one purchase is held at a time and a later BuyCoin call replaces it.
	/// </summary>
	private string coinProductID;
	/// <summary>
	/// Cid 1 to 5 of the row being bought; it also selects the coinList entry and the
	/// effectStartPos slot (coinID - 1) for the earn effect.
	/// </summary>
	private int coinID;
	
	public GameObject FreeCoinAdObj;
	public Text FreeCoinTime;
	/// <summary>
	/// GetAdBtnObj and NoAdBtnObj are set as opposites from LifeManager.isCoinADWaiting, so only
	/// one of them is visible.
	/// </summary>
	public GameObject GetAdBtnObj;
	public GameObject NoAdBtnObj;

    //////코인 세일
    public GameObject DefaultObj;
	/// <summary>
	/// InitPopup leaves exactly one of DefaultObj and SaleObj active, through SetDefaultList or
	/// SetSaleList.
	/// </summary>
	public GameObject SaleObj;

	public Text FreeCoinText;
	/// <summary>
	/// effectStartPos is indexed by coinID - 1, so it needs at least five entries to cover cids 1
	/// to 5.
	/// </summary>
	[Header("EarnEffect")]
	public Transform[] effectStartPos;

    public Text coinText1_Origin, coinText2_Origin, coinText3_Origin, coinText4_Origin, coinText5_Origin;
    public Text coinText1_Sale, coinText2_Sale, coinText3_Sale, coinText4_Sale, coinText5_Sale;
    /// <summary>
    /// These labels show a bonus coin count (coin minus ori_coin) with a plus sign, not a
    /// percentage as the default list does.
    /// </summary>
    public Text saleRateText1_Sale,saleRateText2_Sale, saleRateText3_Sale, saleRateText4_Sale, saleRateText5_Sale;
    public Text coinPriceText1_Sale, coinPriceText2_Sale, coinPriceText3_Sale, coinPriceText4_Sale, coinPriceText5_Sale;
    public RectTransform popularObject_Sale, vestObject_Sale;
	/// <summary>
	/// Filled in ShowPopup from coinSaleInfo.content_value with a percent sign, whenever
	/// coinSaleInfo is not null.
	/// </summary>
	public Text SaleRateText;
    /// <summary>
    /// Extra parameters sent with the OPEN_COIN_SHOP and CLOSE_COIN_SHOP events; Close clears it,
    /// so it must be set again before each ShowPopup.
    /// </summary>
    private Dictionary<string, object> appEventPayload = null;

    /// <summary>
    /// A protected constructor stops code outside this class and its subclasses from creating
    /// instances with new.
    /// </summary>
    protected CoinShopPopup() { }

    /// <summary>
    /// A null argument is ignored and keeps any earlier payload; call this before ShowPopup so the
    /// open event carries it.
    /// </summary>
    public void setAppEventPayload(Dictionary<string, object> p)
    {
        if (p != null)
            appEventPayload = p;
    }

	/// <summary>
	/// Subscribed only between ShowPopup and Close; it acts only when AdManager reports ads as
	/// blocked and then closes the shop through OnAdBlocked, so other load failures leave the popup
	/// as it is.
	/// </summary>
	void AdLoadFailed(AdFailedToLoadEventArgs args)
	{
		if (Singleton<AdManager>.Instance.IsAdBlocked())
		{
			OnAdBlocked();
			return;
		}
	}

	/// <summary>
	/// Queues popup codes 3 and 43 and closes the shop; RewardVideoResult runs the same sequence
	/// inline after a completed ad.
	/// </summary>
	void OnReportToServerSuccess()
	{
		POPUP_DEFINE.Add(3);
		POPUP_DEFINE.Add(43);
		Close();
	}
	/// <summary>
	/// Passed as the failure callback to WatchingAdForCOIN; it queues codes 3 and 4 instead of 43
	/// before closing.
	/// </summary>
	void OnReportToServerFail()
	{
		POPUP_DEFINE.Add(3);
		POPUP_DEFINE.Add(4);
		Close();
	}

	/// <summary>
	/// Close returns early while isTween is set, so if a tween is running the codes are queued but
	/// the popup stays open.
	/// </summary>
	void OnAdBlocked()
	{
		POPUP_DEFINE.Add(3);
		POPUP_DEFINE.Add(44);

		Close();
	}

	/// <summary>
	/// Each ShowPopup adds this handler once and each Close that gets past its isTween check
	/// removes it once, so the two calls must stay balanced.
	/// </summary>
	void RegisterAdEvent()
	{
		Singleton<AdManager>.Instance.OnAdFailedToLoad += AdLoadFailed;
	}

	void UnregisterAdEvent()
	{
		Singleton<AdManager>.Instance.OnAdFailedToLoad -= AdLoadFailed;
	}

	/// <summary>
	/// Does nothing while isShowAd is set. Blocked ads close the shop; a loaded ad is shown with
	/// statistics and tracker events; if the ad is neither blocked nor loaded, nothing happens.
	/// </summary>
	public void OnShowAdButtonClick()
	{
		if (isShowAd)
		{
			return;
		}
		
		if (Singleton<AdManager>.Instance.IsAdBlocked())
		{
			OnAdBlocked();
		}
		else if (Singleton<AdManager>.Instance.IsAdLoaded())
		{
			// Subscribing before ShowAd lets a result raised during ShowAd still reach
			// RewardVideoResult, which unsubscribes itself.
			Singleton<AdManager>.Instance.OnAdResult += this.RewardVideoResult;
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.START, GameGlobalData.NowPlayLevel);
			Singleton<AdManager>.Instance.ShowAd();
			// isShowAd also makes BuyCoin return early, so a purchase cannot start while an ad is
			// opening.
			isShowAd = true;
			StartCoroutine(testpool());
			var p = new Dictionary<string, string>();
			p.Add("ca_scene", "Coin Shop");
			Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", p, true, true);
		}
	}
	private bool isShowAd = false;
	/// <summary>
	/// Clears isShowAd one second after the ad starts, whatever the ad result is; it is only a
	/// short guard against repeated taps.
	/// </summary>
	IEnumerator testpool()
	{
		yield return new WaitForSeconds(1);
		isShowAd = false;
	}

	/// <summary>
	/// Unsubscribes first so later results meant for other screens do not run this handler. A
	/// completed ad marks the coin ad as waiting, sets up AdRewardPopup, reports to the server with
	/// only a failure callback, queues codes 3 and 43 and closes; an incomplete ad only logs a
	/// FAILED statistic and the shop stays open.
	/// </summary>
	void RewardVideoResult(bool result)
	{
		Singleton<AdManager>.Instance.OnAdResult -= this.RewardVideoResult;

		if (result == true)
		{
			var p = new Dictionary<string, string>();
			p.Add("ca_scene", "Coin Shop");
			Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", p, true, true);

			// isCoinADWaiting switches InitPopup to the no-ad button and stops TweenCompClose from
			// queuing code 63; AdCoinLifeTick stores the UTC timestamp of this reward.
			Singleton<LifeManager>.Instance.isCoinADWaiting = true;
			Singleton<LifeManager>.Instance.AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			
			PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.COIN;
			PopupSingleton<AdRewardPopup>.Instance.coinADLocation = AdRewardPopup.ADLocation.Store;
			Singleton<NetworkManager>.Instance.WatchingAdForCOIN(null, OnReportToServerFail);
			POPUP_DEFINE.Add(3);
			POPUP_DEFINE.Add(43);
			Close();
		}
		else
		{
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.FAILED, GameGlobalData.NowPlayLevel);
		}
	}

	/// <summary>
	/// Every check must pass: ads not blocked, no past payments, a positive remaining ad count,
	/// account age and level strictly above their thresholds, and an ad loaded. For example, with
	/// AD_For_Coin_UnlockLV at 10, a level 10 user fails and a level 11 user passes.
	/// </summary>
	bool IsADAvailable()
	{
		if (Singleton<AdManager>.Instance.IsAdBlocked())
		{
			return false;
		}

		// Any nonzero pay_count hides the free coin ad for good, so only users who never paid see
		// it.
		if (Singleton<NetworkManager>.Instance.userInfo.pay_count != 0)
		{
			return false;
		}

		if (Singleton<NetworkManager>.Instance.ad_coin_available_cnt <= 0)
		{
			return false;
		}

		if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago <= GameGlobalData.AD_For_Coin_SinceAgo)
		{
			return false;
		}

		if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.AD_For_Coin_UnlockLV)
		{
			return false;
		}

		if (!Singleton<AdManager>.Instance.IsAdLoaded())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs on every ShowPopup in three stages: the free-ad block, then sale or default rows, then
	/// a dev-build override that runs last so it wins over the first stage.
	/// </summary>
	public void InitPopup()
	{
		if (IsADAvailable())
		{
			FreeCoinAdObj.SetActive(true);
			FreeCoinText.text = GameGlobalData.ad_coin_reward.ToString();
			this.adCoinNumText.text = GameGlobalData.ad_coin_reward.ToString();
            GetAdBtnObj.SetActive(!Singleton<LifeManager>.Instance.isCoinADWaiting);
            NoAdBtnObj.SetActive(Singleton<LifeManager>.Instance.isCoinADWaiting);


			// The impression statistic is sent only when the watch button is actually offered, not
			// when the waiting button is shown.
			if (!Singleton<LifeManager>.Instance.isCoinADWaiting)
			{
				Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayLevel);
			}
		}
		else
		{
			FreeCoinAdObj.SetActive(false);
		}
        
        ////코인 세일
        if (Singleton<NetworkManager>.Instance.coinSaleInfo != null)
        {
            // The sale layout is used only when coinSaleInfo exists and remain_time is above zero;
            // zero or a negative value falls back to the default list.
            if (Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time > 0)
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
	
		// Dev builds can force the ad button on once; the flag is reset here, so the next open
		// follows the normal rules.
		if (Singleton<Version_TP>.Instance.isDevVersion && GameGlobalData.isShowCoinRV)
		{
			GameGlobalData.isShowCoinRV = false;
			FreeCoinAdObj.SetActive(true);
			GetAdBtnObj.SetActive(true);
			NoAdBtnObj.SetActive(false);
		}
	}

	/// <summary>
	/// Walks coinList and routes each entry by cid 1 to 5; other cids are skipped. A cid missing
	/// from the list keeps whatever its labels held before. Each row's price comes from the mc_coin
	/// product id that is hard-coded for that cid.
	/// </summary>
	void SetDefaultList()
	{
        DefaultObj.SetActive(true);
		SaleObj.SetActive(false);

        for (int i = 0; i < Singleton<NetworkManager>.Instance.coinList.Count; i++)
        {

            if (Singleton<NetworkManager>.Instance.coinList[i].cid == 1)
            {
                coinText1.text = Singleton<NetworkManager>.Instance.coinList[i].coin.ToString();
                coinPriceText1.text = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_coin_60");

                if (Singleton<NetworkManager>.Instance.coinList[i].tag == 1)
                {
                    // Row y positions for the default badges are 267, 169, 73, -54 and -230 for
                    // cids 1 to 5. If several entries share a tag, the last one in the list
                    // decides where the badge goes, and an untagged list leaves the badges where
                    // they were.
                    popularObject.anchoredPosition = new Vector2(-300,267);
                }
                else if (Singleton<NetworkManager>.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300, 267);
                }
            }
            else if (Singleton<NetworkManager>.Instance.coinList[i].cid == 2)
            {
                standardObject[0].SetActive(true);
                includeHeartObject[0].SetActive(false);
                coinText2.text = Singleton<NetworkManager>.Instance.coinList[i].coin.ToString();
                coinPriceText2.text = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_coin_110");

                if (Singleton<NetworkManager>.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300, 169);
                }
                else if (Singleton<NetworkManager>.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300, 169);
                }
                // The default list shows sale_rate as a percentage, so sale_rate 10 shows "+10%".
                saleRateText2.text = "+" + Singleton<NetworkManager>.Instance.coinList[i].sale_rate.ToString() + "%";
             }
            else if (Singleton<NetworkManager>.Instance.coinList[i].cid == 3)
            {
                standardObject[1].SetActive(true);
                includeHeartObject[1].SetActive(false);
                coinText3.text = Singleton<NetworkManager>.Instance.coinList[i].coin.ToString();
                coinPriceText3.text = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_coin_230");

                if (Singleton<NetworkManager>.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300, 73);
                }
                else if (Singleton<NetworkManager>.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300, 73);
                }
                saleRateText3.text = "+" + Singleton<NetworkManager>.Instance.coinList[i].sale_rate.ToString() + "%";
             }
            else if (Singleton<NetworkManager>.Instance.coinList[i].cid == 4)
            {
                standardObject[2].SetActive(true);
                includeHeartObject[2].SetActive(false);

                coinText4.text = Singleton<NetworkManager>.Instance.coinList[i].coin.ToString();
                coinPriceText4.text = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_coin_500");

                if (Singleton<NetworkManager>.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300, -54);
                }
                else if (Singleton<NetworkManager>.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300, -54);
                }
                saleRateText4.text = "+" + Singleton<NetworkManager>.Instance.coinList[i].sale_rate.ToString() + "%";
             }
            else if (Singleton<NetworkManager>.Instance.coinList[i].cid == 5)
            {
                standardObject[3].SetActive(true);
                includeHeartObject[3].SetActive(false);
                coinText5.text = Singleton<NetworkManager>.Instance.coinList[i].coin.ToString();
                coinPriceText5.text = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_coin_1100");

                if (Singleton<NetworkManager>.Instance.coinList[i].tag == 1)
                {
                    popularObject.anchoredPosition = new Vector2(-300, -230);
                }
                else if (Singleton<NetworkManager>.Instance.coinList[i].tag == 2)
                {
                    vestObject.anchoredPosition = new Vector2(-300, -230);
                }

                saleRateText5.text = "+" + Singleton<NetworkManager>.Instance.coinList[i].sale_rate.ToString() + "%";
            }
        }
    }

    /// <summary>
    /// SaleLineObj, Origin and SaleLabelObj are indexed by the entry's position i in coinSaleList,
    /// not by its cid, so their order must match the list order sent by the server.
    /// </summary>
    public GameObject[] SaleLineObj;
    public GameObject[] Origin;
    public GameObject[] SaleLabelObj;
    private int prevCoin;
    /// <summary>
    /// Falls back to the default list when coinSaleList is null. Each known cid fills the sale and
    /// original coin counts and the tp_..._sale price, moves the sale badges (x fixed at -310), and
    /// hides or shows the strike-through parts depending on the bonus.
    /// </summary>
    void SetSaleList()
    {
        if (Singleton<NetworkManager>.Instance.coinSaleList == null)
        {
            SetDefaultList();
            return;
        }

        DefaultObj.SetActive(false);
        SaleObj.SetActive(true);

        for (int i = 0; i < Singleton<NetworkManager>.Instance.coinSaleList.Count; i++)
        {
			if (Singleton<NetworkManager>.Instance.coinSaleList[i].cid == 1)
		    {
                coinText1_Sale.text = Singleton<NetworkManager>.Instance.coinSaleList[i].coin.ToString();
                coinText1_Origin.text = Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText1_Sale.text = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_coin_60_sale");

                if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310, 232);
                }
                else if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310, 232);
                }

                // Bonus equals coin minus ori_coin; for example coin 72 and ori_coin 60 show
                // "+12".
                saleRateText1_Sale.text = "+" + (Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin).ToString();

                // With no bonus, the original count, the strike line and the label are hidden and
                // the sale count moves left to x -99; otherwise it sits at x -21, and the row's y
                // position is the same in both cases.
                if ((Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin) == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    coinText1_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, 286f);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    coinText1_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21f, 286f);
                }
            }
			else if (Singleton<NetworkManager>.Instance.coinSaleList[i].cid == 2)
			{
                coinText2_Sale.text = Singleton<NetworkManager>.Instance.coinSaleList[i].coin.ToString();
                coinText2_Origin.text = Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText2_Sale.text = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_coin_110_sale");

                if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310, 158);
                }
                else if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310, 158);
                }

                saleRateText2_Sale.text = "+" + (Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin).ToString();

                if ((Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin) == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    coinText2_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, 189f);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    coinText2_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21f, 189f);
                }
            }
			else if (Singleton<NetworkManager>.Instance.coinSaleList[i].cid == 3)
			{
                coinText3_Sale.text = Singleton<NetworkManager>.Instance.coinSaleList[i].coin.ToString();
                coinText3_Origin.text = Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText3_Sale.text = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_coin_230_sale");

                if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310, 55);
                }
                else if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310, 55);
                }

                saleRateText3_Sale.text = "+" + (Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin).ToString();

                if ((Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin) == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    coinText3_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, 90f);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    coinText3_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21f, 90f);
                }
            }
			else if (Singleton<NetworkManager>.Instance.coinSaleList[i].cid == 4)
			{
                coinText4_Sale.text = Singleton<NetworkManager>.Instance.coinSaleList[i].coin.ToString();
                coinText4_Origin.text = Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText4_Sale.text = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_coin_500_sale");

                if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310, -65);
                }
                else if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310, -65);
                }

                saleRateText4_Sale.text = "+" + (Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin).ToString();

                if ((Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin) == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    coinText4_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, -41f);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    coinText4_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21f, -41f);
                }
            }
			else if (Singleton<NetworkManager>.Instance.coinSaleList[i].cid == 5)
			{
                coinText5_Sale.text = Singleton<NetworkManager>.Instance.coinSaleList[i].coin.ToString();
                coinText5_Origin.text = Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin.ToString();
                coinPriceText5_Sale.text = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_coin_1100_sale");

                if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 1)
                {
                    popularObject_Sale.anchoredPosition = new Vector2(-310, -230);
                }
                else if (Singleton<NetworkManager>.Instance.coinSaleList[i].tag == 2)
                {
                    vestObject_Sale.anchoredPosition = new Vector2(-310, -230);
                }

                saleRateText5_Sale.text = "+" + (Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin).ToString();

                if ((Singleton<NetworkManager>.Instance.coinSaleList[i].coin - Singleton<NetworkManager>.Instance.coinSaleList[i].ori_coin) == 0)
                {
                    Origin[i].SetActive(false);
                    SaleLineObj[i].SetActive(false);
                    SaleLabelObj[i].SetActive(false);
                    coinText5_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, -205f);
                }
                else
                {
                    Origin[i].SetActive(true);
                    SaleLineObj[i].SetActive(true);
                    SaleLabelObj[i].SetActive(true);
                    coinText5_Sale.GetComponent<RectTransform>().anchoredPosition = new Vector2(-21f, -205f);
                }
            }
        }
    }

	/// <summary>
	/// The order matters: it returns early while a tween runs, raises the blocker, registers the ad
	/// handler and builds the rows before the open tween starts, and it logs the open event last.
	/// </summary>
	public void ShowPopup()
	{
		if (isTween)
			return;

		Singleton<Lobby>.Instance.SetTopUIDepth(0);
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 3;
        // SaleRateText is set whenever coinSaleInfo exists, even if remain_time has run out and
        // InitPopup shows the default list.
        if (Singleton<NetworkManager>.Instance.coinSaleInfo != null)
        {
            ////코인 세일
            SaleRateText.text = Singleton<NetworkManager>.Instance.coinSaleInfo.content_value + "%";
        }
        RegisterAdEvent();

		// IAP setup is attempted only when IAP is not ready and the device has some internet
		// reachability.
		if (!Singleton<InAppManager>.Instance.IsReady && Application.internetReachability != NetworkReachability.NotReachable)
			Singleton<InAppManager>.Instance.IniyIAP();

		InitPopup();
		isTween = true;
		Switch.SetActive(true);
		// TweenComp clears isTween when the open animation finishes, which re-enables Close and
		// the buy buttons.
		GetComponent<PopupTween>().ShowPopup(TweenComp);

        Singleton<AppEventManager>.Instance.LogFirebaseEvent("OPEN_COIN_SHOP", appEventPayload, true);
	}
	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Returns early while a tween runs, so a close request made during opening is dropped. The
	/// payload is cleared only after the close event is logged, so the open and close events carry
	/// the same parameters.
	/// </summary>
	public void Close()
	{
		if (isTween)
			return;
		UnregisterAdEvent();

		isTween = true;

		GetComponent<PopupTween>().ClosePopup(TweenCompClose);

        Singleton<AppEventManager>.Instance.LogFirebaseEvent("CLOSE_COIN_SHOP", appEventPayload, true);
        appEventPayload = null;
    }

	/// <summary>
	/// Runs after the closing tween. It may queue code 63 when the free ad is still available and
	/// unused, and it hides the lobby blocker only if no queued popup remains.
	/// </summary>
	public void TweenCompClose()
	{
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Switch.SetActive(false);

		Singleton<Lobby>.Instance.SetTopUIDepth(1);
		if (IsADAvailable() && !Singleton<LifeManager>.Instance.isCoinADWaiting)
		{
			POPUP_DEFINE.Add(63);
		}
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}

	// 일반 상점
	public void Buy1Button()
	{
		// Default buttons pass their cid and the same mc_coin product id that SetDefaultList uses
		// for that row's price.
		BuyCoin(1, "mc_coin_60", false);
	}

	public void Buy2Button()
	{
		BuyCoin(2, "mc_coin_110", false);
	}

	public void Buy3Button()
	{
		BuyCoin(3, "mc_coin_230", false);
	}

	public void Buy4Button()
	{
		BuyCoin(4, "mc_coin_500", false);
	}

	public void Buy5Button()
	{
		BuyCoin(5, "mc_coin_1100", false);
	}

	public void Buy1Button_Sale()
	{
		// Sale buttons use the tp_coin_..._sale ids that SetSaleList prices, and isSale true
		// routes the store result to OnSaleCoinIAPSuccessed.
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
    /// Marks the stored purchase info as successful, clears it, then plays the same coin earn
    /// effect as OnSendBuyCoinSuccess, but it leaves the loading animation unchanged.
    /// </summary>
    public void OnPurchaseSuccessed()
    {
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
            GameGlobalData.coinPurchaseInfo = null;
        }


        if ((1 <= coinID) && (coinID <= 5))
        {
            CoinList_Json _coinList = Singleton<NetworkManager>.Instance.coinList.Find((info) => { return info.cid == coinID; });
            if (_coinList == null)
                return;

            // Number of coin sprites: 1 up to 10 coins, coin/10 below 500, coin/15 from 500 on,
            // using integer division. For example 230 coins give 23 sprites and 1100 give 73.
            int amount = 1;
            if (_coinList.coin <= 10)
                amount = 1;
            else if (_coinList.coin < 500)
                amount = _coinList.coin / 10;
            else
                amount = _coinList.coin / 15;

            float duration = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(amount);
            // Sprites start at the bought row's effectStartPos and fly to the lobby coin counter;
            // the emission time scales with amount.
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.CoinPos, Goods.Type.COIN, amount, Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby, effectStartPos[coinID - 1].position, Singleton<Lobby>.Instance.CoinPos.position, duration, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
        }
    }

    /// <summary>
    /// Clears coinPurchaseInfo first, so an unknown cid leaves it null and all later step updates
    /// are skipped. The price is stored in hundredths and formatted with "#.##", so 199 becomes
    /// "1.99" and 150 becomes "1.5". The lookup uses coinList for sale purchases too.
    /// </summary>
    void SetPurchaseCoinInfo(int cid, bool isSale)
    {
        GameGlobalData.coinPurchaseInfo = null;
        CoinList_Json _coinList = Singleton<NetworkManager>.Instance.coinList.Find((info) => { return info.cid == cid; });
        if (_coinList == null)
            return;

        var moneyStr = ((((float)_coinList.price) * 0.01).ToString("#.##"));
        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(_coinList.coin, moneyStr, cid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);
    }

	/// <summary>
	/// Returns early during a tween or just after an ad starts. Otherwise it stores the ids for the
	/// asynchronous callbacks, builds the tracking info and shows the loading animation, which the
	/// fail callbacks and OnSendBuyCoinSuccess hide again.
	/// </summary>
	void BuyCoin(int _coinID, string _productID, bool isSale = false)
	{
		if (isTween || isShowAd)
		{
			return;
		}

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
		coinProductID = _productID;
		coinID = _coinID;

		GameGlobalData.productID = coinProductID;

		SetPurchaseCoinInfo(coinID, isSale);
        	

		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

        if(isSale == false)
            Singleton<InAppManager>.Instance.PurchaseItem(_productID, OnCoinIAPSuccessed, OnCoinIAPFailed);
        else
            Singleton<InAppManager>.Instance.PurchaseItem(_productID, OnSaleCoinIAPSuccessed, OnCoinIAPFailed);
    }

    /// <summary>
    /// Tags the purchase as a sale pack with the store product id, then sends it to the server with
    /// the coinProductID and coinID stored by BuyCoin.
    /// </summary>
    void OnSaleCoinIAPSuccessed(PurchaseEventArgs e)
    {
        
        GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK_SALE;
        GameGlobalData.productSpecific = e.purchasedProduct.definition.id;
        Singleton<NetworkManager>.Instance.SendBuyCoinSale(e, coinProductID, coinID, OnSendBuyCoinSuccess, OnSendBuyCoinFail);
    }
    /// <summary>
    /// Tags the purchase as a regular pack, raises the locally stored report cid if needed, marks
    /// the store step as done and forwards the purchase to the server.
    /// </summary>
    void OnCoinIAPSuccessed(PurchaseEventArgs e)
	{
		GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;

		// Only raises the stored value: with 3 stored, buying cid 2 leaves 3 and buying cid 5
		// stores 5.
		if (coinID > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())
		{
			Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(coinID);
		}

        if(GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }

        Singleton<NetworkManager>.Instance.SendBuyCoin(e, coinProductID, coinID, OnSendBuyCoinSuccess, OnSendBuyCoinFail);
	}

	/// <summary>
	/// A store failure hides the loading animation, sends the failure reason as a Facebook app
	/// event, marks the tracked purchase as failed and shows the IAP failure popup.
	/// </summary>
	void OnCoinIAPFailed(Product item, PurchaseFailureReason r)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());
        SendCoinPurchaseFailEvent();
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);

    }

    /// <summary>
    /// The server confirmed the purchase: hides the loading animation, records the final success
    /// step and plays the earn effect for coinID.
    /// </summary>
    void OnSendBuyCoinSuccess()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
            GameGlobalData.coinPurchaseInfo = null;
        }

        if ((1 <= coinID) && (coinID <= 5))
        {
            CoinList_Json _coinList = Singleton<NetworkManager>.Instance.coinList.Find((info) => { return info.cid == coinID; });
            if (_coinList == null)
                return;

            int amount = 1;
            if (_coinList.coin <= 10)
                amount = 1;
            else if (_coinList.coin < 500)
                amount = _coinList.coin / 10;
            else
                amount = _coinList.coin / 15;

            float duration = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(amount);
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.CoinPos, Goods.Type.COIN, amount, Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby, effectStartPos[coinID - 1].position, Singleton<Lobby>.Instance.CoinPos.position, duration, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
        }
    }

    /// <summary>
    /// The store charge succeeded but the server report failed, so the failure popup opens with the
    /// GameServer type instead of IAP.
    /// </summary>
    void OnSendBuyCoinFail()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        SendCoinPurchaseFailEvent();
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }

    /// <summary>
    /// Marks the purchase as failed and then clears it, so any later callback for the same purchase
    /// finds null and changes nothing.
    /// </summary>
    void SendCoinPurchaseFailEvent()
    {
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
            GameGlobalData.coinPurchaseInfo = null;
        }
    }
}
