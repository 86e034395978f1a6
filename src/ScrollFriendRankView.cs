/*
 * Shows the friend ranking for one level in a DynamicScrollRect and drives the Facebook login or
 * invite button. SetLevel clears the old rows, sets the button by login state and requests the
 * list from LevelRnakingManager. onGetFriendListComplete builds a ListItemsFriendRank row for each
 * entry, and the scroll rect later calls GetReplaceObject to refill a row for another index.
 * OnClose drops the pending callback. OnPressLevelInfoButton either sends an invite or closes the
 * hosting level popup and queues follow-up popups through POPUP_DEFINE.
 */
using UnityEngine;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine.UI;

public class ScrollFriendRankView : MonoBehaviour, IEventDynamicScrollRect {

	public GameObject PrefabItemsFriendRanking;
	public GameObject FBButton;


	public DynamicScrollRect dynamicScrollRect;
	public float ItemSize;
	public float ItemSpacing;

	/// <summary>
	/// Entries of the last received list. This is null from SetLevel until the callback arrives,
	/// and GetReplaceObject indexes into it.
	/// </summary>
	List<GameRank_Json> listItem;

	public Text fbString;
	public GameObject loginImg;
	public GameObject InviteImg;
	public GameObject IconLoading;

	/// <summary>
	/// Popup ids shared with POPUP_DEFINE: they are compared against POPUP_STATE to learn which
	/// popup hosts this view and passed to Add to queue the next popups.
	/// </summary>
	private const int POPUP_COMMON = 0;
	private const int POPUP_LEVEL_INFO = 1;
	private const int POPUP_NETWORK_ERROR = 4;
	private const int POPUP_LEVEL_CLEAR = 20;
	private const int POPUP_LEVEL_FAIL = 21;
	private const int POPUP_CONNECT_FACEBOOK = 76;

	public void SetLevel(int level)
	{
		// Old rows and the old list are dropped first, so no rows from a previous level remain
		// while the new list loads.
		RemoveItemList();
		listItem = null;

		if (Singleton<FacebookManager>.Instance.isFBLogin)
		{
			Singleton<LocaleManager>.Instance.SetString(fbString, "Popup_Button_Invite_Friends");
			loginImg.SetActive(false);
			InviteImg.SetActive(true);
		}
		else
		{
			// When logged out, an app event is sent tagged by the hosting popup (level info, fail
			// or clear); any other popup state sends none.
			if(POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_INFO)
				Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Game_Start", 0);
			else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_FAIL)
				Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Game_Fail", 0);
			else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_CLEAR)
				Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Game_Success", 0);

