/*
 * Lists Facebook friends that can be invited, lets the player check them one by one or all at
 * once, and sends an app request to the checked ones. ShowPopup resets all list state and then
 * requests the friend list, or, without the friends permission, shows a permission panel whose OK
 * handler logs in with that permission and then requests the list. LoadInviteFriensList fills a
 * dictionary of check states keyed by friend id, creates at most 20 pooled rows and hands them to
 * the dynamic scroll rect, which rebinds rows through GetReplaceObject. Closing, disabling and
 * reopening all clear the same lists.
 */
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InvitePopup : PopupSingleton<InvitePopup>, Dorteria.UnityEngine.UI.Ext.IEventDynamicScrollRect
{
    public GameObject Switch;
    public GameObject Main;
    
    /// <summary>
    /// Set while a show or close tween runs; it blocks Show, Close, select-all and invite.
    /// </summary>
    bool isTween;

    public GameObject PrefabItemsInviteFriends;

    public Dorteria.UnityEngine.UI.Ext.DynamicScrollRectVertical dynamicScrollRect;

    public Button buttonInvite;
    public Toggle toggleCheckAll;

    public float ItemHeightSize;
    public float ItemHeightSpacing;

    public RectTransform contents;

    /// <summary>
    /// False until LoadInviteFriensList finishes; the row scans in OnToggleChanged and the bulk
    /// update in OnToggleSelectAll run only when it is true.
    /// </summary>
    bool isReadyFriendList;
    [Header("FB Permission")]
    public GameObject goPermisson;

    /// <summary>
    /// Friends in shuffled order; a scroll index points into this list.
    /// </summary>
    List<FB_Friends_Data> invitableFriends = new List<FB_Friends_Data>();
    List<string> invitableFriendsUID = new List<string>();
    /// <summary>
    /// Check state per friend id. The invite list is built from this, because only up to 20 rows
    /// exist at once.
    /// </summary>
    Dictionary<string, bool> toggleInvitableFriends = new Dictionary<string, bool>();
    /// <summary>
    /// Pooled row objects handed to the scroll rect by LoadInviteFriensList.
    /// </summary>
    public List<GameObject> listObj = new List<GameObject>();
    //---------------------------------------------------------------------------------------------------
	protected InvitePopup()
	{

	}

    // 팝업 초기화
    //---------------------------------------------------------------------------------------------------
    private void InitPopup()
    {
    }

    //---------------------------------------------------------------------------------------------------
    public void ShowPopup()
    {
        if(isTween)
        {
            return;
        }
        isTween = true;
        // Puts the content back at the top so the new list does not open scrolled.
        contents.anchoredPosition = new Vector2(0,0);
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        // Every friend starts checked, because LoadInviteFriensList copies the check-all value
        // into each entry.
        toggleCheckAll.isOn = true;
        buttonInvite.interactable = true;

        // The blocker is chosen by scene, in the same way TweenCompClose later hides it.
        if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);  
        }
        else
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(true); 
        }
        
        InitPopup();
        
        // 팝업 상태로 전환
        POPUP_DEFINE.POPUP_STATE = 5;

        // 팝업 스위치 켜기
        Switch.SetActive(true);
        
        // 팝업 트윈 끝난 다음에 isTween = false
        GetComponent<PopupTween>().ShowPopup(TweenComp); // 대리자 초기화
        

        
#region FB_Friends    
        // Reset before the request so that toggle changes during loading skip the row scans.
        isReadyFriendList = false;
        if (Singleton<FacebookManager>.Instance.Permission_User_Friends)
        {
            dynamicScrollRect.gameObject.SetActive(true);
            goPermisson.SetActive(false);
            toggleCheckAll.gameObject.SetActive(true);
            buttonInvite.gameObject.SetActive(true);
            // LoadInviteFriensList runs when the API answers, which can be after the popup has
            // closed.
            Singleton<FacebookManager>.Instance.CallAPI_invitable_friends(LoadInviteFriensList);
        }
        else
        {
            dynamicScrollRect.gameObject.SetActive(false);
            goPermisson.SetActive(true);
            toggleCheckAll.gameObject.SetActive(false);
            buttonInvite.gameObject.SetActive(false);
        }
