/*
 * Runs the game scene's message box over the shared NetworkManager.messageList. ShowPopup raises
 * the game's blocker, sets the popup state and tweens the box in. A player without a Facebook
 * login gets the guest login panel and an emptied list; anyone else gets the list fetched from the
 * server and built into rows. Answering a message slides its row out, drops the message from the
 * shared list, and then rebuilds the rows or closes the box once the list is empty. isTween makes
 * show and close calls that arrive during a tween do nothing.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine;

/// <summary>
/// The message box in the game scene (state POPUP_MESSAGE): the friends' life requests and gifts, in a recycling list.
/// The lobby has its own MessagePopup, which works on the lobby's blocker.
/// </summary>
public class InGameMessagePopup : PopupSingleton<InGameMessagePopup>, IEventDynamicScrollRect
{
    public GameObject Switch;
    public GameObject Main;

    public GameObject PrefabItemsMessages;
    public DynamicScrollRectVertical dynamicScrollRect;

    public float ItemHeightSize = 200;
    public float ItemHeightSpacing = 30;

    public GameObject NoMessageText;
    public GameObject GuestLoginObject;

    public List<GameObject> listObj = new List<GameObject>();

    /// <summary>
    /// True from ShowPopup or Close until the tween callback runs; while it is set, ShowPopup and
    /// Close return at once.
    /// </summary>
    private bool isTween = false;

    // list objects made for the first messages; the others reuse them while scrolling
    private const int LIST_OBJECT_COUNT = 20;

    protected InGameMessagePopup()
    {
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        GameManager.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_MESSAGE;

        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);

        NoMessageText.SetActive(false);

        // Clearing the shared list as well as the rows means no rows from an earlier fetch remain
        // under the guest login panel.
        if (!Singleton<FacebookManager>.Instance.isFBLogin)
        {
            ClearAllMessageObjects();
            GuestLoginObject.SetActive(true);
        }
        else
        {
            GuestLoginObject.SetActive(false);
            GetMessageFromServer();
        }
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

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;

        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// A message was answered: it slides out and the list is rebuilt without it (the box closes when empty).
    /// </summary>
    public void Callback(MessageItem msg)
    {
        // Looks for the row whose MessageItem is msg; if no row holds it, the message is removed
        // at once, without the slide.
        GameObject answered = listObj.Find(item => item != null && item.GetComponent<MessageItem>() == msg);
        if (answered == null)
        {
            RemoveMessage(msg);
            return;
        }

        // The row slides 1000 units left over 0.5 s, and the message is removed only when the
        // slide ends.
        answered.transform.DOLocalMoveX(-1000f, 0.5f).OnComplete(() => RemoveMessage(msg));
    }

    /// <summary>
    /// Accepting a life while the lives are full: the box closes and the alert is shown, then the box again.
    /// </summary>
    public void ShowAlertMessage()
    {
        // If a tween is still running, Close returns without closing, but both states are added to
        // POPUP_DEFINE anyway.
        Close();
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_MESSAGE);
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_FULLLIFE);
    }

    /// <summary>
    /// Scroll callback: binds a reused row to the message at index. An index outside the list
    /// returns null and leaves the row unchanged.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        List<MessageInfo_Json> messages = Singleton<NetworkManager>.Instance.messageList;
        if (index < 0 || index >= messages.Count)
        {
            return null;
        }

        replaceObj.GetComponent<MessageItem>().SetItem(messages[index]);
        return replaceObj;
    }

    private void RemoveMessage(MessageItem msg)
    {
        // Removes by reference the MessageInfo_Json the row was bound to.
        Singleton<NetworkManager>.Instance.messageList.Remove(msg.message);

        // With no messages left, the rows are cleared and the box closes instead of being rebuilt.
        if (Singleton<NetworkManager>.Instance.messageList.Count <= 0)
        {
            ClearAllMessageObjects();
            Close();
            return;
        }

        LoadMessageList();
    }

    private void GetMessageFromServer()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, false);
        Singleton<NetworkManager>.Instance.GetMessageList(gameObject, (caller) =>
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

            // The empty-box text follows the list as the server answer leaves it.
            NoMessageText.SetActive(Singleton<NetworkManager>.Instance.messageList.Count <= 0);
            LoadMessageList();
        });
    }

    private void LoadMessageList()
    {
        // Each rebuild starts from nothing. With 35 messages, 20 rows are made for messages 0..19,
        // and Init is told the count is 35, so scrolling rebinds those rows through
        // GetReplaceObject.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();

        List<MessageInfo_Json> messages = Singleton<NetworkManager>.Instance.messageList;
        for (int i = 0; i < Mathf.Min(LIST_OBJECT_COUNT, messages.Count); i++)
        {
            GameObject obj = Instantiate(PrefabItemsMessages) as GameObject;
            obj.transform.SetParent(dynamicScrollRect.content.transform, false);
            obj.GetComponent<MessageItem>().SetItem(messages[i]);
            listObj.Add(obj);
        }

        dynamicScrollRect.Init(this, 0, listObj, 0, messages.Count, ItemHeightSize, ItemHeightSpacing, 1, 0, 0, ItemHeightSize);
    }

    private void ClearAllMessageObjects()
    {
        // Also empties NetworkManager.messageList, not only the rows.
        Singleton<NetworkManager>.Instance.messageList.Clear();
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
    }
}
