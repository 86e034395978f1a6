/*
 * Shows a targeted offer popup whose layout comes from the package data held by the shared
 * targeting manager: a free bonus when the manager flags it, otherwise a coin-only, coin-plus-life
 * or multi-item package chosen by the first bundle id. ShowPopup fetches the manager, marks the
 * popup state and starts the tween. InitPopup then picks the layout, wires the claim and close
 * buttons and reports an opened event. Bonus claims go to the manager and then grant the reward;
 * purchases go through the in-app store, then the game server, then apply id-10 bundles as
 * free-life time and close. Every analytics event is built by SendAppEvent from packageInfo and
 * the popup open time, and the isTween flag blocks showing and closing while a tween runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine.Purchasing;
using OptimoveTargeting;

/// <summary>
/// 옵티무브 타켓팅 팝업
/// </summary>

//이벤트명 대문자 + 끝 M
public class OptimoveTargetingPopup : PopupSingleton<OptimoveTargetingPopup>
{
    /// <summary>
    /// Root object of the popup: switched on in ShowPopup and off only after the close tween
    /// finishes.
    /// </summary>
    [SerializeField]
    private GameObject Switch = null;
    [SerializeField]
    private PopupTween tween = null;
    [SerializeField]
    private UIOptimovePopup ui = null;

    /// <summary>
    /// Written to POPUP_DEFINE.POPUP_STATE while the popup is open; OnSendBuyPackageSuccess removes
    /// the literal 85 from showBeforeCoinshop, so the two values have to stay equal.
    /// </summary>
    private static int popupID = 85;

    /// <summary>
    /// Member names are sent verbatim as event names through ToString in SendAppEvent, so renaming
    /// a member changes the reported event name.
    /// </summary>
    private enum EnumAppEventList
    {
        OPTIMOVE_OFFER_POPUP_OPENED_M = 0,
        OPTIMOVE_OFFER_PURCHASED_M,
        OPTIMOVE_OFFER_CONVERSION_RATE_M,
        OPTIMOVE_REWARD_POPUP_OPENED_M,
        OPTIMOVE_REWARD_CLAIMED_M
    }

    /// <summary>
    /// Step reported in the conversion-rate event and mapped to a text label in SendAppEvent;
    /// passing None to that event leaves the label empty.
    /// </summary>
    private enum EnumPurchaseStepReached
    {
        None = 0,
        PopupOpend,
        ClickedPurchaseButton,
        Purchased
    }

    /// <summary>
    /// Set by whichever Init method InitPopup picks; it decides which tab is visible and which
    /// opened event is sent.
    /// </summary>
    public enum PopupType
    {
        NONE = -1,
        BONUS = 0,
        PACKAGE,
        COIN_LIFE,
        COIN
    }
    private PopupType type = PopupType.NONE;

    /// <summary>
    /// True from the start of a show or close tween until its completion callback; while set,
    /// ShowPopup and Close return at once.
    /// </summary>
    bool isTween = false;
    private OptimoveTargeting.Manager optiManager = null;
    private PackageList_Json packageInfo = null;
    /// <summary>
    /// Taken from Time.realtimeSinceStartup on each show; the conversion-rate event subtracts it to
    /// get the seconds the popup has been open.
    /// </summary>
    private float popupOpenTime = 0.0f;
    /// <summary>
    /// Reset on each show and incremented on each purchase click; TweenCompClose sends the step-1
    /// conversion event only while it is still zero.
    /// </summary>
    private int nPurchaseClickCount = 0;
    
    protected OptimoveTargetingPopup()
    {
        
    }

    /// <summary>
    /// The manager must be fetched before InitPopup, because InitPopup reads its DataMgr and flags.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween == true)
            return;

        optiManager = MetaContentsManager.Instance.optimoveManager;
        isTween = true;
        GameUtils.ShowPopupBlocker(true);
        POPUP_DEFINE.POPUP_STATE = popupID;
        InitPopup();
        // Recorded after InitPopup; the opened events sent there carry no elapsed time, so they do
        // not read it.
        popupOpenTime = Time.realtimeSinceStartup;
        nPurchaseClickCount = 0;
        Switch.SetActive(true);
        // isTween is cleared only when the show tween completes, so a Close during the opening
        // animation is ignored.
        tween.ShowPopup(delegate { isTween = false; });
    }

    /// <summary>
    /// IsBonus wins regardless of the bundle; otherwise bundle_1_id 0 gives the coin layout, 10 the
    /// coin-and-life layout and any other id the package layout. Example: IsBonus false and
    /// bundle_1_id 3 gives PACKAGE.
    /// </summary>
    private void InitPopup()
    {
        packageInfo = optiManager.DataMgr.PackageInfo;
        if (optiManager.IsBonus == true)
        {
            InitBonus();
        }
        else if (packageInfo.bundle_1_id == 0)
        {
            InitCoinUI();
        }
        else if (packageInfo.bundle_1_id == 10)
        {
            InitCoinLifeUI();
        }
        else
        {
            InitPackageUI();
        }

        /// 로그 이벤트
        if (type == PopupType.BONUS)
        {
            // A bonus popup always reports itself as shown to the manager.
            optiManager.SendPopupShowed();
            //Optimove: OPTIMOVE_REWARD_POPUP_OPENED_M
            SendAppEvent(EnumAppEventList.OPTIMOVE_REWARD_POPUP_OPENED_M);
        }
        else
        {
            // An offer reports itself as shown here only when IsShowOnce is set; a successful
            // purchase calls SendPopupShowed again in OnSendBuyPackageSuccess.
            if (optiManager.IsShowOnce == true)
                optiManager.SendPopupShowed();
            //Optimove: OPTIMOVE_OFFER_POPUP_OPENED_M
            SendAppEvent(EnumAppEventList.OPTIMOVE_OFFER_POPUP_OPENED_M);
        }
        // Exactly one tab ends up active, since exactly one Init method just set type.
        ui.SetActiveBonusTab(type == PopupType.BONUS);
        ui.SetActivePackageTab(type == PopupType.PACKAGE);
        ui.SetActiveCoinLifeTab(type == PopupType.COIN_LIFE);
        ui.SetActiveCoinTab(type == PopupType.COIN);
        
    }

    /// <summary>
    /// Only starts the close tween; the real cleanup happens in TweenCompClose once it finishes.
    /// </summary>
    public void Close()
    {
        if (isTween == true)
            return;

        isTween = true;
        tween.ClosePopup(TweenCompClose);
    }

    private void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        /// 로그 이벤트
        if (nPurchaseClickCount == 0)
        {
            //Optimove: OPTIMOVE_OFFER_CONVERSION_RATE_M
            SendAppEvent(EnumAppEventList.OPTIMOVE_OFFER_CONVERSION_RATE_M, EnumPurchaseStepReached.PopupOpend);
        }
        // The input blocker is hidden only when POPUP_DEFINE reports no other popup, but the popup
        // state is reset to 0 either way.
        if (POPUP_DEFINE.IsEmpty())
            GameUtils.ShowPopupBlocker(false);
        POPUP_DEFINE.POPUP_STATE = 0;
    }

    /// <summary>
    /// The popup object is reused across layouts, so listeners are removed before adding new ones
    /// or clicks would fire handlers from earlier shows. Both buttons call OnBonusClaim, so
    /// dismissing a bonus popup also claims it.
    /// </summary>
    private void InitBonus()
    {
        type = PopupType.BONUS;
        ui.SetTitle(LocaleManager.Instance.GetStr("Popup_Title_Segment_Sale_Free"));
        ui.SetClaimButtonText(LocaleManager.Instance.GetStr("Popup_Button_Segment_Sale_Free"));
        ui.ClaimButton.onClick.RemoveAllListeners();
        ui.ClaimButton.onClick.AddListener(OnBonusClaim);
        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener(OnBonusClaim);
        // Id 9 takes a fixed icon from PackageItemImage index 8 instead of GetItemIcon; EarnBunus
        // also handles id 9 separately as coins.
        if (packageInfo.bundle_1_id == 9)
        {
            ui.SetBonusItemIcon(ImageManager.Instance.PackageItemImage[8]);
        }
        else
            ui.SetBonusItemIcon(GameUtils.GetItemIcon(packageInfo.bundle_1_id));
        ui.SetBonusCount(GameUtils.RewardCountToString(packageInfo.bundle_1_cnt));
        // A free bonus has no price, so the price field is hidden.
        ui.SetActivePriceField(false);
    }

    /// <summary>
    /// The loading animation stays up until the manager calls back into OnBonusClaimComplete.
    /// </summary>
    private void OnBonusClaim()
    {
        NetworkManager.Instance.ShowLoadingAnimation(true);
        // Send signal to  OPTIMOVE ( like Reward_Claimed, userID)
        optiManager.SendBonusClaimed(packageInfo.pid, OnBonusClaimComplete);
    }

    /// <summary>
    /// The reward is granted and the claimed event sent only when packageInfo is still set.
    /// </summary>
    private void OnBonusClaimComplete()
    {
        NetworkManager.Instance.ShowLoadingAnimation(false);
        
        if(packageInfo != null)
        {
            EarnBunus(packageInfo.bundle_1_id, packageInfo.bundle_1_cnt);

            /// 로그 이벤트
            //Optimove: OPTIMOVE_REWARD_CLAIMED_M
            this.SendAppEvent(EnumAppEventList.OPTIMOVE_REWARD_CLAIMED_M);
        }
    }

    /// <summary>
    /// Id 9 is paid as coins through a flying-coin effect and a coroutine that closes the popup at
    /// its end; any other id is granted at once and the popup is closed straight away.
    /// </summary>
    private void EarnBunus(int id, int count)
    {
        if (id == 9)
        {
            // dSpot is both the number of coin sprites and the number of balance steps; a count of
            // 0 or less still gives one step, so the effect and coroutine always run.
            int dSpot = Mathf.CeilToInt(count);
            if (dSpot <= 0)
                dSpot = 1;
            float em_time = GoodsEarnManager.Instance.GetTotalEmmisionTime(dSpot);
            Vector3 startPos = ui.BonusItemIconWorldPos();
            Vector3 endPos = Lobby.Instance.CoinPos.position;
            // The end point takes the start point's z so the effect moves in a single plane.
            endPos.z = startPos.z;
            GoodsEarnManager.Instance.ShowEarnEffect(Lobby.Instance.EarnParent, Goods.Type.COIN, dSpot,
                LocalDataManager.Instance.var.EarnCoinScaleLobby, startPos, endPos, em_time, 0.15f);
            // Per-step delay is the total emission time divided by the sprite count, so balance
            // updates keep pace with the flying coins.
            StartCoroutine(ShowIncreaseCoin(dSpot, count, em_time / dSpot));
        }
        else
        {
            GameUtils.EarnItemByIID(id, count);
            Close();
        }
    }

    /// <summary>
    /// After a 1.1 second wait, adds earnedCoin to the balance in chunks of at most 10, one chunk
    /// per step. Example: coinCount 25, earnedCoin 25 adds 10, 10, 5, then 0 for the remaining
    /// steps, for 25 in total.
    /// </summary>
    private IEnumerator ShowIncreaseCoin(int coinCount, int earnedCoin, float emissionTime)
    {
        yield return new WaitForSeconds(1.1f);
        WaitForSeconds delay = new WaitForSeconds(emissionTime);
        int perCoin = 10;
        int remainCoin = earnedCoin;
        // Top UI depth is raised to 6 while coins are counted and set back to 1 before closing.
        Lobby.Instance.SetTopUIDepth(6);
        for (int i = 0; i < coinCount; i++)
        {
            // Once the remainder falls below the chunk size, the chunk shrinks to it, so the total
            // never passes earnedCoin.
            if (remainCoin < perCoin)
                perCoin = remainCoin;
            NetworkManager.Instance.userInfo.coin += perCoin;
            remainCoin -= perCoin;
            yield return delay;
        }
        Lobby.Instance.SetTopUIDepth(1);
        Close();
    }

    /// <summary>
    /// Slots 0 to 4 show bundles 1 to 5, each only when its id is nonzero; bundles 6 to 8 have no
    /// slot here, though SetInfinitiItems reads them.
    /// </summary>
    private void InitPackageUI()
    {
        type = PopupType.PACKAGE;
        ui.SetTitle(LocaleManager.Instance.GetStr("Popup_Title_Segment_Sale_Exclusive_Offer"));
        ui.SetClaimButtonText(LocaleManager.Instance.GetStr("Popup_Button_Segment_Sale_Exclusive_Offer"));
        ui.ClaimButton.onClick.RemoveAllListeners();
        ui.ClaimButton.onClick.AddListener(OnPackageBuy);
        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener(Close);
        ui.SetPackageCoinCount(GameUtils.RewardCountToString(packageInfo.coin));
        ui.PackageImageTextList[0].gameObject.SetActive(!(packageInfo.bundle_1_id == 0));
        if (packageInfo.bundle_1_id != 0)
            ui.PackageImageTextList[0].Init(GameUtils.GetItemIcon(packageInfo.bundle_1_id), GameUtils.RewardCountToString(packageInfo.bundle_1_cnt));
        ui.PackageImageTextList[1].gameObject.SetActive(!(packageInfo.bundle_2_id == 0));
        if (packageInfo.bundle_2_id != 0)
            ui.PackageImageTextList[1].Init(GameUtils.GetItemIcon(packageInfo.bundle_2_id), GameUtils.RewardCountToString(packageInfo.bundle_2_cnt));
        ui.PackageImageTextList[2].gameObject.SetActive(!(packageInfo.bundle_3_id == 0));
        if(packageInfo.bundle_3_id != 0)
            ui.PackageImageTextList[2].Init(GameUtils.GetItemIcon(packageInfo.bundle_3_id), GameUtils.RewardCountToString(packageInfo.bundle_3_cnt));
        ui.PackageImageTextList[3].gameObject.SetActive(!(packageInfo.bundle_4_id == 0));
        if(packageInfo.bundle_4_id != 0)
            ui.PackageImageTextList[3].Init(GameUtils.GetItemIcon(packageInfo.bundle_4_id), GameUtils.RewardCountToString(packageInfo.bundle_4_cnt));
        ui.PackageImageTextList[4].gameObject.SetActive(!(packageInfo.bundle_5_id == 0));
        if (packageInfo.bundle_5_id != 0)
            ui.PackageImageTextList[4].Init(GameUtils.GetItemIcon(packageInfo.bundle_5_id), GameUtils.RewardCountToString(packageInfo.bundle_5_cnt));
        ui.SetActivePriceField(true);
        // Price fields use the same price-to-product lookup as PurchasePackage, so the displayed
        // price belongs to the product that is bought.
        SetOriginalSalePrice();
    }

    private void OnPackageBuy()
    {
        PurchasePackage();
    }

    /// <summary>
    /// The life count shown is bundle_1_cnt; InitPopup chose this layout because bundle_1_id is 10.
    /// </summary>
    private void InitCoinLifeUI()
    {
        type = PopupType.COIN_LIFE;
        ui.SetTitle(LocaleManager.Instance.GetStr("Popup_Title_Segment_Sale_Exclusive_Offer"));
        ui.SetClaimButtonText(LocaleManager.Instance.GetStr("Popup_Button_Segment_Sale_Exclusive_Offer"));
        ui.ClaimButton.onClick.RemoveAllListeners();
        ui.ClaimButton.onClick.AddListener(OnBuyCoinLife);
        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener(Close);
        ui.SetCoinCount(GameUtils.RewardCountToString(packageInfo.coin));
        ui.SetLifeCount(GameUtils.RewardCountToString(packageInfo.bundle_1_cnt));
        ui.SetActivePriceField(true);
        SetOriginalSalePrice();
    }

    /// <summary>
    /// Sale price and currency come from the store product; the original price is worked back from
    /// the discount tag. Example: sale 5.99 with discountrate_tag 40 gives rate 0.40 and original
    /// 5.99 / 0.60 = 9.9833, shown as the currency code followed by 9.98. Decimal keeps the
    /// division free of float rounding.
    /// </summary>
    private void SetOriginalSalePrice()
    {
        string pid = MetaContentsManager.GetExclusiveBundleIDByPrice(packageInfo.price);
        string currencyCode = InAppManager.Instance.GetProductCurrencyCode(pid);
        decimal salePrice = InAppManager.Instance.GetProductPrice(pid);
        decimal rate = (decimal)packageInfo.discountrate_tag * 0.01m;
        decimal originalPrice = salePrice / (1 - rate);
        Debug.LogFormat(">>>> BundleID:{0}  PRICE:{1}   CODE:{2}   ORIGINAL:{3}   SALE:{4}", pid, packageInfo.price, currencyCode, originalPrice, salePrice);
        ui.SetOriginalPrice(string.Format("{0} {1:0.00}", currencyCode, originalPrice));
        ui.SetSalePrice(string.Format("{0} {1:0.00}", currencyCode, salePrice));
    }

    private void OnBuyCoinLife()
    {
        PurchasePackage();
    }

    private void OnCoinLifeBuySuccessed()
    {
        Close();
    }

    /// <summary>
    /// Coin-only layout, chosen when bundle_1_id is 0.
    /// </summary>
    private void InitCoinUI()
    {
        type = PopupType.COIN;
        ui.SetTitle(LocaleManager.Instance.GetStr("Popup_Title_Segment_Sale_Exclusive_Offer"));
        ui.SetClaimButtonText(LocaleManager.Instance.GetStr("Popup_Button_Segment_Sale_Exclusive_Offer"));
        ui.ClaimButton.onClick.RemoveAllListeners();
        ui.ClaimButton.onClick.AddListener(OnBuyCoin);
        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener(Close);
        ui.SetCoinOnlyCount(GameUtils.RewardCountToString(packageInfo.coin));
        ui.SetActivePriceField(true);
        SetOriginalSalePrice();
    }

    private void OnBuyCoin()
    {
        PurchasePackage();
    }

    /// <summary>
    /// Shared by all three buy buttons. The click count rises before the store call, so a failed or
    /// cancelled purchase still suppresses the step-1 event on close. SetPurchaseInfo runs first so
    /// the store and server callbacks find coinPurchaseInfo ready to update.
    /// </summary>
    private void PurchasePackage()
    {
        //클릭 사운드 출력
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        nPurchaseClickCount++;

        // The store product id comes from the price, while the package id packageInfo.pid is
        // tracked separately and sent to the server.
        string pid = MetaContentsManager.GetExclusiveBundleIDByPrice(packageInfo.price);

        GameGlobalData.productID = pid;
        SetPurchaseInfo(packageInfo.pid, true);
        // The loading animation is hidden again in OnIAPFailed, OnSendBuyPackageSuccess or
        // OnSendBuyPacakgeFail.
        NetworkManager.Instance.ShowLoadingAnimation(true, true);
        InAppManager.Instance.PurchaseItem(pid, OnIAPSuccessed, OnIAPFailed);
    }

    /// <summary>
    /// A store success grants nothing by itself: the receipt goes to the game server with both ids,
    /// and the loading animation stays up until the server answers.
    /// </summary>
    private void OnIAPSuccessed(PurchaseEventArgs e)
    {
        if (GameGlobalData.coinPurchaseInfo != null)
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        NetworkManager.Instance.SendBuyPacakge(
            e,
            MetaContentsManager.GetExclusiveBundleIDByPrice(packageInfo.price),
            packageInfo.pid,
            OnSendBuyPackageSuccess,
            OnSendBuyPacakgeFail);
    }

    /// <summary>
    /// A store failure reports step 2 of the conversion, clears coinPurchaseInfo and shows the IAP
    /// fail popup; the offer popup itself stays open.
    /// </summary>
    private void OnIAPFailed(Product item, PurchaseFailureReason r)
    {
        NetworkManager.Instance.ShowLoadingAnimation(false);
        FacebookManager.Instance.SendAppEventIAPFail(r.ToString());
        SendCoinPurchaseFailEvent();
        /// 로그 이벤트
        //Optimove: OPTIMOVE_OFFER_CONVERSION_RATE_M
        this.SendAppEvent(EnumAppEventList.OPTIMOVE_OFFER_CONVERSION_RATE_M, EnumPurchaseStepReached.ClickedPurchaseButton);

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
    }

    /// <summary>
    /// After the server confirms, sends the purchased event and the step-3 conversion event,
    /// completes and clears coinPurchaseInfo, applies id-10 bundles, reports the popup as shown and
    /// closes.
    /// </summary>
    private void OnSendBuyPackageSuccess()
    {
        NetworkManager.Instance.ShowLoadingAnimation(false);

        /// 로그 이벤트
        //Optimove: OPTIMOVE_OFFER_PURCHASED_M
        this.SendAppEvent(EnumAppEventList.OPTIMOVE_OFFER_PURCHASED_M);
        //Optimove: OPTIMOVE_OFFER_CONVERSION_RATE_M
        this.SendAppEvent(EnumAppEventList.OPTIMOVE_OFFER_CONVERSION_RATE_M, EnumPurchaseStepReached.Purchased);

        if (GameGlobalData.coinPurchaseInfo != null)
        {
            SetGlobalProductType(packageInfo.pid);
            GameGlobalData.productSpecific = packageInfo.name;
            GameGlobalData.productTypeSpecific = packageInfo.name;
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
            // The coin purchase event is sent only when the package includes coins.
            if(packageInfo.coin != 0)
                FacebookManager.Instance.SendAppEventPlayerCoinPurchase(false);
            GameGlobalData.coinPurchaseInfo = null;
        }

        if (packageInfo != null)
        {
            // 들어온 인피니티 리워드에 대한 처리 추가
            SetInfinitiItems();
        }
        
        // When the popup was queued before the coin shop, its entry 85 is taken off that queue.
        if (optiManager.IsBeforeCoinShop == true)
        {
            GameGlobalData.showBeforeCoinshop.RemovePopup(85);
        }

        optiManager.SendPopupShowed();
        Close();
    }

    /// <summary>
    /// A server failure shows the GameServer fail type and clears coinPurchaseInfo, but sends no
    /// conversion event.
    /// </summary>
    private void OnSendBuyPacakgeFail()
    {
        NetworkManager.Instance.ShowLoadingAnimation(false);
        SendCoinPurchaseFailEvent();
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }

    /// <summary>
    /// Passes all eight bundle slots to CheckInfinityType; only slots whose id is 10 have any
    /// effect.
    /// </summary>
    private void SetInfinitiItems()
    {
        if (packageInfo == null)
            return;

        CheckInfinityType(packageInfo.bundle_1_id, packageInfo.bundle_1_cnt);
        CheckInfinityType(packageInfo.bundle_2_id, packageInfo.bundle_2_cnt);
        CheckInfinityType(packageInfo.bundle_3_id, packageInfo.bundle_3_cnt);
        CheckInfinityType(packageInfo.bundle_4_id, packageInfo.bundle_4_cnt);
        CheckInfinityType(packageInfo.bundle_5_id, packageInfo.bundle_5_cnt);
        CheckInfinityType(packageInfo.bundle_6_id, packageInfo.bundle_6_cnt);
        CheckInfinityType(packageInfo.bundle_7_id, packageInfo.bundle_7_cnt);
        CheckInfinityType(packageInfo.bundle_8_id, packageInfo.bundle_8_cnt);
    }

    private void CheckInfinityType(int iid, int sec)
    {
        if (iid == 10)
            SetInfinityLife(sec);
    }

    /// <summary>
    /// Adds sec to freeFeedTime. Outside free-life mode, InitLifeTick runs first and the flag is
    /// set; inside it the time simply adds up. Example: 3600 left plus a 1800 bundle gives 5400.
    /// </summary>
    private void SetInfinityLife(int sec)
    {
        if (LifeManager.Instance.isFreeLife == 1)
        {
            LifeManager.Instance.freeFeedTime += sec;
        }
        else
        {
            LifeManager.Instance.InitLifeTick();
            LifeManager.Instance.isFreeLife = 1;
            LifeManager.Instance.freeFeedTime += sec;
        }
    }

    /// <summary>
    /// Marks the tracked purchase as failed and clears it, so the next click starts a new record.
    /// </summary>
    private void SendCoinPurchaseFailEvent()
    {
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
            SetGlobalProductType(packageInfo.pid);
            GameGlobalData.productSpecific = packageInfo.name;
            GameGlobalData.coinPurchaseInfo = null;
        }
    }

    /// <summary>
    /// packageInfo.price is in hundredths: 499 becomes "4.99" and 500 becomes "5". Format "#.##"
    /// gives an empty string for 0, which is replaced by "0.00".
    /// </summary>
    void SetPurchaseInfo(int pid, bool isSale = false)
    {
        if (packageInfo == null)
            return;

        GameGlobalData.coinPurchaseInfo = null;
        string price = ((float)packageInfo.price * 0.01).ToString("#.##");
        if (string.IsNullOrEmpty(price))
            price = "0.00";
        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(packageInfo.coin, price, pid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);
        
        SetGlobalProductType(pid);
        GameGlobalData.productSpecific = packageInfo.name;
    }
    
    /// <summary>
    /// Only package ids 200 to 245 inclusive set EXCLUSIVE_PACK; any other id leaves productType
    /// unchanged.
    /// </summary>
    void SetGlobalProductType(int pid)
    {
        if (200 <= pid && pid <= 245)
            GameGlobalData.productType = GameGlobalData.eProductType.EXCLUSIVE_PACK;
    }

    /// <summary>
    /// Builds the parameters shared by every event, adds the ones for this event type and sends the
    /// enum member name as the event name. Revenue is the price for a purchased offer or a claimed
    /// reward, 1 or 0 for the conversion event, and 0 otherwise.
    /// </summary>
    private void SendAppEvent(EnumAppEventList eventType, EnumPurchaseStepReached purchaseStep = EnumPurchaseStepReached.None)
    {
        //파이어 베이스 공동 로그 파라미터
        Dictionary<string, object> firebaseEventParams = new Dictionary<string, object>();
        float revenue = 0.0f;

        //필수 - OPTIMOVE_SEGMENT
        firebaseEventParams["OPTIMOVE_SEGMENT"] = packageInfo.target_group_name;
        //필수 - PRODUCT_CODE
        firebaseEventParams["PRODUCT_CODE"] = packageInfo.pid;

        // These ten player and platform parameters are added to every event type.
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_UID, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLATFORM, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_VIP_TIER, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.DID_PLAYER_EVER_PAY, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, false);
        AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE, false);

        switch (eventType)
        {
            case EnumAppEventList.OPTIMOVE_OFFER_POPUP_OPENED_M:
            case EnumAppEventList.OPTIMOVE_OFFER_PURCHASED_M:
                //OPTIMOVE_OFFER_POPUP_OPENED_M, OPTIMOVE_OFFER_PURCHASED_M
                //필수 - WHERE
                AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.WHERE, false);
                //필수 - NEEDED_COINS_FOR_WHAT
                AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.NEEDED_COINS_FOR_WHAT, false);
                //필수 - PRICE_IN_DOLLAR
                firebaseEventParams["PRICE_IN_DOLLAR"] = packageInfo.price;
                if(eventType == EnumAppEventList.OPTIMOVE_OFFER_PURCHASED_M)
                    revenue = packageInfo.price;
                break;
            // The elapsed time is cast to int, which drops the fraction. Example: opened at 10.2
            // and sent at 17.9 gives 7.
            case EnumAppEventList.OPTIMOVE_OFFER_CONVERSION_RATE_M:
                string reachedStep = string.Empty;
                if (purchaseStep == EnumPurchaseStepReached.Purchased)
                {
                    revenue = 1.0f;
                    reachedStep = "3. Purchased";
                }
                else
                {
                    if (purchaseStep == EnumPurchaseStepReached.PopupOpend)
                        reachedStep = "1. Popup Opened";
                    else if (purchaseStep == EnumPurchaseStepReached.ClickedPurchaseButton)
                        reachedStep = "2. Clicked Purchase Button";
                    //conversion_rate는 Purchase가 아닌 경우에 0
                    revenue = 0.0f;
                }
                //필수 - PURCHASE_STEP_REACHED ( 1. Popup Opened, 2. Clicked Purchase Button 또는 3. Purchased)
                firebaseEventParams["PURCHASE_STEP_REACHED"] = reachedStep;
                //필수 - WHERE
                AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.WHERE, false);
                //필수 - NEEDED_COINS_FOR_WHAT
                AppEventParam.AppEventParameters.SetParam(firebaseEventParams, AppEventParam.ParamType.NEEDED_COINS_FOR_WHAT, false);
                //필수 - PRICE_IN_DOLLAR
                firebaseEventParams["PRICE_IN_DOLLAR"] = packageInfo.price;
                //필수 - TIME_ELAPSED_SINCE_POPUP_OPENED
                firebaseEventParams["TIME_ELAPSED_SINCE_POPUP_OPENED"] = (int)(Time.realtimeSinceStartup - popupOpenTime);
                break;
            // The reward-opened event carries only the common parameters and zero revenue.
            case EnumAppEventList.OPTIMOVE_REWARD_POPUP_OPENED_M:
                break;
            case EnumAppEventList.OPTIMOVE_REWARD_CLAIMED_M:
                revenue = packageInfo.price;
                break;
        }

        // The same dictionary and revenue are passed on to FacebookManager for every event type.
        FacebookManager.Instance.SendAppEvent(eventType.ToString(), revenue, firebaseEventParams);
    }
}
