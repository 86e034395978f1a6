using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup announcing a new version (state POPUP_FORCEUPDATE), from NetworkManager.forceUpdate.
/// A forced update can only be taken; otherwise the player may put it off for this session.
/// </summary>
public class ForceUpdatePopup : PopupSingleton<ForceUpdatePopup>
{
    public GameObject Switch;
    public GameObject Main;

    public Text txtTitle;
    public Text txtMessage;
    public GameObject goLaterButton;

    private bool isTween = false;

    protected ForceUpdatePopup()
    {
    }

    /// <summary>
    /// True only when forceUpdate exists and force is exactly 1; with no data the update counts as
    /// optional.
    /// </summary>
    private bool IsForced
    {
        get
        {
            ForceUpdate info = Singleton<NetworkManager>.Instance.forceUpdate;
            return info != null && info.force == 1;
        }
    }

    public void ShowPopup()
    {
        // Ignored while the open or close tween runs; Close and the buttons use the same guard, so
        // no action overlaps a tween.
        if (isTween)
        {
            return;
        }

        // a required update is shown in the title scene, which has no popup blocker
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        }

        ForceUpdate info = Singleton<NetworkManager>.Instance.forceUpdate;
        if (info != null)
        {
            // Server text replaces the prefab text only when it is non-empty.
            if (txtTitle != null && !string.IsNullOrEmpty(info.title))
            {
                txtTitle.text = info.title;
            }
            if (txtMessage != null && !string.IsNullOrEmpty(info.message))
            {
                txtMessage.text = info.message;
            }
        }

        if (goLaterButton != null)
        {
            // A forced update hides the Later button, and OnLaterButton refuses as well, so the
            // popup cannot be dismissed.
            goLaterButton.SetActive(!IsForced);
        }

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_FORCEUPDATE;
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

        // The blocker is lifted only in the lobby, and only when POPUP_DEFINE records no other
        // open popup.
        if (POPUP_DEFINE.IsEmpty() && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Update button: opens the store page.
    /// </summary>
    public void OnUpdateButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        ForceUpdate info = Singleton<NetworkManager>.Instance.forceUpdate;
        if (info != null && !string.IsNullOrEmpty(info.link))
        {
            Application.OpenURL(info.link);
        }

        // For a forced update the popup stays open after the store opens, so it is still shown on
        // return.
        if (!IsForced)
        {
            Close();
        }
    }

    /// <summary>
    /// Later button: no more update popup in this session.
    /// </summary>
    public void OnLaterButton()
    {
        if (isTween || IsForced)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        GameGlobalData.updateUserCanceled = true;
        Close();
    }
}
