/*
 * Shows the lobby message box and fills it with messages that NetworkManager downloads, and it
 * also hosts a privacy-policy notice and a share button. ShowPopup opens the tween and branches on
 * login state: guests get a login prompt, users without the friends permission get a permission
 * panel, and the rest fetch the list through GetMessageFromServer, which then calls
 * LoadMessageList. Only up to 20 row objects are created. The DynamicScrollRectVertical recycles
 * them and calls GetReplaceObject with an index into messageList. The shared isTween flag blocks
 * reopening or closing while a show or close tween is still running.
 */
using System;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using PathologicalGames;
using UnityEngine.UI;
using UniRx;

public class MessagePopup : PopupSingleton<MessagePopup>, IEventDynamicScrollRect {
    protected MessagePopup () {
    }

    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Set when a show or close tween starts and cleared in TweenComp or TweenCompClose. While it
    /// is set, ShowPopup and Close return at once.
    /// </summary>
    private bool isTween = false;

    public GameObject PrefabItemsMessages;

    public DynamicScrollRectVertical dynamicScrollRect;

    public float ItemHeightSize = 200;
    public float ItemHeightSpacing = 30;

    public GameObject NoMessageText;

    public GameObject GuestLoginObject;

    [Header("FB Permission")]
    public GameObject goPermission;

    [SerializeField]
    private UIShareButton shareButtonScript;

    /// <summary>
    /// Holds the row objects that currently sit in the scroll content, at most 20. Callback
    /// searches it to find the row of a removed message.
    /// </summary>
    public List<GameObject> listObj = new List<GameObject> ();

    [Header("GDPR")]
    [SerializeField]
    private GameObject goTopGDPRNotice;
    [SerializeField]
    private Button btnReadMore;
    [SerializeField]
    private GameObject goGDPRInfo;
    [SerializeField]
    private Button btnPolicyLink;
    [SerializeField]
    private Button btnGDPRClose;
    /// <summary>
    /// Holds the GDPR button subscriptions from the last InitGDPR, so that the next open can
    /// dispose of them before it subscribes again.
    /// </summary>
    private List<IDisposable> listGDPRDisposable = new List<IDisposable>();

    [Header("TEST")]
    [SerializeField]
    private GameObject goTestRoot;
    [SerializeField]
    private Button btnDelete;
    [SerializeField]
    private Text txtStatus;

    void InitPopup() {
        InitGDPR();
    }

    void Awake () {
        // NativeShare reports back through OnAfterSharingAction, which closes the popup after a
        // successful share.
        shareButtonScript.SetAfterSharingAction (OnAfterSharingAction);
    }
   
    void LoadMessageList () {
        // Old rows are removed first so that reopening or refreshing does not stack duplicates in
        // the content.
        dynamicScrollRect.RemoveAllListObjects ();
        listObj.Clear ();

        // Builds at most 20 rows whatever the message count. For 35 messages it creates 20 rows,
        // and the scroll rect is given the full 35 so it can reuse those rows for the rest.
        for (int i = 0; i < Mathf.Min (20, Singleton<NetworkManager>.Instance.messageList.Count); i++) {
            GameObject obj = Instantiate (PrefabItemsMessages) as GameObject;
            obj.transform.SetParent (dynamicScrollRect.content.transform, false);
            obj.GetComponent<MessageItem> ().SetItem (Singleton<NetworkManager>.Instance.messageList [i]);
            listObj.Add (obj);
        }

        dynamicScrollRect.Init (this, 0, listObj, 0, Singleton<NetworkManager>.Instance.messageList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0, 0, ItemHeightSize);
    }

    /// <summary>
    /// Called by the scroll rect when a recycled row comes into view. It rebinds that row to
    /// messageList[index] and returns the same object, so no new instance is made.
    /// </summary>
    public GameObject GetReplaceObject (GameObject replaceObj, int index) {
        MessageItem item = replaceObj.GetComponent<MessageItem> ();
        item.SetItem (Singleton<NetworkManager>.Instance.messageList [index]);
        return replaceObj;
    }

