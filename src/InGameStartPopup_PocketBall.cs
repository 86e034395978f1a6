/*
 * Toggles an in-game mission popup with the PopupTween on the same object, with no content to
 * fill. ShowPopup stores InGameStartPopup as the shared popup state, enables the root and starts
 * the open animation. Close starts the closing animation, and its callback disables the root,
 * resets the state to None and may hide the popup blocker.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DarkTonic.MasterAudio;

/*
 * 인게임 MISSION 팝업.
 * 
 */

public class InGameStartPopup_PocketBall : PopupSingleton<InGameStartPopup_PocketBall>
{
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// True from the moment a tween starts until its completion callback runs; calls made in
    /// between are dropped.
    /// </summary>
    private bool isTween = false;

    public Transform pivotBoosterAD;

    protected InGameStartPopup_PocketBall()
    {

    }

    /// <summary>
    /// 팝업 띄우기.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        isTween = true;

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.Popup.InGameStartPopup;

        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// 닫기버튼.
    /// </summary>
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

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.Popup.None;

        // The shared blocker is hidden only if POPUP_DEFINE reports that no popup remains open.
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }
}
