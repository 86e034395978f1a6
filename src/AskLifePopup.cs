/*
 * Lets the player pick Facebook friends and send them a life request. ShowPopup resets the list
 * state and, if the friends permission is held, fetches friends into LoadInviteFriensList;
 * otherwise a permission panel is shown, and OnClickPermissionOK asks for the permission.
 * Selection lives in toggleInvitableFriends, keyed by friend id, apart from the at most 20 row
 * objects, which the dynamic scroll rect recycles through GetReplaceObject for any index.
 * OnPressButtonInvite sends up to 50 selected ids, and CallBackAppRequest drops them from the list
 * and rebuilds the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UniRx;
using Dorteria.UnityEngine.UI.Ext;

public class AskLifePopup : PopupSingleton<AskLifePopup>, IEventDynamicScrollRect
{
    private const int POPUP_STATE_ASKLIFE = 15;
    private const int POPUP_STATE_INTERNET = 4;

    protected AskLifePopup() { }
    
    public GameObject Switch;
    public GameObject Main;
    bool isTween = false;

    public GameObject PrefabItemsInviteFriends;
    public DynamicScrollRectVertical dynamicScrollRect;
    public Button buttonInvite;
    public Toggle toggleCheckAll;
    public float ItemHeightSize, ItemHeightSpacing;

    bool isReadyFriendList = false;

    public RectTransform contents;

    [Header("FB Permission")]
    public GameObject goPermisson;
    public Animator ButtonAni;

    /// <summary>
    /// invitableFriends gives the row order for the scroll rect, invitableFriendsUID holds the ids
    /// of the last request, and toggleInvitableFriends holds each friend's checked state by id.
    /// </summary>
    List<FB_Friends_Data> invitableFriends = new List<FB_Friends_Data>();
    List<string> invitableFriendsUID = new List<string>();
    Dictionary<string, bool> toggleInvitableFriends = new Dictionary<string, bool>();

    public List<GameObject> listObj = new List<GameObject>();

    void InitPopup()
    {

    }

    public void ShowPopup()
    {
        if (isTween)
            return;

        POPUP_DEFINE.POPUP_STATE = POPUP_STATE_ASKLIFE;
        Lobby.Instance.PopupBlocker.SetActive(true);

        InitPopup();
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);   

        // Everything is reset after the open tween starts: the list is marked not ready, scrolled
        // to the top and emptied, and select-all and the invite button are turned back on.
        isReadyFriendList = false;
        contents.anchoredPosition = new Vector2(0, 0);
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        toggleCheckAll.isOn = true;
        buttonInvite.interactable = true;
        ButtonAni.enabled = true;

        UpdateUIByFriendsPermission();

        // Without the permission no request is made, and the list stays empty until
        // OnClickPermissionOK succeeds.
        if (Singleton<FacebookManager>.Instance.Permission_User_Friends)
        {
            Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadInviteFriensList);
        }
    }

    private void UpdateUIByFriendsPermission()
    {
        dynamicScrollRect.gameObject.SetActive(Singleton<FacebookManager>.Instance.Permission_User_Friends);
        toggleCheckAll.gameObject.SetActive(Singleton<FacebookManager>.Instance.Permission_User_Friends);
        buttonInvite.gameObject.SetActive(Singleton<FacebookManager>.Instance.Permission_User_Friends);
        goPermisson.SetActive(!Singleton<FacebookManager>.Instance.Permission_User_Friends);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;
        // Hides the loading animation in case an invite request is still waiting.
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);   
    }

    public void TweenCompClose()
    {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_DEFAULT;

        isTween = false;
        Switch.SetActive(false);
        if (POPUP_DEFINE.IsEmpty())
            Lobby.Instance.PopupBlocker.SetActive(false);

    }

    /// <summary>
    /// Clears the same data as the close path, so a disabled popup keeps no rows or friend data.
    /// </summary>
    private void OnDisable()
    {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
    }

    private void LoadInviteFriensList(FB_Friends friendsList)
    {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();

        // The lists are cleared before these checks, so a missing or empty response leaves an
        // empty list with isReadyFriendList still false. this == null uses Unity's check for a
        // destroyed component.
        if (friendsList == null)
            return;
        if (friendsList.data == null)
            return;
        if (friendsList.data.Length == 0)
            return;
        if (this == null)
            return;

        // Every friend starts with the current select-all value; a duplicate id makes
        // Dictionary.Add throw.
        for (int i = 0; i < friendsList.data.Length; ++i)
        {
            invitableFriends.Add(friendsList.data[i]);
            toggleInvitableFriends.Add(invitableFriends[i].id, toggleCheckAll.isOn);
        }

        // Shuffling after the dictionary is filled does not disturb selection, since states are
        // looked up by id.
        GameUtils.Shuffle(invitableFriends);
        // Only the first 20 rows are built. With 35 friends, 20 rows exist and Init is told the
        // count is 35, so scrolling reuses rows through GetReplaceObject.
        for (int i = 0; i < Mathf.Min(20, invitableFriends.Count); ++i)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(PrefabItemsInviteFriends);
            obj.transform.SetParent(dynamicScrollRect.content.transform, false);
            if (toggleInvitableFriends.ContainsKey(invitableFriends[i].id))
            {
                obj.GetComponent<InviteListItem>().SetItem(invitableFriends[i], OnToggleChanged, toggleInvitableFriends[invitableFriends[i].id]);
                listObj.Add(obj);
            }
            
        }

        dynamicScrollRect.Init(this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing);

        isReadyFriendList = true;
    }

    /// <summary>
    /// Called by the scroll rect when a row is reused for a new index. The row is refilled from
    /// invitableFriends[index], and its toggle is set from the stored state for that id.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        InviteListItem item = replaceObj.GetComponent<InviteListItem>();
        item.SetItem(invitableFriends[index], OnToggleChanged, toggleInvitableFriends[invitableFriends[index].id]);

        if (toggleInvitableFriends.ContainsKey(item.userID))
            item.toggleCheck.isOn = toggleInvitableFriends[item.userID];

        return replaceObj;
    }

    /// <summary>
    /// Writes the row's new state into the dictionary, then syncs select-all and the invite button
    /// against the row toggles under the scroll rect, inactive ones included. Before the list is
    /// ready, only the unconditional updates happen.
    /// </summary>
    public void OnToggleChanged(string userID, bool toggle)
    {
        if (toggleInvitableFriends.ContainsKey(userID))
            toggleInvitableFriends[userID] = toggle;

        if (toggle == false)
        {
            // Any unchecked row turns select-all off; the invite button is disabled only if no row
            // toggle is still on.
            toggleCheckAll.isOn = false;

            if(isReadyFriendList)
            {
                bool bEnableInvite = false;

                var views = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach (var view in views)
                {
                    if (view.isOn == true)
                    {
                        bEnableInvite = true;
                        break;
                    }
                }

                if (bEnableInvite == false)
                {
                    buttonInvite.interactable = false;
                    ButtonAni.enabled = false;
                }
            }
        }
        if (toggle == true)
        {
            // A checked row always re-enables invite; select-all turns on only if every row toggle
            // is on.
            buttonInvite.interactable = true;
            ButtonAni.enabled = true;

            if (isReadyFriendList)
            {
                bool bAllSelectedItem = true;

                var views = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach (var view in views)
                {
                    if (view.isOn == false)
                    {
                        bAllSelectedItem = false;
                        break;
                    }
                }

                if (bAllSelectedItem == true)
                {
                    toggleCheckAll.isOn = true;
                }
            }          
        }
    }

    /// <summary>
    /// Copies the select-all value to every stored state, including friends without a row, and to
    /// every row toggle. The keys are copied into a list first, so the dictionary is not written
    /// while its key collection is enumerated.
    /// </summary>
    public void OnToggleSelectAll()
    {
        if (isTween)
            return;

        if(isReadyFriendList)
        {
            var keys = new List<string>(toggleInvitableFriends.Keys);
            foreach (var key in keys)
            {
                toggleInvitableFriends[key] = toggleCheckAll.isOn;
            }

            var views = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
            foreach(var view in views)
            {
                view.isOn = toggleCheckAll.isOn;            }

            buttonInvite.interactable = toggleCheckAll.isOn;
            ButtonAni.enabled = toggleCheckAll.isOn;
        }
    }

    public void OnPressButtonInvite()
    {
        if (isTween)
            return;

        // Taps during a tween or an ongoing network call are ignored.
        if (Singleton<NetworkManager>.Instance.isNetWorking)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);


        // With no connection the popup closes and the internet state 4 is registered with
        // POPUP_DEFINE.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_STATE_INTERNET);
            return;
        }

        // Collects checked ids in dictionary order and stops at 50. With 70 checked, the first 50
        // are sent and the other 20 stay checked for a later invite.
        invitableFriendsUID.Clear();
        foreach (var key in toggleInvitableFriends.Keys)
        {
            if (toggleInvitableFriends[key] == true)
            {
                if (invitableFriendsUID.Count < 50)
                    invitableFriendsUID.Add(key);
                else
                    break;
            }
        }        

        // Nothing checked means no request is made.
        if(invitableFriendsUID.Count == 0)
        {
            return;
        }

        string[] sendFriends = new string[invitableFriendsUID.Count];
        for (int i = 0; i < invitableFriendsUID.Count; ++i)
            sendFriends[i] = invitableFriendsUID[i];

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<FacebookManager>.Instance.CallAPI_AppRequest(sendFriends, Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Reques_Api_Script"), Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Reques_Api_Script"), GameConstant.FB_SENDTYPE_REQUEST_LIFE, CallBackAppRequest);
    }

    /// <summary>
    /// The result flag is not examined: the sent ids are removed either way.
    /// </summary>
    private void CallBackAppRequest(bool bResult)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        isReadyFriendList = false;

        int removeIndex = 0;

        // Each sent id is searched for in invitableFriends and removed from both the list and the
        // dictionary; removeIndex moves on whether or not a match is found. Sending [a, c] against
        // [a, b, c] leaves [b].
        while (invitableFriendsUID.Count > removeIndex)
        {            
            bool removed = false;
            for (int i = 0; i < invitableFriends.Count; i++)
            {
                if (invitableFriendsUID[removeIndex] == invitableFriends[i].id)
                {
                    invitableFriends.RemoveAt(i);
                    toggleInvitableFriends.Remove(invitableFriendsUID[removeIndex]);
                    removeIndex++;
                    removed = true;
                    break;
                }
            }
            if (!removed)
                removeIndex++;
        }

        // If no friend is left, the popup closes instead of rebuilding.
        if (invitableFriends.Count <= 0)
        {
            Close();
            return;
        }

        // Rebuilds up to 20 rows as LoadInviteFriensList does, without reshuffling the remaining
        // friends.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();

        for (int i = 0; i < Mathf.Min(20, invitableFriends.Count); ++i)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(PrefabItemsInviteFriends);
            if(obj != null)
            {
                obj.transform.SetParent(dynamicScrollRect.content.transform, false);
                if (toggleInvitableFriends.ContainsKey(invitableFriends[i].id))
                {
                    obj.GetComponent<InviteListItem>().SetItem(invitableFriends[i], OnToggleChanged, toggleInvitableFriends[invitableFriends[i].id]);
                    listObj.Add(obj);
                }
            }            
        }

        dynamicScrollRect.Init(this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing);
        isReadyFriendList = true;
    }

    public void OnClickPermissionOK()
    {
        // info names the scene the request came from: AskLife_Lobby in the lobby, AskLife_InGame
        // in any other scene.
        string info = GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE ? "AskLife_Lobby" : "AskLife_InGame";

        Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions(info)
            .Subscribe(earned =>
            {
                // On a grant, the panel is swapped for the list and friends are fetched; a refusal
                // changes nothing.
                if(earned == true)
                {
                    UpdateUIByFriendsPermission();
                    Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadInviteFriensList);
                }
            });
    }
}
