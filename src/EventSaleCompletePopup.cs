/*
 * Shows the popup that follows a completed event sale. Each show creates the UI prefab under
 * Switch, and its OK button marks the reward as done with EventSaleManager, then asks the server
 * for a free premium gacha. On success this popup's root is hidden and GachaPopup opens on its
 * free premium page; on failure the popup closes with the usual tween.
 */
using System;
using UnityEngine;
using UniRx;

public class EventSaleCompletePopup : PopupSingleton<EventSaleCompletePopup>
{
	private static readonly string prepabPopup = "EventSaleCompletePopup";

	/// <summary>
	/// EventSalePopup queues this same id through POPUP_DEFINE.Add once every package has been
	/// bought.
	/// </summary>
	private static int popupID = 84;

	[SerializeField]
	private GameObject Switch;

	private UIEventSaleCompletePopup ui;

	private bool isTween;

	protected EventSaleCompletePopup()
	{
	}

	public void ShowPopup()
	{
		if (isTween)
		{
			return;
		}

		isTween = true;
		POPUP_DEFINE.POPUP_STATE = popupID;
		GameUtils.ShowPopupBlocker(true);
		InitPopup();
		Switch.SetActive(true);
		ui.Tween.ShowPopup(delegate
		{
			isTween = false;
		});
	}

	private void InitPopup()
	{
		ui = GameUtils.CreateUI<UIEventSaleCompletePopup>(prepabPopup);

		if (ui == null)
		{
			Debug.LogError("[EventSaleCompletePopup] Create popup failed");
			Close();
			return;
		}

		ui.transform.SetParent(Switch.transform);
		ui.transform.localPosition = Vector3.zero;
		
		// First limits each show's subscription to one click, so the reward and the gacha request
		// fire once per show.
		ui.OkButton
		.OnClickAsObservable()
		.First()
			.Subscribe(_ =>
			{
				Singleton<EventSaleManager>.Instance.RewardComplete();
				FreePremiumGachaForReward();
			});
	}

	public void Close()
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		ui.Tween.ClosePopup(new Action(TweenCompClose));
	}

	private void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}

		POPUP_DEFINE.POPUP_STATE = 0;
	}

	public void FreePremiumGachaForReward()
	{
		Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.REWARD_FREE_PREMIUM, 0, OnSuccessGacha, OnFailGacha);
	}

	private void OnSuccessGacha()
	{
		Switch.SetActive(false);
		PopupSingleton<GachaPopup>.Instance.ShowPopup();
		PopupSingleton<GachaPopup>.Instance.InitFreePremiumGachaPage();
	}

	private void OnFailGacha()
	{
		Close();
	}
}