    public void ShowPopup () {
        if (isTween) {
            return;
        }

        // The lobby popup blocker goes up before the tween, and TweenCompClose takes it down only
        // when POPUP_DEFINE reports no other popups.
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = (int)PopupName.Lobby;
        InitPopup();
        
        isTween = true;
        Switch.SetActive (true);
        GetComponent<PopupTween> ().ShowPopup (TweenComp);

        NoMessageText.SetActive (false);

        // Guests get their message list and rows cleared, and the login prompt is shown. Logged-in
        // users either fetch messages or are asked for the friends permission first.
        if (!Singleton<FacebookManager> .Instance.isFBLogin) {
            ClearAllMessageObjects ();
            GuestLoginObject.SetActive(true);
            goPermission.SetActive (false);

            Singleton<FacebookManager> .Instance.SendAppEventFBLOGIN ("Message_Box", (int)LOGIN_TYPE.LOGIN_TYPE_OPEN_POPUP);

            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-3. Message Box Popup Opened_Not loged in");
        } else {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-4. Message Box Popup Opened_Aleady loged in");
            GuestLoginObject.SetActive(false);
            if (Singleton<FacebookManager> .Instance.Permission_User_Friends) {
                // Sets the global isShowMesaage flag before the fetch. This branch is the only
                // place in this class that sets it.
                GameGlobalData.isShowMesaage = true;
                GetMessageFromServer ();
            } else {
                goPermission.SetActive (true);
            }
    	}
    }

    void ClearAllMessageObjects () {
        // Empties the shared NetworkManager.messageList itself, not only the rows shown here.
        Singleton<NetworkManager>.Instance.messageList.Clear();

        dynamicScrollRect.RemoveAllListObjects();

        listObj.Clear();
    }

    /// <summary>
    /// Passed to PopupTween.ShowPopup, so it runs when the open animation finishes.
    /// </summary>
    public void TweenComp () {
        isTween = false;
    }

    public void Close () {
        if (isTween) {
            return;
        }

        isTween = true;
        GetComponent<PopupTween> ().ClosePopup (TweenCompClose);
    }

    /// <summary>
    /// Runs after the close tween. It hides the popup root and resets POPUP_STATE to NONE.
    /// </summary>
    public void TweenCompClose () {
        isTween = false;
        Switch.SetActive (false);

        POPUP_DEFINE.POPUP_STATE = (int) PopupName.NONE;
        if(POPUP_DEFINE.IsEmpty())
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Called by a MessageItem after it has been handled. Its row slides 1000 units to the left
    /// over 0.5 seconds, and only then is the message removed and the list rebuilt.
    /// </summary>
    public void Callback (MessageItem msg) {
        listObj.Find (
            delegate (GameObject Item) {
                return Item.GetComponent<MessageItem> () == msg;
            }
        ).transform.DOLocalMoveX (-1000f, 0.5f).OnComplete (
            () => {
                Singleton<NetworkManager>.Instance.messageList.Remove (msg.message);

                dynamicScrollRect.RemoveAllListObjects ();

                listObj.Clear ();

                // When the last message is gone the popup closes rather than showing an empty
                // list. The return skips the rebuild.
                if (Singleton<NetworkManager>.Instance.messageList.Count <= 0) {
                    Close ();
                    return;
                }

                // Rebuilds the rows the same way LoadMessageList does, again capped at 20.
                for (int i = 0; i < Mathf.Min (20, Singleton<NetworkManager>.Instance.messageList.Count); i++) {
                    GameObject obj = Instantiate(PrefabItemsMessages) as GameObject;
                    obj.transform.SetParent(dynamicScrollRect.content.transform, false);
                    obj.GetComponent<MessageItem>().SetItem(Singleton<NetworkManager>.Instance.messageList[i]);
                    listObj.Add(obj);
                }

                dynamicScrollRect.Init(this, 0, listObj, 0, Singleton<NetworkManager>.Instance.messageList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0, 0, ItemHeightSize);
            }
        );
    }

    /// <summary>
    /// Closes this popup and then adds Lobby and then AlertMessage to POPUP_DEFINE, in that order.
    /// </summary>
    public void ShowAlertMessage () {
        Close ();
        POPUP_DEFINE.Add ((int) PopupName.Lobby);
        POPUP_DEFINE.Add((int) PopupName.AlertMessage);
    }

    public void FBLoginButton () {
        AudioManager.PlayEffect (SoundCommon.BUTTON_CLICK, false);

        // When there is no network, the popup closes and Lobby and Message are added to
        // POPUP_DEFINE instead of trying a login.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Close ();
            POPUP_DEFINE.Add ((int) PopupName.Lobby);
            POPUP_DEFINE.Add ((int) PopupName.Message);
        } else {
            Singleton<FacebookManager> .Instance.SendAppEventFBLOGIN ("Message_Box", (int)LOGIN_TYPE.LOGIN_TYPE_FB_LOGIN_CONTINUE_BUTTON);
            Singleton<FacebookManager> .Instance.CallFBLogin (null);
        }
    }

