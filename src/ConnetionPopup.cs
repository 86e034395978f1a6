/*
 * Shows and hides a popup with a tween, turning the lobby popup blocker on when it opens and off
 * on close only when POPUP_DEFINE has nothing pending. The isTween flag drops any show or close
 * request that arrives while a tween is still running.
 */
using System;
using UnityEngine;

public class ConnetionPopup : PopupSingleton<ConnetionPopup>
{
	public GameObject Switch;
	public GameObject Main;
	private bool isTween;
	protected ConnetionPopup()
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
		POPUP_DEFINE.POPUP_STATE = 4;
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
}
