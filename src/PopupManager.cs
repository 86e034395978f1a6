/*
 * Maps integer POPUP ids to the show and close calls of concrete popup singletons, and spawns
 * pooled popup prefabs under the current scene's popup root. Showpopup and ClosePopup are if-else
 * chains over the same ids, and an id with no matching branch does nothing. Some show branches
 * substitute the connection popup when the device is offline, or depend on flags in GameGlobalData
 * and other managers. Some close branches refuse to close while a tutorial or an extra panel is
 * active. Both coin shop branches test showNewCoinShop the same way, so the shop that was opened
 * is the one that gets closed.
 */
using System;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class PopupManager : Singleton<PopupManager>
{
    static Action popupAction;
    /// <summary>
    /// The protected constructor stops outside code from creating instances with new, so callers
    /// reach this class through Singleton&lt;PopupManager&gt;.Instance.
    /// </summary>
    protected PopupManager()
    {

    }

    /// <summary>
    /// Spawns the named prefab from the "PoolManager_Popup" pool and parents it to the popup root
    /// of the current scene. In any other scene SetParent is not called here.
    /// </summary>
    public Transform MakePopupPrefab(string popup)
    {
        Transform t = PoolManager.Pools["PoolManager_Popup"].Spawn(popup);

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            t.SetParent(Lobby.Instance.PopupTrans);
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            t.SetParent(GamePlay.Instance.PopupTr);
            // In the in-game scene, x and y scale are divided by 100 and z is kept. For example,
            // (100, 100, 1) becomes (1, 1, 1).
            t.localScale = new Vector3(t.localScale.x / 100, t.localScale.y / 100, t.localScale.z);
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            t.SetParent(Login.Instance.PopupTrans);
        }

        return t;
    }

    /// <summary>
    /// Each branch shows at most one popup. The level info id shows nothing unless NowPlayLevel is
    /// non-zero.
    /// </summary>
    public void Showpopup(int popupID)
    {
        if(popupID == (int)POPUP.FORCEUPDATEPOPUP)
        {
            ForceUpdatePopup.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LOBBYITEMSHOP)
        {
            PopupSingleton<LobbyItemShopPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LEVELINFOPOPUP)
        {
            if (GameGlobalData.NowPlayLevel != 0)
            {
                PopupSingleton<LevelInfoPopup>.Instance.ShowPopup(GameGlobalData.NowPlayLevel);
            }
        }
        else if (popupID == (int)POPUP.LIFESHOPPOPUP)
        {
            PopupSingleton<LifeShopPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.COINSHOPPOPUP)
        {
            // Offline, the connection popup is shown instead of a store.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
            }
            else
            {
                // When popups must come before the coin store, the first request pushes them,
                // records COIN_STORE as the special package source, and opens no store. The next
                // request, with the pushed flag set, clears the flag and opens the store.
                if (GameGlobalData.showBeforeCoinshop.IsBeforePopupExist() == true)
                {
                    if (GameGlobalData.showBeforeCoinshop.IsBeforePopupsPushed == false)
                    {
                        GameGlobalData.showBeforeCoinshop.PushBeforePopups();
                        GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.COIN_STORE;
                    }
                    else
                    {
                        GameGlobalData.showBeforeCoinshop.ResetPushBeforePopupFlag();

                        // A showNewCoinShop value of 0 selects CoinShopPopup, and any other value
                        // selects PackageCoinShop.
                        if (GameGlobalData.showNewCoinShop == 0)
                        {
                            PopupSingleton<CoinShopPopup>.Instance.ShowPopup();
                        }
                        else
                        {
                            PopupSingleton<PackageCoinShop>.Instance.ShowPopup();
                        }
                    }
                }
                else
                {
                    if (GameGlobalData.showNewCoinShop == 0)
                    {
                        PopupSingleton<CoinShopPopup>.Instance.ShowPopup();
                    }
                    else
                    {
                        PopupSingleton<PackageCoinShop>.Instance.ShowPopup();
                    }
                }
            }
        }
        else if (popupID == (int)POPUP.COINSHOPADPOPUP)
        {
            PopupSingleton<CoinShopADPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.MESSAGEPOPUP)
        {
            PopupSingleton<MessagePopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.ASKLIFEPOPUP)
        {
            PopupSingleton<AskLifePopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.ITEMUNLOCKPOPUP)
        {
            PopupSingleton<ItemUnLockPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.FACEBOOKLOGINPOPSUCCESSPOPUP)
        {
            PopupSingleton<FBLoginSuccessPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.SENDLIFEPOPUP)
        {
            PopupSingleton<SendLifePopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.INVITEFRIENDSPOPUP)
        {
            // Offline, the invite request closes LevelInfoPopup and records ids to show later. The
            // level info id is recorded only when NowPlayLevel is non-zero, and the connection
            // alert id is always recorded after it.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                if (GameGlobalData.NowPlayLevel != 0)
                {
                    POPUP_DEFINE.Add((int)POPUP.LEVELINFOPOPUP);
                }
                POPUP_DEFINE.Add((int)POPUP.ALERTCONNECTIONPOPUP);
            }
            else
            {
                PopupSingleton<InvitePopup>.Instance.ShowPopup();
            }

        }
        else if (popupID == (int)POPUP.ALERTCONNECTIONPOPUP)
        {
            PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.OPTIONPOPUP)
        {
            PopupSingleton<OptionPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.RANKINGPOPUP)
        {
            PopupSingleton<RankingPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LIFEFULLPOPUP)
        {
            PopupSingleton<LifeFullPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.FACEBOOKLOGINPOPUP)
        {
            PopupSingleton<FBLoginPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.FREELIFEPOPUP)
        {
            PopupSingleton<FreeLifePopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LEAGUEINFORONEPOPUP)
        {
            // The four league inform ids map to LeagueInformPopup indices 0, 1, 2 and 3.
            PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(0);
        }
        else if (popupID == (int)POPUP.LEAGUEINFORTWOPOPUP)
        {
            PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(1);
        }
        else if (popupID == (int)POPUP.LEAGUEINFORTHREEPOPUP)
        {
            PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(2);
        }
        else if (popupID == (int)POPUP.LEAGUEINFORFOURPOPUP)
        {
            // When league_reduce_target is set, LeagueNoticePopup is shown first, and its callback
            // opens inform index 3. Otherwise index 3 opens directly.
            if(GameGlobalData.league_reduce_target == true)
            {
                PopupSingleton<LeagueNoticePopup>.Instance.ShowPopup(() =>
                {
                    PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(3);
                });
            }
            else
            {
                PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(3);
            }
        }
        else if (popupID == (int)POPUP.LEAGUERANKING)
        {
            PopupSingleton<LeagueRankingPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LEAGUEREWARD)
        {
            PopupSingleton<LeagueRewardPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LEAGUERESULT)
        {
            PopupSingleton<LeagueResultPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.BUNNYQUESTPOPUP)
        {
            PopupSingleton<BunnyQuestPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.QUESTPOPUP)
        {
            PopupSingleton<QuestPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.STARTER_PACK)
        {
            // The starter pack is shown only when GameUtils.IgnoreStartPack returns false.
            if(GameUtils.IgnoreStartPack() == false)
            {
                PopupSingleton<StarterPackPopup>.Instance.ShowPopup();
            }
        }
        else if (popupID == (int)POPUP.REVIEWPOPUP)
        {
            PopupSingleton<ReviewPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.REWIEWSORRYPOPUP)
        {
            PopupSingleton<ReviewSorryPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.CROSSPROMOTION)
        {
            PopupSingleton<CrossPromotionPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.ADREWARDPOPUP)
        {
            PopupSingleton<AdRewardPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.ADEXHAUSTEDPOPUP)
        {
            PopupSingleton<AdExhaustedPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.TROPHYCONTESTPOPUP)
        {
            PopupSingleton<TrophyContestPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.LOBBYITEMRECOMMENDPOPUP)
        {
            PopupSingleton<LobbyItemRecommedPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.COINSALEINFOPOPUP)
        {
            PopupSingleton<CoinSaleInfoPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.TREASURE_BOX_LEVEL_INFO)
        {
            PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.TREASURE_OPEN)
        {
            PopupSingleton<TreasureOpenPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.TREASURE_REWARD_INFO)
        {
            PopupSingleton<TreasureRewardInfoPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.TREASURE_END)
        {
            PopupSingleton<TreasureEndPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.MAP)
        {
            // This id drives the lobby map, not a popup singleton, and relies on Lobby.Instance
            // being present.
            Lobby.Instance.map.ShowMap(true);
        }
        else if (popupID == (int)POPUP.AWS_CHALLENGE_INFO)
        {
            // Requires challenge info and a remaining time above 0. The already-shown flag is set
            // before the popup opens.
            if (GameGlobalData.awsChallengeInfo != null && GameGlobalData.awsChallengeInfo.remain_time.Value > 0)
            {
                GameGlobalData.isAlreadyShowAwsChallengeInfo = true;
                PopupSingleton<AwsChallengeInfoPopup>.Instance.ShowPopup();
            }
        }
        else if (popupID == (int)POPUP.AWS_CHALLENGE_PROGRESS)
        {
            PopupSingleton<AwsChallengeProgressPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.AWS_CHALLENGE_REWARD)
        {
            PopupSingleton<AwsChallengeRewardPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.WELCOMEBACK)
        {
            PopupSingleton<WelcomeBackPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.ONECLEAR)
        {
            PopupSingleton<OneClearPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.NOTICE)
        {
            PopupSingleton<NoticePopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.ASKPUSH)
        {
            PopupSingleton<AskPushPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.GACHA_MENU)
        {
            PopupSingleton<GachaPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.GACHA_TUTORIAL_1)
        {
            // The gacha tutorial is switched on through the lobby rather than a popup singleton.
            Lobby.Instance.SetActiveGachaTutorial(true);
        }
        else if (popupID == (int)POPUP.WELCOME_BACK_7_DAYS_REWARD)
        {
            PopupSingleton<WelcomeBackOver7DaysRewardPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.WELCOME_BACK_7_DAYS_INFORM)
        {
            PopupSingleton<WelcomeBackOver7DaysInformPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.INVITE_FRIENDS)
        {
            PopupSingleton<InviteFriendsPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.SHARE_INTRO)
        {
            PopupSingleton<ShareIntroPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.SHARE_REWARD)
        {
            PopupSingleton<ShareRewardPopup>.Instance.ShowPopup();
        }
        else if (popupID == (int)POPUP.EVENT_SALE)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
            }
            else
            {
                // Nothing opens while the event is off. The complete popup takes precedence only
                // when everything is purchased and a reward is still due.
                if (Singleton<EventSaleManager>.Instance.IsEventOn() == true)
                {
                    if (Singleton<EventSaleManager>.Instance.IsPurchasedAll() == true &&
                        Singleton<EventSaleManager>.Instance.NeedToReward() == true)
                    {
                        PopupSingleton<EventSaleCompletePopup>.Instance.ShowPopup();
                    }
                    else
                    {
                        PopupSingleton<EventSalePopup>.Instance.ShowPopup();
                    }
                }
            }
        }
        else if (popupID == (int)POPUP.EVENT_SALE_COMPLETE)
        {
            // Like the other network-dependent ids, this one falls back to the connection popup
            // when offline.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
            }
            else
            {
                PopupSingleton<EventSaleCompletePopup>.Instance.ShowPopup();
            }
        }
        else if (popupID == (int)POPUP.OPTIMOVE_TARGET)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
            }
            else
            {
                PopupSingleton<OptimoveTargetingPopup>.Instance.ShowPopup();
            }
        }
    }

    /// <summary>
    /// Closes the popup for the id. Some branches call OnClose, OnCloseClick or OKButton instead of
    /// Close. Several league, welcome back and 7-day reward ids have empty branches, so close
    /// requests for them are ignored.
    /// </summary>
    public void ClosePopup(int popupID)
    {
        if (popupID == (int)POPUP.LOBBYITEMSHOP)
        {
            PopupSingleton<LobbyItemShopPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.LEVELINFOPOPUP)
        {
            // Level info is not closed while its tutorial is active.
            if (PopupSingleton<LevelInfoPopup>.Instance.uiLevelInfo.IsActiveTutorial == true)
                return;

            PopupSingleton<LevelInfoPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.LIFESHOPPOPUP)
        {
            PopupSingleton<LifeShopPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.COINSHOPPOPUP)
        {
            if(GameGlobalData.showNewCoinShop == 0)
            {
                PopupSingleton<CoinShopPopup>.Instance.Close();
            }
            else
            {
                PopupSingleton<PackageCoinShop>.Instance.Close();
            }
        }
        else if (popupID == (int)POPUP.COINSHOPADPOPUP)
        {
            PopupSingleton<CoinShopADPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.MESSAGEPOPUP)
        {
            PopupSingleton<MessagePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.ASKLIFEPOPUP)
        {
            PopupSingleton<AskLifePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.ITEMUNLOCKPOPUP)
        {
            PopupSingleton<ItemUnLockPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.FACEBOOKLOGINPOPSUCCESSPOPUP)
        {
            PopupSingleton<FBLoginSuccessPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.SENDLIFEPOPUP)
        {
            PopupSingleton<SendLifePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.INVITEFRIENDSPOPUP)
        {
            PopupSingleton<InvitePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.ALERTCONNECTIONPOPUP)
        {
            PopupSingleton<ConnetionPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.OPTIONPOPUP)
        {
            // If the language sub-popup is open, only it closes, and a second request then closes
            // the options popup.
            if (PopupSingleton<OptionPopup>.Instance.languagePopup.activeSelf)
            {
                PopupSingleton<OptionPopup>.Instance.OnLanguagePopupClose();
            }
            else
            {
                PopupSingleton<OptionPopup>.Instance.Close();
            }
        }
        else if (popupID == (int)POPUP.RANKINGPOPUP)
        {
            PopupSingleton<RankingPopup>.Instance.OnClose();
        }
        else if (popupID == (int)POPUP.LIFEFULLPOPUP)
        {
            PopupSingleton<LifeFullPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.FACEBOOKLOGINPOPUP)
        {
            PopupSingleton<FBLoginPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.FREELIFEPOPUP)
        {
            PopupSingleton<FreeLifePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.LEAGUEINFORONEPOPUP)
        {

        }
        else if (popupID == (int)POPUP.LEAGUEINFORTWOPOPUP)
        {

        }
        else if (popupID == (int)POPUP.LEAGUEINFORFIVEPOPUP)
        {
            // The fifth and sixth league inform ids close through OKButton. Showpopup has no
            // branch for either id.
            PopupSingleton<LeagueInformPopup>.Instance.OKButton();
        }
        else if (popupID == (int)POPUP.LEAGUEINFORSIXPOPUP)
        {
            PopupSingleton<LeagueInformPopup>.Instance.OKButton();
        }
        else if (popupID == (int)POPUP.LEAGUERANKING)
        {
            PopupSingleton<LeagueRankingPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.LEAGUEREWARD)
        {

        }
        else if (popupID == (int)POPUP.LEAGUERESULT)
        {

        }
        else if (popupID == (int)POPUP.BUNNYQUESTPOPUP)
        {
            PopupSingleton<BunnyQuestPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.QUESTPOPUP)
        {
            // The quest popup is not closed while isExtaraPopup is set.
            if (PopupSingleton<QuestPopup>.Instance.isExtaraPopup)
                return;
            PopupSingleton<QuestPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.STARTER_PACK)
        {
            PopupSingleton<StarterPackPopup>.Instance.Close(false);
        }
        else if (popupID == (int)POPUP.REVIEWPOPUP)
        {
            PopupSingleton<ReviewPopup>.Instance.OnCloseClick();
        }
        else if (popupID == (int)POPUP.REWIEWSORRYPOPUP)
        {
            PopupSingleton<ReviewSorryPopup>.Instance.OnCloseClick();
        }
        else if (popupID == (int)POPUP.CROSSPROMOTION)
        {
            PopupSingleton<CrossPromotionPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.ADREWARDPOPUP)
        {
            PopupSingleton<AdRewardPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.ADEXHAUSTEDPOPUP)
        {
            PopupSingleton<AdExhaustedPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.OPTIONQUITDIALOG)
        {
            PopupSingleton<QuitPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.MAP)
        {
            // Mirrors the show branch by hiding the lobby map.
            Lobby.Instance.map.HideMap();
        }
        else if (popupID == (int)POPUP.TROPHYCONTESTPOPUP)
        {
            PopupSingleton<TrophyContestPopup>.Instance.OnClose();
        }
        else if (popupID == (int)POPUP.LOBBYITEMRECOMMENDPOPUP)
        {
            PopupSingleton<LobbyItemRecommedPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.COINSALEINFOPOPUP)
        {
            PopupSingleton<CoinSaleInfoPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.TREASURE_BOX_LEVEL_INFO)
        {
            PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.TREASURE_OPEN)
        {
            PopupSingleton<TreasureOpenPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.TREASURE_REWARD_INFO)
        {
            PopupSingleton<TreasureRewardInfoPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.TREASURE_END)
        {
            PopupSingleton<TreasureEndPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.AWS_CHALLENGE_INFO)
        {
            PopupSingleton<AwsChallengeInfoPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.AWS_CHALLENGE_PROGRESS)
        {
            PopupSingleton<AwsChallengeProgressPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.AWS_CHALLENGE_REWARD)
        {
            PopupSingleton<AwsChallengeRewardPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.WELCOMEBACK)
        {
        }
        else if (popupID == (int)POPUP.ONECLEAR)
        {
            PopupSingleton<OneClearPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.NOTICE)
        {
            PopupSingleton<NoticePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.IAPFAIL)
        {
            PopupSingleton<IAPFailPopup>.Instance.OnClose();
        }
        else if (popupID == (int)POPUP.ASKPUSH)
        {
            PopupSingleton<AskPushPopup>.Instance.OnClose();
        }
        else if (popupID == (int)POPUP.GACHA_MENU)
        {
            // The gacha popup stays open while its tutorial object is active.
            if (PopupSingleton<GachaPopup>.Instance.TutorialObject.activeSelf == false)
                PopupSingleton<GachaPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.WELCOME_BACK_7_DAYS_REWARD)
        {
        }
        else if (popupID == (int)POPUP.WELCOME_BACK_7_DAYS_INFORM)
        {
            PopupSingleton<WelcomeBackOver7DaysInformPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.INVITE_FRIENDS)
        {
            PopupSingleton<InviteFriendsPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.SHARE_INTRO)
        {
            PopupSingleton<ShareIntroPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.SHARE_REWARD)
        {
            PopupSingleton<ShareRewardPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.EVENT_SALE)
        {
            // Only EventSalePopup is closed for this id, even though the show branch may have
            // opened EventSaleCompletePopup instead.
            PopupSingleton<EventSalePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.OPTIMOVE_TARGET)
        {
            PopupSingleton<OptimoveTargetingPopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.SUCCESS_SHARE_CLOSE)
        {
            // This id and the league notice id are handled only here, since Showpopup has no
            // branch for them.
            PopupSingleton<SuccessSharePopup>.Instance.Close();
        }
        else if (popupID == (int)POPUP.LEAGUE_NOTICE)
        {
            PopupSingleton<LeagueNoticePopup>.Instance.Close();
        }
    }
}
