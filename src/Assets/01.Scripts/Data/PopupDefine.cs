using System.Collections.Generic;
using UnityEngine;

public class POPUP_DEFINE
{
    private static List<int> listPopup = new List<int>();
    private static int currentPopupState = 0;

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
        if (listPopup.Contains(popupID))
            return;

        listPopup.Add(popupID);
    }

    public static void PushLast(int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);
        if (listPopup.Contains(popupID))
            listPopup.Remove(popupID);

        listPopup.Add(popupID);
    }

    public static void MoveLast(int popupID)
    {
        Debug.LogError("[POPUP] Add : " + popupID);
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

        listPopup.Insert(index, popupID);
    }

    // 비어있는지 체크
    public static bool IsEmpty()
    {
        return (listPopup.Count == 0);
    }

    public static bool IsDisplayed()
    {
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
        return listPopup.IndexOf(popupID);
    }

    // 해당 팝업을 삭제한다.
    public static void Remove(int popupID)
    {
        listPopup.Remove(popupID);
    }

    // 모든 팝업을 삭제한다.
    public static void Clear()
    {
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

        return listPopup[listPopup.Count - 1];
    }

    public static void Print()
    {
        if (listPopup.Count == 0)
        {
            Debug.Log("Empty");
            return;
        }
        GameUtils.tempStringBuilder.Length = 0;
        for (int i = 0; i < listPopup.Count; i++)
        {
            GameUtils.tempStringBuilder.AppendFormat("[{0}] : {1}\n", i, listPopup[i]);
        }

        Debug.Log(GameUtils.tempStringBuilder.ToString());
    }

    public const int POPUP_NONE = -1;	            // 팝업 없음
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
}
