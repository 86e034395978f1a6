/*
 * Shows a popup through PopupTween, with two exits that share the isTween guard. Close only tweens
 * out and drops the lobby blocker when POPUP_DEFINE is empty. OKButton goes through Close1, which
 * empties POPUP_DEFINE first, sets GameGlobalData.isTreasureMap and, after the tween, calls the
 * lobby's treasure box button handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureOpenPopup : PopupSingleton<TreasureOpenPopup>
{
	public GameObject Switch;
	public GameObject Main;
	
	private bool isTween;

	public Text timeText;
	
	protected TreasureOpenPopup(){}

	private void InitPopup()
	{
	}
	
	public void ShowPopup()
	{
		if(isTween)
			return;
		
		Lobby main = Singleton<Lobby>.Instance;
		main.PopupBlocker.SetActive(true);
	
		InitPopup();
		
		isTween = true;
		Switch.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 52;
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}
	
	public void TweenComp()
	{
		isTween = false;
		
	}
	
	public void Close()
	{
		if(isTween)
			return;
		
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}
	
	public void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		
		if(POPUP_DEFINE.IsEmpty())
		{
			Lobby main = Singleton<Lobby>.Instance;
			main.PopupBlocker.SetActive(false);
		}
		
	}
	public void OKButton()
	{
		// Close1 can return early while a tween runs, yet isTreasureMap is set either way.
		Close1 ();
		GameGlobalData.isTreasureMap = true;
	
	}
	
	public void Close1()
	{
		if(isTween)
			return;
		// POPUP_DEFINE is cleared here and again in TweenCompClose1, right before the IsEmpty
		// check that decides whether the blocker is hidden.
		POPUP_DEFINE.Clear ();
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
	}
	
	public void TweenCompClose1()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		POPUP_DEFINE.Clear ();
		if (POPUP_DEFINE.IsEmpty())
		{
			Lobby main = Singleton<Lobby>.Instance;
			main.PopupBlocker.SetActive(false);
		}
		Lobby.Instance.CilckTreasureBoxButton();
	}
	
}
