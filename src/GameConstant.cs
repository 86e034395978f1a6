/*
 * Shared enums and static values for ads, tutorials, networking, popups, reviews, localization and
 * analytics. Most fields are static readonly and so are fixed once the class loads. The AD_*
 * counters, KEY_COUNTRY and the PURCHASE_COIN_* strings are plain static and can be reassigned at
 * runtime. The three expression-bodied URL properties are recomputed from an environment variable
 * on every read.
 */
using System.Collections.Generic;


public class GameConstant
{
    public enum QuestADType
    {
        Quest_Add       = 0,
        Quest_Cancel    = 1,
        Quest_Reward_X2 = 2         
    } 
     
    /// <summary>
    /// Values run from 0 to 4 in declaration order, so MAX_COUNT equals 5, the number of flags. A
    /// new flag must go above MAX_COUNT to keep that true.
    /// </summary>
    public enum FlagType
    {
        JOYCE_DAYLY_MISSION_TUTORIAL = 0,
        CLUB_LOBBY_TUTORIAL,
        CLUB_RECOMMEND_TUTORIAL,
        CLUB_SEARCH_TUTORIAL,
        CLUB_CREATE_TUTORIAL,

        MAX_COUNT
    }

    /// <summary>
    /// Explicit values keep each ad type's number fixed even if entries are reordered.
    /// </summary>
    public enum ADType
    {
        NONE = 0,
        R_QUEST_ADD_1 = 1,

        R_LIFE_ADD_1 = 2,
        R_BOOSTER = 3,

        R_COIN_ADD_1 = 4,       //유저의 코인이 250%로 증가합니다.

        _DO_NOT_USE_ = 5, //하는일없이 넘겨지면 무한대로 넘어감

        I_PLAY_2 = 6,
        I_QUIT = 7,

        R_QUEST_SKIP = 8,
        R_TREASURE_BOOSTER = 9, // 보물찾기 - 해당보물 부스터 지급

        R_QUEST_REWARD_MULTIPLE = 10, //퀘스트 아이템 보상 n배
    }

    // Start boosters by item id (iid)
    public enum ItemType
    {
        UFO_BONUS = 6,
        TURTLE_BONUS = 7,
        MOVE_3MORE = 8,
    }

    public static readonly char[] SEPARATOR_COMMA = new char[] { ',' };
    /// <summary>
    /// Durations are in seconds: ONE_DAY is 86400, ONE_HOUR is 3600 and HALF_HOUR is 1800.
    /// </summary>
    public static readonly int ONE_DAY = 60 * 60 * 24;              //24h
    public static readonly int ONE_HOUR = 60 * 60;                  //1h
    public static readonly int HALF_HOUR = 60 * 30;                 //30min
    public static readonly int ONE_MINUTE = 60;                     //1min
    public static readonly string EMPTY_CA_UID = "none";
    public static readonly string OFF_CA_UID = "off";

    public static readonly string FB_SENDTYPE_REQUEST_LIFE = "Request Life";
    public static readonly string FB_SENDTYPE_SEND_LIFE = "Send Life";
    public static readonly string FB_SENDTYPE_INVITE = "Invite";

	public static readonly int INFINITY_LIFE_DEV = 180;
	public static readonly int AD_RETRY_COUNT = 3; //광고가 못들어오면 3회까지 시도후 튕겨냄.

    public static readonly int REVIEW_STATE_NOT_REACH_LEVEL  = 0;
    public static readonly int REVIEW_STATE_NOT_WRITE_REVIEW = 1;
    public static readonly int REVIEW_STATE_WRITE_COMPLETE   = 2;
 
    public static readonly string REVIEW_WRITE_STATE = "review_write_state";
    /// <summary>
    /// This constant and OPTION_ID_REVIEW_PLAYCOUNT hold the same string, so a lookup through
    /// either one uses the same key.
    /// </summary>
    public static readonly string REVIEW_PLAY_COUNT  = "review_playcount"; //Local에 저장된 플레이 시도 수(퍼스트레벨 후 시작)
    public static readonly string OPTION_ID_REVIEW_FIRST_LEVEL = "review_first_level";
    public static readonly string OPTION_ID_REVIEW_PLAYCOUNT = "review_playcount";

    public static readonly string OPTION_ID_CONTINUE_FAIL_REWARD_COUNT = "ad_continue_fail_count";
    
