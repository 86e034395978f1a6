using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Facebook.Unity;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using PathologicalGames;
using ToyParty.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// App events, push, customer support, the map-tool start and the pool test scene.
public class ServicesTests : IDisposable
{
    /// <summary>
    /// Set only by the caching test, which starts this second server on the port the analytics URL
    /// already names; it stays null elsewhere, hence the check in Dispose.
    /// </summary>
    private GameServer analyticsServer;

    public void Dispose()
    {
        GameServerHost.Stop();
        if (analyticsServer != null)
            analyticsServer.Stop();
        // Setting it to null deletes the variable, so the next test's login doesn't send to the
        // dead or reused port.
        Environment.SetEnvironmentVariable("HEXA_ANALYTICS_URL", null);
        Application.Offline = false;
        GameGlobalData.mapToolData = string.Empty;
    }

    private static string CaUid
    {
        get { return Singleton<NetworkManager>.Instance.userInfo.ca_uid; }
    }

    // The game's app events reach Facebook, AppsFlyer, the analytics stream and the server (appevent).
    [Fact]
    public void AppEventsReachTheAnalyticsStandInsAndTheServer()
    {
        FBStandIn.Reset();
        AppsFlyer.StandInReset();
        World.LoginAsGuest();
        Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel("04. Tutorial: Level 1-1 Start");
        Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d0");
        EngineLoop.RunFor(15f);

        // The step is taken from the Facebook event, so the streamed copy is compared with what
        // was actually sent rather than with a fixed value.
        FBLoggedEvent loading = FBStandIn.AppEvents.Last(e => e.Name == "LOADING_M");
        string step = (string)loading.Parameters["STEP"];
        AppsFlyerSentEvent retention = AppsFlyer.StandInEvents.Single(e => e.Name == "ca_retention_d0");
        Assert.Equal(CaUid, retention.Values["PLAYER_UID"]);
        Assert.Equal(CaUid, retention.Values["CA_UID"]);
        Assert.Contains(GameServerHost.Server.AnalyticsEvents, e => (string)e["event_name"] == "ca_retention_d0");

        // The stream copy uses lowercase names and keys ("loading_m", "step") for the same event
        // Facebook gets as LOADING_M and STEP.
        JObject streamed = GameServerHost.Server.AnalyticsEvents.Last(e => (string)e["event_name"] == "loading_m");
        Assert.Equal(step, (string)streamed["params"]["step"]);
        Assert.Equal(CaUid, (string)streamed["user_id"]);
        Assert.Equal("Android", (string)streamed["params"]["platform"]);

        Assert.Contains("appevent", GameServerHost.Server.ReceivedCommands);
        // The server's log key joins "appevent:" with the funnel step, and a count of 1 shows the
        // single funnel call was sent once.
        Assert.Equal(1, (int)GameServerHost.Server.UserState(CaUid)["logs"]["appevent:04. Tutorial: Level 1-1 Start"]);
    }

    // Events that cannot reach the stream are kept on the device and sent once it answers.
    [Fact]
    public void EventsThatCouldNotBeSentAreCachedAndSentLater()
    {
        // Nothing listens on this port, so every send to the stream fails and the events must stay
        // cached on the device.
        int port = FreePort();
        Environment.SetEnvironmentVariable("HEXA_ANALYTICS_URL", "http://127.0.0.1:" + port + GameServer.AnalyticsPath);
        World.LoginAsGuest();
        EngineLoop.RunFor(15f);

        // "*" is returned only if the key is missing, which makes StartsWith fail; a leading "["
        // shows a JSON batch was stored.
        Assert.StartsWith("[", PlayerPrefs.GetString("AE_CACHED_DATA_0", "*"));
        Assert.Contains("ca_app_installed", PlayerPrefs.GetString("AE_CACHED_DATA_0"));
        Assert.Empty(GameServerHost.Server.AnalyticsEvents);

        analyticsServer = new GameServer(Path.Combine(Application.persistentDataPath, "analytics"));
        analyticsServer.Start(port);
        // The 30 seconds give the cache time to be retried; once sent, the slot is overwritten
        // with "-" rather than removed.
        EngineLoop.RunFor(30f);

        Assert.Contains(analyticsServer.AnalyticsEvents, e => (string)e["event_name"] == "ca_app_installed");
        Assert.Equal("-", PlayerPrefs.GetString("AE_CACHED_DATA_0"));
    }

