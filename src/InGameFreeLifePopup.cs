/*
 * Grants free-life time each time the popup is shown, and plays its open and close tweens.
 * ShowPopup raises the blocker, then InitPopup extends LifeManager's freeFeedTime, notifies the
 * server and sends an analytics event before the tween starts. The isTween flag ignores calls
 * while a tween runs. Closing resets POPUP_STATE to 0 and lowers the blocker only if POPUP_DEFINE
 * is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorteria.UnityEngine.UI.Ext;

public class InGameFreeLifePopup : PopupSingleton<InGameFreeLifePopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    public int lifeLocation = 1;

    protected InGameFreeLifePopup()
    {

    }

    private void InitPopup()
    {
        // When free life is already on, only 3600 is added to freeFeedTime. Otherwise InitLifeTick
        // runs first and the flag is set to 1, so every showing adds 3600 either way.
        if (LifeManager.Instance.isFreeLife == 1)
        {
            LifeManager.Instance.freeFeedTime += 3600;
        }
        else
        {
            LifeManager.Instance.InitLifeTick();
            LifeManager.Instance.isFreeLife = 1;
            LifeManager.Instance.freeFeedTime += 3600;
        }
        // On a dev build the accumulated total is overwritten with GameConstant.INFINITY_LIFE_DEV
        // rather than added to.
        if(Version_TP.Instance.isDevVersion)
            LifeManager.Instance.freeFeedTime = GameConstant.INFINITY_LIFE_DEV;

        NetworkManager.Instance.SetEarnFreeLifeForFirstZeroLife ();

        // lifeLocation defaults to 1, which sends event code 3; any other value sends code 1.
        if (lifeLocation == 1)
        {
            FacebookManager.Instance.SendAppEventFreeLife(3, NetworkManager.Instance.userInfo.game_level.ToString(), "NULL");
        }
        else
        {
            FacebookManager.Instance.SendAppEventFreeLife(1, NetworkManager.Instance.userInfo.game_level.ToString(), "NULL");
        }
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
        POPUP_DEFINE.POPUP_STATE = 26;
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
    }
}
