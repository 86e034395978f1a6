/*
 * Shows the player's league ranking and reward and pays out the coins. InitPopup lays out either a
 * coin-only panel or a coin-plus-extra-item panel, adds the extra item to a matching owned item,
 * and starts ShowHonorPoint, which counts honor points up, pops in the rank badge and then swaps
 * the grey button for the green one. ClaimButton sends a coin analytics event, adds 32 to
 * POPUP_DEFINE, plays the flying-coin effect and starts ShowIncreaseCoin, which adds the reward to
 * userInfo.coin in steps and then closes the popup. isTween and isClaim gate the buttons, and
 * TweenCompClose clears both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LeagueRewardPopup : PopupSingleton<LeagueRewardPopup>
{
    public GameObject Switch;
    public GameObject Main;

    [Header("STRING_ID")]
    [SerializeField] private string strID_Rank;
    public Transform rewardInfo;
    public Text honorPointText;
    /// <summary>
    /// Also read by LeagueResultPopup when it reports the ranking from the lobby.
    /// </summary>
    public int userRanking;
    public int coinReward;
    public int lastHonorPoint;
    /// <summary>
    /// Both this and extraRewardNum must be nonzero for the two-reward layout; the value picks the
    /// sprite and the owned item iid to increase.
    /// </summary>
    public int extraRewardType;
    public int extraRewardNum;

    public GameObject Reward1Obj;
    public GameObject Reward2Obj;

    public Text rankText;
    public Text coinRewardText;
    public Text coinReward2Text;
    public Text extraRewardText;
    public Image extraRewardImage;

    public bool isTween;

    /// <summary>
    /// Set on the first claim so repeated taps do nothing until TweenCompClose clears it.
    /// </summary>
    bool isClaim;

    public RectTransform rankTransform;
    public GameObject greyButton;
    public GameObject greenButton;

    [Header("EarnEffect")]
    public Transform effectStartPos;

    protected LeagueRewardPopup() { }

    public void InitPopup()
    {
        // Resets the rank badge to its start position and hides it, and shows the grey button;
        // both change only once ShowHonorPoint finishes.
        rankTransform.anchoredPosition = new Vector2(-5f, -107f);
        rankTransform.gameObject.SetActive(false);
        greyButton.SetActive(true);
        greenButton.SetActive(false);

        Singleton<LocaleManager>.Instance.UpdateFont(rankText);
        rankText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Rank), userRanking);

        // Either field being 0 falls back to the coin-only layout, e.g. type 3 with 0 items shows
        // just the coins.
        if (extraRewardType != 0 && extraRewardNum != 0)
        {
            Reward1Obj.SetActive(false);
            Reward2Obj.SetActive(true);
            coinReward2Text.text = coinReward.ToString();
            extraRewardText.text = extraRewardNum.ToString();

            // Each listed type sets its own sprite slot and, if the player already owns an item
            // with the same iid, adds extraRewardNum to its item_cnt; type 9 only sets the sprite,
            // and unlisted types keep the earlier sprite. This sits in InitPopup, so it runs each
            // time the popup is shown.
            if (extraRewardType == 2)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[6];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 2) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 2).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 3)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[7];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 3) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 3).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 4)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[8];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 4) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 4).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 5)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[9];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 5) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 5).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 6)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[4];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 6) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 6).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 7)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[5];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 7) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 7).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 8)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[3];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 8) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 8).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 15)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[10];
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 15) != null)
                    Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == 15).item_cnt += extraRewardNum;
            }
            else if (extraRewardType == 9)
            {
                extraRewardImage.sprite = Singleton<ImageManager>.Instance.earnItemImage[1];
            }
        }
        else
        {
            Reward1Obj.SetActive(true);
            Reward2Obj.SetActive(false);
            // Coin-only layout, e.g. 300 coins reads x300.
            coinRewardText.text = "x" + coinReward;
        }

        // Started here, so the count-up, badge and button swap play during and after the open
        // tween.
        StartCoroutine(ShowHonorPoint());

        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
    }

    public void ShowPopup()
    {
        // Ignored mid-tween; sets POPUP_STATE to 31 before InitPopup and the open tween.
        if (isTween) return;
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        POPUP_DEFINE.POPUP_STATE = 31;
        InitPopup();

        isTween = true;

        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    /// <summary>
    /// Open-tween callback; it only unlocks input.
    /// </summary>
    public void TweenComp()
    {
        isTween = false;

    }

    public void Close()
    {
        if (isTween) return;
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Also clears isClaim so the next opening can be claimed again.
    /// </summary>
    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = false;
        isClaim = false;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);

        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);

        Switch.SetActive(false);
    }

    public void ClaimButton()
    {
        if (isTween) return;
        if (isClaim == true) return;
        isClaim = true;
        // Raises the lobby UI depth before either branch runs.
        Singleton<Lobby>.Instance.SetTopUIDepth(5);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // 인터넷 연결이 낂어진 경우 일단 리그 버튼 안보이게 
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
            Close();

            POPUP_DEFINE.Add(4);
            return;
        }

        //지급
		if(LeagueRewardPopup.Instance.coinReward > 0) {
			// Sent only for a positive coin reward.
			Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(LeagueRewardPopup.Instance.coinReward, "Legue Reward", true);
		}

        // Adds 32 to POPUP_DEFINE, the same state number LeagueResultPopup.ShowPopup assigns.
        POPUP_DEFINE.Add(32);

        int perCoin = Mathf.CeilToInt(LeagueRewardPopup.Instance.coinReward * 0.1f);        // 보낼때 텀을 조금 주고 보냅니다만 실제로 더해줄때는 조금 더해줍니다.
        // perCoin here is the number of coin pulses, a tenth of the reward rounded up and at least
        // 1, e.g. 95 coins gives 10 pulses and 0 coins gives 1.
        if (perCoin <= 0) perCoin = 1;

        float emissionTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(perCoin);

		Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.EarnParent, Goods.Type.COIN, perCoin, Singleton<LocalDataManager>.Instance.@var.EarnCoinScaleLobby, effectStartPos.position, Singleton<Lobby>.Instance.CoinPos.position, emissionTime);

		// Passes the per-pulse delay, the effect's total emission time divided by the pulse count.
		StartCoroutine(ShowIncreaseCoin(perCoin, LeagueRewardPopup.Instance.coinReward, emissionTime / perCoin));
    }

    /// <summary>
    /// After a 1.1 second lead-in, adds 10 coins per pulse and the remainder on the last, e.g. 95
    /// over 10 pulses adds 10 nine times and then 5; since the pulse count is the reward over 10
    /// rounded up, the sum matches the reward, and a reward of 0 runs one pulse adding 0.
    /// </summary>
    IEnumerator ShowIncreaseCoin(int coinCount, int earnedCoin, float emissionTime)
    {
        yield return new WaitForSeconds(1.1f);

        WaitForSeconds delay = new WaitForSeconds(emissionTime);

        int perCoin = 10;
        int remainCoin = earnedCoin;

        for (int i = 0; i < coinCount; i++)
        {
            if (remainCoin < perCoin)
                perCoin = remainCoin;

            Singleton<NetworkManager>.Instance.userInfo.coin += perCoin;

            remainCoin = remainCoin - perCoin;

            yield return delay;
        }

        yield return new WaitForSeconds(0.1f);

        // Closes once all coins are added; Close does nothing while a tween is running.
        Close();
    }

    /// <summary>
    /// Counts honor points up in 20, 30 or 40 steps of 0.01 seconds by size, each step showing
    /// lastHonorPoint times step over steps, truncated; e.g. 50 points uses 30 steps and the first
    /// shows 1.
    /// </summary>
    IEnumerator ShowHonorPoint()
    {
        int standardNum;
        if (lastHonorPoint < 10)
            standardNum = 20;
        else if (lastHonorPoint < 100)
            standardNum = 30;
        else
            standardNum = 40;

        for (int i = 0; i < standardNum; i++)
        {
            yield return new WaitForSeconds(0.01f);
            honorPointText.text = GameUtils.SetCommaText((int)((lastHonorPoint / (float)standardNum) * (i+1)));
        }

        // Starts the badge at 1% scale so the bounce grows it to full size over 0.5 seconds.
        rankTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        rankTransform.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.05f);
        rankTransform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);

        yield return new WaitForSeconds(0.05f);
        // With the wait before it this totals 0.55 seconds after the bounce starts, so the 0.5
        // second bounce ends before the green button replaces the grey one.
        yield return new WaitForSeconds(0.5f);
        greyButton.SetActive(false);
        greenButton.SetActive(true);
    }
}
