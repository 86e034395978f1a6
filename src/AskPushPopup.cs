/*
 * Asks the player whether to turn on push notifications, in one of three variants chosen by
 * popupType. ShowPopup stores an optional close callback and calls InitPopup, which shows the
 * matching section and binds the Yes, Later and Close buttons; Yes opens the system permission
 * prompt. Either answer sends an app event with the choice before the close tween.
 * OnTweenCloseFinished then resets POPUP_STATE, lowers the blocker only when POPUP_DEFINE is empty
 * and runs the callback.
 */
using System;
using UnityEngine;
using UniRx;
using ToyParty.UI;

public class AskPushPopup : PopupSingleton<AskPushPopup>
{
	public enum Type
	{
		LEVEL_CLEAR,
		LAST_LEVEL_CLEAR,
		NO_MORE_LIFE,
	}

	private const int POPUP_STATE_ASK_PUSH = 70;

    protected AskPushPopup() { }
    
    [SerializeField] private GameObject Switch;
	[SerializeField] private UIAskPush ui;
	[SerializeField] private PopupTween Tween;

	private bool	isTween = false;
	private IDisposable[]	buttonSubscriptions = new IDisposable[0];
    public	Action	OnCloseCallBack;

	public Type		popupType	= Type.LEVEL_CLEAR;

    public void ShowPopup(Action onClose = null)
    {
        if (isTween)
            return;

		this.OnCloseCallBack			= onClose;
		this.InitPopup();
		this.isTween = true;
        POPUP_DEFINE.POPUP_STATE		= POPUP_STATE_ASK_PUSH;
        GameUtils.ShowPopupBlocker(true);
        this.Switch.SetActive(true);
		this.Tween.ShowPopup(OnTweenShowFinished);        
    }


	private void InitPopup()
	{
		// Exactly one of the three sections is active for each Type value.
		this.ui.SetActiveLevelClear(this.popupType == Type.LEVEL_CLEAR);
		this.ui.SetActiveLastLevelClear(this.popupType == Type.LAST_LEVEL_CLEAR);
		this.ui.SetActiveNoMoreLife(this.popupType == Type.NO_MORE_LIFE);

		// Old subscriptions are disposed before new ones are made, so reopening the popup does not
		// stack handlers; First() lets each button answer a single click per showing.
		foreach (IDisposable subscription in this.buttonSubscriptions)
			subscription.Dispose();
		this.buttonSubscriptions = new IDisposable[] {
			this.ui.YesButton.OnClickAsObservable().First().Subscribe(_ => this.OnYes()),
			this.ui.LaterButton.OnClickAsObservable().First().Subscribe(_ => this.OnClose()),
			this.ui.CloseButton.OnClickAsObservable().First().Subscribe(_ => this.OnClose()),
		};
	}


	public void OnTweenShowFinished()
	{
		this.isTween = false;
	}


	private void OnYes()
	{
		Singleton<IosPushManager>.Instance.ShowSystemAskingPopup();

		this.SendAppEvent(true);
		this.implClose();
	}


	public void OnClose()
	{
		this.SendAppEvent(false);
		this.implClose();
	}


	private void implClose()
	{
		if (this.isTween)
			return;

		this.isTween = true;
		this.Tween.ClosePopup(this.OnTweenCloseFinished);
	}


	private void SendAppEvent(bool bAllow)
	{
		// allowed is 1 for Yes and 0 for Later or Close.
		Singleton<IosPushManager>.Instance.appevt.allowed = bAllow ? 1 : 0;
		Singleton<FacebookManager>.Instance.SendAppEventIosPush(Singleton<IosPushManager>.Instance.appevt);
	}


	public void OnTweenCloseFinished()
	{
		this.isTween = false;
		this.Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_DEFAULT;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }

		if (this.OnCloseCallBack != null)
			this.OnCloseCallBack();
	}
}
