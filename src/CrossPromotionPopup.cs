/*
 * Shows a cross-promotion popup whose image comes from CrossPromotionManager. Each show reports an
 * "impression" event to the server, and tapping the store button reports a "hit" before opening
 * the target app URL. Show and close use the tweened flow guarded by isTween, and the popup
 * blocker is released only when POPUP_DEFINE reports nothing pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionPopup : PopupSingleton<CrossPromotionPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public RawImage MainImage;
	private bool isTween;
	protected CrossPromotionPopup()
	{
	}
	private void InitPopup()
	{
		// The texture is assigned again on every show, so a texture the manager sets later appears
		// the next time the popup opens.
		this.MainImage.texture = Singleton<CrossPromotionManager>.Instance.CM_LageIconIcon;
	}
	public void ShowPopup()
	{
		if (this.isTween)
		{
			return;
		}
		Singleton<NetworkManager>.Instance.SendCrossPromotionImpression("impression");
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		this.InitPopup();
		this.isTween = true;
		POPUP_DEFINE.POPUP_STATE = 42;
		this.Switch.SetActive(true);
		base.GetComponent<PopupTween>().ShowPopup(new Action(this.TweenComp));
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
	public void ClickAppStore()
	{
		Singleton<NetworkManager>.Instance.SendCrossPromotionImpression("hit");
		Application.OpenURL(Singleton<CrossPromotionManager>.Instance.TargetAppUrl);
	}
}