#endregion

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            // In the lobby only, a counter kept for this popup is decreased.
            Lobby.Instance.DecreseViewCount(GameConstant.POPUP_INVITE_FRIENDS);
        }
    }
    /// <summary>
    /// Builds an analytics label ending in InGame or Lobby and asks for the friends permission. On
    /// success it swaps the permission panel for the list controls and requests the list; a refusal
    /// leaves the panel showing.
    /// </summary>
    public void OnClickPermissionOK()
    {
        string analyticsStrPart = "InviteButton_";
        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            analyticsStrPart += "InGame";
        else
            analyticsStrPart += "Lobby";
            
        FacebookManager.Instance.FBLogInWithFriendsPermissions(analyticsStrPart).Subscribe(earned => 
        {
            if (earned)
            {
                dynamicScrollRect.gameObject.SetActive(true);
                goPermisson.SetActive(false);
                toggleCheckAll.gameObject.SetActive(true);
                buttonInvite.gameObject.SetActive(true);
                FacebookManager.Instance.CallAPI_invitable_friends(LoadInviteFriensList);
            }
        });
    }
    //---------------------------------------------------------------------------------------------------
    public void TweenComp()
    {
        isTween = false;
    }

    //---------------------------------------------------------------------------------------------------
	public void Close()
	{
        if(isTween)
        {
            return;
        }

        // The network loading animation is turned off before the close tween starts.
        NetworkManager.Instance.ShowLoadingAnimation(false,false);
        
        // 팝업이 할 것들
        isTween = true;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}
    
    //---------------------------------------------------------------------------------------------------
    public void TweenCompClose()
    {
        // The lists are cleared only after the tween, so the rows stay visible while the popup
        // animates out.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        
        isTween = false;

        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = 0;

        // The blocker is hidden only when no other popup is waiting.
        if(POPUP_DEFINE.IsEmpty())
        {
            if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);  
            }
            else
            {
                Singleton<GameManager>.Instance.popUpBlocker.SetActive(false); 
            }
        }
    }
