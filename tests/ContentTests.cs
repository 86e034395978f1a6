using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Welcome back, Mother's day, one clear, notices, targeted offers and cross promotion, review.
// Each event is switched on through the server stand-in's settings before the guest logs in.
public class ContentTests : IDisposable
{
    public void Dispose()
    {
        GameServerHost.Stop();
    }

    static GameServerStandIn.GameServer Server
    {
        get { return GameServerHost.Server; }
    }

    static JObject ServerUser
    {
        // Read afresh on every access, so each assert sees the server's state as it is at that
        // moment.
        get { return Server.UserState(Singleton<LocalDataManager>.Instance.GetCAUID()); }
    }

    static int Coins
    {
        // The client's own view of the coins; tests compare it with ServerUser["coin"] so both
        // sides are checked.
        get { return Singleton<NetworkManager>.Instance.userInfo.coin; }
    }

    static int Count(string command)
    {
        return Server.ReceivedCommands.Count(c => c == command);
    }

    /// <summary>
    /// Steps in quarter seconds, at most 240 steps for 60 s. It returns without failing when time
    /// runs out, so callers assert the state afterwards.
    /// </summary>
    static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float waited = 0f; !done() && waited < seconds; waited += 0.25f)
            EngineLoop.RunFor(0.25f);
    }

    // A guest logs in after the server stand-in was set up; returns once the lobby's start-up popups are out.
    static void Login(Action<GameServerStandIn.GameServer> setUp = null, string newUser = null)
    {
        // The server is set up before the login, because events are read when the guest logs in.
        // NewUserState comes before setUp, so setUp can still change what a new user gets.
        World.Fresh();
        GameServerHost.EnsureRunning();
        Server.NewUserState = newUser;
        setUp?.Invoke(Server);
        // Restores the static state first, so nothing from an earlier test leaks into this login.
        NewRun();
        World.LoginAsGuest();
        EngineLoop.RunFor(8f);
    }

    // The app started again on the same device `days` days after the first login; returns in the lobby.
    static void Relaunch(int days)
    {
        // Days are counted from the real now, not added up: Relaunch(5) then Relaunch(15) is ten
        // days apart, and Relaunch(15) twice is the same day.
        DateTime at = DateTime.UtcNow.AddDays(days);
        Server.Clock = () => at;
        World.Restart();
        NewRun();
        SceneManager.LoadScene(Scenes.First);
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");
        EngineLoop.RunFor(8f);
    }

    // A new run of the app: the game's static state as a fresh process has it.
    static void NewRun()
    {
        GameStatics.Restore();
    }

    static void Click(string name)
    {
        Assert.StartsWith("clicked", Commands.Click(name));
        EngineLoop.RunFor(3f);
    }

    static void Call(string target, params string[] args)
    {
        Assert.StartsWith("called", Commands.Call(target, args));
        EngineLoop.RunFor(3f);
    }

    // Level 1 started from the lobby and quit from its pause popup: back in the lobby.
    static void PlayAndQuit()
    {
        Call("Lobby.GameStart", "1");
        Call("LevelInfoPopup.CloseToPlay");
        // Pausing only works once the board waits for input, so the test waits for ReadyInput
        // before pressing pause.
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        Call("UIManager.PauseButton");
        Call("InGameOptionPopup.GameQuit");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");
        EngineLoop.RunFor(5f);
    }

    // The server's answer to one command of this user, as the client would send it.
    static JObject Send(string cmd, JObject p = null)
    {
        p = p ?? new JObject();
        p["ca_uid"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        // One command is wrapped in a batch array, as the client sends it, and the first answer is
        // returned. Tests use this to try a second claim past the client and see the server refuse
        // it.
        return (JObject)JArray.Parse(Server.Handle(new JArray(new JObject { ["cmd"] = cmd, ["params"] = p }).ToString()))[0];
    }

    // Back after five days: the welcome back gift (an hour of free lives, the turtle buff), once. Back after
    // fifteen: the first comeback box opens and pays; the same day only its inform popup comes, with the next box.
    [Fact]
    public void AUserBackAfterDaysGetsTheWelcomeBackGiftAndTheComebackBoxOnce()
    {
        Login();
        // Throughout these tests a POPUP_STATE of 0 means that no popup is open.
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);

        Relaunch(5);
        Assert.Equal(POPUP_DEFINE.POPUP_WELCOMEBACK, POPUP_DEFINE.POPUP_STATE);
        Click("btnClaim");
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        // An hour is 3600 s and half an hour is 1800 s. The lower bounds allow for the game time
        // that passed after the claim.
        Assert.InRange(Singleton<LifeManager>.Instance.GetFreeLifeRemainTimeSec(), 3500, 3600);
        Assert.InRange(Singleton<LifeManager>.Instance.GetTurtleRemainTimeSec(), 1700, 1800);
        Assert.Equal(1, (int)ServerUser["welcomeback_claimed"]);
        Assert.False((bool)Send("set_ev_welcomeback_reward")["success"]);

        Relaunch(15);
        Assert.Equal(POPUP_DEFINE.POPUP_WELCOMEBACK_OVER7DAYS_REWARD, POPUP_DEFINE.POPUP_STATE);
        FXWelcomebackRewardBox box = UnityEngine.Object.FindObjectOfType<FXWelcomebackRewardBox>();
        Assert.Equal(new[] { "x50", "x1", "x1", "30min", "x1" }, box.listImgTxtPair.Select(p => p.txtCount.text));
        Assert.StartsWith("no active object", Commands.Click("btnClaim"));
        Click("btnTapToOpen");
        Click("btnClaim");
        Assert.Equal(80, Coins);
        Assert.Equal(80, (int)ServerUser["coin"]);
        Assert.Equal(1, (int)ServerUser["items"]["2"]);
        // the inform popup shows the three days (the first one open) and the next day's box
        Assert.Equal(POPUP_DEFINE.POPUP_WELCOMEBACK_OVER7DAYS_INFORM, POPUP_DEFINE.POPUP_STATE);
        UIWelcomeback7DaysPopup inform = UnityEngine.Object.FindObjectOfType<UIWelcomeback7DaysPopup>();
        // The next day's box shows x100, the same as day 2 in the coins table of the next test.
        Assert.Equal("x100", inform.GetComponentsInChildren<UIImageTextPair>()[0].txtCount.text);
        Click("btnClose");

        Relaunch(15);
        // Same server day as the claim, so only the inform popup comes back. The claim was sent
        // once in all, and a direct repeat is refused without changing the coins.
        Assert.Equal(POPUP_DEFINE.POPUP_WELCOMEBACK_OVER7DAYS_INFORM, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(1, Count("set_claim_dormant"));
        Assert.False((bool)Send("set_claim_dormant")["success"]);
        Assert.Equal(80, (int)ServerUser["coin"]);
    }

    // The comeback gives one box a day for three days, the third one with seven rewards, and then ends.
    [Fact]
    public void TheComebackOpensOneBoxADayForThreeDays()
    {
        Login();
        // Day 10 opens the first box. Relaunch(9 + day) then gives days 11 and 12, so the three
        // boxes fall on consecutive days.
        Relaunch(10);
        int[] coins = { 50, 100, 200 };
        for (int day = 1; day <= 3; day++)
        {
            if (day > 1)
                Relaunch(9 + day);
            JObject info = (JObject)Send("get_dormant_info")["result"];
            Assert.Equal(day, (int)info["days_num"]);
            Assert.Equal(1, (int)info["can_receive"]);
            // Only reward slots that have a text are counted: 5 on days 1 and 2, 7 on day 3.
            Assert.Equal(day == 3 ? 7 : 5, UnityEngine.Object.FindObjectOfType<FXWelcomebackRewardBox>().listImgTxtPair.Count(p => p.txtCount.text != null));
            int before = (int)ServerUser["coin"];
            Click("btnTapToOpen");
            Click("btnClaim");
            Assert.Equal(before + coins[day - 1], (int)ServerUser["coin"]);
        }
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);

        // The day after the third box: the server returns an empty list and no popup opens.
        Relaunch(13);
        Assert.Equal("[]", Send("get_dormant_info")["result"].ToString());
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
    }

    // The Mother's day popup (which no part of the game opens) claims the event's gift: its coins, once; the
    // lobby's own welcome back popup for the same gift is then refused by the server.
    [Fact]
    public void TheMothersDayPopupClaimsTheEventsCoinsOnce()
    {
        Login(server => server.WelcomebackGift = new[] { 9, 50, 0, 0 });
        Relaunch(5);
        Assert.Equal(POPUP_DEFINE.POPUP_WELCOMEBACK, POPUP_DEFINE.POPUP_STATE);

        MothersDayWelcomePopup popup = PopupSingleton<MothersDayWelcomePopup>.Instance;
        popup.ShowPopup();
        EngineLoop.RunFor(2f);
        Assert.Equal((int)PopupName.WelcomeMothersDay, POPUP_DEFINE.POPUP_STATE);
        Assert.True(popup.GetComponentInChildren<UIWelcomebackPopup>().BtnClaim.Press());
        EngineLoop.RunFor(4f);
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(80, Coins);
        Assert.Equal(80, (int)ServerUser["coin"]);
        Assert.Equal(1, Count("set_ev_welcomeback_reward"));
        Assert.False((bool)Send("set_ev_welcomeback_reward")["success"]);
    }

    // While the one clear event runs, a player with one clear in a row sees the steps' boosters; OK opens the
    // level, which starts with the step's rocket. A clear of the next level counts up, a failure starts over.
    [Fact]
    public void OneClearShowsItsStepsAndTheNextLevelStartsWithTheBooster()
    {
        // The new user starts at level 2 with a one clear step of 1, which is what makes the popup
        // open at login.
        Login(server => server.StartOneClear(86400), "{\"game_level\": 2, \"oneclear_step\": 1}");
        Assert.Equal(POPUP_DEFINE.POPUP_ONE_CLEAR, POPUP_DEFINE.POPUP_STATE);
        UIOneClearPopup ui = UnityEngine.Object.FindObjectOfType<UIOneClearPopup>();
        Assert.Equal(new[] { 1, 2, 3 }, ui.GetComponentsInChildren<UIOneClearSlot>().Select(s => s.GetComponentsInChildren<UIOneClearRewardItem>().Length));
        UIOneTryBtn button = UnityEngine.Object.FindObjectOfType<UIOneTryBtn>();
        Assert.True(button.gameObject.activeInHierarchy && button.BtnOneClear.interactable);

        Click("btnOK");
        Assert.Equal(POPUP_DEFINE.POPUP_LEVELINFO, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(2, GameGlobalData.NowPlayLevel);
        Call("LevelInfoPopup.GameStartButton_Lobby");
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay" && UnityEngine.Object.FindObjectOfType<FxOneTryBooster>() != null);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FxOneTryBooster>());

        // the boomerang and TNT set off together break the wood; back in the lobby the gauge steps up to the second stop
        RunUntil(() => TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        Commands.Touch(new Vector3(0f, 0.02f), new Vector3(0.99f, 0.02f));
        // and a blast clears the slime on the teddy, the level's other goal: it is cleared
        RunUntil(() => TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        Commands.Touch(CreateManager.Instance.SelectBlockData(4, 5).transform.position, CreateManager.Instance.SelectBlockData(4, 6).transform.position);
        RunUntil(() => PopupSingleton<LevelClearPopup>.Instance.Switch.activeSelf);
        EngineLoop.RunFor(5f);
        Call("LevelClearPopup.Close");
        RunUntil(() => POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.STATE.POPUP_ONE_CLEAR);
        EngineLoop.RunFor(2f);
        // The second of three stops is asserted as 0.66 on the gauge, matching oneclear_step 2 on
        // the server.
        Assert.Equal(0.66f, UnityEngine.Object.FindObjectOfType<UIOneClearPopup>().GetComponentInChildren<UnityEngine.UI.Slider>().value);
        Assert.Equal(2, (int)ServerUser["oneclear_step"]);
        // A failed level 3 sends the step back to 0 on the server.
        JObject fail = Send("game_end", new JObject { ["gid"] = 3, ["score"] = 100, ["result"] = "fail" });
        Assert.Equal(0, (int)fail["oneClearResult"]["ev_oneclear_result"]["step"]);
    }

    // Below the event's start level the one try button is locked and no popup comes.
    [Fact]
    public void OneClearIsLockedBelowItsStartLevel()
    {
        // The start level of 10 is above the new user's level, so both the button and the popup
        // stay off.
        Login(server => { server.StartOneClear(86400); server.OneClearStartLevel = 10; });
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        Assert.False(UnityEngine.Object.FindObjectOfType<UIOneTryBtn>().BtnOneClear.interactable);
        JObject clear = Send("game_end", new JObject { ["gid"] = 1, ["score"] = 4000, ["result"] = "success" });
        Assert.False((bool)clear["oneClearResult"]["ev_oneclear_result"]["available"]);
    }

    static JObject Notice(int nid, int force, int reward, int count)
    {
        return new JObject
        {
            ["nid"] = nid, ["is_activate"] = 1, ["is_force"] = force, ["remain_time"] = 86400, ["reward_1"] = reward, ["reward_1_num"] = count,
            ["top_title"] = "Notice " + nid, ["desc_title"] = "", ["desc"] = "", ["desc_img_src"] = "",
        };
    }

    // A forced notice opens at login and its reward (coins) is granted once; the next notice follows in the same
    // popup; one the server has closed meanwhile gives nothing.
    [Fact]
    public void NoticesAreShownAndTheirRewardIsGrantedOnce()
    {
        Login(server =>
        {
            server.Notices.Add(Notice(1, 1, 9, 20));
            server.Notices.Add(Notice(2, 0, 2, 3));
        });
        Assert.Equal(POPUP_DEFINE.POPUP_NOTICE, POPUP_DEFINE.POPUP_STATE);
        UINoticePopup ui = UnityEngine.Object.FindObjectOfType<UINoticePopup>();
        Assert.Equal("Notice 1", ui.GetComponentsInChildren<UnityEngine.UI.Text>().First().text);
        Assert.True(UnityEngine.Object.FindObjectOfType<UINoticeBtn>().gameObject.activeSelf);

        Server.Notices[1]["is_activate"] = 0;
        Click("btnOK");
        Assert.Equal(50, Coins);
        Assert.Equal(50, (int)ServerUser["coin"]);
        Assert.Equal("Notice 2", ui.GetComponentsInChildren<UnityEngine.UI.Text>().First().text);

        Click("btnOK");
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(0, (int)ServerUser["items"]["2"]);
        Assert.Equal(new[] { 1 }, ServerUser["notices_claimed"].Select(n => (int)n));
        Assert.False((bool)Send("set_notice_reward", new JObject { ["nid"] = 1 })["success"]);
    }

    // The targeted free gift opens at login; claiming it pays its coins once; the next run does not show it at
    // login, but after the offer's number of plays (show_playcount 2).
    [Fact]
    public void TheTargetedGiftIsShownOnceAndPaysOnce()
    {
        // Offer 201 is the free gift of x100: 30 + 100 = 130 coins.
        Login(server => server.OptimoveOffer = 201);
        Assert.Equal(POPUP_DEFINE.POPUP_OPTIMOVE_TARGETING, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal("x100", UnityEngine.Object.FindObjectOfType<UIOptimovePopup>().GetComponentsInChildren<UnityEngine.UI.Text>()
            .Single(t => t.name == "txtBonusCount").text);

        Click("btnClaim");
        EngineLoop.RunFor(8f);
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(130, Coins);
        Assert.Equal(130, (int)ServerUser["coin"]);
        Assert.False((bool)Send("set_ev_optimove_bonus", new JObject { ["pid"] = 201 })["success"]);

        // Relaunch(0) is a new run on the same day. The offer stays hidden at login and comes back
        // after the second play.
        Relaunch(0);
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        PlayAndQuit();
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        PlayAndQuit();
        Assert.Equal(POPUP_DEFINE.POPUP_OPTIMOVE_TARGETING, POPUP_DEFINE.POPUP_STATE);
    }

    // A targeted package is bought through the store: unpaid, the purchase fails and nothing is granted.
    [Fact]
    public void AnUnpaidTargetedPackageGrantsNothing()
    {
        Login(server => server.OptimoveOffer = 202);
        Assert.Equal(POPUP_DEFINE.POPUP_OPTIMOVE_TARGETING, POPUP_DEFINE.POPUP_STATE);
        Click("btnClaim");
        Assert.True(UnityEngine.Object.FindObjectOfType<IAPFailPopup>() != null);
        // The coins stay at the starting 30 and buy_package is never sent, so the failure is
        // reached before the server.
        Assert.Equal(30, Coins);
        Assert.Equal(0, Count("buy_package"));
        Assert.Equal(30, (int)ServerUser["coin"]);
    }

    // Cross promotion: the list comes from the server stand-in; back in the lobby its icon shows, the popup
    // counts an impression and its store button a hit and opens the store page.
    [Fact]
    public void CrossPromotionShowsThePromotedAppAndOpensItsStorePage()
    {
        Login(server => server.CrossPromotion = true);
        // The lobby is loaded again after login, because the cross promotion icon is checked
        // there.
        SceneManager.LoadScene("Lobby");
        EngineLoop.RunFor(5f);
        Lobby lobby = Singleton<Lobby>.Instance;
        Assert.True(lobby.CrossButtonObj.activeSelf);

        Call("Lobby.ClickCrossPromotion");
        Assert.Equal(POPUP_DEFINE.POPUP_CROSSPROMOTION, POPUP_DEFINE.POPUP_STATE);
        Call("CrossPromotionPopup.ClickAppStore");
        Assert.EndsWith("/store/hexa-pop", Application.LastOpenedURL);
        // The popup records an impression and the store button records a hit, in that order.
        Assert.Equal(new[] { "impression HP", "hit HP" }, Server.PromotionLog);
    }

    // The review popup (here through the lobby's review button) asks for stars: five are sent (action_rate) and
    // the store page opens; the popup is not asked again by the game once written.
    [Fact]
    public void TheReviewPopupSendsTheRatingAndOpensTheStore()
    {
        Login();
        Call("Lobby.TestClickReview");
        Assert.Equal(POPUP_DEFINE.POPUP_REVIEW, POPUP_DEFINE.POPUP_STATE);
        // The rate button stays hidden until a star is chosen.
        Assert.Null(Commands.FindActive("buttonRate"));
        Call("ReviewPopup.OnStarClick", "4");
        Assert.NotNull(Commands.FindActive("buttonRate"));
        Call("ReviewPopup.OnRateItClick");
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(5, (int)ServerUser["rate"]);
        Assert.Contains("play.google.com", Application.LastOpenedURL);
        Assert.Equal(GameConstant.REVIEW_STATE_WRITE_COMPLETE, Singleton<LocalDataManager>.Instance.GetWriteReviewState());
    }

    // Closing the review popup brings the sorry popup; rating without a star is refused by the server.
    [Fact]
    public void ClosingTheReviewBringsTheSorryPopup()
    {
        Login();
        Call("Lobby.TestClickReview");
        Call("ReviewPopup.OnCloseClick");
        Assert.Equal(POPUP_DEFINE.POPUP_REVIEW_SORRY, POPUP_DEFINE.POPUP_STATE);
        Call("ReviewSorryPopup.OnLaterClick");
        Assert.Equal(0, POPUP_DEFINE.POPUP_STATE);

        Call("Lobby.TestClickReview");
        Call("ReviewPopup.OnRateItClick");
        // action_rate is sent once and still the rating stays 0, so the server refused a rating
        // without a star.
        Assert.Equal(1, Count("action_rate"));
        Assert.Equal(0, (int)ServerUser["rate"]);
    }
}
