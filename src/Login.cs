using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The title (login) scene.
/// On start: reads the level data that ships with the game, waits for the version check that NetworkManager
/// sends when it starts, loads the language pack (the server's versions, LocaleManager), asks for the COPPA/GDPR
/// consent where the server wants it, then
///  - on the first start shows the title buttons (play as guest, sign in with Facebook);
///  - on later starts logs the saved player in.
/// The login itself (auth, game init data, lobby) is ServerProxy.SetGameInitDataAfterSendAuth.
/// Without the server the game starts with the data of the previous start (StartWithPreviousGameInitData).
/// </summary>
public class Login : Singleton<Login>
{
    // Parent of the popups opened in the title scene (PopupManager.MakePopupPrefab).
    public Transform PopupTrans;

    // The title buttons.
    public Button guestLoginButton;
    public Button facebookLoginButton;

    // How long the consent check waits for the server's COPPA/GDPR settings (get_gdpr).
    private const float CONSENT_SETTING_WAIT_SECONDS = 10f;

    private bool isStartedWithPreviousData = false;

    protected Login()
    {
    }

    private void Awake()
    {
        // This is set in Awake so that the scene checks in CoLogin and OnLoginFinished see the
        // title scene as current.
        GameGlobalData.CURRENT_SCENE = GameGlobalData.MAIN_SCENE;

        if (guestLoginButton != null)
        {
            guestLoginButton.onClick.AddListener(OnClickGuestLogin);
        }
        if (facebookLoginButton != null)
        {
            facebookLoginButton.onClick.AddListener(OnClickFacebookLogin);
        }
    }

    private void Start()
    {
        // The buttons stay hidden until CoLogin chooses between the first-start buttons and the
        // automatic login.
        SetActiveButton(false);

        Singleton<GameDataManager>.Instance.SetGameLevelDataFromFile();
        Singleton<CoppaGDPRChecker>.Instance.Initialize();
        // the music, sound and hint settings the option popup kept (0: on)
        GameGlobalData.isBGM = Singleton<LocalDataManager>.Instance.GetBgmData() == 0;
        GameGlobalData.isEffect = Singleton<LocalDataManager>.Instance.GetEffectData() == 0;
        GameGlobalData.isHint = Singleton<LocalDataManager>.Instance.GetHintData() == 0;
        // the local notifications, scheduled whenever the app goes to the background (LocalPushManager starts itself)
        DontDestroyOnLoad(Singleton<LocalPushManager>.Instance);
        // the launch funnel and loading steps count their times from here
        InitialLaunchFunnelManager.Initialize();
        PerformanceChecker.Initialize();

        StartCoroutine(CoLogin());
    }

