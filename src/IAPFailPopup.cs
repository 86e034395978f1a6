/*
 * Shows a failure message for either a payment error or a game server error and closes it with a
 * tween. isTween makes ShowPopup and OnClose ignore calls while a show or close tween runs, and
 * each tween's completion callback clears it. The switch object is turned off only after the close
 * tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;

public class IAPFailPopup : PopupSingleton<IAPFailPopup>
{
    //---------------------------------------------------------------------------------------------------
    [SerializeField]
    GameObject          Switch;
    [SerializeField]
    UIIAPFailPopup      ui;

    [SerializeField]
    PopupTween Tween;

    /// <summary>
    /// True from the start of a show or close tween until its completion callback runs.
    /// </summary>
    bool isTween;
    

    public enum FailType
    {
        IAP,
        GameServer,
    }

    //---------------------------------------------------------------------------------------------------
	protected IAPFailPopup()
	{
	}
    
    //---------------------------------------------------------------------------------------------------
    private void InitPopup(FailType type)
    {
        // Each button handles only its first click after InitPopup, and both go through OnClose,
        // which ignores clicks during a tween.
        ui.BtnOK.OnClickAsObservable().First().Subscribe(_ =>
        {
            OnClose();
        });
        
        ui.BtnClose.OnClickAsObservable().First().Subscribe(_ =>
        {
            OnClose();
        });
        
        // The font is updated before the text is assigned, so the localized string uses the
        // current locale's font.
        LocaleManager.Instance.UpdateFont(ui.Desc);
        
        // Any type other than IAP, that is GameServer, gets the second message key.
        if(type == FailType.IAP)
            ui.Desc.text = LocaleManager.Instance.GetStr("Popup_Description_Payment_Failed_1");
        else
            ui.Desc.text = LocaleManager.Instance.GetStr("Popup_Description_Payment_Failed_2");
    }
    
    //---------------------------------------------------------------------------------------------------
    public void ShowPopup(FailType type)
    {
        if(isTween) return;
        
        // 팝업 초기화
        InitPopup(type);

        // 팝업이 할 것들
        isTween = true;

        // 팝업 스위치 켜기
        Switch.SetActive(true);

        // 팝업 트윈 끝난 다음에 isTween = false
        Tween.ShowPopup(OnTweenShowFinished);
    }
    
    //---------------------------------------------------------------------------------------------------
    public void OnTweenShowFinished()
    {
        isTween = false;
    }
    
    //---------------------------------------------------------------------------------------------------
    public void OnClose()
    {
        if(isTween) return;

        isTween = true;

        // 팝업 트윈 끝난 다음에 isTween = false
        Tween.ClosePopup(OnTweenCloseFinished);
    }

    //---------------------------------------------------------------------------------------------------
    public void OnTweenCloseFinished()
    {
        isTween = false;

        // 팝업 스위치 끄기
        Switch.SetActive(false);
    }
}
