/*
 * One friend row in an invite or request list. SetItem fills in the name and id, queues a profile
 * picture download, stores the caller's toggle callback and sets the default check state. Toggle
 * changes are reported back as (userID, isOn) pairs. For rows of type 0, the send button issues a
 * single-user life request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InviteListItem : MonoBehaviour
{
    [SerializeField] public Text TextName;

    [SerializeField] public RawImage ImageProfile;

    [SerializeField] public Toggle toggleCheck;

    [SerializeField] public GameObject InviteIcon;
    [SerializeField] public GameObject HeartIcon;
    [SerializeField] public GameObject ButtonObj;

    Action<string, bool> eventToogle = null;

    public string userID;

    int messageType = 0;
    public void SetItem(FB_Friends_Data fbFriensData,System.Action<string, bool> onValueChanged, bool defaultToggleValue, int type = 0)
    {
        // Type 0 hides the button, invite and heart icons, and type 1 shows only the heart; other
        // values leave them as they were.
        messageType = type;
        if (type == 0)
        {
            ButtonObj.SetActive(false);
            InviteIcon.SetActive(false);
            HeartIcon.SetActive(false);
        }
        else if (type == 1)
        {
            ButtonObj.SetActive(false);
            InviteIcon.SetActive(false);
            HeartIcon.SetActive(true);
        }


        TextName.text = fbFriensData.name;
        userID = fbFriensData.id;

        // Assigned before isOn is set, so if OnValueChanged is hooked to the toggle, a change
        // raised by the next line reaches this row's callback.
        eventToogle = onValueChanged;
        toggleCheck.isOn = defaultToggleValue;

        FacebookManager.Instance.ReserveDownloadProfileImage(userID, fbFriensData.picture.data.url, ImageProfile);
    }

    public void OnValueChanged(bool toggle)
    {
        // While a network call is in progress the callback is skipped, though the toggle itself
        // keeps its new state.
        if (NetworkManager.Instance.isNetWorking) return;

        if (eventToogle != null)
        {
            eventToogle(userID, toggle);
        }
    }

    public void OnPressSendButton()
    {
        if (messageType == 0)
        {
			// The request goes to this row's user alone, with a localized title and text and the
			// life-request send type.
			string[] uids = new string[1];
			uids[0] = userID;
			FacebookManager.Instance.CallAPI_AppRequest(uids, LocaleManager.Instance.GetStr("Popup_Title_Message_Box_Life_Reques_Api_Script"),
				LocaleManager.Instance.GetStr("Popup_Description_Message_Box_Life_Reques_Api_Script"), GameConstant.FB_SENDTYPE_REQUEST_LIFE);
        }
        else if (messageType == 1)
        {

        }
    }
}
