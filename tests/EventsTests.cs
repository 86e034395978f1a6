using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Treasure map, league, trophy contest, Amazon challenge, quests. Each test sets its user up through the
// server stand-in's settings (HEXA_SERVER_NEW_USER and the event switches) before the guest logs in.
public class EventsTests : IDisposable
{
    static readonly string[] Settings = { "HEXA_SERVER_NEW_USER", "HEXA_SERVER_LEAGUE_NOTICE", "HEXA_SERVER_AMAZON_CHALLENGE" };

    public void Dispose()
    {
        GameServerHost.Stop();
        Application.Offline = false;
        foreach (string name in Settings)
            Environment.SetEnvironmentVariable(name, null);
    }

    // Logs a new guest in whose server state starts with the given fields, and waits for the lobby's start-up popups.
    static void LoginAs(string userJson, params string[] switches)
    {
        GameStatics.Restore();
        Environment.SetEnvironmentVariable("HEXA_SERVER_NEW_USER", userJson);
        foreach (string name in switches)
            Environment.SetEnvironmentVariable(name, "1");
        World.LoginAsGuest();
        EngineLoop.RunFor(8f);
    }

    // The app started again on the same device: the saved guest logs in by itself.
    static void StartAgain()
    {
        World.Restart();
        SceneManager.LoadScene(Scenes.First);
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");
        EngineLoop.RunFor(8f);
    }

    static string CaUid
    {
        get { return Singleton<NetworkManager>.Instance.userInfo.ca_uid; }
    }

    static JObject ServerUser
    {
        get { return GameServerHost.Server.UserState(CaUid); }
    }

