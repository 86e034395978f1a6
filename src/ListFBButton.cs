/*
 * Handles the friends-list button on level popups. With no network, or when the player is already
 * logged in to Facebook, it closes the open level popup and queues two codes into POPUP_DEFINE.
 * The popup's own code goes first, followed by 4 when offline or 5 when logged in. Otherwise it
 * starts a Facebook login.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListFBButton : MonoBehaviour
{
    [SerializeField] public Text fbText;

    public void OnPressLevelInfoButton()
    {
        // In the lobby, only LevelInfoPopup can be the source; it is closed with Close and queued
        // as code 1.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            // Offline is checked before login, so a player who is offline but logged in still
            // takes the path that queues 4.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(1);
                POPUP_DEFINE.Add(4);
            }
            else if (FacebookManager.Instance.isFBLogin)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(1);
                POPUP_DEFINE.Add(5);
            }
            else
            {
                FacebookManager.Instance.CallFBLogin();
            }
        }
        // In game, POPUP_STATE picks which popup to close: 1 for LevelInfoPopup, 21 for
        // LevelFailPopup and 20 for LevelClearPopup. Any other state does nothing in both the
        // offline and the logged-in branch.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (POPUP_DEFINE.POPUP_STATE == 1)
                {
                    PopupSingleton<LevelInfoPopup>.Instance.Close2();
                    POPUP_DEFINE.Add(1);
                    POPUP_DEFINE.Add(4);
                }
                else if (POPUP_DEFINE.POPUP_STATE == 21)
                {
                    PopupSingleton<LevelFailPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(21);
                    POPUP_DEFINE.Add(4);
                }
                else if (POPUP_DEFINE.POPUP_STATE == 20)
                {
                    PopupSingleton<LevelClearPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(20);
                    POPUP_DEFINE.Add(4);
                }
            }
            else if (FacebookManager.Instance.isFBLogin)
            {
                if (POPUP_DEFINE.POPUP_STATE == 1)
                {
                    PopupSingleton<LevelInfoPopup>.Instance.Close2();
                    POPUP_DEFINE.Add(1);
                    POPUP_DEFINE.Add(5);
                }
                else if (POPUP_DEFINE.POPUP_STATE == 21)
                {
                    PopupSingleton<LevelFailPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(21);
                    POPUP_DEFINE.Add(5);
                }
                else if (POPUP_DEFINE.POPUP_STATE == 20)
                {
                    PopupSingleton<LevelClearPopup>.Instance.Close1();
                    POPUP_DEFINE.Add(20);
                    POPUP_DEFINE.Add(5);
                }
            }
            else
            {
                // The login is attempted whatever POPUP_STATE holds.
                FacebookManager.Instance.CallFBLogin();
            }
        }

    }
}
