/*
 * Shows and hides a popup through PopupTween, with isTween ignoring calls while a tween runs.
 * ShowPopup raises the lobby blocker and sets POPUP_STATE. The close callback resets POPUP_STATE
 * to 0 and drops the blocker only when POPUP_DEFINE is empty. It then calls the lobby's treasure
 * box button handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureEndPopup : PopupSingleton<TreasureEndPopup>
{
	public GameObject Switch;
	public GameObject Main;
	
	private bool isTween;
	
	protected TreasureEndPopup(){}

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
		this.Switch.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 58;
		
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
		this.Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		
		if(POPUP_DEFINE.IsEmpty())
		{
			Lobby main = Singleton<Lobby>.Instance;
			main.PopupBlocker.SetActive(false);
		}
		Lobby.Instance.CilckTreasureBoxButton();

	}
	
}
