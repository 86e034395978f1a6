/*
 * Offers a random in-level start booster that the player can earn by watching a rewarded ad or by
 * paying coins. Initialize resets the booster manager and either shows the ad frame at once or
 * requests an ad, spinning a loading icon until AdManager reports a load or a failure. Both
 * earning paths end in SendEarnBoosterToServer, whose callback OnSendResult deducts coins locally
 * after a successful coin purchase, clears the booster on failure, and then moves the slide on
 * through OnClickSkip. isNetworking drops clicks while a request is pending, and otherPopupShow
 * stops the skip while a secondary popup covers the offer.
 */
using GoogleMobileAds.Api;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InGameStartBoosterAD : MonoBehaviour
{
    /// <summary>
    /// The explicit values give NONE -1, AD 0 and COIN 1; the int value is sent to the server as
    /// the earning method.
    /// </summary>
    public enum EarnBoosterBy { NONE = -1, AD, COIN }

    [SerializeField]
    private GameObject goADButton;
    [SerializeField]
    private GameObject goViewFrame;
    [SerializeField]
    private GameObject goLoadingFrame;
    [SerializeField]
    private Transform trLoadingIcon;
    /// <summary>
    /// Degrees per second of spin around the z axis for the loading icon, scaled by Time.deltaTime
    /// each frame; at 180, the icon makes half a turn per second.
    /// </summary>
    [SerializeField]
    private float rotateSpeed;
    [SerializeField]
    private Text txtCoinPrice;
    [SerializeField]
    private Text txtRemainCount;

    private InGameBoosterAdManager manager;
    private Coroutine coroutineLoadingAnim;
    /// <summary>
    /// Remembered from the click so OnSendResult knows whether a successful request should deduct
    /// coins.
    /// </summary>
    private EarnBoosterBy earnBoosterBy = EarnBoosterBy.NONE;
    private bool isNetworking;
    /// <summary>
    /// Set while the coin shop, ad-exhausted or connection-lost popup is up; OnClickSkip refuses to
    /// move on while it is true.
    /// </summary>
    private bool otherPopupShow;

    public void Initialize()
    {
        manager = Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager;

        manager.ClearBooster();

        otherPopupShow = false;

        manager.ResetPlayCount();

        txtCoinPrice.text = manager.coinPrice.ToString();

        trLoadingIcon.localRotation = Quaternion.identity;

        UIUpdateRemainAdCount();

        // If no rewarded ad is ready, one is requested and the loading frame shows; otherwise the
        // ad frame is shown right away.
        if (Singleton<AdManager>.Instance.IsRewardedAdsAvailable() == false)
            LoadAD();
        else
            ShowAdFrame(true);
    }

    private void UIUpdateRemainAdCount()
    {
        txtRemainCount.text = $"Available today : {manager.RemainAdCount}";
    }

    public void Terminate()
    {
        // Removing a handler that was never added has no effect on a C# event, so this works
        // whether or not LoadAD ran.
        Singleton<AdManager>.Instance.OnAdLoaded -= OnAdLoaded;
        Singleton<AdManager>.Instance.OnAdFailedToLoad -= OnAdFailedToLoad;
        ShowCoinUI(false);

        if (coroutineLoadingAnim != null)
            StopCoroutine(coroutineLoadingAnim);
    }

    #region On Loading AD

    private void LoadAD()
    {
        ShowAdButton(true);

        ShowAdFrame(false);

        // The spinner keeps running after the ad loads, because only Terminate stops it.
        coroutineLoadingAnim = StartCoroutine(LoadingAnim());

        Singleton<AdManager>.Instance.OnAdLoaded += OnAdLoaded;
        Singleton<AdManager>.Instance.OnAdFailedToLoad += OnAdFailedToLoad;

        Singleton<AdManager>.Instance.RequestRewardBasedVideo();
    }

    private void ShowAdButton(bool bShow)
    {
        goADButton.SetActive(bShow);
    }

    private IEnumerator LoadingAnim()
    {
        while (true)
        {
            // Yielding first means each pass runs once per frame, rotating by a
            // frame-rate-independent amount.
            yield return null;
            trLoadingIcon.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
        }
    }

    private void OnAdLoaded(System.EventArgs args)
    {
        // Only the load handler detaches itself here, so a later load event does not reopen the
        // frame; the failure handler stays attached until it fires or Terminate runs.
        Singleton<AdManager>.Instance.OnAdLoaded -= OnAdLoaded;
        ShowAdFrame(true);
    }

    private void OnAdFailedToLoad(AdFailedToLoadEventArgs args)
    {
        Singleton<AdManager>.Instance.OnAdFailedToLoad -= OnAdFailedToLoad;
        ShowAdButton(false);

        // An offline device gets the connection-lost flow; any other load failure shows the
        // ad-exhausted popup, whose close callback re-raises the blocker and allows skipping
        // again.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnConnectionLost();
        }
        else
        {
            otherPopupShow = true;
            PopupSingleton<AdExhaustedPopup>.Instance.ShowPopup(() =>
            {
                otherPopupShow = false;
                GameUtils.ShowPopupBlocker(true);
            });
        }
    }

    private void ShowAdFrame(bool bShow)
    {
        // The coin UI is shown in both states; bShow switches between the ad frame with its
        // remaining count and the loading frame.
        ShowCoinUI(true);
        goViewFrame.SetActive(bShow);
        txtRemainCount.gameObject.SetActive(bShow);
        goLoadingFrame.SetActive(!bShow);
    }

    #endregion On Loading AD

    private void ShowCoinUI(bool bShow)
    {
        Singleton<GameManager>.Instance.ShowCoinUI(bShow, true);
    }

    #region On Button Events

    public void OnClickCoin()
    {
        if (isNetworking) { return; }

        Singleton<SlideManager>.Instance.StopSlideWating();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnConnectionLost();
            return;
        }

        // Too few coins opens the coin shop instead of buying. For example, 40 coins against a
        // price of 50 opens the shop and leaves earnBoosterBy unchanged.
        if (Singleton<NetworkManager>.Instance.userInfo.coin < manager.coinPrice)
        {
            otherPopupShow = true;
            PopupSingleton<PackageCoinShop>.Instance.ShowPopup(() =>
            {
                GameUtils.ShowPopupBlocker(true);
                ShowCoinUI(true);
                otherPopupShow = false;
            });
            return;
        }

        earnBoosterBy = EarnBoosterBy.COIN;
        SendEarnBoosterToServer(earnBoosterBy);
    }

    public void OnClickWactchAD()
    {
        if (isNetworking) { return; }

        Singleton<SlideManager>.Instance.StopSlideWating();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnConnectionLost();
            return;
        }

        // The result handler is attached before the ad is shown, so the outcome reaches
        // OnAdResult, which detaches it again.
        Singleton<AdManager>.Instance.OnAdResult += OnAdResult;
        Singleton<AdManager>.Instance.ShowAd();
    }

    private void OnAdResult(bool result)
    {
        Singleton<AdManager>.Instance.OnAdResult -= OnAdResult;

        if (result)
        {
            // The remaining ad count is reduced locally as soon as the ad succeeds, before the
            // server request is sent.
            manager.DecreaseRemainAdCount();
            UIUpdateRemainAdCount();

            earnBoosterBy = EarnBoosterBy.AD;
            SendAppEvt();
            SendEarnBoosterToServer(earnBoosterBy);
        }
        else
        {
            // A failed or skipped ad goes straight to the failure path, which clears the booster
            // and moves on.
            OnSendResult(false);
        }
    }

    private void SendAppEvt()
    {
        string earnedBoosterName = string.Empty;

        // IDs 0 to 4 map to event names, and any other ID leaves the name empty; the ID is read
        // from the manager as it stands when this runs.
        switch (manager.EarnedBoosterID)
        {
            case 0: earnedBoosterName = "Ingame Move3"; break;
            case 1: earnedBoosterName = "Ingame Boomerang"; break;
            case 2: earnedBoosterName = "Ingame rocket"; break;
            case 3: earnedBoosterName = "Ingame TNT"; break;
            case 4: earnedBoosterName = "Ingame Move1"; break;
        }

        Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Ingame slide", earnedBoosterName, 1, string.Empty);
    }

    private void SendEarnBoosterToServer(EarnBoosterBy earnBy)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, false);
        isNetworking = true;
        // The booster is drawn here, once per request, and the same ID is sent to the server.
        int earnedBoosterID = manager.GetRandomBooster();
        Singleton<NetworkManager>.Instance.SendEarnIngameBoosterByAD(earnedBoosterID, (int)earnBy, OnSendResult);
    }

    private void OnSendResult(bool result)
    {
        isNetworking = false;
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        if (result == false)
        {
            manager.ClearBooster();
        }
        else if (earnBoosterBy == EarnBoosterBy.COIN)
        {
            // Coins are deducted locally only after the server reports success for a coin
            // purchase; an ad earn changes no coins.
            Singleton<NetworkManager>.Instance.userInfo.coin -= manager.coinPrice;
            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(manager.coinPrice, "Level AD Booster", "Level AD Booster", COIN_CONSUME_SUBCATEGORY.LEVEL_AD_BOOSTER);
        }

        // The slide moves on after every server reply, whether it succeeded or failed.
        OnClickSkip();
    }

    public void OnClickSkip()
    {
        if (otherPopupShow)
        {
            Debug.LogError("OnClickSkip Cancel : otherpopups show");
            return;
        }

        Singleton<SlideManager>.Instance.OnClickSkipBooster();
    }

    private void OnConnectionLost()
    {
        otherPopupShow = true;
        // The offer is hidden, and the connection-lost popup skips the booster through
        // SlideManager when it closes.
        gameObject.SetActive(false);
        PopupSingleton<InGameConnectionLostPopup>.Instance.ShowPopup(Singleton<SlideManager>.Instance.OnClickSkipBooster);
    }

    #endregion On Button Events
}
