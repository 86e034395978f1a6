/*
 * Handles the game's traffic to its HTTP API server. Startup picks the server address, checks the
 * version, looks up the country code and prepares Firebase. The Facebook login path runs an auth
 * check, then game_init, then loads the Lobby scene. Each request is a JSONObject holding a cmd,
 * an id of 0 and a params object, and its string goes to a new ServerProxy with shared retry and
 * timeout settings. Any queued offline data is uploaded first, and callbacks resume the waiting
 * request. Callbacks update shared flags such as downloadGameInitCompleted, isNetWorking and
 * offLineSendPot, close popups and hide the blocker that ShowLoadingAnimation shows.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class NetworkManager : Singleton<NetworkManager>
{
    public ForceUpdate forceUpdate;
    public bool checkAuthFinished = false;
    public Subject<Unit> authFinishNotification = new Subject<Unit>();
    /// <summary>
    /// Set true once a non-empty game_init response has been applied, and also by any game_start
    /// response, even one that fails to parse.
    /// </summary>
    public bool downloadGameInitCompleted = false;
    public string mapVersionStr = string.Empty;
    /// <summary>
    /// The shared retry count and two timeouts go to every SendMessage call here except game_start,
    /// which uses 0 retries and its own constants. Start replaces both timeouts with stored values.
    /// </summary>
    public int retry = GameConstant.NETWORK_DEFAULT_RETRY_COUNT;
    public double connectionTimeout = GameConstant.NETWORK_DEFAULT_CONNECTION_TIMEOUT;
    public double timeout = GameConstant.NETWORK_DEFAULT_TIMEOUT;

    /// <summary>
    /// Long-lived proxy used for the version and auth checks; each Callfor method makes its own
    /// local ServerProxy that hides this field.
    /// </summary>
    public ServerProxy proxy = new ServerProxy();

    private string topic = "TestTopic";

    /// <summary>
    /// Always replaced in Awake, so this value only holds before Awake runs.
    /// </summary>
    private string serverURL = "https://dev.game-api.example/magiccat/api.php";

    public string ServerURL {
        get {
            return this.serverURL;
        }
    }

    /// <summary>
    /// Builds an event whose body is the event name, with a single connect-info entry holding the
    /// token. It serializes the event with JsonFx and posts the UTF-8 bytes as the raw body. The
    /// request has no response handler, so success or failure is never seen.
    /// </summary>
    public void SendAppEventToJandi(string eventName, string token) {

        string JANDI_URL = "https://wh.jandi.com/connect-api/webhook/YOUR_TEAM_ID/YOUR_WEBHOOK_TOKEN";
        HTTPRequest request = new HTTPRequest(new Uri(JANDI_URL), BestHTTP.HTTPMethods.Post);
        request.AddHeader("Accept", "application/vnd.tosslab.jandi-v2+json");
        request.AddHeader("Content-Type", "application/json"); ;

        JandiAppEvent appEvent = new JandiAppEvent();
        appEvent.body = eventName;
        appEvent.connectColor = "#FAC11B";
        appEvent.connectInfo = new List<JandiConnectInfo>();
        appEvent.connectInfo.Add(new JandiConnectInfo("token", token));

        string eventNameStr = JsonFx.Json.JsonWriter.Serialize(appEvent);
        byte[] reqByte = Encoding.UTF8.GetBytes(eventNameStr.ToCharArray());
        request.RawData = reqByte;
        request.Send();
    }

    /// <summary>
    ///  로딩시 blocker 처리하기
    /// </summary>
    /// <param name="value"></param>
    public void ShowLoadingAnimation(bool value, bool isShowBlocker = false) {
        // Only the lobby and in-game scenes are handled. In any other scene, showing changes
        // nothing, not even isNetWorking. isShowBlocker picks the full LoadingBlocker; otherwise
        // the popup blocker is turned on.
        if (value) {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
                isNetWorking = true;

                if (isShowBlocker) {
                    Lobby.Instance.LoadingBlocker.SetActive(true);
                } else {
                    Lobby.Instance.PopupBlocker.SetActive(true);
                }
                Lobby.Instance.LoadingTextAni.SetActive(true);
            } else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE) {
                isNetWorking = true;

                if (isShowBlocker) {
                    GamePlay.Instance.LoadingBlocker.SetActive(true);
                } else {
                    GameManager.Instance.popUpBlocker.SetActive(true);
                }
                GamePlay.Instance.LoadingTextAni.SetActive(true);
            }
        } else {
            // Hiding clears isNetWorking in every scene but turns off only LoadingBlocker and the
            // text animation. A popup blocker turned on by the show branch is left as it is.
            isNetWorking = false;
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
                Lobby.Instance.LoadingBlocker.SetActive(false);
                Lobby.Instance.LoadingTextAni.SetActive(false);
            } else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE) {
                GamePlay.Instance.LoadingBlocker.SetActive(false);
                GamePlay.Instance.LoadingTextAni.SetActive(false);
            }
        }
    }

    public bool InitialVersionCheckSuccessed = false;
    public bool CheckAuthSuccessed = false;
    public bool isNetWorking = false; // histoty networker wheel 실행 여부
    public string AdvertisingID = string.Empty;

    //상태변화 앱이벤트
    //    iFree
    //    Newbie
    //    Vip
    //    Trader

    public bool isSendStatusAppEvent = false;
    public int pay_count = 0;// 결재 횟수 누적
    public int pay_price = 0;// usd결재 누적- 2자리 소수점
    public int days_purchase_after;// 마지막 결재후 경과일
    public int days_last_login = 0;// 마지막 로그인 후 경과일
    public int days_last_install = 0;//최초 설치후 경과일
    public string date_install;//최초 설치일yyyy-mm-dd
    public string is_new_player;//최초 접속 X월1일 1=처음,2=새로운사용자 (4월보다 작을때 1 아니면 2 text_

    public string game_fail_count; // 1 2 3 4
    public string game_success_count;// 1 2 3 4
    public string game_again_count;// 이어하기 1회 이상 1, 없으면 0
    public string game_again_success_count;//이어하기 성공 1, 없으면 0
    public string game_again_fail_count; //이어하기 실패 1,없으면 0


    string initString = string.Empty;
    /// <summary>
    /// Picks what CallforLocalDataByBestHTTP does after an offline upload succeeds: 1 resumes
    /// SendGameInit, 2 sends tempItemBuy through CallforItemBuyByBestHTTP, and any other value does
    /// nothing more. SendGameInit sets it to 1.
    /// </summary>
    int offLineSendPot = 0;
    /// <summary>
    /// Purchase message that is replayed after an offline upload when offLineSendPot is 2.
    /// </summary>
    string tempItemBuy;
    string appevent_daily_status_1;


    public string user_group_1;

    /// <summary>
    /// Starts as a no-op so it can be invoked before Awake assigns the real initializer.
    /// </summary>
    private Action initFirebaseAction = () => { };
    string accessToken = string.Empty;
    public ExtraQuestResult_Json extraQuestreward;
    private QuestResult_Json gameResultQuest;
    private CoinSaleResult_Json coinSaleResult;
    public TreasureResult_Json treasureResult;

    /// <summary>
    /// When false, SendGameInit forces isShowSuccessLogin off. SendCheckAuthWithFB sets it after a
    /// successful init, and OnFailedWithFBLogin clears it.
    /// </summary>
    bool isShowConPopup = false;

    public bool isShowSuccessLogin = false;
    /// <summary>
    /// Set by SendGameStart, then invoked once and reset to null on every outcome: queued offline,
    /// response, or failure.
    /// </summary>
    System.Action gameStartCallback = null;
    System.Action tBoxgameStartCallback = null;
    public bool isSuceesTreasureResult;

    private TreasureCheckInfo treasureCheckInfo;
    public Network.contents.Respnse_Welcomeback welcomeback = null;

    public GachaList gachaRewardItemList = null;
    private CostumeInfo costuemSpecList = null;
    public List<GachRewardList> myGachaRewardList = null;
    public GachRewardAllList myAllRewardList = null;
    private GameStart_Json _gameInfo;
    private GameStartTbox_Json _gameTboxInfo;
    public bool isCheckTreasureNetwork = false;

    WelcomebackRewardInfo welcomebackOver7DaysRewardInfo = null;
    private Action QuestActionDelegate;
    public Dictionary<string, Texture> userPictureDictionary = null;
    private Action<string> NotifierPortraitReady;
    public int tmpTarget = 0;
    private ResponseImgDelegate _ResponseImgDelegate;
    private Texture2D tempTexture;

    public int prevCoin;
    private Action OnSuccessWelcomeBack7DayInfo;
    private Action OnFailWelcomeBack7DayInfo;

    public int freeGachaRemaintime = 0;
    public int salePayGacha = 0;
    public int paidGachaCount = 0;
    public int is_tutorial = 0;
    public int gacha_free_since_ago = 0;

    private string itemBuyHash = string.Empty;
    private string heartBuyHash = string.Empty;
    private int buyId;
    private int buyBundleId;

    private int diffItemCoin;
    private int locationID;


    //리그
    public List<UserInfo> leagueMemberList = new List<UserInfo>();
    public bool includeLeague = true;
    public int leagueEndTime = 0;
    public int gapTime = 0;
    public int getLeagueDataLastTime = 0;
    public bool renewalRankData = false;
    public bool noLeague = false;
    public bool showLeagueIcon = false;
    public bool fbLogoutFlag = false;
    public int myMaxLeagueType = 0;
    public Dictionary<string, Texture> leagueMemberPictureDictionary = null;
    #region delegate

    private Action Call_ServerSend_CallBack = null;
    #endregion

    public int popupLocation = 0;   //서버에서 딜레이로 인한 팝업 출력 조건 문제. recvResultWelcomeBack, recvResultEventCheck 두 부분에서 출력되는 팝업 조건체크로 사용됨.
    public Items[] data2 = null;

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create instances with new.
    /// </summary>
    protected NetworkManager() { }

    // Use this for initialization
    void Awake()
    {
        // The dev or live address is chosen by build flavour.
        if (Version_TP.Instance.isDevVersion)
        {
            serverURL = "https://dev.game-api.example/magiccat/api.php";
        }
        else
        {
            serverURL = "https://live.game-api.example/magiccat/api.php";
        }
        // A set HEXA_SERVER_URL environment variable overrides the chosen address; when it is
        // unset, GetEnvironmentVariable returns null and the address stays.
        serverURL = Environment.GetEnvironmentVariable("HEXA_SERVER_URL") ?? serverURL;

        initFirebaseAction = implInitFirebaseAndorid;
    }

    public void Start()
    {
        // The version check is sent first. The country code is fetched only when none is stored. A
        // non-SUCCESS result falls back to GetCountryCodeBackGround, while an exception is only
        // logged.
        proxy.SendCheckVersion();
        if (string.IsNullOrEmpty(LocalDataManager.Instance.GetCountryCode())) {
            NetworkManager.Instance.GetCountryCode().Subscribe(resultCode => {
                if (resultCode != NETWORK_ERROR_CODE.SUCCESS) {
                    GetCountryCodeBackGround();
                }
            }, e =>
            {
                Debug.LogError("[TP_NET] GetCountryCode Error: " + e.Message + " " + e.Source + " " + e.StackTrace);
            });
        }


        // The ID arrives asynchronously, so AdvertisingID stays empty until this callback runs.
        Application.RequestAdvertisingIdentifierAsync(
        (string advertisingId, bool trackingEnabled, string error) => {
            Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
            AdvertisingID = advertisingId;
           
        });

        // The first install time is recorded only when GetFirstPlayData returns 0.
        if (LocalDataManager.Instance.GetFirstPlayData() == 0) {
            LocalDataManager.Instance.SetFirstInstallTime(DateTime.Now.ToString());
        }

        // Stored timeouts replace the GameConstant defaults set in the field initializers.
        connectionTimeout = LocalDataManager.Instance.GetConnectionTimeout();
        timeout = LocalDataManager.Instance.GetTimeout();

        // Both picture caches are created here, so they are null before Start runs.
        userPictureDictionary = new Dictionary<string, Texture>();
        leagueMemberPictureDictionary = new Dictionary<string, Texture>();

        // Firebase is initialized only when its dependencies resolve; otherwise the status is just
        // logged and initialization is skipped.
        var dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus == Firebase.DependencyStatus.Available)
        {
            InitializeFirebase();
        }
        else
        {
            Debug.LogError(
              "Could not resolve all Firebase dependencies: " + dependencyStatus);
        }

    }
    #region For checkAuth
    /// <summary>
    /// Adds the ca_uid, device and version fields. Callers in this class call it only when the
    /// CAUID is neither "none" nor "off".
    /// </summary>
    private void AddDeviceAndVersionAndCAUID(ref JSONObject json) { 
        json.AddField("ca_uid", LocalDataManager.Instance.GetCAUID() );
        json.AddField("device", Version_TP.Instance.Device_Text);
        json.AddField("version", Version_TP.Instance.versionAndroid);
    }

    ///
    /// initial version Check
    /// 
    public void SendCheckVersionOnly() {
        Debug.LogError("여기 보이면 안됨 꼭 처리 필요 - 버전 체크 처리 전환 2");
    }

    void OnResponseCheckVersionOnly(string result, string cmd, int retry) {
        Debug.LogError("여기로 진입 안됨. 호출되는 로직 제거됨. 들어오면 오류");
    }


    /// <summary>
    /// Hides the loading UI and clears isShowConPopup. It logs out of Facebook only when a Facebook
    /// access token is held.
    /// </summary>
    void OnFailedWithFBLogin()
    {
        ShowLoadingAnimation(false, false);

        isShowConPopup = false;

        if (Singleton<FacebookManager>.Instance.fbAccessToken != string.Empty) {
            Singleton<FacebookManager>.Instance.FBLogOut();
        }
    }

    public void SendCheckAuthWithFB(string accessToken, bool fallbackToGuestMode, bool isShowConnectPopup) {
        ShowLoadingAnimation(true);
        // The popup blocker is shown before the auth check. Whatever the result, the top popup is
        // closed and popup state is reset. Only auth success while online, followed by a
        // successful game_init, updates cached levels and loads Lobby. Every other path ends in
        // OnFailedWithFBLogin.
        proxy.SendCheckAuth(delegate (bool isSuccess) {

            // The top state is read before Clear so that popup can still be closed afterwards.
            int topState = POPUP_DEFINE.GetNowPopupState();
            POPUP_DEFINE.POPUP_STATE = 0;
            POPUP_DEFINE.Clear();

            PopupManager.Instance.ClosePopup(topState);

            if (isSuccess) {
                if (!IsOffLine)
                {
                    // The empty token is replaced inside SendGameInit by the Facebook token
                    // whenever isFBLogin is set.
                    Singleton<NetworkManager>.Instance.SendGameInit("", true, 0, (success) => {
                        if (success) {
                            if (GameDataManager.GameData.newLevelsInfo != null) {
                                Singleton<GameDataManager>.Instance.CompareAndUpdateCachedLevelDataFile(GameDataManager.GameData.newLevelsInfo);
                            }
                            // Stored only after init, so this init call has already read the old
                            // value; the new one affects later SendGameInit calls.
                            isShowConPopup = isShowConnectPopup;
                            SceneManager.LoadScene("Lobby");
                        }
                        else
                        {
                            OnFailedWithFBLogin();
                        }
                    });
                }
                else
                {
                    OnFailedWithFBLogin();
                }
            }
            else {
                OnFailedWithFBLogin();
            }
        });
    }

    public void SendLocalDataTreasue()
    {
        // Nothing is uploaded when the CAUID is "none" or "off".
        if (Singleton<LocalDataManager>.Instance.GetCAUID() == "none" || Singleton<LocalDataManager>.Instance.GetCAUID() == "off")
        {
            return;
        }

        ShowLoadingAnimation(true, true);

        string initCmd = Singleton<OfflineDataManager>.Instance.GetOfflineDataToString();

        CallforLocalDataTreasureByBestHTTP(initCmd);
    }


    void CallforLocalDataTreasureByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                // The queue is cleared only after the server answers, so a failed upload keeps the
                // data for a later attempt. On success the tbox result is retried.
                Singleton<OfflineDataManager>.Instance.ClearOfflineData();

                Singleton<GameManager>.Instance.ReTryTBoxResult();

            },
            delegate (int errorCode)
            {
                Debug.Log("error");
                ShowLoadingAnimation(false, false);
            });
    }

    //오프라인 데이터 전송
    void SendLocalData(string token = "", bool isLobbyLogin = false, int mapId = 0, System.Action<bool> onComplete = null)
    {
        // With a CAUID of "none" or "off" this returns at once, and onComplete is not invoked.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() == "none" || Singleton<LocalDataManager>.Instance.GetCAUID() == "off")
        {
            return;
        }

        string initCmd = Singleton<OfflineDataManager>.Instance.GetOfflineDataToString();

        CallforLocalDataByBestHTTP(initCmd, token, isLobbyLogin, mapId, onComplete);
    }

    void CallforLocalDataByBestHTTP(string message, string token = "", bool isLobbyLogin = false, int mapId = 0, System.Action<bool> onComplete = null)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                // The queue is cleared before resuming, so the offline-data check in SendGameInit
                // does not route back here.
                Singleton<OfflineDataManager>.Instance.ClearOfflineData();
                if (offLineSendPot == 1)
                {
                    SendGameInit(token, isLobbyLogin, mapId, onComplete);
                }
                else if (offLineSendPot == 2) {
                    CallforItemBuyByBestHTTP(tempItemBuy);
                }
            },
            delegate (int errorCode) {
                Debug.LogError("CallforLocalDataByBestHTTP error " + errorCode);
                ShowLoadingAnimation(false, false);
                // On failure of the init path in the main scene, login continues with the previous
                // game_init data; the caller always gets false.
                if (offLineSendPot == 1 && GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE) {
                    Login.Instance.StartWithPreviousGameInitData();
                }
                if (onComplete != null) { onComplete(false); }
            });
    }

    /// <summary>
    /// GI
    /// Send GameInit
    /// </summary>
    public void SendGameInit(string token = "",bool isLobbyLogin = false, int mapId = 0, System.Action<bool> onComplete = null) {
        // A Facebook login overrides any token passed in.
        if (FacebookManager.Instance.isFBLogin)
        {
            token = Singleton<FacebookManager>.Instance.fbAccessToken;
        }

        //첫번째 게임 초기화 오프라인 데이터가 존재하면 먼저 전송부터.
        if (Singleton<OfflineDataManager>.Instance.IsOfflineDataExist() && IsOffLine == false)
        {
            // Pending offline data goes first. The upload's success callback re-enters
            // SendGameInit with the same four arguments.
            offLineSendPot = 1;
            SendLocalData(token, isLobbyLogin, mapId, onComplete);
            return;
        }

        // The flag is cleared before the upload so that later inits do not send the GDPR status
        // again.
        if (GameGlobalData.UploadGDPR) {
            GameGlobalData.UploadGDPR = false;
            UploadGDPRStatus(GameGlobalData.uploadGDPR_Status);
        }

        // isShowSuccessLogin ends up true only when isLobbyLogin and isShowConPopup are both true.
        isShowSuccessLogin = isLobbyLogin;

        if (!isShowConPopup)
        {
            isShowSuccessLogin = false;
        }

        JSONObject json = new JSONObject();
        json.AddField("cmd", "game_init_v2");
        json.AddField("id", 0);

        JSONObject json2 = new JSONObject();
        // mapId 1 sends ab_flag "a" and 2 sends "b"; any other value sends no ab_flag.
        if (mapId == 1)
        {
            json2.AddField("ab_flag", "a");
        }
        if (mapId == 2)
        {
            json2.AddField("ab_flag", "b");
        }

        json2.AddField("MAX_LEVEL", Singleton<GameDataManager>.Instance.GetCachedLevelDataCount());
        json2.AddField("locale", LocaleManager.Instance.GetSystemLanguageCode().ToString());

        // Device fields and the token are added only for a real CAUID, and the token only when it
        // is not empty. Example params for mapId 1: ab_flag "a", MAX_LEVEL, locale, ca_uid,
        // device, version, access_token.
        if (LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref json2);
            if (token != string.Empty) {
                json2.AddField("access_token", token);
            }
        }
        json.AddField("params", json2);

        CallforGameInitByBestHTTP(json.ToString(),onComplete);
    }

    /// <summary>
    /// An empty or null body, or the literal text "[null]", counts as no data.
    /// </summary>
    bool IsResponseNull(string response) {
        if (string.IsNullOrEmpty(response))
        {
            return true;
        }
        if (response.Equals("[null]"))
        {
            return true;
        }
        return false;
    }

    void CallforGameInitByBestHTTP(string message, System.Action<bool> onComplete = null)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout,
            delegate (HTTPResponse response, string cmd, int retry) {
                // The first-title flag is set on any response, before the body is checked.
                if (LocalDataManager.Instance.GetFirstTitleShow() == 0) {
                    Singleton<LocalDataManager>.Instance.SetFirstTitleShow(1);
                }

                if (!IsResponseNull(response.DataAsText)) {
                    // Only a non-empty body replaces all game data and resets NowPlayLevel to 0.
                    // The player-state app event follows only when isSendStatusAppEvent is set.
                    GameDataManager.Instance.SetAllGameData(response.DataAsText, false);
                    if (isSendStatusAppEvent)
                    {
                        FacebookManager.Instance.SendAppEventPlayerState();
                    }
                    GameGlobalData.NowPlayLevel = 0;
                }
                else {
                    // With no data, login falls back to the previous init data in the main scene,
                    // and other scenes close their popup. The method then returns before
                    // downloadGameInitCompleted is set.
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE) {
                        Login.Instance.StartWithPreviousGameInitData();
                    }
                    else {
                        PostPopupProcess();
                    }
                    if (onComplete != null) { onComplete(false); }
                    ShowLoadingAnimation(false, false);
                    return;
                }

                // Completion order: mark the download done, reset popup state, report true, then
                // hide the loading UI.
                downloadGameInitCompleted = true;
                POPUP_DEFINE.POPUP_STATE = 0;
                POPUP_DEFINE.Clear();
                if (onComplete != null) { onComplete(true); }
                ShowLoadingAnimation(false, false);
            },
            delegate (int errorCode) {
                // A transport failure gets scene-specific recovery first; the caller is then told
                // false.
                OnFailedInitGameData(errorCode);
                if (onComplete != null) { onComplete(false); }
            }, "8888_GAME_INIT");
    }

    /// <summary>
    /// The main scene continues with the previous init data and GAME_PLAY returns to Lobby. Any
    /// other scene closes its open popup.
    /// </summary>
    void OnFailedInitGameData(int errorCode) {
        Debug.LogErrorFormat("error gameInit : {0}", errorCode);
        ShowLoadingAnimation(false, false);
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            Login.Instance.StartWithPreviousGameInitData();
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.GAME_PLAY)
        {
            SceneManager.LoadScene("Lobby");
        }
        else {
            PostPopupProcess();
        }
    }

    /// <summary>
    /// Closes the popup matching POPUP_STATE. In the lobby, 11 is options, 1 level info, 7 life
    /// shop, 10 message and 12 ranking; in game, 1, 7 and 10 are the in-game versions. Other scenes
    /// return without changing anything.
    /// </summary>
    void PostPopupProcess() {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
            if (POPUP_DEFINE.POPUP_STATE == 11)
            {
                PopupSingleton<OptionPopup>.Instance.Close();
            }
            else if (POPUP_DEFINE.POPUP_STATE == 1)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
            }
            else if (POPUP_DEFINE.POPUP_STATE == 7)
            {
                PopupSingleton<LifeShopPopup>.Instance.Close();
            }
            else if (POPUP_DEFINE.POPUP_STATE == 10)
            {
                PopupSingleton<MessagePopup>.Instance.Close();
            }
            else if (POPUP_DEFINE.POPUP_STATE == 12)
            {
                PopupSingleton<RankingPopup>.Instance.OnClose();
            }
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE) {
            if (POPUP_DEFINE.POPUP_STATE == 1)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close2();
            }
            else if (POPUP_DEFINE.POPUP_STATE == 7)
            {
                PopupSingleton<InGameLifeShopPopup>.Instance.Close();
            }
            else if (POPUP_DEFINE.POPUP_STATE == 10)
            {
                PopupSingleton<InGameMessagePopup>.Instance.Close();
            }
        }
        else {
            return;
        }

        // State 4 is added for both the lobby and in-game scenes, even when no popup state
        // matched.
        POPUP_DEFINE.Add(4);

    }
    #endregion

    /// <summary>
    /// Resets the move handle and stores the callback before building game_start.
    /// </summary>
    public void SendGameStart(int gid, List<int> iID, System.Action _gameStartCallback = null)
    {
        GameGlobalData.gameLevelMoveHandle = 0;
        gameStartCallback = _gameStartCallback;
        JSONObject json = new JSONObject();
        json.AddField("cmd", "game_start");
        json.AddField("id", 0);

        JSONObject json2 = new JSONObject();

        if (LocalDataManager.Instance.GetCAUID() != "none" && LocalDataManager.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref json2);
        }

        json2.AddField("gid", gid);
        // A null item list becomes four zeros, giving special_ball_1 to special_ball_4 all 0.
        // Example: [3,0,5] gives special_ball_1=3, special_ball_2=0, special_ball_3=5.
        if (iID == null)
        {
            iID = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                iID.Add(0);
            }
        }
        for (int index = 0; index < iID.Count; index++)
        {
            json2.AddField("special_ball_" + (index + 1), iID[index]);
        }
        // crystal is 1 only in challenge mode.
        json2.AddField("crystal", (!GameGlobalData.isChallenge) ? 0 : 1);
        json.AddField("params", json2);

        // With no network or no real CAUID, only the params object is queued as game_start offline
        // data. The callback runs at once, so play starts without a server answer.
        if (Application.internetReachability == NetworkReachability.NotReachable || LocalDataManager.Instance.GetCAUID() == "none" || LocalDataManager.Instance.GetCAUID() == "off") {
            Singleton<OfflineDataManager>.Instance.AddOfflineData(EnumOfflineDataType.game_start, json2);
            if (gameStartCallback != null) {
                gameStartCallback();
                gameStartCallback = null;
            }
            return;
        }
        else {
            CallforGameStartByBestHTTP(json.ToString());
        }
    }

    void CallforGameStartByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();

        // game_start is sent once with no retries, using its own shorter timeout constants.
        proxy.SendMessage(serverURL, message, 0, GameConstant.NETWORK_GAME_START_CONNECTION_TIMEOUT, GameConstant.NETWORK_GAME_START_TIMEOUT,
            delegate (HTTPResponse response, string cmd, int retry) {
                downloadGameInitCompleted = true;
                if (response.DataAsText != null)
                {
                    Debug.Log("game start : " + response.DataAsText);

                    JSONObject returnJson = new JSONObject(response.DataAsText, -2, false, false);
                    if (returnJson == null)
                    {
                        SendJsonError(cmd, retry);
                    }
                    else if (returnJson.list == null)
                    {
                        SendJsonListError(cmd, retry);
                    }

                    if (returnJson != null && returnJson.list != null)
                    {
                        for (int index = 0; index < returnJson.list.Count; ++index)
                        {
                            // Each list entry is scanned for a "gameInfo" key; the last matching
                            // entry decides the move handle.
                            if (returnJson.list[index].keys.Contains("gameInfo")) {
                                _gameInfo = JsonUtility.FromJson<GameStart_Json>(returnJson.list[index].ToString());

                                if (_gameInfo.success) {
                                    // Server level data overwrites the cached level only when the
                                    // start succeeded, a level is being played and a callback is
                                    // waiting. Levels are 1-based, so NowPlayLevel 5 writes
                                    // levelInfoList[4].
                                    if (GameGlobalData.NowPlayLevel > 0 && gameStartCallback != null) {
                                        Debug.Log("game level : " + GameGlobalData.NowPlayLevel);
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].block_data = _gameInfo.gameInfo.block_data;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].block_data_add = _gameInfo.gameInfo.block_data_add;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].moves = _gameInfo.gameInfo.moves;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].moves_crystal = _gameInfo.gameInfo.moves_crystal;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].game_mode = _gameInfo.gameInfo.game_mode;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].tile_data = _gameInfo.gameInfo.tile_data;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].drop_rate = _gameInfo.gameInfo.drop_rate;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].collect_data = _gameInfo.gameInfo.collect_data;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].star_point_1 = _gameInfo.gameInfo.star_point_1;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].star_point_2 = _gameInfo.gameInfo.star_point_2;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].star_point_3 = _gameInfo.gameInfo.star_point_3;   
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].is_drop = _gameInfo.gameInfo.is_drop;   
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].fence_data = _gameInfo.gameInfo.fence_data;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].middle_data = _gameInfo.gameInfo.middle_data;
                                        levelInfoList[GameGlobalData.NowPlayLevel - 1].bringdown_count = _gameInfo.gameInfo.bringdown_count;
                                    }
                                }
                                // The move handle is taken even when success is false.
                                GameGlobalData.gameLevelMoveHandle = _gameInfo.move_handle;
                            }
                        }
                    }
                }
              
                // The callback runs after any response, parsed or not, so the caller is never left
                // waiting.
                if (gameStartCallback != null) {
                    gameStartCallback();
                    gameStartCallback = null;
                }
            },
            delegate (int errorCode) {             
                // On failure the move handle returns to 0 and the loading UI is hidden; the
                // callback still runs so play can continue.
                GameGlobalData.gameLevelMoveHandle = 0;
                Debug.Log("error");
                ShowLoadingAnimation(false, false);
                if (gameStartCallback != null) {
                    gameStartCallback();
                    gameStartCallback = null;
                }
            }, "8888_GAME_START");
    }
}
