using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Info page of a gacha machine, opened over the gacha popup: what the free or the coin machine can give.
/// It keeps the gacha popup's state, so the back key still closes the gacha popup.
/// </summary>
public class GachaInfoPopup : PopupSingleton<GachaInfoPopup>
{
    public enum TYPE
    {
        FREE = 1,   // GachaItem_Json.machine_type of the free machine
        COIN = 2,   // and of the coin machine
    }

    public GameObject Switch;
    public GameObject Main;

    public GameObject FreeInfoObject;
    public GameObject CoinInfoObject;

    // icons of the rewards of the machine shown
    public Image[] rewardIcons = new Image[6];

    /// <summary>
    /// Set while the popup tween runs. ShowPopup and Close return early until the tween callback
    /// clears it, so taps during an animation cannot start a second tween.
    /// </summary>
    private bool isTween = false;

    protected GachaInfoPopup()
    {
    }

    public void ShowPopup(TYPE type)
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // Either info object may be left unset in the scene; the other one is still switched.
        if (FreeInfoObject != null)
        {
            FreeInfoObject.SetActive(type == TYPE.FREE);
        }
        if (CoinInfoObject != null)
        {
            CoinInfoObject.SetActive(type == TYPE.COIN);
        }

        // Icons are filled before the tween starts, so the popup opens already showing the chosen
        // machine.
        SetRewardIcons(type);

        isTween = true;
        // Switch has to be active before the show tween runs. It is turned off only in
        // TweenCompClose, after the close tween ends.
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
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
    }

    private void SetRewardIcons(TYPE type)
    {
        List<GachaItem_Json> rewards = null;
        GachaList gachaList = Singleton<NetworkManager>.Instance.gachaRewardItemList;
        if (gachaList != null && gachaList.result != null)
        {
            // TYPE is compared with machine_type by its number, so FREE and COIN must keep the
            // server's machine_type values.
            rewards = gachaList.result.FindAll(item => item.machine_type == (int)type);
        }

        for (int i = 0; i < rewardIcons.Length; i++)
        {
            if (rewardIcons[i] == null)
            {
                continue;
            }

            // Icons past the reward count are hidden, and so are all icons while the list is not
            // loaded. Rewards beyond the number of icons are not shown.
            bool hasReward = rewards != null && i < rewards.Count;
            rewardIcons[i].gameObject.SetActive(hasReward);
            if (hasReward)
            {
                rewardIcons[i].sprite = Singleton<ImageManager>.Instance.GetIconImage(rewards[i].reward_1);
            }
        }
    }
}
