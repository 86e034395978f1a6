/*
 * Shows a Facebook login prompt with the same tweened show and close flow as the other popups. It
 * reports a login app event with 0 when it opens and with 1 when the player taps login. In the
 * lobby scene, each show also decreases the prompt's view count.
 */
using System;
using UnityEngine;

public class FBLoginPopup : PopupSingleton<FBLoginPopup>
{
	public GameObject Switch;
	public GameObject Main;
	private bool isTween;
	protected FBLoginPopup()
	{
	}
	private void InitPopup()
	{
	}
	public void ShowPopup()
	{
		if (this.isTween)
		{
			return;
		}
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		this.InitPopup();
		this.isTween = true;
		POPUP_DEFINE.POPUP_STATE = 25;
		Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN(GameGlobalData.FBLoginAppEventString, 0);
		this.Switch.SetActive(true);
		base.GetComponent<PopupTween>().ShowPopup(new Action(this.TweenComp));
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			Singleton<Lobby>.Instance.DecreseViewCount(GameConstant.POPUP_FB_LOGIN_INDUCEMENT);
		}
	}
	public void TweenComp()
	{
		this.isTween = false;
	}
	public void Close()
	{
		if (this.isTween)
		{
			return;
		}
		this.isTween = true;
		base.GetComponent<PopupTween>().ClosePopup(new Action(this.TweenCompClose));
	}
	public void TweenCompClose()
	{
		this.isTween = false;
		this.Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
	public void LoginButton()
	{
		// Without a network connection the popup closes and queues popup id 4, the state
		// ConnetionPopup uses; otherwise isNeedShowGameLevel is set before the Facebook login
		// starts.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.Close();
			POPUP_DEFINE.Add(4);
		}
		else
		{
			GameGlobalData.isNeedShowGameLevel = true;
			Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN(GameGlobalData.FBLoginAppEventString, 1);
			Singleton<FacebookManager>.Instance.CallFBLogin(null);
		}
	}
}