    public static readonly string OPTION_ID_LIFE_SHOP_FRAME2 = "lifeshop_use_frame2";
    public static readonly string OPTION_ID_CHALLENGE_LEVEL = "challenge_level"; 
    public static readonly string OPTION_ID_IS_ON_CROSSPROMOTION = "is_on_crosspromotion";

    public static readonly string OPTION_ID_IS_ON_QUESTTUTORIAL = "is_on_quest_tutorial";
    public static readonly string OPTION_ID_IS_ON_EMAILPERMISSION = "is_on_email";
    public static readonly string OPTION_ID_WORLD_RANKING_ACTIVATED = "world_ranking_activated";

    public static readonly string GAMEOPTION_ID_JOYCE_MISSION_1 = "joyce_mission1_count";
    public static readonly string GAMEOPTION_ID_JOYCE_MISSION_2 = "joyce_mission2_count";

    /// <summary>
    /// Entries run from Unhappiness to Happiness, so the index order follows that mood scale; each
    /// entry ends with an underscore.
    /// </summary>
    public static readonly string[] JOYCE_MENTS =
    {
        "Outgame_Description_Joyce_Ment_Unhappiness_",
        "Outgame_Description_Joyce_Ment_Bored_",
        "Outgame_Description_Joyce_Ment_Pleasure_",
        "Outgame_Description_Joyce_Ment_Happiness_",
    };

    public static readonly string POOL_GOODS = "PoolManager_Goods";
    public static readonly string PREFAB_GOODS = "FX_GoodsEarn";
    public static readonly string GOODS_PREFAB_HEART = "FX_LifeAcquireA";
    public static readonly string GOODS_PREFAB_COIN = "FX_CoinAcquireA";
    public static readonly string GOODS_PREFAB_MEDAL = "FX_MedalAcquireA";
    public static readonly string GOODS_PREFAB_ACQUIRE = "FX_GoodsAcquire";
    public static readonly string GOODS_PREFAB_ACQUIRE_S = "FX_GoodsAcquireS";

    public static readonly float EARN_GOODS_MOVE_AROUND_SPEED = 0.15f;

    public static readonly string LOCALE_CODE = "locale_code_str";
    /// <summary>
    /// string.Format fills the {0} placeholder, giving a distinct key for each value.
    /// </summary>
    public static readonly string LOCALE_VERSION_FORMAT = "locale_version_{0}";

    public static readonly int LOCALE_NOT_EXIST = 0;
    public static readonly float LOCALE_DOWNLOAD_TIMEOUT = 10.0f;
    public static readonly int LOCALE_DOWNLOAD_RETRY_COUNT = 2;

    /// <summary>
    /// Rebuilt on every read. If the environment variable is set, everything up to and including
    /// its last '/' becomes the base, so "a/b/api" gives "a/b/", and a value with no '/' gives an
    /// empty base. Otherwise a fixed base is used. The {0} placeholder is left for the caller to
    /// fill.
    /// </summary>
    public static string LOCALE_LANGUAGE_PACK_PATH_DEV_FORAMT => (System.Environment.GetEnvironmentVariable("HEXA_SERVER_URL") is string url ? url.Substring(0, url.LastIndexOf('/') + 1) : "https://cdn.game-assets.example/magiccat/") + "language/dev/{0}.txt";
    /// <summary>
    /// Uses the same base rule as the dev path, ending in the real language folder instead.
    /// </summary>
    public static string LOCALE_LANGUAGE_PACK_PATH_REAL_FORAMT => (System.Environment.GetEnvironmentVariable("HEXA_SERVER_URL") is string url ? url.Substring(0, url.LastIndexOf('/') + 1) : "https://cdn.game-assets.example/magiccat/") + "language/real/{0}.txt";

