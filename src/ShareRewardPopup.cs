/*
 * Shows the reward for sharing and claims it. ShowPopup clears the coin text, hides the OK button
 * and tweens the popup in, and the claim starts only when that tween ends. Claim either shows x0
 * at once, when the local data says nothing can be claimed, or remembers the coin count and asks
 * the server. A successful answer shows the coin difference and flies coins to the scene's coin
 * counter. A failed answer closes the popup. isTween and isClaiming together keep Close from
 * running while a tween or a request is under way.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Share reward popup (state POPUP_SHAREREWARD), in the lobby and in the game: claims the reward for sharing
/// from the server and shows the coins won.
/// </summary>
public class ShareRewardPopup : PopupSingleton<ShareRewardPopup>
{
    public GameObject Switch;
    public GameObject Main;

    public Text txtRewardCoin;
    public GameObject goOkButton;

    [Header("EarnEffect")]
    public Transform effectStartPos;

    private bool isTween = false;
    /// <summary>
    /// Set from the server request until its answer arrives, so the popup cannot close before the
    /// result is known.
    /// </summary>
    private bool isClaiming = false;
    /// <summary>
    /// Subtracted from the coin count that arrives with the server's answer to get the coins won.
    /// </summary>
    private int coinBeforeClaim = 0;

    /// <summary>
    /// Upper bound on the coin pieces the earn effect flies.
    /// </summary>
    private const int EARN_COIN_PIECES = 10;

    protected ShareRewardPopup()
    {
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        GameUtils.ShowPopupBlocker(true);

        if (txtRewardCoin != null)
        {
            txtRewardCoin.text = string.Empty;
        }
        if (goOkButton != null)
        {
            goOkButton.SetActive(false);
        }

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_SHAREREWARD;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    // the claim starts once the popup is on screen, so that a refused claim can close it
    public void TweenComp()
    {
        isTween = false;
        Claim();
    }

    public void Close()
    {
        if (isTween || isClaiming)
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
            GameUtils.ShowPopupBlocker(false);
        }
    }

    private void Claim()
    {
        // When nothing can be claimed, no request is sent, and the popup shows x0 with its OK
        // button.
        if (!Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward())
        {
            ShowResult(0);
            return;
        }

        isClaiming = true;
        coinBeforeClaim = Singleton<NetworkManager>.Instance.userInfo.coin;
        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("5. Share Reward Claim");

        Singleton<NetworkManager>.Instance.ClaimShareReward(OnClaimSuccess, OnClaimFail);
    }

    private void OnClaimSuccess(int statusCode)
    {
        isClaiming = false;
        Singleton<NetworkManager>.Instance.receiveHWShareReward = 1;

        // the user info sent with the answer holds the new coin count
        int earned = Mathf.Max(0, Singleton<NetworkManager>.Instance.userInfo.coin - coinBeforeClaim);
        // A coin count that dropped shows x0. For example, 100 coins before the claim and 150
        // after show x50.
        ShowResult(earned);

        if (earned > 0)
        {
            Transform target = GetCoinTarget();
            if (target != null)
            {
                Vector3 from = effectStartPos != null ? effectStartPos.position : transform.position;
                // Never more pieces than coins: 50 coins fly 10 pieces, and 3 coins fly 3.
                int pieces = Mathf.Min(earned, EARN_COIN_PIECES);
                float time = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(pieces);
                Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(target, Goods.Type.COIN, pieces, 1f, from, target.position, time);
            }
        }
    }

    private void OnClaimFail(int statusCode)
    {
        isClaiming = false;
        // isClaiming is cleared first, otherwise Close would return without closing.
        Close();
    }

    private void ShowResult(int earned)
    {
        if (txtRewardCoin != null)
        {
            txtRewardCoin.text = "x" + earned.ToString();
        }
        if (goOkButton != null)
        {
            goOkButton.SetActive(true);
        }
    }

    /// <summary>
    /// In a scene other than the lobby or the game this is null, and no coin effect plays.
    /// </summary>
    private static Transform GetCoinTarget()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            return Singleton<Lobby>.Instance.CoinPos;
        }
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            return Singleton<GamePlay>.Instance.CoinPos;
        }
        return null;
    }
}
