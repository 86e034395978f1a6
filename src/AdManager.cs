/*
 * Wraps Google Mobile Ads so that one rewarded video and one interstitial are kept loaded, and
 * re-raises the rewarded-video callbacks as this class's own events. Awake starts the SDK,
 * attaches handlers to the shared rewarded-video instance and requests both ad kinds. Every
 * request is built by CreateAdRequest, which marks it child-directed when the age check does not
 * report the user as over 13. Showing either ad first passes through a COPPA popup while agreement
 * is still pending. Each close reloads its ad kind, and failed rewarded loads retry until
 * retryCount reaches GameConstant.AD_RETRY_COUNT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : Singleton<AdManager> 
{
	// AdMob Publisher ID
	public string AndroidAdUnitID;
	public string iOSAdUnitID;
	public string AndroidInterstitialID;
	public string iOSInterstitialID;
	AdRequest adRequest;

	public event Action<EventArgs> OnAdLoaded;

	public event Action<AdFailedToLoadEventArgs> OnAdFailedToLoad;

	public event Action<EventArgs> OnAdOpening;

	public event Action<EventArgs> OnAdStarted;

	public event Action<EventArgs> OnAdClosed;

	public event Action<Reward> OnAdRewarded;

	public event Action<EventArgs> OnAdLeavingApplication;

	/// <summary>
	/// Raised 0.1 seconds after a rewarded video closes, carrying adResult as it stood at that
	/// moment.
	/// </summary>
	public event Action<bool> OnAdResult;

	/// <summary>
	/// Cleared in implShowAD and set by the reward callback, so it tells whether the current show
	/// earned a reward.
	/// </summary>
	bool adResult;
    /// <summary>
    /// True while a rewarded load is in flight; both the loaded and failed handlers clear it.
    /// </summary>
    bool isLoadingRewardAD;
    /// <summary>
    /// Counts consecutive failed rewarded loads; a successful load or ResetRetryCount sets it back
    /// to zero.
    /// </summary>
    int retryCount;

	RewardBasedVideoAd rewardBasedVideo;
	RewardBasedVideoAd lifeBasedVideo;
	RewardBasedVideoAd coinBasedVideo;
	RewardBasedVideoAd questBasedVideo;
    InterstitialAd interstitial;

    /// <summary>
    /// Set on every implShowInterstitial call and run when the interstitial closes; it stays
    /// assigned after it runs.
    /// </summary>
    private System.Action OnInterstitialComplete;
    private string AndroidAdTempId = string.Empty;
    /// <summary>
    /// Refilled with the scene description on each interstitial show.
    /// </summary>
    private Dictionary<string, string> dicAppsFlyerParams = new Dictionary<string, string>();

    /// <summary>
    /// The protected constructor stops other code from creating instances with new, so access goes
    /// through the Singleton base.
    /// </summary>
    protected AdManager()
    {
    }

    void Awake()
    {
        InitAdMobMediation();
    }

    public void InitAdMobMediation()
    {
        string appId = "ADMOB_APP_ID_PLACEHOLDER";

        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(appId);

        // RewardBasedVideoAd.Instance is one shared object, so each call of this method attaches
        // another copy of every handler.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        // Both kinds are requested at startup so they can be ready by the first show.
        RequestInterstitial();
        RequestRewardBasedVideo();
    }

    private void RequestInterstitial()
    {
        string adUnitId = "ADMOB_INTERSTITIAL_UNIT_ID_PLACEHOLDER";

        // The previous interstitial is destroyed and replaced, and handlers are attached only to
        // the new object.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        interstitial.LoadAd(CreateAdRequest());
    }

    /// <summary>
    /// The age result is read each time a request is built, so a change in CoppaGDPRChecker affects
    /// only later loads.
    /// </summary>
    private AdRequest CreateAdRequest()
    {
        if (CoppaGDPRChecker.Instance.IsOver13)
        {
            return new AdRequest.Builder().Build();
        }
        else
        {
            return new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        }
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        // The caller's callback runs before the next interstitial is requested.
        if (OnInterstitialComplete != null)
        {
            OnInterstitialComplete();
        }
        RequestInterstitial();
        MonoBehaviour.print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
    }

    public void RequestRewardBasedVideo()
    {
        // Returns early while a load is pending, so calls from the closed handler and from retries
        // do not start overlapping loads.
        if (isLoadingRewardAD)
            return;

        string adUnitId = "ADMOB_REWARDED_UNIT_ID_PLACEHOLDER";

        isLoadingRewardAD = true;
        rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);

        // A tracking event with the placement id is logged each time a load actually starts.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_placementID", adUnitId);
        Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_requested", eventValues, true, true);
    }

    public bool IsRewardedAdsAvailable()
    {
        if (rewardBasedVideo == null)
            return false;

        return rewardBasedVideo.IsLoaded();
    }

    // Shows Rewarded video
    public void ShowRewarded(string tag = "rewarded")
    {
        rewardBasedVideo.Show();
    }

    public bool IsAdLoaded()
    {
        if (rewardBasedVideo == null) 
            return false;
        return rewardBasedVideo.IsLoaded();
    }

    public void ShowAd()
    {
        // While agreement is pending, implShowAD is handed to the popup as its callback instead of
        // running now.
        if (CoppaGDPRChecker.Instance.NeedToAgreeCoppaPolicy)
        {
            CoppaGDPRChecker.Instance.ShowReservedCoppaPopup(implShowAD);
        }
        else
        {
            implShowAD();
        }
    }

    void implShowAD()
    {
        // Audio is paused here and is not resumed anywhere in this class.
        AudioController.PauseAll();
        // Reset so a video closed without a reward reports false through OnAdResult.
        adResult = false;

        rewardBasedVideo.Show();
    }

    public void ResetRetryCount()
    {
        retryCount = 0;
    }

    public bool IsAdBlocked()
    {
        // With AD_RETRY_COUNT 3, retryCount reaches 3 after the load that failed on the third
        // retry, and this stays true until a load succeeds or ResetRetryCount runs.
        bool retValue = retryCount >= GameConstant.AD_RETRY_COUNT;
        if (retValue)
        {
            Debug.Log("[TP_AD] AD BLOCKED");
        }
        return retValue;
    }

    #region 비디오광고
    void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("[TP_AD] OnAdLoaded");
        // The flag is cleared before listeners are notified, so a listener can request another
        // load.
        isLoadingRewardAD = false;        
        ResetRetryCount();
        if (OnAdLoaded != null)
        {
            OnAdLoaded(args);
        }
    }

    void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("[TP_AD] OnAdFailedToLoad : " + args.Message);
        // Cleared before the retry below, or RequestRewardBasedVideo would return early.
        isLoadingRewardAD = false;

        if (OnAdFailedToLoad != null)
        {
            OnAdFailedToLoad(args);
        }

        // With AD_RETRY_COUNT 3, the first three failures raise retryCount to 1, 2 and 3 and each
        // reloads; the fourth failure stops retrying.
        if(retryCount < GameConstant.AD_RETRY_COUNT)
        {
            retryCount++;
            Debug.Log("[TP_AD] Load retrying... " + retryCount);
            RequestRewardBasedVideo();
        }
    }

    void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("[TP_AD] OnAdOpening");

        if (OnAdOpening != null)
        {
            OnAdOpening(args);
        }
    }

    void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("[TP_AD] OnAdStarted");

        if (OnAdStarted != null)
        {
            OnAdStarted(args);
        }
    }

    void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Debug.Log("[TP_AD] OnAdRewarded");
        adResult = true;
        if (OnAdRewarded != null)
        {
            OnAdRewarded(args);
        }
    }

    void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("[TP_AD] OnAdClosed");

        if (OnAdClosed != null)
        {
            OnAdClosed(args);
        }

        if(OnAdResult != null)
        {
            NotifyRewardAdResult(adResult);
        }

        // Requests the next video; retryCount is not reset here.
        RequestRewardBasedVideo();
    }

    void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        if (OnAdLeavingApplication != null)
        {
            OnAdLeavingApplication(args);
        }
    }

    #endregion
    public void ShowInterstitial(string sceneDesc, Action onComplete)
    {
        if (CoppaGDPRChecker.Instance.NeedToAgreeCoppaPolicy)
        {
            // sceneDesc and onComplete are captured so the show can happen after the popup is
            // answered.
            CoppaGDPRChecker.Instance.ShowReservedCoppaPopup(() => {
                implShowInterstitial(sceneDesc, onComplete);
            });
        }
        else
        {
            implShowInterstitial(sceneDesc, onComplete);
        }
    }

    void implShowInterstitial(string sceneDesc, Action onComplete)
    {
        dicAppsFlyerParams.Clear();
        dicAppsFlyerParams["ca_scene"] = sceneDesc;

        // The callback is stored before Show so the close handler can run it; when nothing is
        // loaded it runs at once and no new load is requested here.
        OnInterstitialComplete = onComplete;
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }

        else
        {
            MonoBehaviour.print("Interstitial is not ready yet - call onComplete()");
            onComplete();
        }
    }

    public bool IsInterstitialReady()
    {
        return interstitial.IsLoaded();
    }

    void NotifyRewardAdResult(bool bResult)
    {
        if (OnAdResult != null)
        {
            StartCoroutine(dealyedNotify(bResult));
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so while Time.timeScale is zero this notification does
    /// not fire.
    /// </summary>
    System.Collections.IEnumerator dealyedNotify(bool bResult)
    {
        yield return new WaitForSeconds(0.1f);
        // Subscribers are checked again because they may have left during the wait.
        if (OnAdResult != null)
        {
            OnAdResult(bResult);
        }
    }

}
