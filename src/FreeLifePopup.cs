/*
 * Grants the free hour of lives on each show, then tweens the popup in. isTween ignores a second
 * show or close while a tween runs. POPUP_STATE and the lobby popup blocker are set on show and
 * released on close, the blocker only when POPUP_DEFINE.IsEmpty holds.
 */
using UnityEngine;

/// <summary>
/// Lobby popup of the one-hour free lives given the first time the player runs out of lives (state POPUP_FREELIFE).
/// Opening it grants the free hour.
/// </summary>
public class FreeLifePopup : PopupSingleton<FreeLifePopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    // USER_LOCATION of the app event: out of lives in the lobby
    private const int APPEVENT_LOCATION_LOBBY = 2;
    private const int FREE_LIFE_SECONDS = 3600;

    protected FreeLifePopup()
    {
    }

    private void InitPopup()
    {
        LifeManager lifeManager = Singleton<LifeManager>.Instance;

        // Only the first grant starts the life tick and sets isFreeLife; later grants just add
        // time.
        if (lifeManager.isFreeLife != 1)
        {
            lifeManager.InitLifeTick();
            lifeManager.isFreeLife = 1;
        }
        // Adds to the time left, so 600 seconds becomes 4200.
        lifeManager.freeFeedTime += FREE_LIFE_SECONDS;

        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            // Dev builds overwrite the sum rather than add to it.
            lifeManager.freeFeedTime = GameConstant.INFINITY_LIFE_DEV;
        }

        Singleton<NetworkManager>.Instance.SetEarnFreeLifeForFirstZeroLife();

        Singleton<FacebookManager>.Instance.SendAppEventFreeLife(APPEVENT_LOCATION_LOBBY, Singleton<NetworkManager>.Instance.userInfo.game_level.ToString(), "NULL");
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        // Comes after the isTween return, so a show ignored mid-tween grants nothing.
        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_FREELIFE;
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
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }
}
