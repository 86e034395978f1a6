/*
 * Opens and closes a connection popup through the PopupTween component on the same object, with
 * isTween ignoring input until each animation callback fires. Opening raises the shared popup
 * blocker and sets POPUP_DEFINE.POPUP_STATE; the close callback resets that state and lowers the
 * blocker only when POPUP_DEFINE.IsEmpty() is true.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TreasureConnectionPopup : PopupSingleton<TreasureConnectionPopup>
{
    public GameObject Switch;
    public GameObject Main;

    bool isTween = false;

    /// <summary>
    /// Mode given to ShowPopup; a value of 1 makes Close check connectivity and the treasure result
    /// before it closes.
    /// </summary>
    int idx = 0;

    protected TreasureConnectionPopup()
    {

    }
    void InitPopup()
    {
    }
    public void ShowPopup(int _idx = 0)
    {
        if (isTween)
            return;
        idx = _idx;
        isTween = true;

        GameManager.Instance.popUpBlocker.SetActive(true);

        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = 57;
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
        // In mode 1 an offline device reopens the popup in the same mode instead of closing, and a
        // missing or empty reward list asks GameManager for a retry before the close goes ahead.
        if (idx == 1)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowPopup(1);
                return;
            }
            if (NetworkManager.Instance.treasureResult == null || NetworkManager.Instance.treasureResult.rewardInfo.Count <= 0)
            {
                GameManager.Instance.ReTryTBoxResult();
            }
        }
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.None;
        if(POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }



}
