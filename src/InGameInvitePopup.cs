/*
 * Lists Facebook friends who can be invited, lets the player tick them, and sends an app request
 * to the ticked ones. ShowPopup clears earlier list state. If the user-friends permission is held,
 * it requests invitable friends with LoadInviteFriensList as the callback; otherwise it shows a
 * permission panel whose OK handlers log in with that permission and then make the same request.
 * LoadInviteFriensList fills invitableFriends and the toggleInvitableFriends map, builds a small
 * pool of rows and hands them to the dynamic scroll rect, which calls GetReplaceObject to bind a
 * row to an index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Dorteria.UnityEngine.UI.Ext;
using UniRx;

public class InGameInvitePopup : PopupSingleton<InGameInvitePopup>, IEventDynamicScrollRect
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween = false;

    public GameObject PrefabItemsInviteFriends;
    public DynamicScrollRectVertical dynamicScrollRect;
    public Button buttonInvite;
    public Toggle toggleCheckAll;
    public float ItemHeightSize;
    public float ItemHeightSpacing;
    /// <summary>
    /// False from each ShowPopup until LoadInviteFriensList has built the rows. While false, toggle
    /// changes still update the map but skip scanning row toggles, and select-all does nothing.
    /// </summary>
    private bool isReadyFriendList = false;

    public RectTransform contents;

    [Header("FB Permission")]
    public GameObject goPermisson;

    /// <summary>
    /// Holds friends in the order left by GameUtils.Shuffle; row indexes in GetReplaceObject refer
    /// to this order.
    /// </summary>
    private List<FB_Friends_Data> invitableFriends = new List<FB_Friends_Data>();
    private List<string> invitableFriendsUID = new List<string>();
    /// <summary>
    /// Ticked state per friend id for every loaded friend. Only pooled rows exist as Toggle
    /// components, so this map is what OnPressButtonInvite reads.
    /// </summary>
    private Dictionary<string, bool> toggleInvitableFriends = new Dictionary<string, bool>();
    /// <summary>
    /// Rows created by LoadInviteFriensList, at most 20, passed to dynamicScrollRect.Init.
    /// </summary>
    public List<GameObject> listObj = new List<GameObject>();

    protected InGameInvitePopup()
    {

    }

    private void InitPopup()
    {
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }
        // Scrolls back to the top and drops rows and selections from any earlier showing, so a
        // reopened popup starts with everything ticked.
        contents.anchoredPosition = new Vector2(0f, 0f);
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        toggleCheckAll.isOn = true;
        buttonInvite.interactable = true;
        // The blocker is picked by the current scene, and TweenCompClose makes the same choice
        // when lowering it.
        if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Lobby.Instance.PopupBlocker.SetActive(true);
        }
        else
        {
            GameManager.Instance.popUpBlocker.SetActive(true);
        }

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = 5;

        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
        // Reset after the tween starts; the friend request is asynchronous, and only its callback
        // sets this back to true.
        isReadyFriendList = false;

        if (FacebookManager.Instance.Permission_User_Friends)
        {
            dynamicScrollRect.gameObject.SetActive(true);
            goPermisson.SetActive(false);
            toggleCheckAll.gameObject.SetActive(true);
            buttonInvite.gameObject.SetActive(true);
            FacebookManager.Instance.CallAPI_invitable_friends(LoadInviteFriensList);
        }
        else
        {
            dynamicScrollRect.gameObject.SetActive(false);
            goPermisson.SetActive(true);
            toggleCheckAll.gameObject.SetActive(false);
            buttonInvite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Permission ok 버튼 클릭 했을때
    /// </summary>
    public void OnClickPermissionOK()
    {
        string inviteLocation = GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE ? "InviteButton_Lobby" : "InviteButton_InGame";
        FacebookManager.Instance.FBLogInWithFriendsPermissions(inviteLocation)
             .Subscribe(earned => {
                 // On a successful login, the list view replaces the permission panel and the
                 // friend request is made, as ShowPopup does when permission is already held. A
                 // false result leaves the panel up.
                 if (earned == true)
                 {
                     dynamicScrollRect.gameObject.SetActive(true);
                     goPermisson.SetActive(false);
                     toggleCheckAll.gameObject.SetActive(true);
                     buttonInvite.gameObject.SetActive(true);
                     FacebookManager.Instance.CallAPI_invitable_friends(LoadInviteFriensList);
                 }
             });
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
        // Hides any loading animation still shown for the friend or invite request before the
        // close tween starts.
        NetworkManager.Instance.ShowLoadingAnimation(false);
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        // List data is dropped only after the close tween, so rows stay visible while the popup
        // animates out.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;     
        if(POPUP_DEFINE.IsEmpty())
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Lobby.Instance.PopupBlocker.SetActive(false);
            }
            else
            {
                GameManager.Instance.popUpBlocker.SetActive(false);
            }
        }   
    }

    void OnDisable()
    {
        // Clears the same data when the object is disabled by some other route than Close.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
    }

    private void LoadInviteFriensList(FB_Friends friendsList)
    {
        // Clearing first means a null, data-less or empty response leaves an empty list and
        // isReadyFriendList stays false.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();

        if (friendsList == null)
        {
            return;
        }
        if (friendsList.data == null)
        {
            return;
        }
        if (friendsList.data.Length == 0)
        {
            return;
        }
        // The callback can arrive after the popup object was destroyed; Unity's overloaded
        // equality reports a destroyed object as null, which stops row building.
        if (this == null)
        {
            return;
        }
        for (int i = 0; i < friendsList.data.Length; i++)
        {
            invitableFriends.Add(friendsList.data[i]);
            // Each id starts with the select-all toggle's current state. Dictionary.Add throws
            // ArgumentException if the response repeats an id.
            toggleInvitableFriends.Add(invitableFriends[i].id, toggleCheckAll.isOn);
        }

        GameUtils.Shuffle(invitableFriends);

        // At most 20 rows are created: for example, 35 friends give 20 rows, while Init below is
        // given the full count of 35.
        for (int i = 0; i < Mathf.Min(20, invitableFriends.Count) ; i++)
        {
            GameObject temp;
            temp = Instantiate(PrefabItemsInviteFriends) as GameObject;
            temp.transform.SetParent(dynamicScrollRect.content.transform, false);

            if(!toggleInvitableFriends.ContainsKey(invitableFriends[i].id))
                continue;

            temp.GetComponent<InviteListItem>().SetItem(invitableFriends[i], OnToggleChanged, toggleInvitableFriends[invitableFriends[i].id]);
            listObj.Add(temp);
        }

        // Hands over the pooled rows, the full friend count and the inspector-set item height and
        // spacing.
        dynamicScrollRect.Init(this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize, false);

        isReadyFriendList = true;
    }

    /// <summary>
    /// Binds a pooled row to the friend at index in the shuffled list, passing the stored tick for
    /// that id. The tick is then reapplied by the userID the row reports, so selections follow
    /// friends rather than rows.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        var temp = replaceObj.GetComponent<InviteListItem>();
        temp.SetItem(invitableFriends[index], OnToggleChanged, toggleInvitableFriends[invitableFriends[index].id]);
        if (toggleInvitableFriends.ContainsKey(temp.userID))
        {
            temp.toggleCheck.isOn = toggleInvitableFriends[temp.userID];
        }

        return replaceObj;
    }

    /// <summary>
    /// Row callback from SetItem. The map is updated first; the scans below look only at Toggle
    /// components under the scroll rect, inactive ones included, not at the whole map.
    /// </summary>
    public void OnToggleChanged(string userID, bool toggle)
    {
        if (toggleInvitableFriends.ContainsKey(userID))
        {
            toggleInvitableFriends[userID] = toggle;
        }

        if (!toggle)
        {
            // Any untick clears select-all at once; the invite button is disabled only if no row
            // toggle remains on.
            toggleCheckAll.isOn = false;
            if (isReadyFriendList)
            {
                bool isInvitableFriend = false;
                Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach (Toggle t in toggles)
                {
                    if (t.isOn)
                    {
                        isInvitableFriend = true;
                    }
                }
                if (!isInvitableFriend)
                {
                    buttonInvite.interactable = false;
                }
            }
        }

        if (toggle)
        {
            // Any tick re-enables invite; select-all turns back on only when every row toggle is
            // on.
            buttonInvite.interactable = true;
            if (isReadyFriendList)
            {
                bool isSelectedAll = true;
                Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach (Toggle t in toggles)
                {
                    if (!t.isOn)
                    {
                        isSelectedAll = false;
                    }
                }
                if (isSelectedAll)
                {
                    toggleCheckAll.isOn = true;
                }
            }
        }
    }

    public void OnToggleSelectAll()
    {
        // Ignored while a tween or network call runs, and before the list is ready.
        if (isTween || NetworkManager.Instance.isNetWorking)
        {
            return;
        }
        if (isReadyFriendList)
        {
            // Keys are copied first, because assigning through the indexer while enumerating Keys
            // would invalidate the enumerator.
            List<string> tKeytemp = new List<string>(toggleInvitableFriends.Keys);

            foreach (var tKey in tKeytemp)
            {
                toggleInvitableFriends[tKey] = toggleCheckAll.isOn;
            }

            Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
            foreach (Toggle t in toggles)
            {
                t.isOn = toggleCheckAll.isOn;
            }
            // Unticking all leaves nothing to send, so the button follows the select-all state.
            buttonInvite.interactable = toggleCheckAll.isOn;
        }
    }

    public void OnPressButtonInvite()
    {
        if (isTween || NetworkManager.Instance.isNetWorking)
        {
            return;
        }
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        //check count.
        invitableFriendsUID.Clear();
        // Collects up to 50 ticked ids in the map's enumeration order; for example, with 70
        // ticked, only the first 50 enumerated are sent.
        foreach (string key in toggleInvitableFriends.Keys)
        {
            if (toggleInvitableFriends[key])
            {
                if (invitableFriendsUID.Count < 50)     //max 50
                    invitableFriendsUID.Add(key);
                else
                    break;
            }
        } 
        // With nothing ticked, no request is made and the popup stays open.
        if (invitableFriendsUID.Count == 0)
        {
            return;
        }

        //Invitation !!
        string[] users2invite = new string[invitableFriendsUID.Count];

        for (int i = 0; i < invitableFriendsUID.Count; i++)
            users2invite[i] = invitableFriendsUID[i];

        // The request uses localized title and description strings and the invite send type; its
        // callback closes the popup whatever the result.
        FacebookManager.Instance.CallAPI_AppRequest(users2invite, LocaleManager.Instance.GetStr("Popup_Title_Message_Box_Invite_Friends_Api_Script"),
                                                                        LocaleManager.Instance.GetStr("Popup_Description_Message_Box_Invite_Friends_Api_Script"), GameConstant.FB_SENDTYPE_INVITE, CallBackAppRequest);
    }

    private void CallBackAppRequest(bool bResult)
    {
        Close();
    }

    /// <summary>
    /// Picks the same location strings as OnClickPermissionOK, with the scene test written the
    /// other way round, and then follows the same login flow.
    /// </summary>
    public void OnPermissionOkClick()
    {
        string inviteLocation = GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE ? "InviteButton_InGame" : "InviteButton_Lobby";
        FacebookManager.Instance.FBLogInWithFriendsPermissions(inviteLocation)
             .Subscribe(earned =>
             {
                 if (earned == true)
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
