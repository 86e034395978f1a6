/*
 * Shows a one-button notice with POPUP_STATE 91 and clears GameGlobalData.league_reduce_target
 * when it opens. After the close tween finishes, it runs the caller's optional callback.
 */
using System;
using UnityEngine;

public class LeagueNoticePopup : PopupSingleton<LeagueNoticePopup>
{
	private bool isTween;

	[SerializeField]
	private PopupTween tween;

	private Action OnCloseHandler;

	protected LeagueNoticePopup()
	{
	}

	public void ShowPopup(Action OnClosePopup)
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		// Each accepted call replaces the stored callback, while a call made during a tween is
		// ignored along with its callback.
		OnCloseHandler = OnClosePopup;
		GameGlobalData.league_reduce_target = false;
		POPUP_DEFINE.POPUP_STATE = 91;
		base.gameObject.SetActive(true);
		tween.ShowPopup(delegate
		{
			isTween = false;
		});
	}

	public void OnClickOK()
	{
		Close();
	}

	public void Close()
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		tween.ClosePopup(TweenCompClose);
	}

	public void TweenCompClose()
	{
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
		base.gameObject.SetActive(false);
		if (OnCloseHandler != null)
		{
			OnCloseHandler();
		}
	}
}
