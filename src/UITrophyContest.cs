/*
 * Close and Go button callbacks that forward to the trophy contest popup singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITrophyContest : MonoBehaviour
{
    public void OnCloseClick()
    {
        PopupSingleton<TrophyContestPopup>.Instance.OnClose();
    }

    public void OnGoClick()
    {
        PopupSingleton<TrophyContestPopup>.Instance.OnGo();
    }
}
