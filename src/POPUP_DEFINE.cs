/*
 * Keeps a process-wide stack of pending popup ids and a separate current-popup state, both in
 * static fields shared by every caller. Callers queue ids with Add, PushLast, MoveLast or Insert,
 * take the top with GetNextPopup, or look at it with PeekPopup. POPUP_STATE is set to the id on
 * screen, where 0 means none. The end of the list is the top of the stack. The class also defines
 * popup ids 1 to 93 and many alias names that map onto those same values.
 */
using System.Collections.Generic;
using UnityEngine;

public class POPUP_DEFINE
{
    /// <summary>
    /// Pending ids, with the last element shown first. Add and PushLast keep ids unique, but Insert
    /// can add a duplicate.
    /// </summary>
    private static List<int> listPopup = new List<int>();
    /// <summary>
    /// Independent of the list: no list method reads or writes it.
    /// </summary>
    private static int currentPopupState = 0;

    /// <summary>
    /// 0 means no popup is displayed, as IsDisplayed checks; other values are the popup ids below.
    /// </summary>
    public static int POPUP_STATE
    {
        get
        {
            return currentPopupState;
        }
        set
        {
            currentPopupState = value;
        }
    }

    // 등록된 팝업의 개수를 반환
    public static int GetPopupCount()
    {
        return listPopup.Count;
    }

    // 팝업을 등록
    public static void Add(int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);
        // Adding an id that is already queued does nothing and keeps its old position, unlike
        // PushLast.
        if (listPopup.Contains(popupID))
            return;

