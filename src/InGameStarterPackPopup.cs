/*
 * Shows the in-game starter pack offer and runs its purchase. ShowPopup raises the coin bar and
 * the popup blocker, fills the labels through InitPopup from the starter package info and the
 * store price strings, and plays the open tween. isTween blocks Show, Close and Buy until the
 * matching tween callback clears it. BuyButton stores the package id and pid that OnIAPSuccessed
 * later reads. OnIAPSuccessed grants the free-life time locally, then reports the receipt to the
 * game server, whose success callback closes the popup. A store or server failure hides the
 * loading animation and opens the failure popup instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class InGameStarterPackPopup : PopupSingleton<InGameStarterPackPopup>
{
    /// <summary>
    /// Activated on show and deactivated only after the close tween finishes.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;

    public Text coinText;
    public Text freeLifeText;
    public Text bundleText1;
    public Text bundleText2;
    public Text bundleText3;
    public Text priceBeforeText;
    public Text priceAfterText;
    public Text saleRateText;


    /// <summary>
    /// Set before either tween starts and cleared only in TweenComp or TweenCompClose, so any show,
    /// close or buy call made during a tween is dropped.
    /// </summary>
    public bool isTween = false;
    private string packageId;
    private int pid;

    /// <summary>
    /// Attached to both the open and close Firebase events, then cleared in Close.
    /// </summary>
    private Dictionary<string, object> appEventPayload = null;

    protected InGameStarterPackPopup()
    {
    }

    /// <summary>
    /// A null argument leaves the earlier payload in place rather than clearing it.
    /// </summary>
    public void setAppEventPayload(Dictionary<string, object> p)
    {
        if(p != null)
        {
            appEventPayload = p;
        }
    }

    public void InitPopup()
    {
        PackageList_Json Data = Singleton<NetworkManager>.Instance.GetStarterPackageInfo();

        var tempLifeFreeTick = Data.unlimit_life_time;
        // Converts seconds to hours, e.g. 7200 gives 2, shown as "2 Hour".
        var tempLifeFreeTickToHour = tempLifeFreeTick / 60 / 60;

        freeLifeText.text = tempLifeFreeTickToHour.ToString() + " Hour";
        coinText.text = "x" + Data.coin.ToString();
        bundleText1.text = "x" + Data.bundle_1_cnt.ToString();
        bundleText2.text = "x" + Data.bundle_2_cnt.ToString();
        bundleText3.text = "x" + Data.bundle_3_cnt.ToString();

        string befpr = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_coin_230");
        // Puts a space after the first character of the price string, e.g. "ab" becomes "a b"; the
        // string needs at least one character for Insert at index 1.
        befpr = befpr.Insert(1, " ");

        // Length is measured after the inserted space, so a 7-character result keeps size 36 and
        // an 8-character one drops to 32.
        if (befpr.Length <= 7)
        {
            priceBeforeText.fontSize = 36;
        }
        else
        {
            priceBeforeText.fontSize = 32;
        }

        priceBeforeText.text = befpr;

        string aftpr = Singleton<InAppManager>.Instance.GetProductMoneyString("mc_starter_pack");
        aftpr = aftpr.Insert(1, " ");

        // The pack price uses the same rule with a 6-character limit, choosing between size 50 and
        // size 40.
        if (aftpr.Length <= 6)
        {
            priceAfterText.fontSize = 50;
        }
        else
        {
            priceAfterText.fontSize = 40;
        }

        priceAfterText.text = aftpr;

        saleRateText.text = Data.discountrate_tag.ToString() + "%";
    }

    public void ShowPopup()
    {
        if (isTween)
            return;

        // Store setup starts only when the store is not ready and a network is reachable; the same
        // check runs again after InitPopup.
        if (!Singleton<InAppManager>.Instance.IsReady && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Singleton<InAppManager>.Instance.IniyIAP();
        }

        // Event code 0 is sent on every show; Close sends 1 only for a user click, BuyButton sends
        // 2, and a store success sends 3 with the price.
        Singleton<FacebookManager>.Instance.SendAppEventStarterPack(0, Singleton<NetworkManager>.Instance.popupLocation, 0f);

        Singleton<GameManager>.Instance.CoinUI.SetActive(true);
        Singleton<GameManager>.Instance.CoinUI.transform.SetAsFirstSibling();
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 39;

        InitPopup();

        if (!Singleton<InAppManager>.Instance.IsReady && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Singleton<InAppManager>.Instance.IniyIAP();
        }

        isTween = true;
        Switch.SetActive(true);
        // TweenComp runs when the open tween ends and re-enables input.
        GetComponent<PopupTween>().ShowPopup(TweenComp);
        Singleton<AppEventManager>.Instance.LogFirebaseEvent("OPEN_STARTERPACK_INGAME", appEventPayload, true);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close(bool isClick = false)
    {
        if (isTween)
            return;

        if (isClick)
        {
            Singleton<FacebookManager>.Instance.SendAppEventStarterPack(1, Singleton<NetworkManager>.Instance.popupLocation, 0f);
        }
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        Singleton<AppEventManager>.Instance.LogFirebaseEvent("CLOSE_STARTERPACK_INGAME", appEventPayload, true);
        // Dropped after the close event, so a later show logs with whatever payload is set next,
        // or with null.
        appEventPayload = null;
    }

    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = 0;

        isTween = false;
        Switch.SetActive(false);

        // The coin bar stays visible while POPUP_DEFINE still contains 3. Either way it is moved
        // to sibling index 7, undoing the SetAsFirstSibling from ShowPopup.
        if (!POPUP_DEFINE.IsContain(3))
        {
            Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        }

        Singleton<GameManager>.Instance.CoinUI.transform.SetSiblingIndex(7);

        // The blocker is removed only when no popup is left open.
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }


    public void BuyButton()
    {
        if (isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // The loading animation stays up until one of the result handlers hides it.
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<FacebookManager>.Instance.SendAppEventStarterPack(2, Singleton<NetworkManager>.Instance.popupLocation, 0f);

        packageId = "mc_starter_pack";
        // OnIAPSuccessed reads packageId and pid, so they must be set before PurchaseItem starts.
        pid = 1;
        Singleton<InAppManager>.Instance.PurchaseItem("mc_starter_pack", OnIAPSuccessed, OnIAPFailed);
    }

    void OnIAPSuccessed(PurchaseEventArgs e)
    {
        var scriptableTable = Singleton<NetworkManager>.Instance.GetStarterPackageInfo();
        GameGlobalData.productType = GameGlobalData.eProductType.STARTER_PACK_1;
        GameGlobalData.productSpecific = "mc_starter_pack";
        // The price is scaled by 0.01 for the event, e.g. 499 becomes 4.99.
        Singleton<FacebookManager>.Instance.SendAppEventStarterPack(3, Singleton<NetworkManager>.Instance.popupLocation, (float)scriptableTable.price * 0.01f);
        // If free life is already running, the pack's time extends lastLifeTick. Otherwise the
        // life timer is reset, free life is switched on, and the time is added to freeFeedTime.
        if (Singleton<LifeManager>.Instance.isFreeLife == 1)
        {
            Singleton<LifeManager>.Instance.lastLifeTick += scriptableTable.unlimit_life_time;
        }
        else
        {
            //무료하트 획득 X
            Singleton<LifeManager>.Instance.InitLifeTick();
            Singleton<LifeManager>.Instance.isFreeLife = 1;
            Singleton<LifeManager>.Instance.freeFeedTime += scriptableTable.unlimit_life_time;
        }

        // Rewards and purchase records are applied before the server call, and the server failure
        // handler here does not undo them.
        Singleton<LocalDataManager>.Instance.SetPurchaseReportPackage(pid);

        SetPurchaseCoinInfo();  // 바로 코인 구매 로그

        Singleton<NetworkManager>.Instance.SendBuyPacakge(e, packageId, pid, OnSendBuyPackageSuccess, OnSendBuyPackageFail);
    }

    void OnIAPFailed(UnityEngine.Purchasing.Product item, PurchaseFailureReason r)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
    }

    void OnSendBuyPackageSuccess()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase(true);
        // Called with isClick false, so no close-by-click event is sent; if a tween is still
        // running, the call returns without closing.
        Close();
    }

    void OnSendBuyPackageFail()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }

    void SetPurchaseCoinInfo()
    {
        // Cleared first, so a missing package leaves it null rather than holding an earlier value.
        GameGlobalData.coinPurchaseInfo = null;

        PackageList_Json starterPackageData = Singleton<NetworkManager>.Instance.GetStarterPackageInfo();
        if (starterPackageData == null)
        {
            return;
        }
        // Converts a price in hundredths to a string with up to two decimals, e.g. 499 gives
        // "4.99" and 500 gives "5".
        string price = ((float)starterPackageData.price * 0.01).ToString("#.##");

        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(starterPackageData.coin, price, 1, GameConstant.PURCHASE_COIN_USER_CLICK, false);
    }
}
