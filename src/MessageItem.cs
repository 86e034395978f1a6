/*
 * Drives one entry in the message box: it shows a send or respond layout and the sender's picture,
 * and handles the entry's two buttons. SetItem stores the message, chooses messageType from
 * message_type and message_form, and loads the picture from the NetworkManager cache or by a fetch
 * that SetPhoto completes. The message button either sends a life through
 * FacebookManager.CallAPI_AppRequest or accepts one, then reports to the server with
 * GetLifeByMessageForNetwork. CallBackMessage then hands this item to MessagePopup or
 * InGameMessagePopup, depending on the current scene. bPressed makes each button act at most once
 * until SetItem runs again. Without a connection, a press closes the popup and records popup ids
 * in POPUP_DEFINE instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageItem : MonoBehaviour
{
    [Header("MESSAGE_BASIC")]
    public GameObject MessageItemBasic;
    public Text BasicTitle;
    public Text BasicDescription;
    public RawImage ImageProfile;
    /// <summary>
    /// 0 selects the send layout and 1 the respond layout. It is assigned only for message_type 1
    /// with message_form 1 or 2, and is otherwise left as it was, starting at the int default of 0.
    /// </summary>
    int messageType;
    public GameObject BasicBtnReceive;
    public GameObject BasicBtnClose;

    public GameObject BasicSendArrow;
    public GameObject BasicReceiveArrow;

    /// <summary>
    /// Kept for SetPhoto (fb_uid) and for the server call (mid) made after a button press.
    /// </summary>
    public MessageInfo_Json message;

    [Header("STRING_ID")]
    [SerializeField] string strID_LifeReceive;
    [SerializeField] string strID_LifeRequest;

    /// <summary>
    /// Set by the first press of either button, and cleared only in SetItem.
    /// </summary>
    bool bPressed = false;
    public void SetItem(MessageInfo_Json msg)
    {
        // Cleared here so that an item filled again with a new message accepts presses again.
        bPressed = false;

        ImageProfile.texture = Singleton<ImageManager>.Instance.textureDefaultPic;
        
        message = msg;
        // Form 1 maps to messageType 1, which shows the receive arrow and the LifeReceive text.
        // Form 2 maps to 0, which shows the send arrow and the LifeRequest text.
        if (msg.message_type == 1)
        {
            MessageItemBasic.SetActive(true);

            if(msg.message_form == 1)
            {
                messageType = 1;
            }

            if (msg.message_form == 2)
            {
                messageType = 0;
            }
        }
        else if (msg.message_type == 2)
        {
            // Types 2 and 3 only activate the basic object and leave messageType unchanged.
            MessageItemBasic.SetActive(true);
        }
        else if (msg.message_type == 3)
        {
            MessageItemBasic.SetActive(true);
        }
        if (messageType == 0)
        {
            BasicTitle.text = msg.fname;
            Singleton<LocaleManager>.Instance.SetString(BasicDescription, strID_LifeRequest); // SEND
            BasicBtnReceive.SetActive(true);
            BasicSendArrow.SetActive(true);
            BasicReceiveArrow.SetActive(false);

        }
        else if (messageType == 1)
        {
            BasicTitle.text = msg.fname;
            Singleton<LocaleManager>.Instance.SetString(BasicDescription, strID_LifeReceive); // RESPOND
            BasicBtnReceive.SetActive(true);
            BasicSendArrow.SetActive(false);
            BasicReceiveArrow.SetActive(true);
        }

        // Same cache-or-fetch pattern as the ranking rows. With a null uid, the defaultPortrait
        // sprite's texture is used when one exists; otherwise the default picture set above stays.
        if (msg.fb_uid != null)
        {
            if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(msg.fb_uid))
            {
                ImageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[msg.fb_uid];
            }

            else
                Singleton<NetworkManager>.Instance.GetImage(msg.fb_uid, SetPhoto);
        }
        else
        {
            if (Singleton<ImageManager>.Instance.defaultPortrait != null)
                ImageProfile.texture = Singleton<ImageManager>.Instance.defaultPortrait.texture;
        }
    }

    /// <summary>
    /// Reads message.fb_uid when the callback runs, so the cache key is the uid of whatever message
    /// the item holds at that moment.
    /// </summary>
    void SetPhoto(Texture2D texture)
    {
        ImageProfile.texture = texture;
        if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(message.fb_uid))
        {
            Singleton<NetworkManager>.Instance.userPictureDictionary.Add(message.fb_uid, texture);
        }
    }

    public void OnPressMessageButton()
    {
        // Once set, bPressed also blocks the close button, so only one of the two buttons acts per
        // SetItem.
        if (bPressed) return;
        else
            bPressed = true;

        // The offline path closes the popup for the current scene, then adds the message popup id
        // and the connection alert id, in that order. It returns with bPressed still true.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                PopupSingleton<MessagePopup>.Instance.Close();
                POPUP_DEFINE.Add((int)POPUP.MESSAGEPOPUP);
                POPUP_DEFINE.Add((int)POPUP.ALERTCONNECTIONPOPUP);
            }
            else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                PopupSingleton<InGameMessagePopup>.Instance.Close();
                POPUP_DEFINE.Add((int)POPUP.MESSAGEPOPUP);
                POPUP_DEFINE.Add((int)POPUP.ALERTCONNECTIONPOPUP);
            }
            return;
        }
        // The app request API takes an array of recipients, and here it holds only this message's
        // sender.
        string[] FBID = new string[1] { message.fb_uid };

        if (messageType == 0)
        {
            // Sending: the server call waits for CallBackFacebook, which makes it whether or not
            // the request succeeded.
            Singleton<FacebookManager>.Instance.CallAPI_AppRequest(FBID,
                Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Send_Api_Script"),
                Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Send_Api_Script"),
                GameConstant.FB_SENDTYPE_SEND_LIFE, CallBackFacebook);
        }
        else if (messageType == 1)
        {
            // Accepting a life is refused when life is already 5 or more, or when isFreeLife
            // equals 1. For example, life 5 shows the alert, while life 4 adds a life below.
            if(Singleton<LifeManager>.Instance.life >= 5 || Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    PopupSingleton<MessagePopup>.Instance.ShowAlertMessage();
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    PopupSingleton<InGameMessagePopup>.Instance.ShowAlertMessage();
                }
                return;
            }
                

            // The life is added locally before the reply request and the server call. The reply
            // request has no callback, so the server call follows it immediately.
            Singleton<LifeManager>.Instance.AddLife1();

            Singleton<FacebookManager>.Instance.CallAPI_AppRequest(FBID,
                Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Respond_Api_Script"),
                Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Respond_Api_Script"),
                GameConstant.FB_SENDTYPE_SEND_LIFE);
            Singleton<NetworkManager>.Instance.GetLifeByMessageForNetwork(message.mid, CallBackMessage);
        }
    }

    /// <summary>
    /// bResult is ignored, and the message is reported to the server in both cases.
    /// </summary>
    void CallBackFacebook(bool bResult)
    {
        Singleton<NetworkManager>.Instance.GetLifeByMessageForNetwork(message.mid, CallBackMessage);
    }

    /// <summary>
    /// In a scene other than the lobby or in-game scene, nothing is handed back.
    /// </summary>
    void CallBackMessage()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            PopupSingleton<MessagePopup>.Instance.Callback(this);
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            PopupSingleton<InGameMessagePopup>.Instance.Callback(this);
        }
    }

    /// <summary>
    /// Dismisses the message with the same press guard and offline handling as the message button.
    /// Online, it hands the item back to the popup without any network call.
    /// </summary>
    public void OnPressCloseButton()
    {
        if (bPressed) return;
        else
            bPressed = true;

        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                PopupSingleton<MessagePopup>.Instance.Close();
                POPUP_DEFINE.Add((int)POPUP.MESSAGEPOPUP);
                POPUP_DEFINE.Add((int)POPUP.ALERTCONNECTIONPOPUP);
            }
            else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                PopupSingleton<InGameMessagePopup>.Instance.Close();
                POPUP_DEFINE.Add((int)POPUP.MESSAGEPOPUP);
                POPUP_DEFINE.Add((int)POPUP.ALERTCONNECTIONPOPUP);
            }
            return;
        }

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            PopupSingleton<MessagePopup>.Instance.Callback(this);
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            PopupSingleton<InGameMessagePopup>.Instance.Callback(this);
        }
    }
}
