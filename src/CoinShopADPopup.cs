/*
 * Offers a rewarded video for coins. ShowPopup hooks the view's click events, and InitPopup either
 * enables the ad button at once or requests a video and waits for OnAdLoaded. A click subscribes
 * to one ad result and plays the ad; success reports to the server, and the server callback hands
 * the reward to AdRewardPopup and closes, while a failed video goes back through InitPopup. Close
 * unhooks the view events, and after the close animation OnCloseHandler runs if set.
 */
using UnityEngine;
using System;

public class CoinShopADPopup : PopupSingleton<CoinShopADPopup> {

	public GameObject Switch;
	public UICoinShopAD uiCoinShopAD;
	
	private bool isTween;
	public System.Action OnCloseHandler;
	#region Main
	protected CoinShopADPopup() {

	}

    /// <summary>
    /// Uses the lobby blocker in the lobby scene and the game manager blocker in any other scene.
    /// </summary>
    private void ShowBlocker(bool bShow)
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(bShow);
        }
        else
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(bShow);
        }
    }
	
	public void ShowPopup()
	{
		if (isTween)
			return;
		
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.COIN_AD;

		uiCoinShopAD.Init();
		uiCoinShopAD.NotificationShowADClicked += OnShowAdClicked;
		uiCoinShopAD.NotificationCloseClicked += OnCloseClicked;
		
		Switch.SetActive(true);
        ShowBlocker(true);
		
			isTween = true;
			InitPopup();
			GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    void TweenComp()
    {
        isTween = false;
    }

    void InitPopup()
    {
    	if(Singleton<AdManager>.Instance.IsAdLoaded())
    	{
    		ShowADForCoinButton();
    	}
    	else
    	{
			Singleton<AdManager>.Instance.RequestRewardBasedVideo();
			uiCoinShopAD.SetADButtonActive(false);
			uiCoinShopAD.ShowLoadingImage();
			// OnRewardVideoLoaded removes itself on its first call, so this handler fires once per
			// request.
			Singleton<AdManager>.Instance.OnAdLoaded += OnRewardVideoLoaded;
    	}
    }
	
	private void ShowADForCoinButton()
	{
		// Records an ad impression each time the button becomes usable.
		Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayLevel);
		uiCoinShopAD.SetADButtonActive(true);
	}
	
	void OnRewardVideoLoaded(EventArgs arg)
	{
		Singleton<AdManager>.Instance.OnAdLoaded -= OnRewardVideoLoaded;
    	uiCoinShopAD.StopLoadingImage();
		ShowADForCoinButton();
	}
	
	public void Close()
	{
		if (isTween)
			return;
		
		uiCoinShopAD.NotificationShowADClicked -= OnShowAdClicked;
		uiCoinShopAD.NotificationCloseClicked -= OnCloseClicked;
		
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;

		isTween = false;
		Switch.SetActive(false);

		if (POPUP_DEFINE.IsEmpty())
			ShowBlocker(false);
		if (OnCloseHandler != null)
			OnCloseHandler();
	}
	
	void OnShowAdClicked()
	{
		Debug.Log("CoinshopADPopup::OnShowAdClicked()");
		Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.START, GameGlobalData.NowPlayLevel);

        System.Collections.Generic.Dictionary<string, string> eventValue = new System.Collections.Generic.Dictionary<string, string>();
        eventValue.Add("ca_scene", "Coin Shop");
        Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", eventValue, true, true);
        // Subscribed per click and removed by RewardVideoResult, so each ad play gets one result.
        Singleton<AdManager>.Instance.OnAdResult += RewardVideoResult;
		Singleton<AdManager>.Instance.ShowAd();
	}
	
    void RewardVideoResult(bool result)
    {
        Singleton<AdManager>.Instance.OnAdResult -= RewardVideoResult;

        if (result)
            OnRewardVidoeSuccessed();
        else
            OnRewardVideoFailed();
    }


	void OnRewardVidoeSuccessed()
	{
        System.Collections.Generic.Dictionary<string, string> eventValue = new System.Collections.Generic.Dictionary<string, string>();
        eventValue.Add("ca_scene", "Coin Shop");
        Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", eventValue, true, true);

        Singleton<LifeManager>.Instance.isCoinADWaiting = true;
		// Marks a coin ad reward as pending and stores the current UTC time as a timestamp.
		Singleton<LifeManager>.Instance.AdCoinLifeTick = GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
		Singleton<NetworkManager>.Instance.WatchingAdForCOIN(CompleteNetworkAd, FailedNetworkAd);
	}
	
	void CompleteNetworkAd()
	{
		PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.COIN;
		PopupSingleton<AdRewardPopup>.Instance.coinADLocation = AdRewardPopup.ADLocation.Popup;
		POPUP_DEFINE.Add(POPUP_DEFINE.COIN_AD_REWARD);
		// Hands the close callback to the reward popup and clears it here, so it runs after the
		// reward popup instead of when this popup closes.
		PopupSingleton<AdRewardPopup>.Instance.OnCloseHandler = OnCloseHandler;
		OnCloseHandler = null;
		Singleton<NetworkManager>.Instance.userInfo.coin -= GameGlobalData.ad_coin_reward;
		Close();
	}
	
	void FailedNetworkAd()
	{
		// A failed server call closes the popup without a reward.
		Close();
	}
	
	void OnRewardVideoFailed()
	{
		Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.FAILED, GameGlobalData.NowPlayLevel);
		// Requests or shows another ad so the player can retry.
		InitPopup();
	}
	
	void OnCloseClicked()
	{
		Debug.Log("CoinshopADPopup::OnCloseClicked()");
		Close();
	}
	#endregion
}
