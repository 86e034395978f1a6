/*
 * Shows a single-message popup saying ads are unavailable. ShowPopup stores an optional close
 * callback, raises the current scene's blocker, fills the text from the locale table, sets
 * POPUP_STATE to 44 and plays the open tween. Close plays the close tween. OnCloseCompleted resets
 * the state, lowers the blocker only when POPUP_DEFINE reports nothing pending, then runs the
 * callback. While a tween is running, isTween makes both entry points ignore calls.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class AdExhaustedPopup : PopupSingleton<AdExhaustedPopup>
{
    private const int POPUP_STATE_AD_EXHAUSTED = 44;

    protected AdExhaustedPopup() { }
    
    public GameObject Switch;
    public GameObject Main;
    public Text desc;

    bool isTween = false;

    [Header("STRING_ID")]
    [SerializeField]
    private string strID_desc;

    private Action OnCloseHandler;

    void InitPopup()
    {
        Singleton<LocaleManager>.Instance.SetString(desc, strID_desc);
    }

    public void ShowPopup(Action OnClose = null)
    {
        if (isTween)
            return;

        // Each later ShowPopup that gets past the guard replaces this, so only the most recent
        // caller's callback runs on close.
        OnCloseHandler = OnClose;

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            Lobby.Instance.PopupBlocker.SetActive(true);
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            GameManager.Instance.popUpBlocker.SetActive(true);

        InitPopup();
        isTween = true;

        POPUP_DEFINE.POPUP_STATE = POPUP_STATE_AD_EXHAUSTED;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(OnShowCompleted);
    }

    public void OnShowCompleted()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(OnCloseCompleted);
    }

    public void OnCloseCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_DEFAULT;

        if (POPUP_DEFINE.IsEmpty())
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                Lobby.Instance.PopupBlocker.SetActive(false);
            else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                GameManager.Instance.popUpBlocker.SetActive(false);
        }

        if (OnCloseHandler != null)
            OnCloseHandler();
    }
}
