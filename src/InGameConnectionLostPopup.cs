/*
 * Shows a connection-lost notice through the attached PopupTween and runs an optional callback
 * after it closes. ShowPopup stores the callback, raises GameManager's popup blocker and sets
 * POPUP_DEFINE.POPUP_STATE to 4. TweenCompClose hides Switch, resets the state to 0, lowers the
 * blocker only when POPUP_DEFINE reports empty, and then invokes the callback. The isTween flag
 * drops show or close calls while a tween runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Dorteria.UnityEngine.UI.Ext;

public class InGameConnectionLostPopup : PopupSingleton<InGameConnectionLostPopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    /// <summary>
    /// Replaced on each accepted show, so only the latest caller's callback runs, and null runs
    /// nothing.
    /// </summary>
    private Action OnCloseHandler = null;

    protected InGameConnectionLostPopup()
    {

    }

    private void InitPopup()
    {
    }

    public void ShowPopup(Action OnClose = null)
    {
        if (isTween)
        {
            return;
        }
        OnCloseHandler = OnClose;

        isTween = true;

        GameManager.Instance.popUpBlocker.SetActive(true);

        InitPopup();
        POPUP_DEFINE.POPUP_STATE = 4;

        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
        {
            return;
        }
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;

        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }

        if (OnCloseHandler != null)
        {
            OnCloseHandler();
        }
    }
}
