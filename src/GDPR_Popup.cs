/*
 * Shows a consent popup that the player must confirm before a supplied callback runs. ShowPopup
 * stores the callback, reports a show event, wires the buttons through InitPopup, picks a sorting
 * order by scene and switches the popup on. Ticking the toggle, either directly or through the
 * accept button, enables OK and moves a pulsing scale tween from the accept button to OK;
 * unticking moves it back. Pressing OK saves acceptance, reports an accept event, runs the
 * callback and hides the object, which DestroyPopup can later remove.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class GDPR_Popup : PopupSingleton<GDPR_Popup>
{
    [SerializeField]
    private UIGDPRPopup ui;

    [SerializeField]
    GameObject Switch;

    /// <summary>
    /// Callback stored by ShowPopup and run from the OK handler; it is skipped when null.
    /// </summary>
    System.Action OnAcceptHandler;

    ///------------------------------------------------------------------------------------------
	protected GDPR_Popup()
	{

	}

    ///------------------------------------------------------------------------------------------
	public void ShowPopup(Action OnAccept)
	{
        OnAcceptHandler = OnAccept;
        // The final argument is 0 here and 1 in the OK handler, so one event reports both the show
        // and the acceptance.
        Singleton<FacebookManager>.Instance.SendAppEventGDPR(GameGlobalData.gdprLocale , GameGlobalData.gdprNRU , 0);
        InitPopup();

        // The lobby gets a higher sorting order (12) than any other scene (4).
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            ui.SetOrderInLayer(12);
        }
        else
        {
            ui.SetOrderInLayer(4);
        }

        Switch.SetActive(true);


    }

    ///------------------------------------------------------------------------------------------
    public void DestroyPopup()
    {
        Destroy(this.gameObject);
    }
    
    ///------------------------------------------------------------------------------------------
    private void InitPopup()
    { 
        // The description is replaced only when both the data and its gdpr_dorteria section exist;
        // otherwise the existing text stays.
        if (Singleton<CoppaGDPRChecker>.Instance.gdprData != null && Singleton<CoppaGDPRChecker>.Instance.gdprData.gdpr_dorteria != null)
        {
            ui.SetDesc(CoppaGDPRChecker.Instance.gdprData.gdpr_dorteria.text_1, CoppaGDPRChecker.Instance.gdprData.gdpr_dorteria.text_2);
            
        }

        ui.BtnAccept.OnClickAsObservable().Subscribe(_ =>
        {
            ui.ToggleAccept.isOn = !ui.ToggleAccept.isOn;
            OnToggleValueChange(ui.ToggleAccept.isOn);
        });

        ui.ToggleAccept.OnValueChangedAsObservable().Subscribe(isOn =>
        {
            OnToggleValueChange(isOn);
        });

        // First() makes only the first OK click act, so one subscription cannot save or report
        // acceptance twice.
        ui.BtnOK_On.OnClickAsObservable().First().Subscribe(_ =>
        {
            CoppaGDPRChecker.Instance.SaveAcceptPP();

            Singleton<FacebookManager>.Instance.SendAppEventGDPR(GameGlobalData.gdprLocale, GameGlobalData.gdprNRU, 1);
            
            if(OnAcceptHandler != null)
                OnAcceptHandler();
                
            this.gameObject.SetActive(false);
        });

        ui.BtnPolicy.OnClickAsObservable().Subscribe(_ =>
        {
            Application.OpenURL(GameConstant.urlPolicy);
        });

        StartTween(ui.BtnAccept.transform);
    }
    ///------------------------------------------------------------------------------------------

    void StartTween(Transform target)
    {
        // Starts at 0.975 and yoyos to 1.025 every 0.5 s with no end, so one full pulse takes one
        // second.
        target.localScale = Vector3.one * 0.975f;
        target.DOScale(1.025f, 0.5f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InOutQuad);
    }

    ///------------------------------------------------------------------------------------------

    void StopTween(Transform target)
    {
        // DOKill stops the endless loop before the scale is reset; otherwise the running tween
        // would keep overwriting the scale.
        target.DOKill();
        target.localScale = Vector3.one;
    }

    ///------------------------------------------------------------------------------------------

    void OnToggleValueChange(bool isOn)
    {
        ui.SetActiveBtnOK(isOn);
        if(isOn)
        {
            StopTween(ui.BtnAccept.transform);
            StartTween(ui.BtnOK_On.transform);
        }
        else
        {
            StartTween(ui.BtnAccept.transform);
            StopTween(ui.BtnOK_On.transform);
        }
    }
}
