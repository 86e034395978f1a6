/*
 * Shows and hides a contest popup through the assigned popupTween, with isTween ignoring calls
 * while a tween runs. It does not touch the lobby blocker. OnClose only tweens out. OnGo also sets
 * crystalAccess to CONTEST and queues entry 47 in POPUP_DEFINE before tweening out. Both close
 * callbacks reset POPUP_STATE to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyContestPopup : PopupSingleton<TrophyContestPopup>
{
    public GameObject Switch;
    public UITrophyContest uiTrophyContest;
    public PopupTween popupTween;

    private bool isTween = false;


    protected TrophyContestPopup() { }

    public void ShowPopup()
    {
        if(isTween)
        {
            return;
        }

        POPUP_DEFINE.POPUP_STATE = 48;

        InitPopup();

        isTween = true;

        Switch.SetActive(true);
        popupTween.ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    private void InitPopup()
    {
    }

    public void OnClose()
    {
        if(isTween)
        {
            return;
        }

        isTween = true;
        popupTween.ClosePopup(OnTweenCloseComplete);
    }

    private void OnTweenCloseComplete()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
    }

    public void OnGo()
    {
        if(isTween)
        {
            return;
        }

        isTween = true;

        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.CONTEST;
        // The entry is queued before the close tween starts, so it is already in POPUP_DEFINE
        // during the animation.
        POPUP_DEFINE.Add(47);

        popupTween.ClosePopup(OnTweenGoComplete);
    }

    private void OnTweenGoComplete()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
    }
}