    // The local notifications left for the time away hold what is true then, and go when the player is back.
    [Fact]
    public void LocalNotificationsAreScheduledInTheBackgroundAndCancelledOnReturn()
    {
        UTNotifications.Manager.StandInReset();
        FBStandIn.Reset();
        World.LoginAsGuest();
        UTNotifications.Manager push = UTNotifications.Manager.Instance;

        // Pausing is the app going to the background, which is when the notifications are
        // scheduled.
        EngineLoop.SetPaused(true);
        int[] ids = push.StandInScheduled.Select(n => n.Id).ToArray();
        // xUnit's Subset takes the superset first: notifications 2, 3 and 4 must all be among the
        // scheduled ids.
        Assert.Subset(ids.ToHashSet(), new[] { 2, 3, 4 }.ToHashSet());
        Assert.DoesNotContain(1, ids);
        EngineLoop.SetPaused(false);
        Assert.Empty(push.StandInScheduled);

        // With 3 lives the refill is still running, so notification 1 is now scheduled 1200 to
        // 2400 seconds out.
        Singleton<LifeManager>.Instance.life = 3;
        EngineLoop.RunFor(0.5f);
        EngineLoop.SetPaused(true);
        UTNotifications.ScheduledNotification full = push.StandInScheduled.Single(n => n.Id == 1);
        Assert.InRange(full.TriggerInSeconds, 1200, 2400);

        // The click marks notification 1 as the one that opened the app; on resume the game logs
        // it with its push id, LIFE_LEFT_FULL.
        push.StandInClick(1);
        EngineLoop.SetPaused(false);
        EngineLoop.RunFor(1f);
        FBLoggedEvent opened = FBStandIn.AppEvents.Single(e => e.Name == "PUSH_NOTI_LOCAL_OPENED_M");
        Assert.Equal("LIFE_LEFT_FULL", opened.Parameters["PUSH_ID"]);
        Assert.Empty(push.StandInScheduled);
    }

