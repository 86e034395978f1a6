/*
 * Shows and hides a life-full notice through the attached PopupTween, raising GameManager's popup
 * blocker and setting POPUP_DEFINE.POPUP_STATE to 23 on show. The isTween flag drops show or close
 * calls while a tween runs. TweenCompClose hides Switch, resets the state to 0 and lowers the
 * blocker only when POPUP_DEFINE reports empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameLifeFullPopup : PopupSingleton<InGameLifeFullPopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    protected InGameLifeFullPopup()
    {

    }

    private void InitPopup()
    {
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }
        GameManager.Instance.popUpBlocker.SetActive(true);
        InitPopup();

        isTween = true;
        Switch.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 23;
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
    }
}