    private IEnumerator CoLogin()
    {
        ServerProxy proxy = Singleton<NetworkManager>.Instance.proxy;

        // NONE and WAITING both mean the check has no answer yet; any other state ends the wait.
        while (proxy.VersionCheckState == ServerProxy.VERSION_CHECK_STATE.NONE
            || proxy.VersionCheckState == ServerProxy.VERSION_CHECK_STATE.WAITING)
        {
            yield return null;
        }

        if (proxy.VersionCheckState == ServerProxy.VERSION_CHECK_STATE.FORCE_UPDATE)
        {
            // The update popup is open; this version does not play.
            yield break;
        }

        if (proxy.VersionCheckState == ServerProxy.VERSION_CHECK_STATE.FAILED)
        {
            // without the server: the language pack kept on the device, or the embedded one
            Singleton<LocaleManager>.Instance.Initialize((JSONObject)null);
            StartWithPreviousGameInitData();
            yield break;
        }

        // The server's language pack versions: a newer pack than the one kept on the device is downloaded.
        Singleton<NetworkManager>.Instance.GetServerLangVerserion(
            versions => Singleton<LocaleManager>.Instance.Initialize(new JSONObject(versions)),
            () => Singleton<LocaleManager>.Instance.Initialize((JSONObject)null));

        // The consent questions need the server's settings; without them the game goes on without asking.
        CoppaGDPRChecker consentChecker = Singleton<CoppaGDPRChecker>.Instance;
        float waited = 0f;
        // waited grows by Time.deltaTime, which is scaled time, so a time scale of 0 would make
        // this wait without end.
        while (consentChecker.gdprData == null && waited < CONSENT_SETTING_WAIT_SECONDS)
        {
            waited += Time.deltaTime;
            yield return null;
        }

        if (consentChecker.gdprData != null)
        {
            bool isConsentChecked = false;
            consentChecker.CheckCoppaGDPR(() => isConsentChecked = true);
            // This wait has no time limit; the coroutine continues only when CheckCoppaGDPR calls
            // back.
            while (!isConsentChecked)
            {
                yield return null;
            }
        }

        // The waits above take several frames. Meanwhile StartWithPreviousGameInitData may have
        // run or another scene may have become current, and in either case the title must neither
        // show the buttons nor log in.
        if (isStartedWithPreviousData || GameGlobalData.CURRENT_SCENE != GameGlobalData.MAIN_SCENE)
        {
            yield break;
        }

        if (Singleton<LocalDataManager>.Instance.GetFirstTitleShow() == 0)
        {
            InitialLaunchFunnelManager.isFirstLobby = true;
            SetActiveButton(true);
        }
        else
        {
            // The callback is null, so a failed automatic login does not bring the buttons back
            // from here.
            proxy.SetGameInitDataAfterSendAuth(null);
        }
    }

    /// <summary>Shows or hides the title buttons (hidden while a login runs).</summary>
    public void SetActiveButton(bool active)
    {
        if (guestLoginButton != null)
        {
            guestLoginButton.gameObject.SetActive(active);
        }
        if (facebookLoginButton != null)
        {
            facebookLoginButton.gameObject.SetActive(active);
        }
    }

    public void OnClickGuestLogin()
    {
        SetActiveButton(false);
        PerformanceChecker.SetEnterBy(PerformanceChecker.LobbyEnterBy.GUEST_BUTTON);
        Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(OnLoginFinished);
    }

    public void OnClickFacebookLogin()
    {
        SetActiveButton(false);
        PerformanceChecker.SetEnterBy(PerformanceChecker.LobbyEnterBy.LOGIN_BUTTON);

        // A failed or cancelled Facebook login shows the buttons again (FacebookManager).
        Singleton<FacebookManager>.Instance.CallFBLoginByTitle(() =>
        {
            Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(OnLoginFinished);
        });
    }

    private void OnLoginFinished(bool isSuccess)
    {
        if (isSuccess)
        {
            InitialLaunchFunnelManager.UpdateLoggedIn();
        }
        // The buttons come back only while the title scene is still current and the offline start
        // has not begun. A successful login leaves them hidden.
        if (!isSuccess && !isStartedWithPreviousData && GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            SetActiveButton(true);
        }
    }

    /// <summary>
    /// Starts the game without the server: the game init data of the previous start (or the one that ships
    /// with the game) is used, the lobby opens and tells the player that the server could not be reached.
    /// What is played meanwhile is kept by OfflineDataManager and sent at the next login.
    /// </summary>
    public void StartWithPreviousGameInitData()
    {
        // This guards against a second offline start, which would load the lobby twice.
        if (isStartedWithPreviousData)
        {
            return;
        }

        isStartedWithPreviousData = true;
        SetActiveButton(false);
        StartCoroutine(CoStartWithPreviousGameInitData());
    }

    private IEnumerator CoStartWithPreviousGameInitData()
    {
        // LevelData is filled from the file read in Start, and the lobby is not loaded until it
        // exists.
        while (GameDataManager.LevelData == null)
        {
            yield return null;
        }

        Singleton<GameDataManager>.Instance.SetOfflineGameData();
        // This adds the connection alert to POPUP_DEFINE for the lobby to show.
        POPUP_DEFINE.Add((int)POPUP.ALERTCONNECTIONPOPUP);

        SceneManager.LoadScene(ServerProxy.LOBBY_SCENE_NAME);
    }
}
