/*
 * Shows a popup where the player picks Facebook friends and sends them a life request. ShowPopup
 * resets all state and plays the open tween. It then shows either the friend list or a permission
 * panel, depending on Permission_User_Friends, and requests the friends. LoadInviteFriensList
 * fills invitableFriends and a per-id check map, shuffles the list, and gives at most 20 item
 * objects to the dynamic scroll rect, which calls GetReplaceObject to rebind recycled items by
 * index. OnPressButtonInvite sends up to 50 checked ids, and CallBackAppRequest removes them, then
 * either rebuilds the list or closes.
 */
using Dorteria.UnityEngine.UI.Ext;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

//######################################################################################
public class InGameAskLifePopup : PopupSingleton<InGameAskLifePopup>, IEventDynamicScrollRect
{
    public GameObject Switch;

    public GameObject Main;

    /// <summary>
    /// Set from the start of the open or close tween until its completion callback; Show, Close,
    /// select-all and invite all return early while it is set.
    /// </summary>
    bool isTween;

    /// <summary>
    /// Shuffled friend list; a position in it is the row index the scroll rect passes to
    /// GetReplaceObject.
    /// </summary>
    private List<FB_Friends_Data> invitableFriends = new List<FB_Friends_Data>();

    /// <summary>
    /// Ids sent in the last request, kept so CallBackAppRequest can remove exactly those friends.
    /// </summary>
    private List<string> invitableFriendsUID = new List<string>();

    /// <summary>
    /// Check state per friend id, kept for every friend because only up to 20 item objects exist;
    /// recycled items read their state back from here.
    /// </summary>
    private Dictionary<string, bool> toggleInvitableFriends = new Dictionary<string, bool>();

    public GameObject PrefabItemsInviteFriends;

    public DynamicScrollRectVertical dynamicScrollRect;

    public Button buttonInvite;

    public Toggle toggleCheckAll;

    public float ItemHeightSize;

    public float ItemHeightSpacing;

    /// <summary>
    /// True only once a list has been built; toggle scans and select-all do nothing before that or
    /// while CallBackAppRequest rebuilds.
    /// </summary>
    bool isReadyFriendList;

    public List<GameObject> listObj = new List<GameObject>();

    public RectTransform contents;

    [Header("FB Permission")]
    public GameObject goPermisson;

    public Animator ButtonAni;

    //******************************************************************
    protected InGameAskLifePopup()
    {
    }

    //******************************************************************
    void InitPopup()
    {

    }

    //****************************************************************** ShowPopup
    public void ShowPopup()
    {
        if (isTween == true)
            return;

        POPUP_DEFINE.POPUP_STATE = 15;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);


        InitPopup();