#region FB_Friends
    /// <summary>
    /// Clearing again on disable means a deactivated popup keeps no rows or check states from the
    /// last list.
    /// </summary>
    void OnDisable()
    {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
    }
    void LoadInviteFriensList(FB_Friends friendsList)
    {
        // Null or empty responses leave the list empty and isReadyFriendList false.
        if (friendsList == null)
            return;
        if (friendsList.data == null)
            return;
        if (friendsList.data.Length == 0)
            return;
        // Unity's overloaded == treats a destroyed component as null, so a response that arrives
        // after destruction is dropped.
        if (this == null)
            return;

        for (int i = 0; i < friendsList.data.Length; ++i)
        {
            invitableFriends.Add(friendsList.data[i]);
            // Each id is stored with the current check-all value. invitableFriends[i] matches
            // data[i] only because the list was cleared beforehand. A duplicate id makes
            // Dictionary.Add throw, which ends the load before any rows are built.
            toggleInvitableFriends.Add(invitableFriends[i].id, toggleCheckAll.isOn);
        }

        // The shuffle comes after the dictionary is filled, so check states follow ids, not
        // positions.
        GameUtils.Shuffle(invitableFriends);

        // At most 20 rows are created. For example, 35 friends give 20 rows while Init below is
        // told 35 items, and 8 friends give 8 rows.
        for (int i = 0; i < Mathf.Min(20, invitableFriends.Count); i++)
        {
            GameObject tempObj = Instantiate(PrefabItemsInviteFriends);
            tempObj.transform.SetParent(dynamicScrollRect.content.transform, false);
            if (toggleInvitableFriends.ContainsKey(invitableFriends[i].id))
            {
                tempObj.GetComponent<InviteListItem>().SetItem(invitableFriends[i], OnToggleChanged, toggleInvitableFriends[invitableFriends[i].id], 0);
                listObj.Add(tempObj);
            }
            
        }
        // Passes the pooled rows, the full friend count and the row height and spacing, with this
        // popup as the IEventDynamicScrollRect that rebinds rows.
        dynamicScrollRect.Init(this,
            0,
            listObj,
            0,
            invitableFriends.Count,
            ItemHeightSize,
            ItemHeightSpacing,
            1,
            0, 0,
            ItemHeightSize);

        isReadyFriendList = true;
    }
    /// <summary>
    /// Binds a recycled row to the friend at index and restores that friend's stored check state,
    /// so checks survive scrolling.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        InviteListItem listObj = replaceObj.GetComponent<InviteListItem>();
        listObj.SetItem(invitableFriends[index], OnToggleChanged, toggleInvitableFriends[invitableFriends[index].id]);

        if (toggleInvitableFriends.ContainsKey(listObj.userID))
        {
            listObj.toggleCheck.isOn = toggleInvitableFriends[listObj.userID];
        }
        return replaceObj;
    }

    /// <summary>
    /// Records the row's new state, then keeps check-all and the invite button in line with it.
    /// Unchecking turns check-all off and disables invite when no row toggle under the scroll rect
    /// is on. Checking enables invite and turns check-all on when every such toggle is on. The
    /// scans cover only the rows that exist, not the whole dictionary.
    /// </summary>
    public void OnToggleChanged(string userID, bool toggle)
    {
        if (toggleInvitableFriends.ContainsKey(userID))
        {
            toggleInvitableFriends[userID] = toggle;
        }

        if(toggle == false)
        {
            toggleCheckAll.isOn = false;
            if (isReadyFriendList)
            {
                bool flag = false;
                // The true argument includes inactive rows in the scan.
                Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach (var toggleCheck in toggles)
                {
                    if (toggleCheck.isOn)
                    {
                        flag = true;
                    }
                }
                if (flag == false)
                {
                    buttonInvite.interactable = false;
                }
            }
        }
        
        if(toggle == true)
        {
            buttonInvite.interactable = true;
            if (isReadyFriendList)
            {
                bool flag = false;
                Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach (var toggleCheck in toggles)
                {
                    if (toggleCheck.isOn == false)
                    {
                        flag = true;
                    }
                }
                if (flag == false)
                {
                    toggleCheckAll.isOn = true;
                }
            }
        }
        
    }
    /// <summary>
    /// Ignored during a tween or while a network call is running.
    /// </summary>
    public void OnToggleSelectAll()
    {
        if(isTween || NetworkManager.Instance.isNetWorking)
        {
            return;
        }
        
        if (isReadyFriendList)
        {
            // The keys are copied first, because writing through the indexer while enumerating
            // Keys invalidates the enumerator.
            List<string> keys = new List<string>(toggleInvitableFriends.Keys);
            foreach (var key in keys)
            {
                toggleInvitableFriends[key] = toggleCheckAll.isOn;
            }

            // Existing rows are set directly, because stored states are only applied to rows when
            // they are rebound.
            Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
            foreach (var toggle in toggles)
            {
                toggle.isOn = toggleCheckAll.isOn;
            }

            // Invite is enabled exactly when everyone has just been checked.
            buttonInvite.interactable = toggleCheckAll.isOn;
        }
    }

    public void OnPressButtonInvite()
    {
        if(isTween || NetworkManager.Instance.isNetWorking)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        invitableFriendsUID.Clear();
        foreach (var keys in toggleInvitableFriends.Keys)
        {
            if (toggleInvitableFriends[keys] == true )
            {
                // At most 50 ids are sent; for example, with 70 checked, the first 50 in the
                // dictionary's enumeration order go and the rest are skipped.
                if (invitableFriendsUID.Count < 50)
                {
                    invitableFriendsUID.Add(keys);
                }
                else
                {
                    break;
                }
            }
        }        
        
        // With nothing checked, no request is made and the popup stays open.
        if (invitableFriendsUID.Count == 0)
        {
            return;
        }
        
        string[] invitableFriendsUIDArr = new string[invitableFriendsUID.Count];
        for (int i = 0; i < invitableFriendsUID.Count; i++)
        {
            invitableFriendsUIDArr[i] = invitableFriendsUID[i];
        }

        // Sends the request with a localized title and message; CallBackAppRequest runs once it
        // finishes.
        Singleton<FacebookManager>.Instance.CallAPI_AppRequest(invitableFriendsUIDArr, LocaleManager.Instance.GetStr("Popup_Title_Message_Box_Invite_Friends_Api_Script"), LocaleManager.Instance.GetStr("Popup_Description_Message_Box_Invite_Friends_Api_Script"), GameConstant.FB_SENDTYPE_INVITE , CallBackAppRequest);

        #endregion
    }
    /// <summary>
    /// The popup closes whatever the result.
    /// </summary>
    void CallBackAppRequest(bool bResult)
    {
        Close();
    }

    /// <summary>
    /// Runs the same permission login and list request as OnClickPermissionOK.
    /// </summary>
    public void OnPermissionOkClick()
    {
        string analyticsStrPart = "InviteButton_";
        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            analyticsStrPart += "InGame";
        else
            analyticsStrPart += "Lobby";
            
        FacebookManager.Instance.FBLogInWithFriendsPermissions(analyticsStrPart).Subscribe(earned => 
        {
            if (earned)
            {
                dynamicScrollRect.gameObject.SetActive(true);
                goPermisson.SetActive(false);
                toggleCheckAll.gameObject.SetActive(true);
                buttonInvite.gameObject.SetActive(true);
                FacebookManager.Instance.CallAPI_invitable_friends(LoadInviteFriensList);
            }
        });
    }
}
