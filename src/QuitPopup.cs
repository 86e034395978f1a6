/*
 * Shows and hides the quit dialog with a PopupTween, keeping the popup blocker and
 * POPUP_DEFINE.POPUP_STATE in step with it. The tween callbacks end each show or close, and the
 * quit button ends the app.
 */
using UnityEngine;

/// <summary>
/// "Quit the game?" dialog opened by the back key when no popup is open (state POPUP_QUIT).
/// </summary>
public class QuitPopup : PopupSingleton<QuitPopup>
{
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// Set from the start of a show or close tween until its callback runs; meanwhile ShowPopup,
    /// Close and OnQuitButton do nothing.
    /// </summary>
    private bool isTween = false;

    protected QuitPopup()
    {
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        GameUtils.ShowPopupBlocker(true);

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_QUIT;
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

        // The blocker stays up while other popups are still queued.
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }

    /// <summary>
    /// Quit button.
    /// </summary>
    public void OnQuitButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        Application.Quit();
    }
}
