/*
 * Shows the reward granted after an ad and drives the rewarded-coin video flow. ShowPopup raises
 * the scene blocker and calls InitPopup, which picks the icon, text, buttons and analytics event
 * from the reward field; for coins it also plays the earn effect and adds the coins on a timer.
 * OnShowAdButtonClick plays a video, and on success RewardVideoResult reports to the server, whose
 * success callback CompleteCoinReward re-runs InitPopup without going through ShowPopup. isTween
 * blocks Close and Close1 during tweens and while a video plays. Close clears reward and the
 * extra-ad flag; Close1 keeps them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class AdRewardPopup : PopupSingleton<AdRewardPopup>
{
    private const int POPUP_STATE_AD_REWARD = 43;
    private const int POPUP_STATE_AD_EXHAUSTED = 44;
    private const int POPUP_STATE_INTERNET = 4;

    protected AdRewardPopup() { }
    
    public GameObject Switch;
    public GameObject Main;
    public Image icon;
    public Text desc;

    public GameObject ReShowObj;
    public GameObject OneObj;
    public Text AdCoinRewardText;
    /// <summary>
    /// Values double as indexes into rewardIcons: HEART is 0, BOOMERANG 1, and so on up to
    /// RELOADING at 6.
    /// </summary>
    public enum RewardType
    {
        NONE = -1,
        HEART= 0,
		BOOMERANG,
		ROCKET,
		TNT,
        COIN,
        MEGABLOCK,
        RELOADING
	}

    public enum ADLocation
    {
        NONE= -1,
        Store,
        Popup
    }

    [Header("STRING_ID")]
    [SerializeField]
    private string strID_Reward_Item;
    [SerializeField]
    private string strID_Reward_Heart;
    [SerializeField]
    private string strID_Reward_Coin;

    public Transform effectStartPos;

    /// <summary>
    /// RewardVideoResult sets this to COIN before the server report, and Close resets it to NONE;
    /// InitPopup reads it every time it runs.
    /// </summary>
    public RewardType reward;
    public ADLocation coinADLocation = ADLocation.NONE;
    bool isTween = false;
    /// <summary>
    /// True while the second, optional coin ad is in progress or shown; it suppresses the offer of
    /// a further ad and switches the analytics label to Again Coin.
    /// </summary>
    public bool isAdditionalAdForCoin = false;

    [SerializeField]
    private GameObject[] rewardIcons;

    void InitPopup()
    {
        AudioManager.PlayEffect(SoundCommon.NEW_ITEM);

        // Only the icon whose index equals the reward value is activated. COIN (4) lights
        // rewardIcons[4]; NONE (-1) matches no index and leaves every icon hidden.
        for (int i = 0; i < rewardIcons.Length; i++)
        {
            if(i== (int)reward)
                rewardIcons[i].SetActive(true);
            else
                rewardIcons[i].SetActive(false);
        }

        if (reward == RewardType.HEART)
        {
            Singleton<LocaleManager>.Instance.SetString(desc, strID_Reward_Heart);
            OneObj.SetActive(true);
            ReShowObj.SetActive(false);
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Life Store from Lobby", "Life", 1, string.Empty);
            }
            else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Life Store from InGame", "Life", 1, string.Empty);
            }
        }
        else if (reward == RewardType.COIN)
        {
            Singleton<LocaleManager>.Instance.SetString(desc, strID_Reward_Coin);
            AdCoinRewardText.text = "+"+GameGlobalData.ad_coin_reward.ToString();
            // First coin reward of a pair: logs the store event with the ad location, then decides
            // whether to offer a second ad.
            if (!isAdditionalAdForCoin)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Coin Store from Lobby", "Coin", GameGlobalData.ad_coin_reward, coinADLocation.ToString());
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Coin Store from InGame", "Coin", GameGlobalData.ad_coin_reward, coinADLocation.ToString());
                }

                // The extra-ad button appears only when the account is older than
                // AD_For_Coin_SinceAgo, its level is above AD_For_Coin_UnlockLV and
                // ad_coin_available_cnt is positive. Any failed check leaves the single button.
                // Showing the extra-ad button also logs an impression statistic.
                if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago > GameGlobalData.AD_For_Coin_SinceAgo
                    && Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.AD_For_Coin_UnlockLV)
                {
                    if (Singleton<NetworkManager>.Instance.ad_coin_available_cnt > 0)
                    {
                        OneObj.SetActive(false);
                        ReShowObj.SetActive(true);
                        Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayLevel);
                    }
                    else
                    {
                        OneObj.SetActive(true);
                        ReShowObj.SetActive(false);
                    }
                }
                else
                {
                    OneObj.SetActive(true);
                    ReShowObj.SetActive(false);
                }
            }
            else
            {
                // Second coin reward: no further ad is offered, so at most one extra video follows
                // the first.
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Coin Store from Lobby", "Again Coin", GameGlobalData.ad_coin_reward, string.Empty);
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Coin Store from InGame", "Again Coin", GameGlobalData.ad_coin_reward, string.Empty);
                }

                OneObj.SetActive(true);
                ReShowObj.SetActive(false);
            }

            // One duration drives both scene variants of the earn effect. In the lobby the top UI
            // depth drops to 0, and in game the coin UI is shown; OnCloseCompleted undoes both.
            float effectAllTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(1);

            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {

                Lobby.Instance.SetTopUIDepth(0);
                Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Lobby.Instance.CoinPos, Goods.Type.COIN, 1, Singleton<LocalDataManager>.Instance.@var.EarnCoinScaleLobby, effectStartPos.position, Lobby.Instance.CoinPos.position, effectAllTime, Singleton<LocalDataManager>.Instance.@var.EarnAroundTime, Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime);
            }           
            else
            {
                GameManager.Instance.CoinUI.SetActive(true);
                Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(GamePlay.Instance.CoinPos, Goods.Type.COIN, 1, Singleton<LocalDataManager>.Instance.@var.EarnCoinScaleInGame, effectStartPos.position, GamePlay.Instance.CoinPos.position, effectAllTime, Singleton<LocalDataManager>.Instance.@var.EarnAroundTime, Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime);
            }

            // 이팩트 도착 후에 코인을 증가시키기 위함.
            Observable.Timer(TimeSpan.FromSeconds(Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime + 0.8f)).Subscribe(_ =>
            {
                // If EarnMoveToTime is 1.2 seconds, the coins are added 2.0 seconds after
                // InitPopup runs. The subscription is not tied to the popup, so it fires even if
                // the popup has closed.
                Singleton<NetworkManager>.Instance.userInfo.coin += GameGlobalData.ad_coin_reward;
            });
        }
        else
        {
            // BOOMERANG, ROCKET and TNT pick a localized item name and log a Level Start event.
            // MEGABLOCK, RELOADING and NONE fall through with an empty item name and no event.
            OneObj.SetActive(true);
            ReShowObj.SetActive(false);
            string item_name = string.Empty;
            if (reward == RewardType.BOOMERANG)
            {
                item_name = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_CM_Reward_Boomerang");
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Level Start from Lobby", "Boomerang", 1, string.Empty);
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Level Start from InGame", "Boomerang", 1, string.Empty);
                }
            }
            else if (reward == RewardType.ROCKET)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Level Start from Lobby", "rocket", 1, string.Empty);
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Level Start from InGame", "rocket", 1, string.Empty);
                }
                item_name = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_CM_Reward_Rocket");
            }
            else if (reward == RewardType.TNT)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Level Start from Lobby", "TNT", 1, string.Empty);
                }
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Level Start from InGame", "TNT", 1, string.Empty);
                }
                item_name = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_CM_Reward_TNT");
            }

            // This branch formats desc itself rather than through SetString, so the font is
            // refreshed separately; item_name fills the {0} slot of the localized template.
            Singleton<LocaleManager>.Instance.UpdateFont(desc);
            desc.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Reward_Item), item_name);
        }
    }

    public void ShowPopup()
    {
        if (isTween)
            return;
        isTween = true;

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            Lobby.Instance.PopupBlocker.SetActive(true);
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            GameManager.Instance.popUpBlocker.SetActive(true);

        InitPopup();
        POPUP_DEFINE.POPUP_STATE = POPUP_STATE_AD_REWARD;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(OnShowCompleted);
    }

    public void OnShowCompleted()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        // Clearing these makes the next showing start from NONE and the first-ad path; Close1
        // below leaves them as they are.
        isAdditionalAdForCoin = false;
        reward = RewardType.NONE;
        GetComponent<PopupTween>().ClosePopup(OnCloseCompleted);
    }

    /// <summary>
    /// Used by the blocked-ad and report-failure paths; unlike Close, it keeps reward and
    /// isAdditionalAdForCoin.
    /// </summary>
    public void Close1()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(OnCloseCompleted);
    }

    public System.Action OnCloseHandler;
    public void OnCloseCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_DEFAULT;
        // The blocker, lobby depth and coin UI are restored only when no popup remains registered
        // in POPUP_DEFINE; the close callback runs either way.
        if (POPUP_DEFINE.IsEmpty())
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Lobby.Instance.PopupBlocker.SetActive(false);
                Lobby.Instance.SetTopUIDepth(1);
            }
            else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                GameManager.Instance.CoinUI.SetActive(false);
                GameManager.Instance.popUpBlocker.SetActive(false);
            }
        }

        if (OnCloseHandler != null)
            OnCloseHandler();
    }

    /// <summary>
    /// Reached from the extra-ad button: the flag makes the next InitPopup treat the reward as the
    /// second one.
    /// </summary>
    public void ShowAdRe()
    {
        isAdditionalAdForCoin = true;
        OnShowAdButtonClick();
    }

    private void OnReportToServerSuccess()
    {
    }

    /// <summary>
    /// Registers this popup's state (43) and then the internet state (4) with POPUP_DEFINE before
    /// closing through Close1, so reward and the extra-ad flag survive.
    /// </summary>
    private void OnReportToServerFail()
    {
        POPUP_DEFINE.Add(POPUP_STATE_AD_REWARD);
        POPUP_DEFINE.Add(POPUP_STATE_INTERNET);
        Close1();
    }

    /// <summary>
    /// Same pattern as the report failure, but registers the ad-exhausted state 44 after 43.
    /// </summary>
    private void OnAdBlocked()
    {
        POPUP_DEFINE.Add(POPUP_STATE_AD_REWARD);
        POPUP_DEFINE.Add(POPUP_STATE_AD_EXHAUSTED);
        Close1();
    }

    /// <summary>
    /// There are three outcomes. Blocked ads go to OnAdBlocked, and an unloaded ad returns with no
    /// feedback. A loaded ad logs a START statistic, subscribes RewardVideoResult and shows the
    /// video.
    /// </summary>
    public void OnShowAdButtonClick()
    {
        if (Singleton<AdManager>.Instance.IsAdBlocked())
        {
            OnAdBlocked();
            return;
        }

        if (!Singleton<AdManager>.Instance.IsAdLoaded())
        {
            return;
        }
        else
        {
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.START, GameGlobalData.NowPlayLevel);
        }

        isTween = true; //  départ de la anime de la video de la publicité

        // RewardVideoResult removes itself, so each video delivers one result to this popup.
        Singleton<AdManager>.Instance.OnAdResult += RewardVideoResult;
        Singleton<AdManager>.Instance.ShowAd();
    }

    /// <summary>
    /// This subtraction and the timed addition in InitPopup cancel out. Once the timer fires, the
    /// balance is what it was when this ran; until then, the counter shows the lower value.
    /// </summary>
    void CompleteCoinReward()
    {
        Singleton<NetworkManager>.Instance.userInfo.coin -= GameGlobalData.ad_coin_reward;
        InitPopup();
    }

    private void RewardVideoResult(bool result)
    {
        // Unsubscribing first keeps handlers from piling up across repeated videos.
        Singleton<AdManager>.Instance.OnAdResult -= RewardVideoResult;

        isTween = false; //  la fin de la anime de la video de la publicité

        Debug.Log("[TP_AD] RewardVideoResult ingame " + result);
        if (result == true)
        {
            // Success forces the reward type to COIN before reporting to the server;
            // CompleteCoinReward or OnReportToServerFail follows. A failed video only logs a
            // FAILED statistic and leaves the popup as it was.
            PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.COIN;
            Singleton<NetworkManager>.Instance.WatchingAdForCOIN(CompleteCoinReward, OnReportToServerFail);
        }
        else
        {
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_COIN_ADD_1, GameConstant.ADActionType.FAILED, GameGlobalData.NowPlayLevel);
        }
    }

    
}
