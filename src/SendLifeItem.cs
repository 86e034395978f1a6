/*
 * One selectable friend row in a send-life list. SetItem stores the friend's id, name, toggle
 * state and callback, and queues the profile picture download. OnClick forwards the toggle state
 * unless a network call is running, and OnPressSendButton sends a life request to this one friend.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendLifeItem : MonoBehaviour {

	public Text TextName;
	public RawImage ImageProfile;
	public Toggle toggleCheck;
	public GameObject ButtonObj;

	[HideInInspector] 
	public string userID;
	private System.Action<string, bool> eventToogle;

	int messageType;

	public void SetItem(FB_Friends_Data fbFriensData, System.Action<string, bool> onValueChanged, bool defaultToggleValue, int type)
	{
		messageType = type;
		// Types 0 and 1 both hide the single-send button; any other type leaves it as the prefab
		// set it.
		if(type == 0)
		{
			ButtonObj.SetActive(false);
		}else if(type == 1)
		{
			ButtonObj.SetActive(false);
		}

		TextName.text = fbFriensData.name;
		userID = fbFriensData.id;
		eventToogle = onValueChanged;
		toggleCheck.isOn = defaultToggleValue;
		Singleton<FacebookManager>.Instance.ReserveDownloadProfileImage(userID, fbFriensData.picture.data.url, ImageProfile);
	}

	public void OnClick()
	{
		if (Singleton<NetworkManager>.Instance.isNetWorking)
		{
			return;
		}

		if (eventToogle != null)
		{
			eventToogle(userID, toggleCheck.isOn);
		}
	}

	public void OnPressSendButton()
	{
		string[] ids = new string[1];
		ids [0] = userID;
		Singleton<FacebookManager>.Instance.CallAPI_AppRequest(ids, 
			Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Life_Send_Api_Script"), 
			Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Send_Api_Script"), 
			GameConstant.FB_SENDTYPE_SEND_LIFE);
	}
}
