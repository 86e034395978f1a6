/*
 * Shows the player's Facebook game friends with checkboxes and sends a life request to the checked
 * ones. ShowPopup clears the previous state and, if the friends permission is granted, asks
 * FacebookManager for the friends list. LoadInviteFriensList stores the friends with a checked
 * flag per id, shuffles them, creates up to 20 item objects and hands them to a
 * DynamicScrollRectVertical; the scroll rect calls GetReplaceObject to rebind a reused item to
 * another index. Because item objects are reused, the checked state lives in
 * toggleInvitableFriends, keyed by friend id, rather than in the items. The invite button sends an
 * app request to up to 50 checked ids and closes the popup when the request calls back.
 */
using Dorteria.UnityEngine.UI.Ext;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class SendLifePopup : PopupSingleton<SendLifePopup>, IEventDynamicScrollRect
{
	protected SendLifePopup() { }
	
	public GameObject Switch;
	public GameObject Main;

	bool isTween = false;

	public GameObject PrefabItemsSendLife;

	/// <summary>
	/// invitableFriends holds the shuffled display order. toggleInvitableFriends maps each friend
	/// id to its checked flag and is the source the invite button reads.
	/// </summary>
	List<FB_Friends_Data> invitableFriends = new List<FB_Friends_Data>();
    List<string> invitableFriendsUID = new List<string>();
    Dictionary<string, bool> toggleInvitableFriends = new Dictionary<string, bool>();

	public DynamicScrollRectVertical dynamicScrollRect;
	public List<GameObject> listObj = new List<GameObject>();
	public UnityEngine.UI.Button buttonInvite;
	public UnityEngine.UI.Toggle toggleCheckAll;

	public float ItemHeightSize;
	public float ItemHeightSpacing;
	public RectTransform contents;
	/// <summary>
	/// False until the friends list is built. Before then, the toggle handlers skip their scans and
	/// select-all does nothing.
	/// </summary>
	private bool isReadyFriendList = false;

	[Header("FB Permission")]
	public GameObject goPermission;
	
	void InitPopup()
	{
	}

	/// <summary>
	/// Clears items and selections left from the last open and checks select-all before the list
	/// loads, so every friend starts checked.
	/// </summary>
	public void ShowPopup()
	{
		if(isTween)
		{
			return;
		}
		isTween = true;
		contents.anchoredPosition = new Vector2(0, 0);

		dynamicScrollRect.RemoveAllListObjects();
		listObj.Clear();
		invitableFriends.Clear();
		toggleInvitableFriends.Clear();

        toggleCheckAll.isOn = true;
        buttonInvite.interactable = true;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		InitPopup();
			
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUPSTATE_SEND_LIFE;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
		isReadyFriendList = false;
		// Without the friends permission, the list is not requested and only the permission panel
		// is shown.
		if (Singleton<FacebookManager>.Instance.Permission_User_Friends == true)
		{
			goPermission.SetActive(false);
            buttonInvite.gameObject.SetActive(true);
            toggleCheckAll.gameObject.SetActive(true);
            Singleton<FacebookManager>.Instance.CallAPI_game_friends((friendsList) => { LoadInviteFriensList(friendsList); });
		}
		else
        {
			goPermission.SetActive(true);
			buttonInvite.gameObject.SetActive(false);
            toggleCheckAll.gameObject.SetActive(false);
        }
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			Singleton<Lobby>.Instance.DecreseViewCount(GameConstant.POPUP_LIFE_SEND);
	}
	public void OnPermissionOkClick()
	{
		// Requests the friends permission through a login. On success it shows the list controls
		// and loads the friends; on refusal nothing changes.
		Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions("SendLifePopup")
		.Subscribe((earned) =>
		{
			if(earned)
			{
				goPermission.SetActive(false);
				buttonInvite.gameObject.SetActive(true);
				toggleCheckAll.gameObject.SetActive(true);
				Singleton<FacebookManager>.Instance.CallAPI_game_friends((friendsList) => { LoadInviteFriensList(friendsList); });
			}
		});
	}
	public void TweenComp()
	{
		isTween = false;
	}
	/// <summary>
	/// Hides any loading animation before the close tween; clearing happens in TweenCompClose.
	/// </summary>
	public void Close()
	{
		if(isTween)
		{
			return;
		}
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);

        isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);			
	}

	public void TweenCompClose()
	{
		dynamicScrollRect.RemoveAllListObjects();
		listObj.Clear();
		invitableFriends.Clear();
		toggleInvitableFriends.Clear();

		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUPSTATE_NONE;
		if(POPUP_DEFINE.IsEmpty())
		{
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the same state as TweenCompClose, so disabling the object mid-tween leaves no stale
	/// items.
	/// </summary>
	private void OnDisable()
	{
		dynamicScrollRect.RemoveAllListObjects();
		listObj.Clear();
		invitableFriends.Clear();
		toggleInvitableFriends.Clear();
	}

	void LoadInviteFriensList(FB_Friends friendsList)
	{
		if (friendsList == null)
			return;
		if (friendsList.data == null)
			return;
		if (friendsList.data.Length == 0)
			return;
		// Unity overloads ==, so a popup destroyed before the Facebook callback compares equal to
		// null and is skipped.
		if (this == null)
			return;

        for (int i = 0; i < friendsList.data.Length; ++i)
        {
            invitableFriends.Add(friendsList.data[i]);
            // Each id gets the current select-all state. Dictionary.Add throws if the same id
            // appears twice.
            toggleInvitableFriends.Add(invitableFriends[i].id, toggleCheckAll.isOn);
        }

        GameUtils.Shuffle(invitableFriends);

        // Creates at most 20 item objects. The scroll rect is set up with the full friend count
        // and reuses these objects for the other rows.
        for (int i = 0; i < Mathf.Min(20, invitableFriends.Count); ++i)
		{
            GameObject obj = Instantiate<GameObject>(PrefabItemsSendLife);
            obj.transform.SetParent(dynamicScrollRect.content.transform, false);

            if(toggleInvitableFriends.ContainsKey(invitableFriends[i].id) == false)
            {
                continue;
            }
            obj.GetComponent<SendLifeItem>().SetItem(invitableFriends[i], OnToggleChanged, toggleInvitableFriends[invitableFriends[i].id], 0);
            listObj.Add(obj);
        }
		dynamicScrollRect.Init(this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing, 1, 0, 0f, ItemHeightSize);

		isReadyFriendList = true;
	}

	/// <summary>
	/// Called by the scroll rect when a reused item moves to another row index. It binds the friend
	/// at that index and restores that friend's stored checked state, because the toggle on the
	/// reused object still shows the previous friend.
	/// </summary>
	public GameObject GetReplaceObject(GameObject replaceObj, int index)
	{
		SendLifeItem item = replaceObj.GetComponent<SendLifeItem>();
		item.SetItem(invitableFriends[index], OnToggleChanged, toggleInvitableFriends[invitableFriends[index].id], 0);

		if (toggleInvitableFriends.ContainsKey(item.userID))
		{
			item.toggleCheck.isOn = toggleInvitableFriends[item.userID];
		}

		return replaceObj;
	}

	/// <summary>
	/// Stores the friend's new state, then keeps the select-all toggle and invite button in step by
	/// scanning the toggles of the item objects under the scroll rect. Unchecking disables invite
	/// when no toggle is on; checking enables invite and turns on select-all when every toggle is
	/// on.
	/// </summary>
	public void OnToggleChanged(string userID, bool toggle)
	{
		if (toggleInvitableFriends.ContainsKey(userID))
		{
			toggleInvitableFriends[userID] = toggle;
		}

		if (toggle == false)
        {
            toggleCheckAll.isOn = false;

			if (isReadyFriendList == true)
			{
				bool needToInteract = false;
                var toggles = dynamicScrollRect.GetComponentsInChildren<UnityEngine.UI.Toggle>(true);
				for (int i = 0; i < toggles.Length; ++i)
                {
					if(toggles[i].isOn == true)
					{
						needToInteract = true;
						break;
					}
                }

				if(needToInteract == false)
				{
					buttonInvite.interactable = false;
				}
			}

        }

        if (toggle == true)
		{
			buttonInvite.interactable = true;

			if (isReadyFriendList == true)
			{
				bool needToToggleOn = true;
				var toggles = dynamicScrollRect.GetComponentsInChildren<UnityEngine.UI.Toggle>(true);

				for (int i = 0; i < toggles.Length; ++i)
				{
					if(toggles[i].isOn == false)
					{
						needToToggleOn = false;
						break;
					}
				}

				if(needToToggleOn == true)
				{
					toggleCheckAll.isOn = true;
				}
			}
		}
	}

	/// <summary>
	/// Copies the keys so the dictionary is not written to while its own key collection is being
	/// enumerated. Then it applies the select-all state to every friend and every item toggle.
	/// </summary>
	public void OnToggleSelectAll()
	{
		if (isTween || Singleton<NetworkManager>.Instance.isNetWorking)
        {
            return;
        }

		if (isReadyFriendList == true)
        {
			List<string> keys = new List<string>(toggleInvitableFriends.Keys);
            foreach (string userID in keys)
            {
                toggleInvitableFriends[userID] = toggleCheckAll.isOn;
            }

            var toggles = dynamicScrollRect.GetComponentsInChildren<UnityEngine.UI.Toggle>(true);
            for (int i = 0; i < toggles.Length; ++i)
            {
                toggles[i].isOn = toggleCheckAll.isOn;
            }

			buttonInvite.interactable = toggleCheckAll.isOn;
        }
	}

    /// <summary>
    /// Collects checked ids up to 50 and returns if there are none. Otherwise it sends one app
    /// request with a localized title and message, and the callback closes the popup whatever the
    /// result.
    /// </summary>
    public void OnPressButtonInvite()
	{
		if (isTween || Singleton<NetworkManager>.Instance.isNetWorking)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        invitableFriendsUID.Clear();
        foreach (string userID in toggleInvitableFriends.Keys)
        {
            if (toggleInvitableFriends[userID])
            {
                if (invitableFriendsUID.Count < 50)
                {
                    invitableFriendsUID.Add(userID);
                }
                else
                {
                    break;
                }
            }
        }

        if (invitableFriendsUID.Count == 0)
        {
            return;
        }

        string[] stockArray = new string[invitableFriendsUID.Count];
        for (int i = 0; i < invitableFriendsUID.Count; ++i)
        {
            stockArray[i] = invitableFriendsUID[i];
        }

        Singleton<FacebookManager>.Instance.CallAPI_AppRequest(stockArray, Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Life_Send_Api_Script"),
            Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Send_Api_Script"), GameConstant.FB_SENDTYPE_SEND_LIFE,
                (bResult) =>
                {
                    CallBackAppRequest(bResult);
                });
    }
    void CallBackAppRequest(bool bResult)
    {
		Close();
    }
}