    // the server's week number; its treasure map of the week has the id ThisWeek + 1
    static long ThisWeek
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() / (7 * 86400); }
    }

    static void Call(string target, params string[] args)
    {
        string answer = Commands.Call(target, args);
        Assert.StartsWith("called", answer);
        EngineLoop.RunFor(3f);
    }

    static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float waited = 0f; !done() && waited < seconds; waited += 0.5f)
            EngineLoop.RunFor(0.5f);
    }

    static bool IsOpen<T>() where T : PopupSingleton<T>
    {
        T popup = UnityEngine.Object.FindObjectOfType<T>();
        return popup != null && ((GameObject)typeof(T).GetField("Switch", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(popup)).activeSelf;
    }

    static T Popup<T>() where T : PopupSingleton<T>
    {
        return PopupSingleton<T>.Instance;
    }

    static string TextOf(Component popup, string child)
    {
        return popup.GetComponentsInChildren<Text>(true).First(t => t.name == child).text;
    }

    // plays the game's hints until the level is over (a clear or the moves used up)
    static void PlayToTheEnd()
    {
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        for (int move = 0; move < 30 && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY; move++)
        {
            RunUntil(() => HintManager.Instance.nowHintList != null || GameGlobalData.INGAME_STATE != GameGlobalData.GAME_PLAY, 15f);
            HintList hint = HintManager.Instance.nowHintList;
            if (hint == null)
                break;
            Commands.Touch(hint.moveBlock.transform.position, hint.targetBlock.transform.position);
            RunUntil(() => TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput
                || GameGlobalData.INGAME_STATE != GameGlobalData.GAME_PLAY, 20f);
        }
    }

    // The first levels cleared, as an earlier session left them.
    static string Cleared(int below)
    {
        return "\"levels\": {" + string.Join(", ", Enumerable.Range(1, below - 1).Select(gid =>
            "\"" + gid + "\": {\"best_score\": 4000, \"stars\": 3, \"play_count\": 1, \"clear_count\": 1}")) + "}";
    }

    // The fifth treasure level: started from the map, cleared by play, its box's coins granted, the map ended.
    [Fact]
    public void TheLastTreasureLevelClearedGrantsTheBoxAndEndsTheMap()
    {
        LoginAs("{\"game_level\": 25, \"game_level_tbox\": 5, \"tbox_id\": " + (ThisWeek + 1) + ", \"gacha_count\": 1}");
        Call("LeagueInformPopup.Close");
        Assert.Equal(POPUP_DEFINE.POPUP_TREASUREOPEN, POPUP_DEFINE.POPUP_STATE);
        Assert.Contains("D ", TextOf(Popup<TreasureOpenPopup>(), "timeText"));
        Call("TreasureOpenPopup.OKButton");
        RunUntil(() => Singleton<Lobby>.Instance.TreasureMapObject.activeSelf);
        Assert.True(GameGlobalData.isTreasureMap);

        Call("TreasureboxManager.ClickTreasureLevelBall", "5");
        Assert.True(IsOpen<TreasureBoxLevelInfoPopup>());
        Call("TreasureBoxLevelInfoPopup.LevelStartButton");
        PlayToTheEnd();
        RunUntil(() => IsOpen<LevelTreasureClearPopup>());
        EngineLoop.RunFor(1f);

        Assert.Contains("game_start_tbox", GameServerHost.Server.ReceivedCommands);
        Assert.Contains("game_end_tbox", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(6, (int)ServerUser["game_level_tbox"]);
        Assert.Equal(50, (int)ServerUser["coin"]);
        Call("LevelTreasureClearPopup.Close");
        Assert.True(IsOpen<TreasureRewardPopup>());
        Assert.Equal("x20", TextOf(Popup<TreasureRewardPopup>(), "IconText1[0]"));
        Assert.Equal(50, Singleton<NetworkManager>.Instance.userInfo.coin);

        Call("TreasureRewardPopup.ClosePopup");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby" && POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP_TREASUREEND);
        Assert.True(IsOpen<TreasureEndPopup>());
        Call("TreasureEndPopup.Close");
        RunUntil(() => !Singleton<Lobby>.Instance.TreasureMapObject.activeSelf);
        Assert.False(GameGlobalData.isTreasureMap);
    }

    // Offline at the fifth level's clear, the box waits behind the connection popup and comes once it answers.
    [Fact]
    public void TheTreasureBoxLostOfflineComesThroughTheConnectionPopup()
    {
        LoginAs("{\"game_level\": 25, \"game_level_tbox\": 5, \"tbox_id\": " + (ThisWeek + 1) + ", \"gacha_count\": 1}");
        Call("LeagueInformPopup.Close");
        Call("TreasureOpenPopup.OKButton");
        RunUntil(() => Singleton<Lobby>.Instance.TreasureMapObject.activeSelf);
        Call("TreasureboxManager.ClickTreasureLevelBall", "5");
        Call("TreasureBoxLevelInfoPopup.LevelStartButton");
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        Application.Offline = true;
        PlayToTheEnd();
        RunUntil(() => IsOpen<LevelTreasureClearPopup>());
        EngineLoop.RunFor(1f);
        Call("LevelTreasureClearPopup.Close");

        Assert.Equal(5, (int)ServerUser["game_level_tbox"]);
        Assert.True(IsOpen<TreasureConnectionPopup>());
        Call("TreasureConnectionPopup.Close");
        Assert.True(IsOpen<TreasureConnectionPopup>());

        Application.Offline = false;
        Call("TreasureConnectionPopup.Close");
        RunUntil(() => GameServerHost.Server.ReceivedCommands.Contains("game_end_tbox"));
        EngineLoop.RunFor(3f);
        Assert.Equal(6, (int)ServerUser["game_level_tbox"]);
        Assert.Equal(50, (int)ServerUser["coin"]);
        Assert.Equal("x20", TextOf(Popup<TreasureRewardPopup>(), "IconText1[0]"));
    }

    // Quitting a treasure level loses the map's progress and its life; below level 20 the map stays shut.
    [Fact]
    public void AQuitTreasureLevelStartsTheMapOverAndTheMapOpensOnlyFromItsLevel()
    {
        LoginAs("{\"game_level\": 25, \"game_level_tbox\": 3, \"tbox_id\": " + (ThisWeek + 1) + ", \"gacha_count\": 1}");
        Call("LeagueInformPopup.Close");
        Call("TreasureOpenPopup.OKButton");
        RunUntil(() => Singleton<Lobby>.Instance.TreasureMapObject.activeSelf);
        Call("TreasureboxManager.ClickTreasureLevelBall", "2");
        Assert.False(IsOpen<TreasureBoxLevelInfoPopup>());
        Call("TreasureboxManager.ClickTreasureLevelBall", "3");
        Call("TreasureBoxLevelInfoPopup.LevelStartButton");
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        Call("UIManager.PauseButton");
        Call("InGameOptionPopup.GameQuit");
        Assert.True(IsOpen<TreasureContinuePopup>());
        Call("TreasureContinuePopup.Close");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        Assert.Equal(1, (int)ServerUser["game_level_tbox"]);
        Assert.Equal(1, (int)ServerUser["tbox_levels"]["3"]["fail_count"]);
        Assert.Equal(GameServer.LifeMax - 1, (int)ServerUser["life"]);
        Assert.Equal(1, Singleton<NetworkManager>.Instance.userInfo.game_level_tbox);

        GameServerHost.Stop();
        LoginAs("{\"game_level\": 19}");
        Assert.Equal(0, Singleton<NetworkManager>.Instance.tboxID);
        Assert.False(Singleton<Lobby>.Instance.TreasureButtonObject.activeSelf);
        Assert.False(Popup<TreasureOpenPopup>().Switch.activeSelf);
    }

    // A user whose league week is over gets its reward once at login, sees the result, and joins the next week.
    [Fact]
    public void LeagueWeekEndGrantsTheRewardOnceAndTheUserJoinsTheNextWeek()
    {
        LoginAs("{\"game_level\": 25, \"league_type\": 1, \"honor_point\": 50, \"league_week\": " + (ThisWeek - 1) + "}");

        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUEREWARD, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(100, PopupSingleton<LeagueRewardPopup>.Instance.coinReward);
        Call("LeagueRewardPopup.ClaimButton");
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUERESULT, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(130, Singleton<NetworkManager>.Instance.userInfo.coin);
        Assert.Equal(130, (int)ServerUser["coin"]);

        Call("LeagueResultPopup.OKButton");
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUEREJOIN, POPUP_DEFINE.POPUP_STATE);
        Call("LeagueInformPopup.JoinButton", "3");
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUERANKING, POPUP_DEFINE.POPUP_STATE);
        Assert.Contains("league_join", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(2, Singleton<NetworkManager>.Instance.userInfo.league_type);
        Assert.Equal(CaUid, Singleton<NetworkManager>.Instance.leagueMemberList.Single().ca_uid);

        // asking again finds the reward taken: no reward popup, the same coins
        Singleton<NetworkManager>.Instance.CheckLeagueReward();
        EngineLoop.RunFor(3f);
        Assert.False(POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP_LEAGUEREWARD));
        Assert.Equal(130, (int)ServerUser["coin"]);
        Assert.True((bool)ServerUser["league_history"].Single()["claimed"]);

        // the next start finds the user in the league: its button and rank, no rejoin popup
        StartAgain();
        Assert.True(Singleton<Lobby>.Instance.leagueButton.gameObject.activeSelf);
        Assert.Equal("# 1", Singleton<Lobby>.Instance.leagueRankingText.text);
        Assert.False(POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP_LEAGUEREJOIN) || POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP_LEAGUEREJOIN);
    }

    // Below the league's level the server has no league for the user: no button, no joining.
    [Fact]
    public void BelowTheLeagueLevelThereIsNoLeague()
    {
        LoginAs("{\"game_level\": 10}");

        Assert.DoesNotContain("league_check", GameServerHost.Server.ReceivedCommands);
        Assert.False(Singleton<Lobby>.Instance.legueUnlockObject.interactable);
        JObject join = Server("league_join", new JObject());
        Assert.Equal(0, (int)join["result"]);
        Assert.Equal("no league", (string)join["message"]);
        Assert.Equal(-1, (int)ServerUser["league_week"]);
    }

    // The trophy contest popup sends the player to the stage map at the first stage without all its crystals.
    [Fact]
    public void TheTrophyContestOpensTheMapAtTheFirstStageToWinCrystalsIn()
    {
        LoginAs("{\"game_level\": 4, " + Cleared(4) + "}");
        Singleton<PopupManager>.Instance.Showpopup(POPUP_DEFINE.POPUP_TROPHYCONTEST);
        EngineLoop.RunFor(2f);
        Assert.Equal(POPUP_DEFINE.POPUP_TROPHYCONTEST, POPUP_DEFINE.POPUP_STATE);

        Call("UITrophyContest.OnGoClick");

        Assert.Equal(GameGlobalData.CrystalAccess.CONTEST, GameGlobalData.crystalAccess);
        Assert.False(IsOpen<TrophyContestPopup>());
        Assert.True(Singleton<Lobby>.Instance.map.@switch.activeSelf);
    }

    // A challenge member past level 50 gets the gift card once, sees it, and the progress rows follow the levels.
    [Fact]
    public void TheAmazonChallengeGivesItsGiftCardAtTheGoalAndShowsTheProgress()
    {
        LoginAs("{\"game_level\": 60, \"gacha_count\": 1}", "HEXA_SERVER_AMAZON_CHALLENGE");

        Assert.Contains("set_ev_amazon_reward", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(new[] { "level50" }, ServerUser["amazon_rewards"].Select(t => (string)t));
        Assert.NotNull(Commands.FindActive("goChallengeButton"));
        Assert.Matches("^[0-6]d ", Commands.FindActive("txtChallengeReaminTime").GetComponent<Text>().text);
        Call("LeagueInformPopup.Close");
        Assert.Equal(POPUP_DEFINE.POPUP_AWS_CHALLENGE_REWARD, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal("Clear 50 levels", TextOf(Popup<AwsChallengeRewardPopup>(), "txtRewardDesc"));
        Assert.Equal("clicked btnEarnReward", Commands.Click("btnEarnReward"));
        EngineLoop.RunFor(2f);
        Assert.EndsWith("/" + CaUid + "/level50", Application.LastOpenedURL);

        Singleton<PopupManager>.Instance.Showpopup(POPUP_DEFINE.POPUP_AWS_CHALLENGE_PROGRESS);
        EngineLoop.RunFor(2f);
        UIAwsChallengeProgress rows = Popup<AwsChallengeProgressPopup>().GetComponentInChildren<UIAwsChallengeProgress>();
        Assert.Equal("50/50", TextOf(rows.rowLv30, "txtProgress"));
        Assert.Equal("59/150", TextOf(rows.rowLv100, "txtProgress"));
        Assert.Equal("0/5", TextOf(rows.rowTreasure, "txtProgress"));

        // asked again, the server gives nothing more
        JObject again = Server("set_ev_amazon_reward", new JObject { ["moment_id"] = "level50" });
        Assert.False((bool)again["success"]);

        // the info popup opened again after the client's own ask was refused shows the level goal sold out
        Call("AwsChallengeProgressPopup.Close");
        Singleton<PopupManager>.Instance.Showpopup(POPUP_DEFINE.POPUP_AWS_CHALLENGE_INFO);
        EngineLoop.RunFor(2f);
        Assert.Null(Commands.FindActive("goSoldoutLv30"));
        Call("AwsChallengeInfoPopup.Close");
        Singleton<NetworkManager>.Instance.ReqAmazonRewardInfo(AWSChallenge.MOMENT_TYPE.level30).Subscribe();
        EngineLoop.RunFor(2f);
        Singleton<PopupManager>.Instance.Showpopup(POPUP_DEFINE.POPUP_AWS_CHALLENGE_INFO);
        EngineLoop.RunFor(2f);
        Assert.NotNull(Commands.FindActive("goSoldoutLv30"));
    }

    // With no challenge running, or short of the goal, there is no button, popup or gift card; a guest registered
    // during the challenge keeps its level goals on the next start.
    [Fact]
    public void WithoutARunningChallengeOrShortOfTheGoalNoGiftCardIsGiven()
    {
        LoginAs("{\"game_level\": 60}");
        Assert.Null(Commands.FindActive("goChallengeButton"));
        Assert.False(POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP_AWS_CHALLENGE_INFO));
        Assert.DoesNotContain("set_ev_amazon_reward", GameServerHost.Server.ReceivedCommands);

        GameServerHost.Stop();
        LoginAs("{\"game_level\": 40}", "HEXA_SERVER_AMAZON_CHALLENGE");
        Assert.NotNull(Commands.FindActive("goChallengeButton"));
        Assert.DoesNotContain("set_ev_amazon_reward", GameServerHost.Server.ReceivedCommands);
        Assert.Empty(ServerUser["amazon_rewards"]);

        StartAgain();
        Singleton<PopupManager>.Instance.Showpopup(POPUP_DEFINE.POPUP_AWS_CHALLENGE_PROGRESS);
        EngineLoop.RunFor(2f);
        UIAwsChallengeProgress rows = Popup<AwsChallengeProgressPopup>().GetComponentInChildren<UIAwsChallengeProgress>();
        Assert.True(rows.rowLv100.gameObject.activeSelf);
        Assert.Equal("39/150", TextOf(rows.rowLv100, "txtProgress"));
    }

    // Play moves the quests, the clear popup lists them, the quest popup claims them and opens the quest box.
    [Fact]
    public void QuestsFollowPlayAndAreClaimedWithTheirBox()
    {
        LoginAs("{\"game_level\": 7, \"quest_claims\": 1, \"gacha_count\": 1, " + Cleared(7) + "}");
        Assert.Equal(3, Singleton<NetworkManager>.Instance.questInfoList.Count);
        if (IsOpen<StarterPackPopup>())
            Call("StarterPackPopup.Close");
        LevelBall first = UnityEngine.Object.FindObjectsOfType<LevelBall>().First(b => b.name.EndsWith("001"));
        Assert.True(first.btnLevelBall.Press());
        EngineLoop.RunFor(1f);
        Call("LevelInfoPopup.GameStartButton_Lobby");
        PlayToTheEnd();
        RunUntil(() => IsOpen<LevelClearPopup>());

        // red and orange blocks popped: quests 2 and 3 are done on the server and listed on the clear popup
        Assert.Equal(30, (int)ServerUser["quests"][1]["process_value"]);
        Assert.Equal(30, (int)ServerUser["quests"][2]["process_value"]);
        Assert.Equal(2, Popup<LevelClearPopup>().GetComponentsInChildren<ClearQuestSlot>().Count(q => q.name.EndsWith("(Clone)")));

        EngineLoop.RunFor(1f);
        Call("LevelClearPopup.NextButton");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby" && IsOpen<QuestPopup>());
        Assert.True(IsOpen<QuestPopup>());
        // the first quest cannot be cancelled: the server keeps it
        Call("QuestPopup.CancleQuestClick", "1");
        Assert.Equal(3, ((JArray)ServerUser["quests"]).Count);

        Call("QuestPopup.GoButton", "1");
        RunUntil(() => Singleton<NetworkManager>.Instance.questInfoList.Count == 2);
        EngineLoop.RunFor(5f);
        Assert.Equal(35, (int)ServerUser["coin"]);
        Call("QuestPopup.GoButton", "1");
        // the third claim fills the gauge: the box opens (20 coins and a punch gun)
        RunUntil(() => GameServerHost.Server.ReceivedCommands.Contains("quest_extra_claim"));
        EngineLoop.RunFor(5f);
        Assert.Equal(60, (int)ServerUser["coin"]);
        Assert.Equal(1, (int)ServerUser["items"]["2"]);
        Assert.Equal(0, (int)ServerUser["extra_box"]);
        Assert.Equal(60, Singleton<NetworkManager>.Instance.userInfo.coin);
    }

    // A quit level with quest progress asks first; the quest box waits for claims and no claim leaves no box.
    [Fact]
    public void QuittingWithQuestProgressAsksFirstAndNothingUndoneIsClaimed()
    {
        LoginAs("{\"game_level\": 25, \"gacha_count\": 1, " + Cleared(25) + "}");
        Call("LeagueInformPopup.Close");
        for (int i = 0; i < 10 && POPUP_DEFINE.POPUP_STATE != 0; i++)
        {
            Singleton<PopupManager>.Instance.ClosePopup(POPUP_DEFINE.POPUP_STATE);
            EngineLoop.RunFor(2f);
        }
        Assert.False((bool)Server("quest_claim", new JObject { ["qid"] = "q2" })["success"]);
        Assert.False((bool)Server("quest_extra_claim", new JObject())["success"]);

        LevelBall first = UnityEngine.Object.FindObjectsOfType<LevelBall>().First(b => b.name.EndsWith("001"));
        Assert.True(first.btnLevelBall.Press());
        EngineLoop.RunFor(1f);
        Call("LevelInfoPopup.GameStartButton_Lobby");
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        RunUntil(() => HintManager.Instance.nowHintList != null, 15f);
        HintList hint = HintManager.Instance.nowHintList;
        Commands.Touch(hint.moveBlock.transform.position, hint.targetBlock.transform.position);
        RunUntil(() => TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        Call("UIManager.PauseButton");
        Call("InGameOptionPopup.GameQuit");

        Assert.True(IsOpen<QuestContinuePopup>());
        Call("QuestContinuePopup.Close");
        RunUntil(() => GameServerHost.Server.ReceivedCommands.Contains("game_end"));
        Assert.Equal(1, (int)ServerUser["levels"]["1"]["fail_count"]);
        Assert.All(ServerUser["quests"], q => Assert.Equal(0, (int)q["process_value"]));
    }

    static JObject Server(string cmd, JObject p)
    {
        p["ca_uid"] = CaUid;
        return (JObject)JArray.Parse(GameServerHost.Server.Handle(new JArray(new JObject { ["cmd"] = cmd, ["params"] = p }).ToString()))[0];
    }
}
