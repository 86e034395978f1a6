/*
 * These tests drive the game's start and login against the local GameServerHost: login, version
 * checks, EU consent popups, language packs and offline play. Each test starts from World.Fresh or
 * World.LoginAsGuest, loads the first scene, then steps frames with EngineLoop until a condition
 * holds. It then checks the order of the commands the server received and the state the server
 * keeps under the player's ca_uid. World.Restart between starts keeps what the game saved, so a
 * second start can be compared with the first. Dispose undoes the offline flag, the server and the
 * URL override so the next test does not inherit them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Start and log in, consent, language, offline play and sync.
public class LoginTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so this runs after
    /// every test, passed or failed.
    /// </summary>
    public void Dispose()
    {
        Application.Offline = false;
        GameServerHost.Stop();
        // The server-less test points the game at a dead address; clearing it lets later tests
        // reach GameServerHost again.
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", null);
    }

    /// <summary>
    /// Polls in half-second steps and checks done() before each step, so a condition already true
    /// costs no frames; after `seconds` (60 s is at most 120 steps) it just returns and the
    /// caller's own assert reports the failure.
    /// </summary>
    static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float waited = 0f; !done() && waited < seconds; waited += 0.5f)
            EngineLoop.RunFor(0.5f);
    }

    static void StartLogin()
    {
        SceneManager.LoadScene(Scenes.First);
        // Three seconds of frames let the title appear; callers that click guestLoginButton next
        // rely on it being shown by then.
        EngineLoop.RunFor(3f);
    }

    static string CaUid
    {
        // Read from local data on each use, so after a restart it gives the ca_uid the game saved,
        // not a new one.
        get { return Singleton<LocalDataManager>.Instance.GetCAUID(); }
    }

    [Fact]
    public void GuestLoginChecksTheVersionLogsInAndEntersTheLobbyWithTheServersUser()
    {
        World.LoginAsGuest();

        var received = GameServerHost.Server.ReceivedCommands;
        // IndexOf gives -1 for a missing command: if check_auth never came, auth is -1 and version
        // < auth fails; the message lists what arrived.
        int version = received.IndexOf("check_version"), auth = received.IndexOf("check_auth"), init = received.IndexOf("game_init_v2");
        Assert.True(version >= 0 && version < auth && auth < init, string.Join(",", received));
        UserInfo_Jons user = Singleton<NetworkManager>.Instance.userInfo;
        Assert.Equal(CaUid, user.ca_uid);
        // The coin must pass from the server's stored user through userInfo to the lobby's text.
        Assert.Equal((int)GameServerHost.Server.UserState(CaUid)["coin"], user.coin);
        Assert.Equal(user.coin.ToString(), Singleton<Lobby>.Instance.textCoin.text);
        // the levels shipped with the game, read from the BZip2 file by ZipUtil, and the four new ones of game_init_v2,
        // saved for the next start
        int shipped = int.Parse(File.ReadAllText(Path.Combine(Resources.Root, "InitData", "GameLevelData_Count.txt")));
        Assert.Equal(shipped + 4, GameDataManager.LevelData.gameRankList.Count);
        Assert.Equal(shipped + 4, Singleton<GameDataManager>.Instance.GetCachedLevelDataCount());

        // quitting keeps the game data for a start without the server
        Application.Quit();
        // Quit writes gameinit.z; finding this ca_uid in the unpacked JSON shows the saved data is
        // this player's.
        byte[] saved = ZipUtil.DecompressBytesFromFile(Path.Combine(Application.persistentDataPath, "gameinit.z"));
        Assert.Contains("\"ca_uid\":\"" + user.ca_uid + "\"", Encoding.UTF8.GetString(saved));
    }

    [Fact]
    public void ASecondStartLogsTheSavedUserInWithoutTheTitleButtons()
    {
        World.LoginAsGuest();
        string caUid = CaUid;

        // The restart keeps the saved ca_uid, so the second start logs it in without the guest
        // button.
        World.Restart();
        StartLogin();
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        Assert.Equal(caUid, Singleton<NetworkManager>.Instance.userInfo.ca_uid);
        // One check_auth per start; the server's connect_count must agree.
        Assert.Equal(2, GameServerHost.Server.ReceivedCommands.Count(c => c == "check_auth"));
        Assert.Equal(2, (int)GameServerHost.Server.UserState(caUid)["connect_count"]);
    }

    [Fact]
    public void ARequiredUpdateStopsTheLoginAtTheUpdatePopup()
    {
        World.Fresh();
        GameServerHost.EnsureRunning();
        // Set before the start so the very first check_version answer requires the update.
        GameServerHost.Server.ForceUpdate = true;

        StartLogin();
        EngineLoop.RunFor(3f);

        ForceUpdatePopup popup = UnityEngine.Object.FindObjectOfType<ForceUpdatePopup>();
        Assert.True(popup.Switch.activeSelf);
        // A required update offers no "later" button, and the login never gets as far as
        // check_auth.
        Assert.False(popup.goLaterButton.activeSelf);
        Assert.Null(Commands.FindActive("guestLoginButton"));
        Assert.Equal("Login", SceneManager.ActiveSceneName);
        Assert.DoesNotContain("check_auth", GameServerHost.Server.ReceivedCommands);
        popup.OnUpdateButton();
        Assert.EndsWith("store/101", Application.LastOpenedURL);
    }

    [Fact]
    public void ANewerVersionThatIsNotRequiredLetsThePlayerIn()
    {
        World.Fresh();
        GameServerHost.EnsureRunning();
        // A newer version without ForceUpdate: the login goes on and the game only records
        // updateExist.
        GameServerHost.Server.LatestVersion = 101;

        StartLogin();
        Commands.Click("guestLoginButton");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        Assert.True(GameGlobalData.updateExist);
    }

    [Fact]
    public void WithoutTheServerTheFirstStartPlaysFromTheShippedInitDataAndShowsTheConnectionPopup()
    {
        World.Fresh();
        // Set before the start; nothing listens on port 9 of this machine, so every request fails
        // and the game falls back to the shipped init data.
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", "http://127.0.0.1:9/api.php");

        StartLogin();
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        Assert.Equal(GameConstant.OFF_CA_UID, Singleton<NetworkManager>.Instance.userInfo.ca_uid);
        // The 30 coins come from the shipped init data, not from a server.
        Assert.Equal("30", Singleton<Lobby>.Instance.textCoin.text);
        EngineLoop.RunFor(3f);
        Assert.True(UnityEngine.Object.FindObjectOfType<ConnetionPopup>().Switch.activeSelf);
    }

    [Fact]
    public void AFirstStartInTheEUAsksForTheBirthMonthAndGDPRConsentOnceAndTheServerKeepsTheAnswers()
    {
        World.Fresh();
        GameServerHost.EnsureRunning();
        // A German country answer makes the game treat the player as in the EU and ask for the
        // birth month and GDPR consent.
        GameServerHost.Server.Country = "DE";

        StartLogin();
        EngineLoop.RunFor(2f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CoppaPopup2>());
        // the wheels rest on "----": only the greyed OK is there
        Assert.Null(Commands.FindActive("btnON"));
        // The year wheel is dragged down and the month wheel up, each given 3 s to settle, so
        // neither rests on "----" and OK becomes active.
        EventSystem.Drag(Commands.FindActive("scrollYear"), Vector2.zero, new Vector2(0f, -500f));
        EngineLoop.RunFor(3f);
        EventSystem.Drag(Commands.FindActive("scrollMonth"), Vector2.zero, new Vector2(0f, 120f));
        EngineLoop.RunFor(3f);
        Assert.NotNull(Commands.FindActive("btnON"));
        Assert.Equal("clicked btnON", Commands.Click("btnON"));
        EngineLoop.RunFor(1f);

        // GDPR: OK shows once the terms are ticked
        Assert.Null(Commands.FindActive("_btnOK_On"));
        Commands.Click("_toggleAccept");
        EngineLoop.RunFor(0.5f);
        Assert.Equal("clicked _btnOK_On", Commands.Click("_btnOK_On"));
        EngineLoop.RunFor(1f);
        Commands.Click("guestLoginButton");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        var user = GameServerHost.Server.UserState(CaUid);
        // The -1 defaults make a missing local key fail, and the local and server copies must
        // agree.
        Assert.Equal(PlayerPrefs.GetInt("COPPA_YEAR", -1), (int)user["coppa_year"]);
        Assert.Equal(PlayerPrefs.GetInt("COPPA_MONTH", -1), (int)user["coppa_month"]);
        Assert.InRange((int)user["coppa_month"], 1, 12);
        Assert.Equal((int)Dorteria.GDPR.GDPR_STATUS.ACCEPTED, (int)user["gdpr_status"]);

        // the next start asks nothing and goes on to the lobby
        World.Restart();
        StartLogin();
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby", 10f);
        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        // set_coppa was sent only once over both starts: the answers saved the first time suffice.
        Assert.Equal(1, GameServerHost.Server.ReceivedCommands.Count(c => c == "set_coppa"));
    }

    [Fact]
    public void ChoosingKoreanLoadsTheServersPackAndTheTitleTextsFollow()
    {
        World.Fresh();
        GameServerHost.EnsureRunning();
        // A pack is a JSON array of rows; this one has a single row for the guest button's key.
        string pack = "[[1, \"Title_Button_Guest\", \"손님으로 시작\"]]";
        GameServerHost.Server.SetLanguagePack("ko", pack);

        StartLogin();
        Text label = Commands.FindActive("guestLoginButton").GetComponentInChildren<Text>();
        Assert.Equal("Play as Guest", label.text);
        Commands.Call("LocaleManager.ChangeLocale", new[] { "ko", "true" });
        EngineLoop.RunFor(2f);

        // One check_language at the start and one on the change.
        Assert.Equal(2, GameServerHost.Server.ReceivedCommands.Count(c => c == "check_language"));
        Assert.Equal("손님으로 시작", label.text);
        // The pack is saved as ko.txt exactly as the server sent it.
        Assert.Equal(pack, File.ReadAllText(Path.Combine(Application.persistentDataPath, "ko.txt")));
        Assert.Equal("ko", PlayerPrefs.GetString(GameConstant.LOCALE_CODE, ""));

        // keys the pack lacks take the built-in texts: the lobby and a level's info show no key as it is
        Commands.Click("guestLoginButton");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");
        Commands.Call("Lobby.GameStart", new[] { "1" });
        EngineLoop.RunFor(2f);
        Assert.Equal("Level 1", Commands.FindActive("txtTitle").GetComponent<Text>().text);
        // A text still showing a key, such as Title_Button_Guest, would contain an underscore.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text.Contains("_"));
    }

    [Fact]
    public void ALevelPlayedOfflineIsKeptAndSyncedAtTheNextLogin()
    {
        World.LoginAsGuest();
        string caUid = CaUid;
        // Runs the start's command for offline mode, with its output discarded.
        new Commands(TextWriter.Null).Run("offline on");

        Commands.Click("btnLevelBall");
        EngineLoop.RunFor(1f);
        Commands.Call("LevelInfoPopup.GameStartButton_Lobby", new string[0]);
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay");
        EngineLoop.RunFor(8f);
        Commands.Call("UIManager.PauseButton", new string[0]);
        EngineLoop.RunFor(1f);
        // Quitting from the pause popup ends the level as a loss, which is kept offline.
        Commands.Call("InGameOptionPopup.GameQuit", new string[0]);
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        Assert.True(Singleton<OfflineDataManager>.Instance.IsOfflineDataExist());
        Assert.DoesNotContain("game_start", GameServerHost.Server.ReceivedCommands);
        Assert.DoesNotContain("game_end", GameServerHost.Server.ReceivedCommands);

        // Back online before the restart so the next login reaches the server.
        Application.Offline = false;
        World.Restart();
        StartLogin();
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        var received = GameServerHost.Server.ReceivedCommands;
        // The sync must come before the second login's game_init_v2, so the init data it returns
        // already includes the offline result.
        Assert.True(received.IndexOf("game_offline_sync") >= 0 && received.IndexOf("game_offline_sync") < received.LastIndexOf("game_init_v2"));
        var user = GameServerHost.Server.UserState(caUid);
        Assert.Equal(1, (int)user["offline_syncs"]);
        Assert.Equal(1, (int)user["game_fail_count"]);
        // After the sync the kept offline data is reset to "none".
        Assert.Equal("none", PlayerPrefs.GetString("offlineData", ""));
    }
}
