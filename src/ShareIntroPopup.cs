using UnityEngine;

/// <summary>
/// Lobby popup introducing the share reward (state POPUP_SHAREINTRO): sharing from it, while the reward can
/// still be claimed, opens the share reward popup.
/// </summary>
public class ShareIntroPopup : PopupSingleton<ShareIntroPopup>
{
    public GameObject Switch;
    public GameObject Main;

    [SerializeField]
    private UIShareButton shareButtonScript;

    /// <summary>
    /// Show and Close are ignored while a tween runs. TweenComp and TweenCompClose clear the flag.
    /// </summary>
    private bool isTween = false;

    protected ShareIntroPopup()
    {
    }

    private void Awake()
    {
        if (shareButtonScript != null)
        {
            shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
        }
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-1. Share Intro Popup Opened");

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_SHAREINTRO;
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

        // The blocker stays on while other popups are still queued.
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }

    // UIShareButton reports Saved when the share went through and the reward can be claimed.
    private void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        // Saved closes this popup and queues the reward popup. Failed and ErrorAndroid only close
        // it. Any other result leaves it open.
        if (result == NativeShare.SharingResult.Saved)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_SHAREREWARD);
        }
        else if (result == NativeShare.SharingResult.Failed || result == NativeShare.SharingResult.ErrorAndroid)
        {
            Close();
        }
    }
}
