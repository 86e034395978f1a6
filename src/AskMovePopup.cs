/*
 * Shows and hides a popup with no content setup. ShowPopup raises the lobby blocker and plays the
 * open tween, and Close plays the close tween. TweenCompClose lowers the blocker only when
 * POPUP_DEFINE reports nothing pending. isTween drops calls made mid-tween.
 */
using UnityEngine;
using DG.Tweening;

public class AskMovePopup : PopupSingleton<AskMovePopup>
{
    protected AskMovePopup() { }
    
    public GameObject Switch;
    public GameObject Main;
    bool isTween = false;

    void InitPopup()
    {

    }

    public void ShowPopup()
    {
        if (isTween)
            return;

        Lobby.Instance.PopupBlocker.SetActive(true);

        InitPopup();
        isTween = true;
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
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);   
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        if (POPUP_DEFINE.IsEmpty())
            Lobby.Instance.PopupBlocker.SetActive(false);

    }
}
