/*
 * Keeps the game's shared runtime state in one static class and adds small data holders that other
 * managers fill from server results. Scenes, popups and network handlers read and write the
 * GameGlobalData fields directly, so a value set in one place is seen everywhere until something
 * overwrites it. The challenge, notice and one-clear holders expose ReactiveProperty fields, so
 * subscribers react when an UpdateValue or UpdateInfo call assigns new data. NoticeInfo and
 * OneClearBoosterInfo subscribe to LifeManager's OnTicking to count their time down and
 * unsubscribe themselves when it runs out. IosPushSettings keeps per-push progress in PlayerPrefs
 * as a key and value string pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BestHTTP;
using Core.GameData;
using UniRx;

using UnityEngine.SceneManagement;
using Dorteria.GDPR;
/// <summary>
/// Public static fields with no instance members, so every caller shares one copy of each value.
/// Apart from ClearItemUseHistory, no code in this class resets them, so a value from an earlier
/// level or session stays until other code writes it again.
/// </summary>
public class GameGlobalData
{
    /// <summary>
    /// Starts at GameConstant.EMPTY_CA_UID. SetCAUID replaces it and then refreshes the app event
    /// user properties. Assigning this field directly skips that refresh.
    /// </summary>
    public static string ca_uid = GameConstant.EMPTY_CA_UID;
    public const string CAUID_NONE = "none";    // same as GameConstant.EMPTY_CA_UID
    public const string CAUID_OFF = "off";      // same as GameConstant.OFF_CA_UID

    /// <summary>
    /// The single member takes its number from POPUP_DEFINE.POPUP_OPTIMOVE_TARGETING, so casting
    /// between the two enums keeps the same value.
    /// </summary>
    public enum POPUP_TYPE
    {
        POPUP_OPTIMOVE = POPUP_DEFINE.POPUP_OPTIMOVE_TARGETING,
    }
    public static double NET_RETRY_INTERVAL = 5;

    /// <summary>
    /// OneClearBoosterInfo.IsVaildLevel compares this with the user's game_level. It must hold the
    /// level being played before a game result is reported, or the one-clear event ignores the
    /// result.
    /// </summary>
    public static int NowPlayLevel                  = 0;
    public static bool NowPlayLevelSuccess      = false;

    public static int NUMBER_OF_MOVES_USED        = 0;
    public static int NUMBER_OF_SHUFFLES          = 0;
    public static Vector3 GameBlcokScale            = new Vector3(1, 1, 1);

    public static string mapToolData                     = string.Empty;
    public static int mapToolLevel = 0;
    public static string gdprLocale = "OFFLINE";
    public static bool gdprNRU = false;

    public static HardLevelLoaderType hardLevelLoaderType = HardLevelLoaderType.NONE;
    /// <summary>
    /// Plain setter with no checks. The last caller wins, and the value persists across levels
    /// until it is set again.
    /// </summary>
    public static void SetHardLevelLoaderType(HardLevelLoaderType type)
    {
        hardLevelLoaderType = type;
    }

    public static bool UploadGDPR                        = false;
    /// <summary>
    /// These three lists have no initializer, so they stay null until other code assigns them.
    /// Readers must not assume an empty list.
    /// </summary>
    public static List<List<int>> dropAbleColor;
    public static List<HexaObjectDefine.ColorType> randomColorList;
    public static List<CollectObject> collectList;

    public static GDPR_STATUS uploadGDPR_Status = GDPR_STATUS.NOT_ACCPETED;

    public static bool updateExist          = false;
    public static bool updatePrepared       = false;
    public static bool updateUserCanceled   = false;

    /// <summary>
    /// Drop tuning shared by every reader: first velocity 10, cap 15, acceleration 8. Because these
    /// are mutable statics rather than constants, a change applies to every later read.
    /// </summary>
    public static bool isDropStart = false;
    public static float dropAccelate = 8;
    public static float dropMaxVelocity = 15;
    public static float dropFirstVelocity = 10;

    public static bool use3Moves = false;
    public static bool useUFO = false;
    public static bool useTurtles = false;

    public static bool useBoomerang = false;
    public static bool useRocket = false;
    public static bool useTNT = false;

    public static AdRewardPopup.RewardType adRewardBooster = AdRewardPopup.RewardType.NONE;
    public static int startItemUseCount = 0;
    public static int startBoosterCount = 0;

    public static bool leagueJoinComplete = false;
    public static bool isLeagueNetworking = false;


    /// <summary>
    /// NONE is pinned to -1 and LOBBY to 0, so the rest count up from there: QUEST 1, CHALLENGE 2,
    /// CONTEST 3, RETRY_FROM_FAIL 4, RETRY_OPTION 5, ETC 6.
    /// </summary>
    public enum CrystalAccess
    {
        NONE =-1,
        LOBBY = 0,
        QUEST,
        CHALLENGE,
        CONTEST,
        RETRY_FROM_FAIL,    // used
        RETRY_OPTION,       // used
        ETC,                // used
    }

    /// <summary>
    /// -1 means no mode is chosen. The four codes below are non-const statics, so comparisons read
    /// them at run time and would follow any reassignment.
    /// </summary>
    public static int GAME_MODE = -1;
    public static int GAME_COLLECT = 0;
    public static int GAME_TILE = 1;
    public static int GAME_SPLASH = 2;
    public static int GAME_BRINGDOWN = 3;

    /// <summary>
    /// Starts at 0, which matches none of the three scene codes below (1 to 3), so 0 reads as no
    /// known scene yet.
    /// </summary>
    public static int CURRENT_SCENE = 0;
    public static int LOBBY_SCENE = 1;
    public static int INGAME_SCENE = 2;
    public static int MAIN_SCENE = 3;

    /// <summary>
    /// Starts at 0, outside the four state codes 1 to 4 that follow.
    /// </summary>
    public static int INGAME_STATE = 0;
    public static int GAME_START = 1;
    public static int GAME_PLAY = 2;
    public static int FINALE = 3;
    public static int GAME_FAIL = 4;

    public static bool autoLevelStartPopup = true;
    public static int autoLevelStartPopupLevel = 0;

    /// <summary>
    /// OneClearBoosterInfo.IsLocked also reads this. While it is true, the user's level counts as
    /// one higher when checking the event's start level.
    /// </summary>
    public static bool isClearLevel = false;
    public static bool isClearLevelTbox = false;
    public static bool isLastStageLevelClear = false;
    public static bool isLastStageLevelTboxClear = false;
    public static int lastPlayedStage = -1;
    public static bool isFinale = false;
    public static bool isUseInGameItem = false;

    public static int pocketBallCount = 0;

    /// <summary>
    /// These destination transforms stay null until a scene assigns them. Code that reads them must
    /// handle null when the owning UI is not loaded.
    /// </summary>
    public static RectTransform PocketBallDestinationPosition = null;
    public static RectTransform TopSpinDestinationPosition = null;
    public static RectTransform PierrotDestinationPosition = null;
    public static RectTransform PogoDestinationPosition = null;

    public static bool isEffect = true;
    public static bool isBGM = true;
    public static bool isHint = true;

    public static bool isTutorial = false;
    public static bool isTutorialFinished = true;

    public static bool isPunchGunTutorial = false;
    public static bool isSandShovelGunTutorial = false;
    public static bool isCrossDartTutorial = false;
    public static bool isNetGunTutorial = false;
    public static bool isScissorsTutorial = false;

    public static int missCount = 0;
    public static int missCount1 = 0;   // 1단계 그물넣으면 그물 리스트 팝업뜨기 위해
    public static int missCount2 = 0;   // 2단계 홈런치면 배트 리스트 팝업
    public static int missCount3 = 0;   // 3단계 아이스크림 없애기
    public static int missCount4 = 0;   // 4단계 fin
    public static int missCount5 = 0;   // 5단계 쿠키 없애기
    public static int missCount6 = 0;   // 6단계 블록 생성하기

    public static int missMatchHintCount = 0;
    public static int remainMoveCount = 0;


    public static int useDefaultProfile                 = 0;


    #region GAME FAIL Start

    public static bool InGameLevelFail                  = false;
    public static bool FBFailIsShow                     = false;
    public static string FBLoginAppEventString          = string.Empty;    
    #endregion GAME FAIL End


    #region System Setting Start

    public static int errorJandiSend = 1;                                   // 잔디를 보낼 지 여부는 여기서 체크하도록 전해주자
    public static int firstSessionLoginLevel = 15;
    public static int freeLifeLevel = 10;                                  // ga 이벤트 보낼 때 로그인 후 목숨 무한대시간 넘었는데 레벨이 몇 이상인가
    public static int GameMaxLevel = 0;                                    // 게임 끝 레벨
    public static int GameMaxStage = 0;
    public static int leagueStartLevel;
    public static int beginnerEndLevel;
    public static DateTime AppLaunchTime;
    public static DateTime GameStartTime;
    public static DateTime SessionStartTime;
    public static bool isNeedShowGameLevel = false;
    public static bool localpush4HourFlag = false;

    //오버월드 이벤트
    public static bool isClickLogout = false;
    
    public static bool isSendGameInit = false;
    public static bool isSendGameInitParsing = false;
    #endregion System Setting Start


    #region Quest/Star_Point Setting Start

    public static bool isComplete3Quests = false;
    public static bool isQuestClearLevelPlus = false;
    public static int quest_red_block_remove = 0;
    public static int quest_orange_block_remove = 0;
    public static int quest_yellow_block_remove = 0;
    public static int quest_green_block_remove = 0;
    public static int quest_blue_block_remove = 0;
    public static int quest_purple_block_remove = 0;

    public static int quest_pink_block_remove = 0;


    public static int quest_rocket_create = 0;
    public static int quest_boomerang_create = 0;
    public static int quest_tnt_create = 0;
    public static int quest_turtle_create = 0;
    public static int quest_ufo_create = 0;

    public static int quest_rocket_rocket_create = 0;
    public static int quest_rocket_boomerang_create = 0;
    public static int quest_rocket_tnt_create = 0;
    public static int quest_rocket_turtle_create = 0;
    public static int quest_rocket_ufo_create = 0;

    public static int quest_boomerang_boomerang_create = 0;
    public static int quest_boomerang_tnt_create = 0;
    public static int quest_boomerang_turtle_create = 0;
    public static int quest_boomerang_ufo_create = 0;

    public static int quest_tnt_tnt_create = 0;
    public static int quest_tnt_turtle_create = 0;
    public static int quest_tnt_ufo_create = 0;

    public static int quest_turtle_turtle_create = 0;
    public static int quest_turtle_ufo_create = 0;
    public static int quest_ufo_ufo_create = 0;

    public static int quest_topspin_remove = 0;
    public static int quest_jack_remove = 0;
    public static int quest_pocketball_remove = 0;
    public static int quest_ballpool_remove = 0;
    public static int quest_paperflight_remove = 0;
    public static int quest_colorpaperflight_remove = 0;


    public static int quest_tick_remove = 0;
    public static int quest_legoblock_remove = 0;
    public static int quest_pack_remove = 0;
    public static int quest_bear_remove = 0;


    public static int quest_3move_use = 0;
    public static int quest_ufo_use = 0;
    public static int quest_turtle_use = 0;

    public static int quest_punchgun_use = 0;
    public static int quest_sandshovel_use = 0;
    public static int quest_crossdart_use = 0;
    public static int quest_netgun_use = 0;
    public static int quest_scissors_use = 0;

    //방해블록
    public static int quest_over_mypoint = 0;
    public static int quest_over_friends_point = 0;
    public static int quest_random_remove = 0;
    public static int quest_shiled_remove = 0;
    public static int quest_gold_trophy = 0;
    public static int quest_cristal_trophy = 0;
    public static int quest_bubble_remove = 0;
    public static int quest_bunny_remove = 0;
    public static int quest_jandi_remove = 0;
    public static int quest_rocket_remove = 0;
    public static int quest_boomerang_remove = 0;
    public static int quest_tnt_remove = 0;
    public static int quest_turtle_remove = 0;
    public static int quest_ufo_remove = 0;
    
    /// <summary>
    /// Shared across scenes and never cleared in this class, so entries added in one level remain
    /// for the rest of the process.
    /// </summary>
    public static List<string> showedQuestList = new List<string>();

    public static int quest_low_level_limit = 0;
    public static int quest_min_level = 7;
    public static int quest_max_level = 225;
    public static int league_rank_refresh_time = 180;       // 3분에 한번씩 갱신한다

    public static int star_point_1 = 0;
    public static int star_point_2 = 0;
    public static int star_point_3 = 0;

    public static int start_game_connection_time = 3;

    public static int isShowCrossPromotion = 0;
    public static int isOnQuestTutorial = 0;
    public static int continueFailRewardCount = 3;
    #endregion Quest/Star_Point Setting End

    public static bool useLifeShopFrame2 = false;

    #region WorldRanking Start

    public static bool worldRankingActivated = false;

    #endregion WorldRanking End

    public static int challengeLevel = 31;
    public static bool isChallenge = false;

    #region CRYSTAL_EVENT

    public static bool showCrystalEarn = false;
    public static int showCrystalLevel = -1;
    public static int move5ItemCount = 0;
    public static int CoinShopLocation = (int)ProductLocation.NONE;

    public enum eProductType
    {
        COIN_PACK = 0,
        COIN_PACK_SALE,
        STARTER_PACK_1,
        BUNNY_PACK,
        TEDDY_PACK,
        TOY_BUNDLE,
        SUPER_BUNDLE,
        MEGA_BUNDLE,
        GIANT_BUNDLE,
        LEGENDARY_BUNDLE,
        LABOR_PACK,
        EXCLUSIVE_PACK,
        ETC,
        GENERAL_PACK
    };

    public static eProductType productType = eProductType.ETC;
    public static string productTypeSpecific = string.Empty;
    // 상품유형세부 COIN TOY 1 FRUIT 5
    public static string productSpecific = string.Empty; // 상품세부 바나나...
    public static string productID = string.Empty;

    public static int positionList = (int)ProductLocation.NORMAL_SALE;
    public static bool didCLickMoreButton = false;
    public static bool isShowAllPackageItem = false;

    public enum eSpecialPkgWhere {
        LOBBY_START,
        LOBBY_ICON,
        START_POPUP_,
        COIN_STORE
    }
    public static eSpecialPkgWhere specialPkgWhere = eSpecialPkgWhere.LOBBY_START;

    #endregion CRYSTAL_EVENT

    #region PUSH_OPTION
    public static bool isShowJoyceFX = false;

    public static bool isCheckItemTurn = false;

    #endregion PUSH_OPTION

    #region CRYSTAL_ACCESS
    /// <summary>
    /// Public backing field for crystalAccess. Writing either the field or the property changes the
    /// same value, and the property adds no checks.
    /// </summary>
    public static CrystalAccess _crystalAccess = CrystalAccess.NONE;

    /// <summary>
    /// Pass-through property with no validation or notification. Any CrystalAccess value, including
    /// NONE, is accepted.
    /// </summary>
    public static CrystalAccess crystalAccess 
    {
        get
        {
            return _crystalAccess;
        }
        set
        {
            _crystalAccess = value;
        }
    }

    public static int crystalMiniMapStage = -1;

    #endregion CRYSTAL_ACCESS

    #region Review_Setting

    public static int sessionPlayCount = 0;
    public static int sessionCleartCount = 0;
    public static int sessionFailCount = 0;

    public static int review_first_level = 999;

    public static int review_playcount = 3;

    public static bool review_IsReqeust = false;

    public static int review_currentPlayCount = 0;
    #endregion Review_Setting

    #region ContinuousFail_reward
    // 연속 실패 기회 주기
    public static int lastFailedLevel = 0;
    public static int lastFailedCount = 0;
    /// <summary>
    /// Failure data kept per int key. The three fields with the _Treasure suffix below are a
    /// separate set, so the two sets never share counts or entries.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int ,int> dicFailedBoosterID = new System.Collections.Generic.Dictionary<int, int>();
    
    public static int lastFailedLevel_Treasure = 0;
    public static int lastFailedCount_Treasure = 0;
    public static System.Collections.Generic.Dictionary<int, int> dicFailedBoosterID_Treasure = new System.Collections.Generic.Dictionary<int, int>();
    #endregion

    #region EmailPermission
    public static bool isOnEmailPermission = false;
    #endregion

    public static string  randombox_default_string = string.Empty;
    public static bool isCheckQuestPopup        = false;
    public static bool isShareSucceeded = false;
    public static bool popupSessionChecked = false;
    public static int popupSession = 1;

    public static int invite_level = 21;
    public static int send_life_level = 21;
    public static int default_hint_level = 30;
    public static int default_hint_time_ago = 3;
    public static int default_hint_time_after = 5;
    public static int recommed_retry_count = 0;

    public static int start_item_use_level           = 41;

    public static int start_item_buy_level = 41;

    public static int start_item_use_buy_count       = 3;
    public static string start_item_use_buy_no_level = string.Empty;

    public static bool is_use_move_item              = false;
    public static bool is_use_ufo_item               = false;
    public static bool is_use_turtle_item = false;
    public static bool is_use_item_buy               = false;

    public static int ad_coin_reward                 = 1;    // local
    public static int ad_coin_feed_time              = 14400;  // 4시간
    public static int showPopup_after_FBLogin = -1;
    public static bool isShowBunnyQuest = false;
    public static int questProcessBy = 0;  // 1:개인 2:라이트 3:프렌즈
    public static bool isShowCoinSaleInfo = false;
    public static Texture2D receiveSaleImage = null;
    public static int sale_popup_enable_level = 31;
    public static int Ingame_Item_inducement_level = 25;
    public static string bunny_move_probability = "1:50_2:50";

    public static int NowPlayTreasureLevel = 0;
    public static bool isTreauseLevel = false;
    public static bool isShowTreasureOpen = false; // 2회 실패 후 안내 팝업 안띄우기위함 

    public static bool isShowTreasureRewardInfoOpen = false;
    public static bool isTreasureMap = false;

    public static int ad_failBoost_unlockLevel = 18;
    public static bool ad_failBoost_unlimit = true;

    #region Interstitial Ad
    public static bool ShowCloseInterstitial = false;
    public static bool ShowQuitInterstitial = false;
    public static int currentInterstitialPlayCount = 0;

    // Case manage data
    public static int ad_interstitial_play_use = GameConstant.AD_INTERSTITIAL_PLAY_NOT_USE;
    public static int ad_interstitial_play_unlock = GameConstant.AD_INTERSTITIAL_PLAY_UNLOCK_LEVEL;
    public static int ad_interstitial_play_since = GameConstant.AD_INTERSTITIAL_PLAY_SINCE;
    public static int ad_interstitial_play_count_before = GameConstant.AD_INTERSTITIAL_PLAY_COUNT_BEFORE;
    public static int ad_interstitial_play_count_after = GameConstant.AD_INTERSTITIAL_PLAY_COUNT_AFTER;
    public static int ad_interstitial_quit_use = GameConstant.AD_INTERSTITIAL_QUIT_NOT_USE;
    public static int ad_interstitial_quit_unlock = GameConstant.AD_INTERSTITIAL_QUIT_UNLOCK_LEVEL;
    public static int ad_interstitial_quit_since = GameConstant.AD_INTERSITITAL_QUIT_SINCE;
    public static int ad_interstitial_country_sec = GameConstant.AD_INTERSTITIAL_COUNTRY_REFRESH_5MIN;
    /// <summary>
    /// Both exclusion lists start empty, so no country is excluded until they are filled.
    /// </summary>
    public static List<string> listInterstitialExcludeCountryPlay = new List<string>();
    public static List<string> listInterstitialExcludeCountryQuit = new List<string>();

    #endregion

    public static int treasure_start_level = 46;
    public static int treasure_check_time = GameConstant.CHECK_TREASURE_TIME;

    /// <summary>
    /// Values pushed with onRankingUpdated.OnNext reach every subscriber attached through
    /// OnRankingLoadAsObservable.
    /// </summary>
    public static Subject<int> onRankingUpdated = new Subject<int>();

    /// <summary>
    /// Returns the same subject instance typed only as an observable, so callers using this method
    /// can subscribe but are not handed the OnNext side by type.
    /// </summary>
    public static UniRx.IObservable<int> OnRankingLoadAsObservable()
    {
        return onRankingUpdated;
    }

    /// <summary>
    /// Stores the id first and then calls SetUserProperty, so the new ca_uid is already in place
    /// when that call runs.
    /// </summary>
    public static void SetCAUID(string _id)
    {
        ca_uid = _id;
        Singleton<AppEventManager>.Instance.SetUserProperty();
    }

    public static int QuitIdx = 0;                        // 특별팝업 노출 타이밍을 관리하기 위한 인덱스
    public static int gameLevelMoveHandle = 0;            // 포커스 상태의 게임의 레벨을 외부에서 이동 시킬 경우 이를 처리할 핸들러.. 처리는 클래스 내에서

    public static int funComboCount = 0;                    //연속으로 매치한 횟수
    public static FacebookManager.CoinPurchaseEventInfo coinPurchaseInfo = null;

    public static int lobbyBGMIDX = 0;

    public static int AD_For_Coin_SinceAgo = 5;		// 비디오 광고 보여지기까지 시간
    public static int AD_For_Coin_UnlockLV = 31;
    public static bool isShowCoinRV = false;
    public static bool isShowLifeRV = false;
    public static bool isShowItemRV = false;
    public static bool isShowInterStitial = false;
    public static bool isShowMesaage = false;
    public static bool isCheckingTurn = false;

    #region JOYCE_OPTION
    public static int free_move_level = 45;
    #endregion JOYCE_OPTION

    #region JOYCE_DESCRYPTION
    // Category - 0 - Unhappy, 1 - Bored, 2 - Pleasure, 3 - Happy
    //에디터 셋팅 키
    public static int[] joyceFeelingDescCount = new int[] { 0, 0, 0, 0 };	// Joyce Feeling별 개수
    public static string[] joyceFeelingDescKey = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };	// CSV 파일의 Featurekey

    /// <summary>
    /// These four lists, like the two four-slot arrays above, match the four categories listed
    /// above in order: index 0 Unhappy, 1 Bored, 2 Pleasure, 3 Happy. Each list starts empty.
    /// </summary>
    public static List<int> listUnhappyDesc = new List<int>();	// Unhappy 인덱스 리스트 (0 ~ )
    public static List<int> listBoredDesc = new List<int>();
    public static List<int> listPleasureDesc = new List<int>();
    public static List<int> listHappyDesc = new List<int>();
    #endregion	JOYCE_DESCRYPTION

    public static int localpush_life = 1;
    public static int localpush_exit = 1;
    public static int localpush_league = 1;

    #region Invite button setting

    public static int invite_button_enable = 1;			// 스타트 팝업 서버 사용 여부 2017.09.01
    #endregion

    public static int trophy_fx_skip_limit_level = 100;
    public static int showNewCoinShop = 0;

    #region NEW DESIGN
    public static int obstacle_colorpaper_able_level = 136;	// 컬러 페이퍼가 등장어 사용하는 레벨은 136
    public static int obstacle_shield_able_level = 166;		//   X  레벨로 사용 레벨은 166	2017.09.13 
    #endregion

    #region INDIA OPTION

    public static bool isCheat = true;		// Release에서는 true 반드시 이거 root로 치팅 여부 체크.

    public static bool isRealServerCheat = false;			// restart WAS

    public static int iid_FIRST_FREE_LIFE = 7;

    #endregion INDIA OPTION

    public static bool league_reduce_target = false;

    /// <summary>
    /// Created when the class is first used, so readers get an empty table rather than null before
    /// any data arrives.
    /// </summary>
    public static AdRewardTable adRewardTableForContinueFail = new AdRewardTable();

    #region Go To StageList
    public static int VISIBLE_NEXT_STAGE_COUNT = 4;
    #endregion

    #region Goal Hint
    public static int GOALHINT_WAIT_TIME = 7;
    public static int GOALHINT_MOVE_COUNT = 5;
    public static int GOALHINT_TILE_COUNT = 5;
    public static int GOALHINT_OTHERS_COUNT = 10;
    #endregion

    #region Alredy Used
    public static bool CheckingLeagueReward = false;

    #endregion
    public static int coin_gacha_free_available = 5;
    public static int coin_gacha_price = 59;
    public static int from_free_to_coin_rate = 50;
    public static int from_free_to_coin_price = 30;

    #region Hakuna Item Useagae / Buymatic Data Collect
    /// <summary>
    /// Nine slots, indexed by the integer value of the enum passed in. AddItemUseHistory and
    /// GetItemUseCount do no bounds check, so only enum values 0 to 8 fit.
    /// </summary>
    public static int[] aryItemUseHistory = new int[9];
    /// <summary>
    /// Zeroes the existing array in place rather than replacing it, so any reference to
    /// aryItemUseHistory held elsewhere also sees the cleared counts.
    /// </summary>
    public static void ClearItemUseHistory()
    {
        for(int i = 0; i < aryItemUseHistory.Length; i++)
        {
            aryItemUseHistory[i] = 0;
        }
    }
    /// <summary>
    /// Adds one to the slot for this type. For example, two calls with a type whose value is 4
    /// leave aryItemUseHistory[4] at 2.
    /// </summary>
    public static void AddItemUseHistory(ITEM_USE_HISTORY_TYPE type)
    {
        aryItemUseHistory[(int)type]++;
    }
    #endregion

    #region Calc Item History Price
    /// <summary>
    /// Sums each item's use count times a fixed per-item price read from
    /// PlayerData.ITEM_HISTORY_INDEX slots. For example, 2 HAMMER uses and 1 CONTINUE give 2*30 +
    /// 1*15 = 75. If nothing was used, the result is 0.
    /// </summary>
    public static int CalcItemHistoryPrice()
    {
        int price = 0;

        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.HAMMER] * 30;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.SANDSHOVEL] * 25;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.RESCUE] * 40;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.LIFT] * 50;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.SCISSORS] * 50;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.MOVE3] * 35;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.UFO] * 20;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.TURTLE] * 20;
        price += GameGlobalData.aryItemUseHistory[(int)PlayerData.ITEM_HISTORY_INDEX.CONTINUE] * 15;

        return price;
    }
    #endregion

    #region GetItemUseCount
    /// <summary>
    /// Reads the slot for the given type without changing it. After ClearItemUseHistory, every type
    /// returns 0.
    /// </summary>
    public static int GetItemUseCount(ITEM_USE_HISTORY_TYPE type)
    {
        return aryItemUseHistory[(int)type];
    }
    #endregion

    #region AWS
    public static bool isAlreadyShowAwsChallengeInfo = false;
    /// <summary>
    /// Both holders are created up front so readers never see null. Their initalized flags stay
    /// false until the matching UpdateValue call fills them.
    /// </summary>
    public static AWSChallengeInfo awsChallengeInfo = new AWSChallengeInfo();	// 네트워크는 ProcessAmazonChallengeInfo
    public static AWSChallengeRemainInfo awsChallengeReamin = new AWSChallengeRemainInfo();	// 네트워크는 ProcessAmazonProductRemainInfo
    public static bool NeedToRewardPopup = false;
    /// <summary>
    /// Readonly targets of 50 and 150 level clears and 5 treasure clears. These cannot be changed
    /// at run time, unlike most fields in this class.
    /// </summary>
    public static readonly int aws_levelClearGoal_50 = 50;
    public static readonly int aws_levelClearGoal_150 = 150;

    public static readonly int aws_treasureClearGoal_5 = 5;

    #endregion

    #region ShowBeforeCoinshop
    /// <summary>
    /// Created eagerly, like noticeInfo and oneClearInfo below, so callers can subscribe to their
    /// reactive fields before any server data is applied.
    /// </summary>
    public static ShowBeforeCoinshop showBeforeCoinshop = new ShowBeforeCoinshop();
    #endregion

    #region 코인샵이전에띄우기
    public static bool isSuccessGachaNetwork = false;
    public static bool isNewCloseGet = false;

    public static int coinGacha = 42;
    public static int freeToCoinGacha = 21;
    #endregion

    public static int gacha_start_level = 41;     // 시작 레벨. 이 레벨 이하에서는 any shop제한 없슴
    public static bool isShowCostumeTutorial = false;     // 튜토리얼은 한번만.

    public static int gacha_popup_exposure = 0;           // 0 : 자동, 1 : 무조건 보이지 않음 , 2 : 무조건 보이게 함
    public static bool isFirstSessionShowGachaPopup = false;      // 세션에 자동 무조건 한번만 뜸

    #region LobbyInitComplete
    public static bool isCompleteLeagueNetwork = false;
    public static bool isCompleteGachaNetwork = false;
    public static bool isCompleteCostumeNetwork = false;
    public static bool isCompleteWelcomeBackNetwork = false;
    #endregion

    #region GameStartUp Popup
    public static bool isCheckedGameStartUpPopup = false;

    public static bool isFirstSession = false;
    public static List<int> listGameStartUpPopupIDs = new List<int>();
    #endregion

    #region Level End Popup
    public static bool isPlayerEverPlayLevel = false;

    public static List<int> listLevelEndPopupIDs = new List<int>();
    #endregion Level End Popup

    #region TEDDY LEAGUE
    public static int teddyLeagueClearPoint = 0;               // Module_LevelManager 쪽에서 인게임의 픽스나 젤리 등을 고려한 결과값을 넣어놨다가, restart 넘어갈 때 GameDataManager에게 패스.
    #endregion TEDDY LEAGUE


    public static NoticeInfo noticeInfo = new NoticeInfo();

    public static int fanPageButtonLevel = 35;
    public static int share_function_popup_level = 1325;
    public static int share_function_coin_reward = 30;

    public static bool isRequestWelcomebackOver7days = false;
    public static bool isResonseWelcomebackOver7days = false;
    public static bool showWelcomebackCompleteFX = false;

    public static bool checkWelcomeback = false;
    #region OneClear

    public static OneClearBoosterInfo oneClearInfo = new OneClearBoosterInfo();
    #endregion
}
#region CAChallenge
/// <summary>
/// Challenge state whose changing values are ReactiveProperty fields, so UI can subscribe and
/// redraw when UpdateValue assigns them. The plain int and string fields give no notification.
/// </summary>
public class AWSChallengeInfo
{
    public ReactiveProperty<bool> initalized = new ReactiveProperty<bool>(false);
    public ReactiveProperty<int> remain_time =new ReactiveProperty<int>();
    public int is_new_member;
    public string start_date;
    public string end_date;
    public ReactiveProperty<int> is_reward_treasurehunt = new ReactiveProperty<int>();
    public ReactiveProperty<int> is_reward_level100 = new ReactiveProperty<int>();
    public ReactiveProperty<int> is_reward_level30 = new ReactiveProperty<int>();
    public int id;

    /// <summary>
    /// Copies each field of the result. Reactive fields are set through .Value so their subscribers
    /// fire. initalized is set to true last, so anything watching it sees the other fields already
    /// updated.
    /// </summary>
    public void UpdateValue(ref NetworkManager.ResultAmazonChallengeInfo result)
    {
        this.is_new_member = result.is_new_member;
        this.start_date = result.start_date;
        this.end_date = result.end_date;
        this.remain_time.Value = result.remain_time;

        this.is_reward_treasurehunt.Value = result.is_reward_treasurehunt;
        this.is_reward_level100.Value = result.is_reward_level100;
        this.is_reward_level30.Value = result.is_reward_level30;
        this.id = result.id;
        initalized.Value = true;
    }
}

/// <summary>
/// Remaining counts for the three challenge rewards. initalized turns true only after the first
/// UpdateValue.
/// </summary>
public class AWSChallengeRemainInfo {
    public ReactiveProperty<bool> initalized = new ReactiveProperty<bool>(false);
    public ReactiveProperty<int> treasurehunt_remain =  new ReactiveProperty<int>();
    public ReactiveProperty<int> level100_remain = new ReactiveProperty<int>();
    public ReactiveProperty<int> level30_remain = new ReactiveProperty<int>();
    /// <summary>
    /// Sets the three counts before flipping initalized, so a subscriber to initalized reads
    /// current counts. Calling it again keeps initalized true and only updates the counts.
    /// </summary>
    public void UpdateValue(ref NetworkManager.ResultAmazonProductRemainInfo result)
    {
        this.treasurehunt_remain.Value = result.treasurehunt_remain;
        this.level100_remain.Value= result.level100_remain;
        this.level30_remain.Value = result.level30_remain;
        initalized.Value = true;
    }
}
/// <summary>
/// Shared initalized flag. NoticeInfo and OneClearBoosterInfo use it as the guard that keeps them
/// from subscribing to LifeManager's tick more than once.
/// </summary>
public class BaseInfo
{
    public ReactiveProperty<bool> initalized = new ReactiveProperty<bool>(false);
}
#endregion

#region PUSH_LEVEL_IOS

/// <summary>
/// List of push settings plus a success flag. SaveAll and LoadAll move each entry's local progress
/// to and from PlayerPrefs through the entry's own Save and Load.
/// </summary>
public class IosPushSettings
{
    public bool success;
    public List<IosPushSettingInfo> result = new List<IosPushSettingInfo>();
    /// <summary>
    /// Writes progress only for entries with is_activated equal to 1. Inactive entries keep
    /// whatever was stored before.
    /// </summary>
    public void SaveAll()
    {
        for (int i = 0; i < result.Count; i++)
        {
            if (result[i].is_activated == 1)
            {
                result[i].Save();
            }
        }
    }
    /// <summary>
    /// Filters in three steps whose order matters: inactive entries are dropped first, the
    /// survivors then load their saved progress, and only after that can entries whose showCount
    /// has reached end_con be dropped. The list is changed in place.
    /// </summary>
    public void LoadAll()
    {
        result.RemoveAll((IosPushSettingInfo info) => {
            return info.is_activated == 0;
        });
        // Load must run before the end_con filter, because showCount is 0 until the saved value is
        // read back.
        for (int i = 0; i < result.Count; i++)
        {
            result[i].Load();
        }
        // For example, with end_con 3, an entry whose saved showCount is 3 is removed, and one at
        // 2 stays.
        result.RemoveAll((IosPushSettingInfo info) => {
            return info.showCount >= info.end_con;
        });
        // Logs each remaining entry only in dev builds, after filtering, so the log shows exactly
        // what stays active.
        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            for (int i = 0; i < result.Count; i++)
            {
                Debug.LogFormat("ID {0}  type {1} min{2}  stated{3} showed {4} endCount {5}", 
                    result[i].nid, result[i].type, result[i].min_level
                    , result[i].started_level, result[i].showCount, result[i].end_con);
            }
        }
    }
}

[System.Serializable]
public class IosPushSettingInfo
{
    /// <summary>
    /// The type field below is a plain int. Comparing it with these members needs a cast, for
    /// example (int)Type.LEVEL_CLEAR is 1.
    /// </summary>
    public enum Type
    {
        LOADING = 0,
        LEVEL_CLEAR = 1,
        EARLY_LEVEL_CLEAR = 2,
        NO_MORE_LIFE = 3,
        LAST_LEVEL_CLEAR = 4,
    }
    
    public int nid;
    public int is_activated;
    public int type;
    public int min_level;
    public int repeat_con;
    public int interval_con;
    public int end_con;
    //------
    public int started_level;
    public int showCount;



    /// <summary>
    /// Builds the PlayerPrefs key from nid and type. For example, nid 3 with type 1 gives
    /// "PUSH_3_1", so two entries sharing both values would overwrite each other's progress.
    /// </summary>
    public string GetKey()
    {
        return string.Format("PUSH_{0}_{1}", nid, type);
    }
    /// <summary>
    /// Joins the two progress numbers with an underscore. For example, started_level 12 and
    /// showCount 2 give "12_2", which UpdateValue splits back apart.
    /// </summary>
    public string GetValue()
    {
        return string.Format("{0}_{1}", started_level, showCount);
    }
    public void Save()
    {
        PlayerPrefs.SetString(GetKey(), GetValue());
    }
    /// <summary>
    /// Reads with an empty default. When no key has been saved yet, UpdateValue returns early and
    /// the current values stay as they are.
    /// </summary>
    public void Load()
    {
        UpdateValue(PlayerPrefs.GetString(GetKey(), string.Empty));
        
    }
    /// <summary>
    /// Expects the "started_level_showCount" form written by GetValue. The first part goes to
    /// started_level and the second to showCount. Null or empty input changes nothing.
    /// </summary>
    public void UpdateValue(string value)
    {
        if (string.IsNullOrEmpty(value)) return;
        var content = value.Split('_');
            
        started_level = int.Parse(content[0]);
        showCount = int.Parse(content[1]);
        
    }
}
#endregion
#region NOTICE
/// <summary>
/// Active notices with a countdown. noticeExist reports whether any remain, and the class stays
/// subscribed to LifeManager's tick only while at least one is left.
/// </summary>
public class NoticeInfo : BaseInfo {

    public ReactiveProperty<bool> noticeExist = new ReactiveProperty<bool>(false);
    public List<NoticeInfo_Json> listNoticeInfos = new List<NoticeInfo_Json>();

    /// <summary>
    /// Replaces the whole list on each call. Only notices that are activated and have time left are
    /// kept, and noticeExist is recomputed from what survives.
    /// </summary>
    public void UpdateInfo(ref List<NoticeInfo_Json> listJson)
    {
        listNoticeInfos.Clear();
        foreach (var json in listJson)
        {
            // Skips inactive notices and any with remain_time of zero or below. For example,
            // remain_time 0 is dropped, while remain_time 1 is kept.
            if (json.is_activate == 0 || json.remain_time <= 0) continue;
            listNoticeInfos.Add(json);
        }
        noticeExist.Value = listNoticeInfos.Count > 0;

        // Subscribes to the tick only when not already initialized, so repeated UpdateInfo calls
        // do not add extra handlers and count time down faster.
        if (!this.initalized.Value)
        {
            Singleton<LifeManager>.Instance.OnTicking += OnTick;
            initalized.Value = true;
        }
    }

    /// <summary>
    /// Returns true as soon as one kept notice has is_force equal to NoticeData.NOTICE_FORCE.FORCE.
    /// An empty list returns false.
    /// </summary>
    public bool IsForceNoticeExist()
    {
        foreach (var json in listNoticeInfos)
        {
            if (json.is_force == (int)NoticeData.NOTICE_FORCE.FORCE)
            {
                return true;
            }
        }
        return false;
        
    }

    /// <summary>
    /// Subtracts the elapsed seconds from each notice's remain_time. The loop runs from the end so
    /// that RemoveAt does not shift entries that have not been visited yet.
    /// </summary>
    private void OnTick(int sec)
    {
        for (int a = listNoticeInfos.Count - 1; a >= 0; a--)
        {
            NoticeInfo_Json json = listNoticeInfos[a];
            json.remain_time -= sec;
            if (json.remain_time <= 0)
            {
                listNoticeInfos.RemoveAt(a);
            }
        }
        // Once the list is empty it unsubscribes and clears initalized, so the next UpdateInfo
        // that brings in notices subscribes again.
        if (listNoticeInfos.Count == 0)
        {
            noticeExist.Value = false;
            Singleton<LifeManager>.Instance.OnTicking -= OnTick;
            initalized.Value = false;
        }
    }
}
/// <summary>
/// listID and listCount are parallel by position: listCount[i] is the amount for the reward with id
/// listID[i].
/// </summary>
public class OneClearBoosterRewardInfo
{
    public int step;
    public List<int> listID = new List<int>();
    public List<int> listCount = new List<int>();
}

/// <summary>
/// Three step-up display flags that Toggle always sets together to the same value.
/// </summary>
public class StepUpInfo{
    public bool isStepUp;
    public bool showLobbyProfileStepUp;
    public bool showPopupStepUp;

    /// <summary>
    /// Starts with all three flags false.
    /// </summary>
    public StepUpInfo()
    {
        Toggle(false);
    }
    public void Toggle(bool bValue)
    {
        isStepUp = bValue;
        showLobbyProfileStepUp = bValue;
        showPopupStepUp = bValue;
    }

}
/// <summary>
/// One-clear event state: step counts consecutive clears of the user's current level up to 3, and
/// remainTime counts down on LifeManager's tick until the event ends. Results only change the step
/// while the event is on, unlocked, and the level played is the user's current level.
/// </summary>
public class OneClearBoosterInfo : BaseInfo{
    public bool isStayMax;
    public int prevStep;
    public int boosterFailedStep;
    public bool showHatFX;

    public ReactiveProperty<int> remainTime = new ReactiveProperty<int>(0);
    /// <summary>
    /// Watched by subscribers. OnGameFail and the end of the event both set it back to 0.
    /// </summary>
    public ReactiveProperty<int> step = new ReactiveProperty<int>(0);        //이벤트 끝나면 0이 대입됨
    public ReactiveProperty<int> startLevel = new ReactiveProperty<int>(41);
    public StepUpInfo stepUp = new StepUpInfo();

    /// <summary>
    /// Defaults to an empty action, so invoking it is harmless until a handler is attached.
    /// </summary>
    public Action OnEventFinish = () => { };
    public List<OneClearBoosterRewardInfo> rewardInfo = new List<OneClearBoosterRewardInfo>();

    /// <summary>
    /// True only when time remains and the user's level has reached startLevel.
    /// </summary>
    public bool IsAvailable { get { return IsEventOn() && !IsLocked(); }  }

    public bool IsEventOn()
    {
        return remainTime.Value > 0;
    }
    /// <summary>
    /// Adds one to the level while isClearLevel is set. For example, with game_level 40 and
    /// startLevel 41, the event is locked normally but unlocked right after a clear, because 40 + 1
    /// = 41.
    /// </summary>
    public bool IsLocked()
    {
        int userLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
        if (GameGlobalData.isClearLevel) userLevel += 1;
        
        return userLevel < startLevel.Value ;
    }


    /// <summary>
    /// Applies the server's time and step. A null argument is ignored.
    /// </summary>
    public void UpdateValues(ref OneClearInfo_Json json)
    {
        if(json == null) return;

        remainTime.Value = json.oneClearReainTime;
        step.Value = json.oneClearStep;
        // prevStep trails step by one without going below zero. For example, step 2 gives prevStep
        // 1, and step 0 gives prevStep 0.
        prevStep = step.Value != 0 ? step.Value - 1 : 0;
        // Subscribes to the tick once. The flag is cleared again when the countdown ends.
        if (!this.initalized.Value)
        {
            Singleton<LifeManager>.Instance.OnTicking += OnTick;
            initalized.Value = true;
        }
    }
    /// <summary>
    /// Rebuilds rewardInfo from scratch. A null list leaves the old rewards untouched, while an
    /// empty list clears them.
    /// </summary>
    public void UpdateRewards(ref List<OneClearStepReward_Json> listJson){
        if (listJson == null) return;
        
        this.rewardInfo.Clear();
        foreach (var json in listJson)
        {
            var step = json.step;
            // Both strings are split on GameConstant.SEPARATOR_COMMA and read by the same index,
            // so the i-th id is paired with the i-th count. Each entry is parsed with int.Parse.
            var ids = json.reward_ids.Split(GameConstant.SEPARATOR_COMMA);
            var counts = json.reward_values.Split(GameConstant.SEPARATOR_COMMA);
            var info = new OneClearBoosterRewardInfo();
            info.step = step;
            for (int i = 0; i < ids.Length; i++)
            {
                info.listID.Add(int.Parse(ids[i]));
                info.listCount.Add(int.Parse(counts[i]));
            }
            rewardInfo.Add(info);
        }
    }
    /// <summary>
    /// True only when the level being played equals the user's current game_level, so replaying an
    /// earlier level never moves the step.
    /// </summary>
    public bool IsVaildLevel()
    {
        return  GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level;
    }
    /// <summary>
    /// Ignores results while the event is unavailable or for a level other than the current one.
    /// Otherwise success advances the step and failure resets it.
    /// </summary>
    public void UpdateOnGameResult(bool isSuccess, int level)
    {
        if (!IsAvailable) return;
        if (!IsVaildLevel()) return;

        if (isSuccess)
        {
            OnGameSuccess();
        }
        else
        {
            OnGameFail();
        }
    }
    /// <summary>
    /// Records the old step in prevStep before changing it. For example, step 1 becomes 2 with the
    /// step-up flags and hat effect on.
    /// </summary>
    private void OnGameSuccess()
    {
        
        showHatFX = true;
        prevStep = step.Value;
        // Step 3 is the top. A clear there keeps step at 3, turns the step-up flags and hat effect
        // off, and marks isStayMax.
        if (step.Value == 3)
        {
            showHatFX = false;
            stepUp.Toggle(false);
            isStayMax = true;
        }
        else
        {
            stepUp.Toggle(true);
            isStayMax = false;
            step.Value += 1;
        }
        Debug.LogFormat("[ONE CLEAR] step:{0} prev:{1} StepUP:{2} MaxStay:{3}", step.Value, prevStep, stepUp.isStepUp,isStayMax);
    }

    /// <summary>
    /// Any counted failure drops everything back to the start: step and prevStep become 0, and all
    /// step-up display flags are cleared.
    /// </summary>
    private void OnGameFail()
    {

        showHatFX = false;
        prevStep = 0;
        stepUp.Toggle(false);
        isStayMax = false;
        step.Value = 0;
    }

    /// <summary>
    /// Reconciles with the server's result after a game. Null input is ignored, as are games played
    /// while the event is off or on a level other than the current one.
    /// </summary>
    public void UpdateOnGameEnd(ref JsonOneClearResult json)
    {
        if (json == null) return;
        if (!IsEventOn()) return; 
        if (!IsVaildLevel()) return;
        // If the event is already running locally and the server reports a different step, the
        // server's step replaces the local one.
        if (initalized.Value && json.ev_oneclear_result.step != step.Value )
        {
            Debug.LogErrorFormat("[OneClear] Server[{0}] and client[{1}] value is diffenent ", json.ev_oneclear_result.step, step.Value);
            step.Value = json.ev_oneclear_result.step;
        }
        // If the event is not running locally but the server still reports time left, the server's
        // step and time are taken and the tick subscription starts, once, under the initalized
        // guard.
        if (!initalized.Value && json.ev_oneclear_result.oneClearReainTime > 0)
        {
            step.Value = json.ev_oneclear_result.step;
            remainTime.Value = json.ev_oneclear_result.oneClearReainTime;
            Singleton<LifeManager>.Instance.OnTicking += OnTick;
            initalized.Value = true;
        }
    }

    /// <summary>
    /// Subtracts the elapsed seconds from remainTime. For example, 5 seconds left with ticks of 3
    /// gives 2, and then -1, which ends the event.
    /// </summary>
    private void OnTick(int sec)
	{
        remainTime.Value -= sec;
	    // The end test is strictly below zero, so at exactly 0 IsEventOn already reports false
	    // while the tick stays subscribed until the next tick.
	    if (remainTime.Value < 0)
	    {
            if (OnEventFinish != null)
            {
                OnEventFinish();
            }
            step.Value = 0;
            Singleton<LifeManager>.Instance.OnTicking -= OnTick;
            initalized.Value = false;
	    }
	}
}
#endregion