    public static readonly string OPTION_ID_RETRY = "network_retry";
    public static readonly string OPTION_ID_CONNECTION_TIMEOUT = "connection_timeout";
    public static readonly string OPTION_ID_TIMEOUT = "timeout";
    /// <summary>
    /// Timeouts are doubles and retry counts are ints; the auth check and game start use shorter
    /// timeouts than the defaults.
    /// </summary>
    public static readonly int NETWORK_DEFAULT_RETRY_COUNT = 2;
    public static readonly double NETWORK_DEFAULT_CONNECTION_TIMEOUT = 10.0d;
    public static readonly double NETWORK_DEFAULT_TIMEOUT = 20.0d;
    public static readonly int NETWORK_CHECK_INITIAL_VERSION_CHECK_RETRY_COUNT = 0;
    public static readonly int NETWORK_CHECK_AUTH_RETRY_COUNT = 2;
    public static readonly double NETWORK_CHECK_AUTH_CONNECTION_TIMEOUT = 2.0d;
    public static readonly double NETWORK_CHECK_AUTH_TIMEOUT = 10.0d;
    public static readonly double NETWORK_GAME_START_CONNECTION_TIMEOUT = 3.0d;
    public static readonly double NETWORK_GAME_START_TIMEOUT = 5.0d;
    public static readonly float MESSAGE_FETCH_TIME = 120.0f;
    public static readonly int CHECK_TREASURE_TIME = 10;

    public static readonly string POPUP_LAST_PLAY_DAY = "last_play_day";
    public static readonly string POPUP_TODAY_SESSION = "today_session";
    /// <summary>
    /// The stored key is spelled "popup_view_cout", so code must use this constant, not a retyped
    /// string, to reach the same entry.
    /// </summary>
    public static readonly string POPUP_VIEW_COUNT = "popup_view_cout";

    public static readonly int POPUP_FB_LOGIN_SUCCESS = 1;
    public static readonly int POPUP_LIFE_SEND = 2;
    public static readonly int POPUP_INVITE_FRIENDS = 3;
    public static readonly int POPUP_STARTER_PACKAGE = 4;
    public static readonly int POPUP_LEAGUE = 5;
    public static readonly int POPUP_QUEST = 6;
    public static readonly int POPUP_FB_LOGIN_INDUCEMENT = 7;


    public static readonly string ANIM_EVT_FUNC_PLAYSOUND = "PlaySound";

    public static int AD_UNLIMIT_VIEW_COUNT = 255;
    public static int AD_INTERSTITIAL_PLAY_NOT_USE = 0;
    public static int AD_INTERSTITIAL_PLAY_UNLOCK_LEVEL = 15;
    public static int AD_INTERSTITIAL_PLAY_SINCE = 1;
    public static int AD_INTERSTITIAL_PLAY_COUNT_BEFORE = 5;
    public static int AD_INTERSTITIAL_PLAY_COUNT_AFTER = 3;

    public static int AD_INTERSTITIAL_QUIT_NOT_USE = 0;
    public static int AD_INTERSTITIAL_QUIT_UNLOCK_LEVEL = 15;
    public static int AD_INTERSITITAL_QUIT_SINCE = 1;
    public static int AD_INTERSTITIAL_COUNTRY_REFRESH_5MIN = 300;
    public static string KEY_COUNTRY = "user_country";

    public static string PURCHASE_COIN_USER_CLICK = "User click";
    public static string PURCHASE_COIN_STORE_SUCCESS = "Store success";
    public static string PURCHASE_COIN_STORE_FAIL = "Store fail";
    public static string PURCHASE_COIN_PURCHASE_SUCCESS = "Purchase success";
    public static string PURCHASE_COIN_PURCHASE_FAIL = "Purchase fail";

    public enum ADActionType
    {
        IMPRESSION = 1,
        START = 2,
        FAILED = 3
    };

    /// <summary>
    /// Uses the same environment-variable base rule as the language pack paths, followed by a fixed
    /// query string.
    /// </summary>
    public static string IP_API_URL => (System.Environment.GetEnvironmentVariable("HEXA_SERVER_URL") is string url ? url.Substring(0, url.LastIndexOf('/') + 1) : "https://pro.ip-api.com/") + "json/?fields=49155&key=YOUR_IP_API_KEY"; //유럽 체크
    public static readonly string urlPolicy = "http://policy.game-site.example/pp.html"; //프라이버시 정책 페이지

    /// <summary>
    /// Matching is by exact, case-sensitive string. Both codes for Greece (GR, EL) and for the
    /// United Kingdom (GB, UK) are listed, so either form matches.
    /// </summary>
    public static readonly List<string> listEUCountryCode = new List<string>
    {
        "BE", "BG", "CZ", "DK", "DE", "EE", "IE", "GR", "ES", "FR", "HR", "IT", "CY", "LV", "LT", "LU", "HU", "MT", "NL", "AT", "PL", "PT", "RO", "SI", "SK", "FI", "SE", "GB", "IS", "LI", "NO", "CH", "EL", "UK"
    };
}