        isTween = true;

        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);

        // Scrolls to the top and clears anything left from an earlier showing; every friend starts
        // checked and invite starts enabled.
        contents.anchoredPosition = new Vector2(0, 0);

        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
        toggleCheckAll.isOn = true;
        buttonInvite.interactable = true;
        ButtonAni.enabled = true;

        isReadyFriendList = false;

        // Without the friends permission only the permission panel is shown and no friends are
        // requested; OnClickPermissionOK handles that path.
        UpdateUIByFriendsPermission();

        if (Singleton<FacebookManager>.Instance.Permission_User_Friends)
        {
            Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadInviteFriensList);
        }
    }

    //****************************************************************** UpdateUIByFriendsPermission
    void UpdateUIByFriendsPermission()
    {
        // Shows the list, the select-all toggle and the invite button only with permission, and
        // shows goPermisson only without it.
        dynamicScrollRect.gameObject.SetActive(Singleton<FacebookManager>.Instance.Permission_User_Friends);
        toggleCheckAll.gameObject.SetActive(Singleton<FacebookManager>.Instance.Permission_User_Friends);
        buttonInvite.gameObject.SetActive(Singleton<FacebookManager>.Instance.Permission_User_Friends);
        goPermisson.SetActive(!Singleton<FacebookManager>.Instance.Permission_User_Friends);
    }

    //******************************************************************
    public void TweenComp()
    {
        isTween = false;
    }

    //****************************************************************** Close
    public void Close()
    {
        if (isTween == true)
            return;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        isTween = true;
        // Cleanup runs in TweenCompClose after the close tween ends, so input stays blocked by
        // isTween until then.
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    //****************************************************************** TweenCompClose
    public void TweenCompClose()
    {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();

        POPUP_DEFINE.POPUP_STATE = 0;

        isTween = false;
        Switch.SetActive(false);

        // The shared blocker is hidden only when POPUP_DEFINE reports no other popup pending.
        if (POPUP_DEFINE.IsEmpty() == true)
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
    }

    //******************************************************************
    private void OnDisable()
    {
        // Same clearing as on close, so a deactivated popup keeps no item objects or friend data.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
    }


    //****************************************************************** 초대 가능한 친구 리스트
    private void LoadInviteFriensList(FB_Friends friendsList)
    {
        // Clears before the null checks, so a null or empty response leaves an empty list with
        // isReadyFriendList still false.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();

        if (friendsList == null)
            return;
        if (friendsList.data == null)
            return;
        if (friendsList.data.Length == 0)
            return;

        // Unity's overloaded equality is true here if this component was destroyed while the
        // friends request was pending.
        if (this == null)
            return;

        for (int i = 0; i < friendsList.data.Length; i++)
        {
            invitableFriends.Add(friendsList.data[i]);
            // invitableFriends was just cleared, so index i is the friend added on the line above;
            // Dictionary.Add throws on a duplicate id. Each friend starts with the select-all
            // toggle's state.
            toggleInvitableFriends.Add(invitableFriends[i].id, toggleCheckAll.isOn);
        }

        // Shuffling after filling the map is fine because the map is keyed by id, not by position.
        GameUtils.Shuffle(invitableFriends);

        for (int i = 0; i < invitableFriends.Count; i++)
        {
            // Caps item objects at 20 while the scroll rect is told the full count; for example,
            // 35 friends give 20 objects recycled over 35 rows.
            if (i >= 20)
            {
                break;
            }

            GameObject obj = Instantiate(PrefabItemsInviteFriends);
            obj.transform.SetParent(dynamicScrollRect.content.transform, false);
            // An item whose id is missing from the map stays parented but is not passed to the
            // scroll rect.
            if (toggleInvitableFriends.ContainsKey(invitableFriends[i].id))
            {
                obj.GetComponent<InviteListItem>().SetItem(invitableFriends[i], new Action<string, bool>(OnToggleChanged), toggleInvitableFriends[invitableFriends[i].id], 1);
                listObj.Add(obj);
            }
        }

        // Passes the pooled objects, the full friend count, and the item height and spacing.
        dynamicScrollRect.Init(this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize, false);
        isReadyFriendList = true;
    }

    //****************************************************************** GetReplaceObject
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        // Called by the scroll rect when a recycled object moves to a new row; rebinds it to the
        // friend at that index with the stored check state.
        InviteListItem item = replaceObj.GetComponent<InviteListItem>();
        item.SetItem(invitableFriends[index], new Action<string, bool>(OnToggleChanged), toggleInvitableFriends[invitableFriends[index].id], 1);

        // Writes the stored state onto the item's own toggle again, keyed by the id the item now
        // holds.
        if (toggleInvitableFriends.ContainsKey(item.userID))
            item.toggleCheck.isOn = toggleInvitableFriends[item.userID];

        return replaceObj;
    }


    //****************************************************************** OnToggleChanged
    public void OnToggleChanged(string userID, bool toggle)
    {
        // Unknown ids leave the map alone, but the UI logic below still runs.
        if (toggleInvitableFriends.ContainsKey(userID))
            toggleInvitableFriends[userID] = toggle;

        //  체크해 제
        if (toggle == false)
        {
            // Unchecking any friend turns select-all off; the scan below checks the toggles of the
            // existing item objects, including inactive ones.
            toggleCheckAll.isOn = false;

            if (isReadyFriendList)
            {
                bool falseExist = false;
                foreach (Toggle tog in dynamicScrollRect.GetComponentsInChildren<Toggle>(true))
                {
                    if (tog.isOn == true)
                        falseExist = true;
                }
                if (falseExist == false)
                {
                    // When no item toggle is on, invite is disabled and its animation stopped.
                    buttonInvite.interactable = false;
                    ButtonAni.enabled = false;
                }
            }
        }

        if (toggle == true)
        {
            // Checking any friend re-enables invite; select-all is turned on again only if every
            // item toggle is on.
            buttonInvite.interactable = true;
            ButtonAni.enabled = true;

            if (isReadyFriendList)
            {
                bool trueExist = false;
                foreach (Toggle tog in dynamicScrollRect.GetComponentsInChildren<Toggle>(true))
                {
                    if (tog.isOn == false)
                        trueExist = true;
                }

                if (trueExist == false)
                {
                    toggleCheckAll.isOn = true;
                }
            }
        }
    }

    //****************************************************************** OnToggleSelectAll
    public void OnToggleSelectAll()
    {
        //  연출 중에는 바로 Return
        if (isTween == true)
            return;

        if (isReadyFriendList)
        {
            // Keys are copied first so the dictionary can be written inside the loop without
            // breaking its enumeration.
            List<string> allToggleKeys = new List<string>(toggleInvitableFriends.Keys);
            foreach (string each in allToggleKeys)
            {
                toggleInvitableFriends[each] = toggleCheckAll.isOn;
            }

            // Pushes the new state onto every item object toggle under the scroll rect.
            foreach (Toggle tog in dynamicScrollRect.GetComponentsInChildren<Toggle>(true))
            {
                tog.isOn = toggleCheckAll.isOn;
            }

            buttonInvite.interactable = toggleCheckAll.isOn;
            ButtonAni.enabled = toggleCheckAll.isOn;
        }
    }

    //****************************************************************** OnPressButtonInvite
    public void OnPressButtonInvite()
    {
        // Ignored while tweening or while a network request is running.
        if (isTween == true || Singleton<NetworkManager>.Instance.isNetWorking == true)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        // When offline, closes this popup and queues popup 4 instead of sending.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(4);
            return;
        }

        //  초대리스트 초기화
        invitableFriendsUID.Clear();

        //Toggle 값 목록 가져오기
        foreach (string userID in toggleInvitableFriends.Keys)
        {
            // Collects checked ids in dictionary order up to 50; for example, with 60 checked the
            // first 50 are sent and the other 10 stay checked for a later send.
            if (toggleInvitableFriends[userID] == true)
            {
                if (invitableFriendsUID.Count < 50)
                    invitableFriendsUID.Add(userID);
                else
                    break;
            }
        }

        // Nothing checked means no request is made.
        if (invitableFriendsUID.Count == 0)
            return;

        string[] uidArr = new string[invitableFriendsUID.Count];
        for (int i = 0; i < invitableFriendsUID.Count; i++)
        {
            uidArr[i] = invitableFriendsUID[i];
        }

        // Title and message come from locale keys; CallBackAppRequest runs when the request
        // completes.
        Singleton<FacebookManager>.Instance.CallAPI_AppRequest(
            uidArr,
            Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Reques_Api_Script"),
            Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Reques_Api_Script"),
            GameConstant.FB_SENDTYPE_REQUEST_LIFE,
            CallBackAppRequest);
    }

    //******************************************************************
    void CallBackAppRequest(bool bResult)
    {
        {
            // Cleared so toggle handlers skip their scans while the list is rebuilt.
            isReadyFriendList = false;

            //  초대 성공 목록 제거
            int resultIdx = 0;
            // For each sent id, removes the first matching friend and its map entry; for example,
            // 30 friends with 12 sent leave 18.
            while (invitableFriendsUID.Count > resultIdx)
            {
                for (int i = 0; i < invitableFriends.Count; i++)
                {
                    if (invitableFriendsUID[resultIdx] == invitableFriends[i].id)
                    {
                        invitableFriends.RemoveAt(i);
                        toggleInvitableFriends.Remove(invitableFriendsUID[resultIdx]);
                        break;
                    }
                }
                resultIdx++;
            }

            //  초대 가능한 친구가 0명이면 그냥 창닫기
            if (invitableFriends.Count <= 0)
            {
                // Closes when no friends are left to invite.
                Close();
                return;
            }

            //  아니면 다시 리스트 그림
            dynamicScrollRect.RemoveAllListObjects();
            listObj.Clear();

            for (int i = 0; i < invitableFriends.Count; i++)
            {
                if (i >= 20)
                    break;

                {
                    GameObject obj = Instantiate(PrefabItemsInviteFriends);
                    // Unity's null check on the new instance.
                    if (obj)
                    {
                        obj.transform.SetParent(dynamicScrollRect.content.transform, false);
                        if (toggleInvitableFriends.ContainsKey(invitableFriends[i].id))
                        {
                            obj.GetComponent<InviteListItem>().SetItem(invitableFriends[i], new Action<string, bool>(OnToggleChanged), toggleInvitableFriends[invitableFriends[i].id], 1);
                            listObj.Add(obj);
                        }
                    }
                }
            }

            // Reinitialises the scroll rect with the reduced count.
            dynamicScrollRect.Init(this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize, false);
            isReadyFriendList = true;
        }
    }

    //****************************************************************** OnClickPermissionOK 권한 확인 Call Back
    public void OnClickPermissionOK()
    {
        string LogSituaition;
        // Labels the login by scene: the lobby or anywhere else.
        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            LogSituaition = "AskLife_InGame";
        else
            LogSituaition = "AskLife_Lobby";

        // Only when the permission is granted are the UI refreshed and the friends loaded; a
        // refusal leaves the permission panel in place.
        Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions(LogSituaition).Subscribe((bool earned) =>
        {
            if (earned == true)
            {
                UpdateUIByFriendsPermission();
                Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadInviteFriensList);
            }
        });
    }
}