    /// <summary>
    /// Shows the loading animation while GetMessageList runs. The callback hides it, sets the
    /// no-message text from the count, and builds the rows.
    /// </summary>
    void GetMessageFromServer () {
        goPermission.SetActive (false);
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, false);
        Singleton<NetworkManager>.Instance.GetMessageList(this.gameObject, (caller) => {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

            if (Singleton<NetworkManager>.Instance.messageList.Count > 0) {
                NoMessageText.SetActive (false);
            } else {
                NoMessageText.SetActive (true);
            }
            LoadMessageList ();
        });
    }

    /// <summary>
    /// Fetches messages only when the permission request emits true. A false result leaves the
    /// permission panel as it is.
    /// </summary>
    public void OnPermissionOkClick() {
        Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions("MessagePopup")
            .Subscribe(earned => {
                if (earned)
                    GetMessageFromServer();
            });
    }

    private void InitGDPR()
    {
        // The test panel, with its delete button and status text, is shown only in dev builds.
        goTestRoot.SetActive(Singleton<Version_TP>.Instance.isDevVersion);
        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            TEST_UpdateStatus();
            btnDelete.OnClickAsObservable().Subscribe( _ => {
                TEST_RemoveAcceptedPPKey();
                TEST_UpdateStatus();
            });
        }

        // Once acceptance has been saved, both notice panels stay hidden and no button handlers
        // are attached.
        if (Singleton<Lobby>.Instance.IsAcceptedGDPR())
        {
            SetActiveGDPRTopNotice(false);
            SetActiveGDPRInfo(false);
            return;
        }

        SetActiveGDPRTopNotice(true);
        SetActiveGDPRInfo(false);

        // Disposes of the handlers from a previous open. Without this, each reopen would add one
        // more handler to every button.
        foreach (IDisposable disposable in listGDPRDisposable)
            disposable.Dispose();
        listGDPRDisposable.Clear();

        // read more
        listGDPRDisposable.Add(btnReadMore.OnClickAsObservable().First()
            .Subscribe(_ => {
                // Because of First(), this runs on the first click only. It swaps the top notice
                // for the info panel, saves acceptance, and uploads the ACCEPTED status only when
                // the network is reachable.
                SetActiveGDPRTopNotice(false);
                SetActiveGDPRInfo(true);

                Singleton<Lobby>.Instance.SaveAceptedPP();
                TEST_UpdateStatus();

                if(Application.internetReachability != NetworkReachability.NotReachable)
                    Singleton<NetworkManager>.Instance.UploadGDPRStatus(Dorteria.GDPR.GDPR_STATUS.ACCEPTED);

                Singleton<FacebookManager>.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_OPEN);
            }));

        // open PP url
        listGDPRDisposable.Add(btnPolicyLink.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // This subscription has no First(), so every click opens the policy URL and sends
                // an event.
                Application.OpenURL(GameConstant.urlPolicy);
                Singleton<FacebookManager>.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_URL_LINK);
            }));

        // close
        listGDPRDisposable.Add(btnGDPRClose.OnClickAsObservable().First()
            .Subscribe(_ => {
                // Also limited to one click by First(). It hides the info panel, and acceptance
                // has already been saved by the read-more handler.
                Singleton<FacebookManager>.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_CLOSE);
                SetActiveGDPRInfo(false);
            }));
    }

    public void SetActiveGDPRTopNotice(bool bActive)
    {
        goTopGDPRNotice.SetActive(bActive);
    }

    public void SetActiveGDPRInfo(bool bActive)
    {
        goGDPRInfo.SetActive(bActive);
    }

    #region GDPR TEST
    private void TEST_RemoveAcceptedPPKey()
    {
        // Deleting this PlayerPrefs key lets IsAcceptedGDPR report not accepted again, so the
        // notice can be tested.
        PlayerPrefs.DeleteKey(CoppaGDPRChecker.SavePPKey);
    }

    private void TEST_UpdateStatus()
    {
        txtStatus.text = (!Singleton<Lobby>.Instance.IsAcceptedGDPR()) ? "Not Accept" : "Accepted";
    }
    #endregion

    private void OnAfterSharingAction(NativeShare.SharingResult result)
    {

        // Logs whatever result the native share dialog returned.
        Debug.LogFormat("호출 결과 : {0}", result);

        // Only ResultDone and ResultAdded close the popup. Any other result leaves it open.
        if(result == NativeShare.SharingResult.ResultDone || result == NativeShare.SharingResult.ResultAdded)
        {
            Close();
        }
    }

    /// <summary>
    /// Event names sent through SendAppEventPolicyUpdate for the open, link and close actions of
    /// the policy notice.
    /// </summary>
    private static readonly string APPEVT_POPUP_OPEN      = "Privacy Policy Update Popup Opened";
    private static readonly string APPEVT_POPUP_URL_LINK  = "Privacy Policy Update Popup URL Clicked";
    private static readonly string APPEVT_POPUP_CLOSE     = "Privacy Policy Update Popup URL Closed";
}