        listPopup.Add(popupID);
    }

    public static void PushLast(int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);
        // Moves an existing id to the top, or adds it there. Example: with list [3, 12],
        // PushLast(3) gives [12, 3].
        if (listPopup.Contains(popupID))
            listPopup.Remove(popupID);

        listPopup.Add(popupID);
    }

    public static void MoveLast(int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);
        // Unlike PushLast, an id that is not queued is not added.
        if (!listPopup.Contains(popupID))
            return;

        POPUP_DEFINE.PushLast(popupID);
    }

    public static void AddFirst(int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);
        if (listPopup.Contains(popupID))
            listPopup.Remove(popupID);

        listPopup.Insert(listPopup.Count, popupID);
    }

    // 팝업을 등록
    public static void Insert(int index, int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);

        // No duplicate check. Index 0 is the bottom, taken last, and an index above Count throws
        // ArgumentOutOfRangeException.
        listPopup.Insert(index, popupID);
    }

    // 비어있는지 체크
    public static bool IsEmpty()
    {
        return (listPopup.Count == 0);
    }

    public static bool IsDisplayed()
    {
        // Reads the state, not the list, so a non-empty queue with state 0 still reports false.
        return (POPUP_STATE != 0);
    }

    // 해당 팝업이 등록되어 있는지 체크

    public static bool IsContain(int popupID)
    {
        return listPopup.Contains(popupID);
    }

    public static void Log()
    {
        for (int i = 0; i < listPopup.Count; i++)
        {
            Debug.LogFormat("[POPUP_QUEUE] {0}  ID : {1}", i, listPopup[i]);
        }
    }

    // 해당 팝업의 인덱스를 반환
    public static int GetIndex(int popupID)
    {
        // Returns -1 when the id is not queued; index 0 is the bottom of the stack.
        return listPopup.IndexOf(popupID);
    }

    // 해당 팝업을 삭제한다.
    public static void Remove(int popupID)
    {
        // Removes only the first occurrence, so a duplicate added through Insert stays queued.
        listPopup.Remove(popupID);
    }

    // 모든 팝업을 삭제한다.
    public static void Clear()
    {
        // Does not reset POPUP_STATE.
        listPopup.Clear();
    }

    // 현재 팝업상태 확인
    public static int GetNowPopupState()
    {
        return POPUP_STATE;
    }

    // 다음 팝업 가져오기
    public static int GetNextPopup()
    {
        // Pops the top. Example: after Add(3) and Add(12), successive calls return 12, then 3,
        // then POPUP_NONE.
        if (listPopup.Count == 0)
            return POPUP_NONE;

        int popupID = listPopup[listPopup.Count - 1];

        listPopup.RemoveAt(listPopup.Count - 1);

        return popupID;
    }

    public static int PeekPopup()
    {
        if (listPopup.Count == 0)
            return POPUP_NONE;

        // Returns the top without removing it.
        return listPopup[listPopup.Count - 1];
    }

    public static void Print()
    {
        if (listPopup.Count == 0)
        {
            Debug.Log("Empty");
            return;
        }
        // Uses the shared builder from GameUtils and empties it first, so any text it held is
        // lost.
        GameUtils.tempStringBuilder.Length = 0;
        for (int i = 0; i < listPopup.Count; i++)
        {
            GameUtils.tempStringBuilder.AppendFormat("[{0}] : {1}\n", i, listPopup[i]);
        }

        Debug.Log(GameUtils.tempStringBuilder.ToString());
    }

    /// <summary>
    /// GetNextPopup and PeekPopup return -1 on an empty list, which is distinct from the state
    /// value 0 that means no popup is shown.
    /// </summary>
    public const int POPUP_NONE = -1;	            // 팝업 없음
    /// <summary>
    /// Each value from 1 to 93 is assigned once in this block. Every shorter name further down is
    /// an alias for one of these values or for 0.
    /// </summary>
    public const int POPUP_LEVELINFO = 1;	        // 레벨정보
    public const int POPUP_ASKMOVE = 2;	            // 이동요청
    public const int POPUP_COINSHOP = 3;	        // 코인샵
    public const int POPUP_CONNECTION = 4;	        // 연결중
    public const int POPUP_INVITE = 5;	            // 친구초대
    public const int POPUP_ITEMUNLOCK = 6;	        // 아이템해금
    public const int POPUP_LIFESHOP = 7;	        // Life 상점
    public const int POPUP_LOADING = 8;	            // 로딩
    public const int POPUP_LOBBYITEMSHOP = 9;	    // 로비 아이템 샾
    public const int POPUP_MESSAGE = 10;            // 메시지
    public const int POPUP_LOBBYOPTION = 11;	    // 로비 옵션
    public const int POPUP_RANKING = 12;            // 랭킹
    public const int POPUP_SENDLIFE = 13;           // Life 보내기
    public const int POPUP_SENDMOVE = 14;           // Move 보내기
    public const int POPUP_ASKLIFE = 15;            // Life 요청
    public const int POPUP_CONTINUE = 16;           // 계속하기
    public const int POPUP_INGAMEOPTION = 17;       // 인게임 옵션
    public const int POPUP_INGAMEITEMSHOP = 18;     // 인게임 아이템 샾
    public const int POPUP_ITEMUSE = 19;            // 아이템 사용
    public const int POPUP_LEVELCLEAR = 20;         // 레벨 완료
    public const int POPUP_LEVELFAIL = 21;          // 레벨 실패
    public const int POPUP_FACEBOOKSUCCESS = 22;    // 페이스북 성공
    public const int POPUP_FULLLIFE = 23;           // FULL -> SUC
    public const int POPUP_INGAMESTART = 24;        // 인게임 시작
    public const int POPUP_FACEBOOKLOGIN = 25;      // 페이스북 로그인
    public const int POPUP_FREELIFE = 26;           // 무료 라이프
    public const int POPUP_LEAGUERANKING = 27;      // 리그 랭킹
    public const int POPUP_LEAGUESTARTINFORM = 28;  // 리그 시작 정보
    public const int POPUP_LEAGUEREWARDINFORM = 29; // 리그 보상 정보
    public const int POPUP_LEAGUETIERSTEPINFORM = 30; // 리그 등급 승급 정보
    public const int POPUP_LEAGUEREWARD = 31;       // 리그 보상
    public const int POPUP_LEAGUERESULT = 32;       // 리그 결과
    public const int POPUP_LEAGUEREJOIN = 33;       // 리그 다시 가입
    public const int POPUP_LEAGUEREWARDINFROM_NONBEGINNER = 34; // 리그 보상 정보
    public const int POPUP_LEAGUETIERSTEPINFORM_NONBEGINNER = 35; // 리그 등급 승급 정보
    public const int POPUP_QUEST = 36; // 퀘스트 정보
    public const int POPUP_QUESTCONINUE = 37; // 퀘스트 끝내기
    public const int POPUP_BUNNYQUEST = 38; // 달글쇠 퀘스트
    public const int POPUP_STARTERPACK = 39; // 스타터 팩
    public const int POPUP_REVIEW = 40;
    public const int POPUP_REVIEW_SORRY = 41;
    public const int POPUP_CROSSPROMOTION = 42; // 크로스 프로모션
    public const int POPUP_AD_REWARD = 43; // 광고 보상
    public const int POPUP_AD_EXHAUSTED = 44; // 광고 모두 소진
    public const int POPUP_QUIT = 45; // 게임 종료
    public const int POPUP_FORCEUPDATE = 46; // 강제 업데이트
    public const int POPUP_MINIMAP = 47; // 미니맵
    public const int POPUP_TROPHYCONTEST = 48; // 트로피 콘테스트
    public const int POPUP_ITEMRECOMMEND = 49; // 아이템 추천
    public const int POPUP_COINSALEINFO = 50; // 코인 세일 정보
    public const int POPUP_TREASURELEVELINFO = 51; // 트레저 프래픽 레벨 정보
    public const int POPUP_TREASUREOPEN = 52; // 트레저 맵 오픈 정보
    public const int POPUP_TREASURELEVELCLEAR = 53; // 트레저 레벨 완료
    public const int POPUP_TREASURELEVELFAIL = 54; // 트레저 레벨 실패
    public const int POPUP_TREASUREREWARDINFO = 55; // 트레저 레벨 보상 정보
    public const int POPUP_TREASUREREWARD = 56; // 트레저 레벨 보상
    public const int POPUP_TREASURECONNECTION = 57; // 트레저 연결중
    public const int POPUP_TREASUREEND = 58; // 트레저 종료
    public const int POPUP_JOYCEHAPPINESS = 59; // 조이스 행복도
    public const int POPUP_FINDTOY = 60; // 장난감 찾기
    public const int POPUP_JOYCETUTORIAL = 61; // 조이스 튜토리얼
    public const int POPUP_DAILYTUTORIAL = 62; // 데일리 챌린지 튜토리얼
    public const int POPUP_COINSHOP_AD = 63; // 코인 샵 광고
    public const int POPUP_QUESTREWARDMORE = 64; // 퀘스트 보상 더 받기
    public const int POPUP_WELCOMEBACK = 65; // welcome back
    public const int POPUP_TREASURECONTINUE = 66;
    public const int POPUP_ONE_CLEAR = 67; // 원 클리어
    public const int POPUP_NOTICE = 68; // Notice
    public const int POPUP_IAP_FAIL = 69; // IAP Fail
    public const int POPUP_IOS_PUSH_ASK = 70; // Ask IOS Notification

    /// <summary>
    /// Numbering runs without gaps up to 93. Ids are compared as plain ints, so a new id reusing an
    /// existing value would match the older popup.
    /// </summary>
    public const int POPUP_GACHA = 71; // Gacha
    public const int POPUP_COSTUME = 72; // Costume

    public const int POPUP_GACHA_TUTORIAL = 73; // GachaTutorial

    public const int POPUP_WELCOMEBACK_OVER7DAYS_REWARD = 74; // welcome back reward

    public const int POPUP_WELCOMEBACK_OVER7DAYS_INFORM = 75; // welcome back inform

    public const int POPUP_INVITEFRIENDS = 76; // friend invite inform
    public const int POPUP_SHAREINTRO = 77; // Lobby share inform
    public const int POPUP_SHAREREWARD = 78;

    public const int POPUP_AWS_CHALLENGE_INFO = 79; // 어워드 챌린지
    public const int POPUP_AWS_CHALLENGE_PROGRESS = 80; // 어워드 챌린지
    public const int POPUP_AWS_CHALLENGE_REWARD = 81; // 어워드 챌린지

    public const int POPUP_PLAYTUTORIAL = 82; // 플레이 튜토리얼

    public const int POPUP_EVENT_SALE = 83; // 세일 이벤트

    public const int POPUP_EVENT_SALE_COMPLETE = 84; // 세일 이벤트 completed

    public const int POPUP_OPTIMOVE_TARGETING = 85;

    public const int POPUP_CROWN_COMINGSOON = 86;

    public const int POPUP_CROWN_INFO = 87;

    public const int POPUP_CROWN_REWARD = 88;

    public const int POPUP_CROWN_RANKING = 89;

    public const int POPUP_SUCCESS_SHARE = 90;

    public const int POPUP_LEAGUE_NOTICE = 91;

    public const int POPUP_XMAS_TUTORIAL = 92; // Christmas tutorial
    public const int POPUP_XMAS_EVENT_TUTORIAL = 93; // Christmas event tutorial

    // Names the popups use for the ids above (0 = no popup shown)
    public const int NONE = 0;
    /// <summary>
    /// Six names for 0, the value POPUP_STATE holds when no popup is shown. They differ from
    /// POPUP_NONE (-1).
    /// </summary>
    public const int None = 0;
    public const int InHouse = 0;
    public const int POPUP_DEFAULT = 0;
    public const int POPUP_TYPE_EMPTY = 0;
    public const int POPUPSTATE_NONE = 0;
    /// <summary>
    /// LevelInfo and HOME_ON both equal POPUP_LEVELINFO (1), so either name matches the same state.
    /// </summary>
    public const int LevelInfo = POPUP_LEVELINFO;
    public const int HOME_ON = POPUP_LEVELINFO;
    public const int LevelInfo_StartItem = POPUP_ITEMRECOMMEND;
    /// <summary>
    /// Three aliases of POPUP_COINSHOP (3).
    /// </summary>
    public const int CoinShop = POPUP_COINSHOP;
    public const int COIN_SHOP = POPUP_COINSHOP;
    public const int BuyCoin = POPUP_COINSHOP;
    /// <summary>
    /// Six aliases of POPUP_CONNECTION (4), from ConnectionLost through POPUP_AdFail. Changing that
    /// constant moves all of them.
    /// </summary>
    public const int ConnectionLost = POPUP_CONNECTION;
    public const int ServerConnectPopup = POPUP_CONNECTION;
    public const int POPUPSTATE_CONNECTION_POPUP = POPUP_CONNECTION;
    public const int NETWORK_FAIL = POPUP_CONNECTION;
    public const int Error = POPUP_CONNECTION;
    public const int POPUP_AdFail = POPUP_CONNECTION;
    public const int UnlockedTool = POPUP_ITEMUNLOCK;
    /// <summary>
    /// Both names alias POPUP_LIFESHOP (7).
    /// </summary>
    public const int InfiniteLivePopup = POPUP_LIFESHOP;
    public const int POPUP_PlusLifePopup = POPUP_LIFESHOP;
    public const int LobbyItemShop = POPUP_LOBBYITEMSHOP;
    public const int POPUP_LobbyItemShop = POPUP_LOBBYITEMSHOP;
    public const int MessageAlert = POPUP_MESSAGE;
    public const int POPUPSTATE_RANKING = POPUP_RANKING;
    public const int SendHeartPopup = POPUP_SENDLIFE;
    public const int POPUPSTATE_SEND_LIFE = POPUP_SENDLIFE;
    public const int POPUP_ItemShop = POPUP_INGAMEITEMSHOP;
    /// <summary>
    /// EVENT_FAIL_POPUP is the level fail id, 21.
    /// </summary>
    public const int EVENT_FAIL_POPUP = POPUP_LEVELFAIL;
    public const int FBLogInFinish = POPUP_FACEBOOKSUCCESS;
    public const int FBLogInPopup = POPUP_FACEBOOKLOGIN;
    public const int POPUP_ZeroLife = POPUP_FREELIFE;
    /// <summary>
    /// The league aliases map onto ids 27 to 35, one each, except 32 (POPUP_LEAGUERESULT), which
    /// has no alias here.
    /// </summary>
    public const int League = POPUP_LEAGUERANKING;
    public const int League_Bg = POPUP_LEAGUESTARTINFORM;
    public const int BeginnerLeagueBeforeStart = POPUP_LEAGUEREWARDINFORM;
    public const int LeagueInfo = POPUP_LEAGUETIERSTEPINFORM;
    public const int League_Reward = POPUP_LEAGUEREWARD;
    public const int LeagueQuestionPopup = POPUP_LEAGUEREJOIN;
    public const int LeagueFull = POPUP_LEAGUEREWARDINFROM_NONBEGINNER;
    public const int LeagueExitResult = POPUP_LEAGUETIERSTEPINFORM_NONBEGINNER;
    public const int Quest = POPUP_QUEST;
    /// <summary>
    /// RUNNING_POPUP is another name for the quest id 36.
    /// </summary>
    public const int RUNNING_POPUP = POPUP_QUEST;
    public const int CONTINUE_POPUP = POPUP_QUESTCONINUE;
    public const int BUNNY_QUEST_POPUP = POPUP_BUNNYQUEST;
    public const int StarterPack = POPUP_STARTERPACK;
    public const int STARTER_PACK = POPUP_STARTERPACK;
    public const int Review = POPUP_REVIEW;
    public const int REVIEW_POP_UP = POPUP_REVIEW;
    public const int REVIEW_SORRY_POP_UP = POPUP_REVIEW_SORRY;
    public const int CrossPromotion = POPUP_CROSSPROMOTION;
    /// <summary>
    /// Three aliases of POPUP_AD_REWARD (43).
    /// </summary>
    public const int AdRewardPopup = POPUP_AD_REWARD;
    public const int POPUP_AdReward = POPUP_AD_REWARD;
    public const int COIN_AD_REWARD = POPUP_AD_REWARD;
    public const int NoAdPopup = POPUP_AD_EXHAUSTED;
    public const int POPUP_AdBlock = POPUP_AD_EXHAUSTED;
    public const int Update = POPUP_FORCEUPDATE;
    public const int CoinSaleInfo = POPUP_COINSALEINFO;
    public const int COIN_SALE_INFO_POPUP = POPUP_COINSALEINFO;
    public const int POPUP_TreausreLevelInfo = POPUP_TREASURELEVELINFO;
    public const int TreasureReward = POPUP_TREASUREREWARD;
    public const int COIN_AD = POPUP_COINSHOP_AD;
    public const int WelcomebackPopup = POPUP_WELCOMEBACK;
    public const int TreasureContinue = POPUP_TREASURECONTINUE;
    public const int OneClearPopup = POPUP_ONE_CLEAR;
    public const int NewNoticePopup = POPUP_NOTICE;
    public const int GachaPopup = POPUP_GACHA;
    public const int ClosetPopup = POPUP_COSTUME;
    public const int GachaTutorialPopup = POPUP_GACHA_TUTORIAL;
    public const int Over7daysWelcomebackPopup = POPUP_WELCOMEBACK_OVER7DAYS_REWARD;
    public const int Over7daysAlreadyReceiveReward = POPUP_WELCOMEBACK_OVER7DAYS_INFORM;
    public const int SharePopup = POPUP_SHAREINTRO;
    /// <summary>
    /// Five aliases spread over the challenge ids 79 to 81.
    /// </summary>
    public const int AmazonChallengeInformPoup = POPUP_AWS_CHALLENGE_INFO;
    public const int AWS_CHALLENGE_INFO_ON = POPUP_AWS_CHALLENGE_INFO;
    public const int AWS_CHALLENGE_PROGRESS_ON = POPUP_AWS_CHALLENGE_PROGRESS;
    public const int AmazonChallengeRewardPopup = POPUP_AWS_CHALLENGE_REWARD;
    public const int AWS_CHALLENGE_REWARD_ON = POPUP_AWS_CHALLENGE_REWARD;
    /// <summary>
    /// EventSale and EventSaleStarterPack are the same id, 83, so the two cannot be told apart by
    /// value.
    /// </summary>
    public const int EventSale = POPUP_EVENT_SALE;
    public const int EventSaleStarterPack = POPUP_EVENT_SALE;
    public const int OptimoveCuration = POPUP_OPTIMOVE_TARGETING;
    public const int XmasTutorial = POPUP_XMAS_TUTORIAL;
    public const int Xmas_Event_Tutorial = POPUP_XMAS_EVENT_TUTORIAL;

    /// <summary>
    /// The nested classes below group further aliases under their own scopes. Each None, NONE or
    /// IDLE member among them is 0.
    /// </summary>
    public static class Popup
    {
        public const int None = 0;
        public const int InGameStartPopup = POPUP_INGAMESTART;
    }

    public static class PopupStates
    {
        public const int None = 0;
    }

    public static class POPUP_STATES
    {
        public const int IDLE = 0;
    }

    public static class PopupInformation
    {
        /// <summary>
        /// AutoStart shares id 1 with the level info popup, and EventSaleCurtain shares 83 with
        /// EventSale.
        /// </summary>
        public const int AutoStart = POPUP_LEVELINFO;
        public const int TreasureBoxStart = POPUP_TREASUREOPEN;
        public const int EventSaleCurtain = POPUP_EVENT_SALE;
    }

    public static class STATE
    {
        public const int NONE = 0;
        public const int POPUP_LOADING = POPUP_DEFINE.POPUP_LEVELINFO;     // the level is entered through its level info popup
        /// <summary>
        /// These repeat the outer values. The POPUP_DEFINE qualifier makes the name resolve to the
        /// outer constant rather than to the member being declared.
        /// </summary>
        public const int POPUP_NOTICE = POPUP_DEFINE.POPUP_NOTICE;
        public const int POPUP_ONE_CLEAR = POPUP_DEFINE.POPUP_ONE_CLEAR;
    }

    public static class POP
    {
        public const int NONE = 0;
        /// <summary>
        /// OFFLINE is the connection id 4, and STORY is the share intro id 77.
        /// </summary>
        public const int OFFLINE = POPUP_CONNECTION;
        public const int STORY = POPUP_SHAREINTRO;
    }

    public static class Define
    {
        public const int NONE = 0;
        /// <summary>
        /// SELECT_POPUP is id 1, the level info popup.
        /// </summary>
        public const int SELECT_POPUP = POPUP_LEVELINFO;
        public const int SHOP_POPUP = POPUP_COINSHOP;
        public const int NETWORK_ERROR_POPUP = POPUP_CONNECTION;
        public const int GACHA_POPUP = POPUP_GACHA;
        public const int COSTUME_POPUP = POPUP_COSTUME;
    }

    /// <summary>
    /// Members share values: ContinuePopup, Block and DeadlineExtensionPopup are all 16, so
    /// ToString on that value may return any of those names. Compare by value, casting to int to
    /// match POPUP_STATE.
    /// </summary>
    public enum POPUP
    {
        NONE = 0,
        CoinShop = POPUP_COINSHOP,
        NotOnline = POPUP_CONNECTION,
        ContinuePopup = POPUP_CONTINUE,
        Block = POPUP_CONTINUE,
        DeadlineExtensionPopup = POPUP_CONTINUE,
        QuestContinuePopup = POPUP_QUESTCONINUE,
        TreasureContinuePopup = POPUP_TREASURECONTINUE,
    }

    public enum POPUP_TYPE
    {
        /// <summary>
        /// Each value equals the matching outer id, so an int cast compares directly with
        /// POPUP_STATE.
        /// </summary>
        FAIL_PLEASE_RETRY = POPUP_CONNECTION,
        WELCOMEBACK = POPUP_WELCOMEBACK,
        WELCOMEBACK_OVER_7_DAYS_REFWARD = POPUP_WELCOMEBACK_OVER7DAYS_REWARD,
        WELCOMEBACK_OVER_7_DAYS_INFORM = POPUP_WELCOMEBACK_OVER7DAYS_INFORM,
    }

    public enum POP_TYPE
    {
        /// <summary>
        /// Its single member equals POPUP_LEVELINFO (1).
        /// </summary>
        LevelInfoPopup = POPUP_LEVELINFO,
    }
}
