/*
 * Shows and hides this popup through PopupTween. isTween ignores any second show or close until
 * the running tween calls back. Showing raises the lobby popup blocker and sets the shared
 * POPUP_DEFINE.POPUP_STATE. The close callback clears that state and lowers the blocker only when
 * POPUP_DEFINE.IsEmpty holds.
 */
using UnityEngine;

/// <summary>
/// Lobby popup shown once the Facebook login has finished (state POPUP_FACEBOOKSUCCESS).
/// </summary>
public class FBLoginSuccessPopup : PopupSingleton<FBLoginSuccessPopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    protected FBLoginSuccessPopup()
    {
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_FACEBOOKSUCCESS;
        Switch.SetActive(true);
        // TweenComp runs when the show tween ends and frees the popup for Close.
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
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }
}