			Singleton<LocaleManager>.Instance.SetString(fbString, "Popup_Button_FBLogin");
			loginImg.SetActive(true);
			InviteImg.SetActive(false);
		}
		IconLoading.SetActive(true);
		// The list arrives in onGetFriendListComplete; OnClose clears this callback so a closed
		// view is not filled.
		GameDataManager.LevelRnakingManager.SetFriendList(level,onGetFriendListComplete);
	}

	public void OnClose()
	{
		GameDataManager.LevelRnakingManager.ClearOnCompleteEvent();
	}
	
	void onGetFriendListComplete(List<GameRank_Json> friendList)
	{
		// A null list leaves the loading icon on and builds no rows.
		if (friendList == null)
		{
			return;
		}

		listItem = friendList;
		IconLoading.SetActive(false);
		List<GameObject> list = new List<GameObject>();

		// Each row shows its list position plus one as rank, so the third entry shows 3.
		for (int i = 0; i < listItem.Count; ++i)
		{
			GameObject item = Instantiate(PrefabItemsFriendRanking);
			item.transform.SetParent(dynamicScrollRect.content.transform, false);

			// Five hard-coded fb_uid values skip the user lookup: the id serves as both picture
			// key and name, and the row is never flagged as the player.
			if (listItem[i].fb_uid == "Oris" || listItem[i].fb_uid == "Pete" || listItem[i].fb_uid == "Gretel" 
			    || listItem[i].fb_uid == "Coco" || listItem[i].fb_uid == "Andrew")
			{
				item.GetComponent<ListItemsFriendRank>().SetItem(i + 1, listItem[i].fb_uid, listItem[i].fb_uid, listItem[i].nBestScore, listItem[i].star_point, false);
                list.Add(item);
			}
			else
			{
				// A known user gets fname and is flagged only when ca_uid matches the player. An
				// entry with no user info, or the player while logged out of Facebook, gets the
				// fixed default id and name with the player flag set.
				var user_Info = Singleton<NetworkManager>.Instance.GetUserInfoByFBUid(listItem[i].fb_uid);
			
				if (user_Info != null)
				{
					if (user_Info.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
					{
						if (!Singleton<FacebookManager>.Instance.isFBLogin)
						{
							item.GetComponent<ListItemsFriendRank>()
								.SetItem(i + 1, "Joyce", "You", listItem[i].nBestScore, listItem[i].star_point, true);
						}
						else
						{
							item.GetComponent<ListItemsFriendRank>()
								.SetItem(i + 1, listItem[i].fb_uid, user_Info.fname, listItem[i].nBestScore, listItem[i].star_point, true); 
						}
					}
					else
					{
						item.GetComponent<ListItemsFriendRank>()
							.SetItem(i + 1, listItem[i].fb_uid, user_Info.fname, listItem[i].nBestScore, listItem[i].star_point, false);
					}
				}
				else
				{
					item.GetComponent<ListItemsFriendRank>()
						.SetItem(i + 1, "Joyce", "You", listItem[i].nBestScore, listItem[i].star_point, true);
				}
				list.Add(item);				
			}
		}

		// The scroll rect gets the list size plus one as its total; GetReplaceObject returns null
		// for any index at or past listItem.Count.
		dynamicScrollRect.Init(this, 0, list, 0, listItem.Count + 1, ItemSize, ItemSpacing);

		// Invite button visibility follows invite_button_enable only while logged in; when logged
		// out it is left unchanged.
		if (Singleton<FacebookManager>.Instance.isFBLogin)
		{
			if(GameGlobalData.invite_button_enable == 0)
				FBButton.SetActive(false);
			else
				FBButton.SetActive(true);
		}
		
		dynamicScrollRect.content.anchoredPosition = new Vector2(40,55);
	}

	#region IEventDynamicScrollRect implementation
	/// <summary>
	/// Refills a recycled row using the same rules as onGetFriendListComplete, with the lookup
	/// branches collapsed into one condition.
	/// </summary>
	public GameObject GetReplaceObject(GameObject replaceObj, int index)
	{
		if (listItem.Count <= index)
			return null;

		string fb_uid = listItem[index].fb_uid;
		ListItemsFriendRank rankItem = replaceObj.GetComponent<ListItemsFriendRank>();
		if (fb_uid == "Oris" || fb_uid == "Pete" || fb_uid == "Gretel" || fb_uid == "Coco" || fb_uid == "Andrew")
		{
			rankItem.SetItem(index + 1, fb_uid, fb_uid, listItem[index].nBestScore, listItem[index].star_point, false);
			return replaceObj;
		}

		UserInfo_Jons user_Info = Singleton<NetworkManager>.Instance.GetUserInfoByFBUid(listItem[index].fb_uid);
		bool isMe = user_Info != null && user_Info.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		if (user_Info == null || (isMe && !Singleton<FacebookManager>.Instance.isFBLogin))
			rankItem.SetItem(index + 1, "Joyce", "You", listItem[index].nBestScore, listItem[index].star_point, true);
		else
			rankItem.SetItem(index + 1, fb_uid, user_Info.fname, listItem[index].nBestScore, listItem[index].star_point, isMe);

		return replaceObj;
	}
	#endregion

	public void RemoveItemList()
	{
		dynamicScrollRect.RemoveAllListObjects();
	}

	/// <summary>
	/// The result depends on the scene and on which popup hosts this view. Offline, it closes that
	/// popup and queues the popup's id and then the network-error id.
	/// </summary>
	public void OnPressLevelInfoButton()
	{
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupSingleton<LevelInfoPopup>.Instance.Close();
				POPUP_DEFINE.Add(POPUP_LEVEL_INFO);
				POPUP_DEFINE.Add(POPUP_NETWORK_ERROR);
			}
			else
			{
				// When logged in, this opens the invite request with localized title and
				// description. When logged out, it closes the level info popup and queues it
				// together with the Facebook connect popup.
				if (Singleton<FacebookManager>.Instance.isFBLogin)
				{
					Singleton<FacebookManager>.Instance.CallAPI_AppRequest(null,Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Invite_Friends_Api_Script"), 
						Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Invite_Friends_Api_Script"), 
						GameConstant.FB_SENDTYPE_INVITE);
				}
				else
				{
					POPUP_DEFINE.Add(POPUP_LEVEL_INFO);
					POPUP_DEFINE.Add(POPUP_CONNECT_FACEBOOK);
					PopupSingleton<LevelInfoPopup>.Instance.Close();
				}
			}
		}
  		else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// Only the three known host popups are handled here; any other POPUP_STATE does
				// nothing.
				if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_INFO)
				{
					PopupSingleton<LevelInfoPopup>.Instance.Close2();
					POPUP_DEFINE.Add(POPUP_LEVEL_INFO);
					POPUP_DEFINE.Add(POPUP_NETWORK_ERROR);
				}
				else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_FAIL)
				{
					PopupSingleton<LevelFailPopup>.Instance.Close1();
					POPUP_DEFINE.Add(POPUP_LEVEL_FAIL);
					POPUP_DEFINE.Add(POPUP_NETWORK_ERROR);
				}
				else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_CLEAR)
				{
					PopupSingleton<LevelClearPopup>.Instance.Close1();
					POPUP_DEFINE.Add(POPUP_LEVEL_CLEAR);
					POPUP_DEFINE.Add(POPUP_NETWORK_ERROR);
				}
			}
			else
			{
				if (Singleton<FacebookManager>.Instance.isFBLogin)
				{
					// All three host states send the same invite request; any other state sends
					// nothing.
					if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_INFO)
					{
						Singleton<FacebookManager>.Instance.CallAPI_AppRequest(null,Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Invite_Friends_Api_Script"), 
							Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Invite_Friends_Api_Script"), 
							GameConstant.FB_SENDTYPE_INVITE);
					}
					else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_FAIL)
					{
						Singleton<FacebookManager>.Instance.CallAPI_AppRequest(null,Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Invite_Friends_Api_Script"), 
							Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Invite_Friends_Api_Script"), 
							GameConstant.FB_SENDTYPE_INVITE);
					}
					else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_CLEAR)
					{
						Singleton<FacebookManager>.Instance.CallAPI_AppRequest(null,Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Invite_Friends_Api_Script"), 
							Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Invite_Friends_Api_Script"), 
							GameConstant.FB_SENDTYPE_INVITE);
					}
				}
				else
				{
					// POPUP_COMMON also matches when that popup's Switch object is active, so the
					// host is found by which popup is open; the checks run in the order info,
					// fail, clear.
					if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_INFO || (POPUP_DEFINE.POPUP_STATE == POPUP_COMMON && PopupSingleton<LevelInfoPopup>.Instance.Switch.activeSelf))
					{
						PopupSingleton<LevelInfoPopup>.Instance.Close2();
						POPUP_DEFINE.Add(POPUP_LEVEL_INFO);
						POPUP_DEFINE.Add(POPUP_CONNECT_FACEBOOK);

					}
					else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_FAIL || (POPUP_DEFINE.POPUP_STATE == POPUP_COMMON && PopupSingleton<LevelFailPopup>.Instance.Switch.activeSelf))
					{
						PopupSingleton<LevelFailPopup>.Instance.Close1();
						POPUP_DEFINE.Add(POPUP_LEVEL_FAIL);
						POPUP_DEFINE.Add(POPUP_CONNECT_FACEBOOK);
					}
					else if (POPUP_DEFINE.POPUP_STATE == POPUP_LEVEL_CLEAR || (POPUP_DEFINE.POPUP_STATE == POPUP_COMMON && PopupSingleton<LevelClearPopup>.Instance.Switch.activeSelf))
					{
						PopupSingleton<LevelClearPopup>.Instance.Close1();
						POPUP_DEFINE.Add(POPUP_LEVEL_CLEAR);
						POPUP_DEFINE.Add(POPUP_CONNECT_FACEBOOK);
					}
				}
			}
		}
	}
}