    // The push question keeps the player's answer; the server's push settings are read (get_push_setting).
    [Fact]
    public void AskPushPopupKeepsTheAnswer()
    {
        FBStandIn.Reset();
        World.LoginAsGuest();
        IosPushManager iosPush = Singleton<IosPushManager>.Instance;

        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.ASKPUSH);
        EngineLoop.RunFor(2f);
        UIAskPush ui = PopupSingleton<AskPushPopup>.Instance.GetComponentInChildren<UIAskPush>();
        // Later answers NO and leaves IsAsked false, which is why the popup can be shown and
        // answered again.
        ui.LaterButton.Press();
        EngineLoop.RunFor(2f);
        Assert.False(iosPush.IsAsked());
        Assert.Equal("NO", FBStandIn.AppEvents.Last(e => e.Name == "IOS_PUSH_ASK_M").Parameters["ALLOWED"]);

        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.ASKPUSH);
        EngineLoop.RunFor(2f);
        ui.YesButton.Press();
        EngineLoop.RunFor(2f);
        Assert.True(iosPush.IsAsked());
        Assert.Equal(1, PlayerPrefs.GetInt("IOS_PUSH_ASKED"));
        Assert.Equal("YES", FBStandIn.AppEvents.Last(e => e.Name == "IOS_PUSH_ASK_M").Parameters["ALLOWED"]);
        Assert.Contains(FBStandIn.AppEvents, e => e.Name == "IOS_PUSH_SYSTEM_M");

        Singleton<NetworkManager>.Instance.GetIOSPush();
        EngineLoop.RunFor(1f);
        Assert.Contains("get_push_setting", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(new[] { 1, 2 }, iosPush.settings.result.Select(s => s.nid));
    }

    // The support request carries the player's data to the support site; offline it is not sent.
    [Fact]
    public void SupportRequestCarriesTheUsersData()
    {
        World.LoginAsGuest();
        // Cleared so the assertions read only the URL opened by the help button.
        Application.LastOpenedURL = null;
        Singleton<Lobby>.Instance.ShowOption();
        EngineLoop.RunFor(3f);
        PopupSingleton<OptionPopup>.Instance.HelpMessageButton();

        string url = Application.LastOpenedURL;
        Assert.StartsWith("https://support.example/hc/en-us/requests/new", url);
        // The trailing "&" stops a longer uid that begins with this one from passing.
        Assert.Contains("ca_uid=" + CaUid + "&", url);
        Assert.Contains("login_type=Guest", url);
        Assert.Contains("platform=ca-android", url);
        Assert.Contains("ticket_form_id=SUPPORT_REQUEST_FORM_ID", url);

        Application.LastOpenedURL = null;
        // Offline, the FAQ button opens nothing, so the URL stays null.
        Application.Offline = true;
        PopupSingleton<OptionPopup>.Instance.FAQMessageButton();
        Assert.Null(Application.LastOpenedURL);
    }

    // The map-tool scene asks the server for a level and opens GamePlay with it; with no server it stays.
    [Fact]
    public void MapToolSceneOpensGamePlayWithTheServersLevel()
    {
        World.Fresh();
        // An unreachable server URL makes the first load fail to get a level, so the scene stays
        // and mapToolData stays empty.
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", "http://127.0.0.1:" + FreePort() + "/api.php");
        SceneManager.LoadScene("MapToolScene3");
        EngineLoop.RunFor(3f);
        Environment.SetEnvironmentVariable("HEXA_SERVER_URL", null);
        Assert.Equal("MapToolScene3", SceneManager.ActiveSceneName);
        Assert.Equal(string.Empty, GameGlobalData.mapToolData);

        GameServerHost.EnsureRunning();
        SceneManager.LoadScene("MapToolScene3");
        EngineLoop.RunFor(3f);

        Assert.Equal("GamePlay", SceneManager.ActiveSceneName);
        Assert.Contains("get_game", GameServerHost.Server.ReceivedCommands);
        // mapToolData keeps the server's raw reply, a JSON array of answers; the first answer's
        // result is level 1.
        JObject level = (JObject)JArray.Parse(GameGlobalData.mapToolData)[0]["result"];
        Assert.Equal(1, (int)level["gid"]);
        Assert.Equal((string)GameServerHost.Server.Levels.Get(1)["block_data"], (string)level["block_data"]);
        // GamePlay built that level's board
        Assert.Equal((int)level["moves"], MoveManager.Instance.moveCount);
        Assert.NotNull(CreateManager.Instance.SelectTileData(1, 1));
    }

    // The pool test buttons spawn from the "poolmanager" pool and put everything back.
    [Fact]
    public void PoolTestButtonsSpawnAndDespawn()
    {
        World.Fresh();
        SceneManager.LoadScene("PoolTest");
        EngineLoop.RunFor(1f);
        // Two button1 presses and one button3 press spawn test100, test100 and test200; only the
        // first seven characters of each name are compared.
        Commands.Call("mainTest.button1", new string[0]);
        Commands.Call("mainTest.button1", new string[0]);
        Commands.Call("mainTest.button3", new string[0]);

        SpawnPool pool = PoolManager.Pools["poolmanager"];
        Transform[] spawned = pool.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { "test100", "test100", "test200" }, spawned.Select(t => t.name.Substring(0, 7)));
        Assert.All(spawned, t => Assert.Equal(2f, t.localPosition.z));
        Assert.All(spawned, t => Assert.InRange(t.localPosition.x, -3f, 2f));

        // The error count is taken so the second allRemove, on already despawned instances, is
        // shown to log no error.
        int errors = UnityEngine.Debug.Errors.Count;
        Commands.Call("mainTest.allRemove", new string[0]);
        Commands.Call("mainTest.allRemove", new string[0]);
        Assert.All(spawned, t => Assert.False(pool.IsSpawned(t)));
        Assert.Equal(errors, UnityEngine.Debug.Errors.Count);

        // After the despawn, button1 reuses one of the two earlier test100 instances instead of
        // making a new one.
        Commands.Call("mainTest.button1", new string[0]);
        Assert.Contains(spawned.Take(2), t => pool.IsSpawned(t));
    }

    /// <summary>
    /// Port 0 makes the OS pick an unused port; stopping the listener frees it, so the port stays
    /// unused and nothing answers there.
    /// </summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
