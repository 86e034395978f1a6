/*
 * Runs the lobby's full-lives notice. ShowPopup raises the lobby blocker, sets the popup state and
 * tweens in, and Close tweens out. TweenCompClose resets the state and lowers the blocker only
 * when POPUP_DEFINE holds no more popups. isTween makes calls that arrive during a tween do
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Lobby popup telling that the lives are already full (state POPUP_FULLLIFE).
/// </summary>
public class LifeFullPopup : PopupSingleton<LifeFullPopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    protected LifeFullPopup()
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
        Switch.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_FULLLIFE;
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

        // When other popups are still listed, the blocker stays up for them.
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }
}
