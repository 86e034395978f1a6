/*
 * Collects popup IDs, each tagged with the scenes it may appear in, and pushes them into
 * POPUP_DEFINE in one batch. AddPopup ignores duplicate IDs. PushBeforePopups first adds ID 3,
 * then each registered popup allowed in the current scene, and raises a flag that stays set until
 * ResetPushBeforePopupFlag is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInfo
{
    public int popupID;
    public USE_POPUP_TYPE type;

    public PopupInfo(int id, USE_POPUP_TYPE pType = USE_POPUP_TYPE.ALL)
    {
        popupID = id;
        type = pType;
    }
}

public class ShowBeforeCoinshop
{
    private bool isPushBeforePopups;
    private List<PopupInfo> listPopupID = new List<PopupInfo>();

    public bool IsBeforePopupsPushed
    {
        get
        {
            return isPushBeforePopups;
        }
    }

    public void PushBeforePopups()
    {
        POPUP_DEFINE.Add(3);

        for (int i = 0; i < listPopupID.Count; ++i)
        {
            // The lobby skips INGAME_ONLY popups and the ingame scene skips LOBBY_ONLY popups; in
            // any other scene every registered popup is added.
            if ((GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) &&
                (listPopupID[i].type == USE_POPUP_TYPE.INGAME_ONLY))
            {
                continue;
            }

            if ((GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE) &&
                (listPopupID[i].type == USE_POPUP_TYPE.LOBBY_ONLY))
            {
                continue;
            }

            POPUP_DEFINE.Add(listPopupID[i].popupID);
        }

        // The list is not cleared here, so a later push adds the same IDs again.
        isPushBeforePopups = true;
    }

    public void ResetPushBeforePopupFlag()
    {
        isPushBeforePopups = false;
    }

    public bool IsBeforePopupExist()
    {
        return listPopupID.Count > 0;
    }

    public bool IsExist(int popupID)
    {
        for( int i=0; i< listPopupID.Count; ++i )
        {
            if(listPopupID[i].popupID == popupID)
            {
                return true;
            }
        }
        return false;
    }

    public void AddPopup(int popupID, USE_POPUP_TYPE type = USE_POPUP_TYPE.ALL)
    {
        for (int i = 0; i < listPopupID.Count; ++i)
        {
            // An ID that is already present keeps its first type; a second AddPopup call with a
            // different type has no effect.
            if (listPopupID[i].popupID == popupID)
            {
                return;
            }
        }
        listPopupID.Add(new PopupInfo(popupID, type));
    }

    public void RemovePopup(int popupID)
    {
        PopupInfo info = listPopupID.Find(value => value.popupID == popupID);
        if (info != null)
        {
            listPopupID.Remove(info);
        }
    }
}
