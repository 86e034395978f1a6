using System;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Facebook sign-in, rankings, invites, messages and lives between friends, share.
// The signed-in Facebook user is the sign-in stand-in's tester "1000" with friends "1001" (Alice) and "1002" (Bob).
public class SocialTests : IDisposable
{
    public void Dispose()
    {
        GameServerHost.Stop();
        FBStandIn.Reset();
        NativeShare.StandInReset();
    }

    // Signing in through FBLoginPopup links the guest to the Facebook user (id, name, friends) on the server;
    // logging out in the options returns to guest.
    [Fact]
    public void FacebookLoginFromThePopupLinksTheUserAndLogoutReturnsToGuest()
    {
        LoginAsGuest();
        // A second player signed in as 1001, a friend of 1000, gives the friends list a ca_uid to
        // show.
        string alice = AddFacebookPlayer("1001");
        string guest = User.ca_uid;

        PopupSingleton<FBLoginPopup>.Instance.ShowPopup();
        EngineLoop.RunFor(1f);
        Commands.Call("FBLoginPopup.LoginButton", new string[0]);
        // WaitFor fails the test if the link does not happen within 60 s.
        WaitFor(() => User.fb_uid == "1000");

        Assert.True(Facebook.isFBLogin);
        // Linking keeps the guest's ca_uid rather than making a new user.
        Assert.Equal(guest, User.ca_uid);
        Assert.Equal("Tester", User.name);
        // The friends list holds the user's own ca_uid beside alice's. Its order is not fixed, so
        // both sides are sorted.
        Assert.Equal(new[] { alice, guest }.OrderBy(s => s), Network.friendsList.Select(f => f.ca_uid).OrderBy(s => s));
        Assert.Equal("1000", (string)Server(guest)["fb_uid"]);
        Assert.Contains("check_auth", GameServerHost.Server.ReceivedCommands);

        Commands.Call("Lobby.ShowOption", new string[0]);
        EngineLoop.RunFor(2f);
        Commands.Call("OptionPopup.FacebookButton", new string[0]);
        EngineLoop.RunFor(2f);

        Assert.False(Facebook.isFBLogin);
        Assert.False(FB.IsLoggedIn);
        // Logging out leaves the token as an empty string.
        Assert.Equal(string.Empty, Facebook.fbAccessToken);
    }

    // A cancelled or failed sign-in leaves the guest as it was: no Facebook check_auth, the popup stays open.
    [Theory]
    [InlineData(FBStandIn.LoginOutcome.Cancel)]
    [InlineData(FBStandIn.LoginOutcome.Error)]
    public void FacebookLoginThatDoesNotSucceedLeavesTheGuest(FBStandIn.LoginOutcome outcome)
    {
        LoginAsGuest();
        FBStandIn.Login = outcome;
        string guest = User.ca_uid;
        // Commands received before this point are skipped, so the guest login's own check_auth
        // does not count.
        int commands = GameServerHost.Server.ReceivedCommands.Count;

        PopupSingleton<FBLoginPopup>.Instance.ShowPopup();
        EngineLoop.RunFor(1f);
        Commands.Call("FBLoginPopup.LoginButton", new string[0]);
        EngineLoop.RunFor(3f);

        Assert.False(Facebook.isFBLogin);
        Assert.Equal(guest, User.ca_uid);
        // fb_uid stays JSON null on the server until a link succeeds.
        Assert.Equal(JTokenType.Null, Server(guest)["fb_uid"].Type);
        Assert.DoesNotContain("check_auth", GameServerHost.Server.ReceivedCommands.Skip(commands));
        Assert.True(PopupSingleton<FBLoginPopup>.Instance.Switch.activeSelf);
    }

    // The ranking popup shows the world ranking (get_world_rank) and the friends' ranking, each with the user's
    // own row, and the friends' pictures from the picture service.
    [Fact]
    public void RankingPopupShowsWorldAndFriendsWithTheUsersOwnRow()
    {
        string alice = null;
        SignInWithFacebook(() =>
        {
            alice = AddFacebookPlayer("1001");
            // The levels fix the world order: alice 9, the stranger 5, the tester 1.
            GameServerHost.Server.ChangeUser(alice, u => u.game_level = 9);
            // 2001 is not among the tester's friends, so this player appears only in the world
            // ranking.
            string stranger = AddFacebookPlayer("2001");
            GameServerHost.Server.ChangeUser(stranger, u => u.game_level = 5);
        });

        Commands.Call("Lobby.ShowRanking", new string[0]);
        EngineLoop.RunFor(3f);

        RankingPopup ranking = PopupSingleton<RankingPopup>.Instance;
        Assert.Contains("get_world_rank", GameServerHost.Server.ReceivedCommands);
        // Rows that are neither alice nor the user are compared as null, since the stranger's
        // ca_uid is not kept.
        Assert.Equal(new[] { alice, null, User.ca_uid }, ranking.listWorldLevel.Select(r => r.ca_uid == alice || r.ca_uid == User.ca_uid ? r.ca_uid : null));
        Assert.Equal(new[] { 9, 5, 1 }, ranking.listWorldLevel.Select(r => r.value));
        ItemsAllRanking mine = ranking.uiRanking.viewLevelTab.MyBottomRankingInfo;
        // The user is third of three in the world list.
        Assert.Equal("3", mine.TextRankNo.text);
        Assert.Equal("Tester", mine.txtName_world.text);

        Commands.Click("toggleFriends");
        EngineLoop.RunFor(1f);

        Assert.Equal(RankingPopup.MainState.FRIENDS, ranking.currentMainState);
        Assert.Equal(new[] { alice, User.ca_uid }, ranking.listFriendsLevel.Select(r => r.ca_uid));
        Assert.Equal(new[] { 1, 2 }, ranking.listFriendsLevel.Select(r => r.rank));
        // The same bottom row now shows the friends rank: second behind alice, with the stranger
        // left out.
        Assert.Equal("2", mine.TextRankNo.text);
        // Pictures are keyed by Facebook id, not ca_uid.
        Assert.True(Network.userPictureDictionary.ContainsKey("1001"));
    }

    // A guest sees the world ranking as "milo<ca_uid>" and, on the friends tab, the Facebook login instead of a list.
    [Fact]
    public void GuestRankingHasNoFriendsList()
    {
        LoginAsGuest();

        Commands.Call("Lobby.ShowRanking", new string[0]);
        EngineLoop.RunFor(3f);
        Commands.Click("toggleFriends");
        EngineLoop.RunFor(1f);

        RankingPopup ranking = PopupSingleton<RankingPopup>.Instance;
        Assert.Equal("milo" + User.ca_uid, ranking.uiRanking.viewLevelTab.MyBottomRankingInfo.txtName_world.text);
        Assert.Empty(ranking.listFriendsLevel);
        // The level tab is hidden on the guest's friends tab.
        Assert.False(ranking.uiRanking.viewLevelTab.gameObject.activeSelf);
    }

    // Invites go to the friends chosen through the sign-in stand-in's app request and to the server (message_invite);
    // with nobody chosen nothing is sent.
    [Fact]
    public void InvitesGoThroughTheAppRequestAndNobodyChosenIsRefused()
    {
        SignInWithFacebook();

        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.INVITEFRIENDSPOPUP);
        EngineLoop.RunFor(2f);
        Assert.Equal(new[] { "Alice Friend", "Bob Friend" }, Rows<InviteListItem>().Select(r => r.TextName.text).OrderBy(s => s));
        Commands.Call("InvitePopup.OnPressButtonInvite", new string[0]);
        EngineLoop.RunFor(2f);

        // Both friends start selected, and the request goes to their Facebook ids.
        Assert.Equal(new[] { "1001", "1002" }, FBStandIn.AppRequests.Single().To.OrderBy(s => s));
        // invites counts recipients, so two friends give 2.
        Assert.Equal(2, (int)Server(User.ca_uid)["invites"]);

        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.INVITEFRIENDSPOPUP);
        EngineLoop.RunFor(2f);
        // Clicking the toggle and then calling its handler clears the selection, leaving nobody
        // chosen.
        Commands.Click("toggleCheckAll");
        Commands.Call("InvitePopup.OnToggleSelectAll", new string[0]);
        Commands.Call("InvitePopup.OnPressButtonInvite", new string[0]);

        Assert.Single(FBStandIn.AppRequests);
        Assert.Equal(2, (int)Server(User.ca_uid)["invites"]);
        Assert.False(PopupSingleton<InvitePopup>.Instance.buttonInvite.interactable);
    }

    // A friend's life gift and life request arrive (message_get, fetched by the lobby); accepting the gift gives a
    // life (message_receipt), answering the request sends a life back (message_send); sending lives to friends from
    // the send-life popup and the ranking row reaches them (message_send, social_life).
    [Fact]
    public void MessagesGiveLivesAndLivesGoToFriends()
    {
        string alice = null;
        SignInWithFacebook(() =>
        {
            alice = AddFacebookPlayer("1001");
            string tester = AddFacebookPlayer("1000");
            GameServerHost.Server.ChangeUser(tester, u => u.life = 3);
            // Form 1 is a life gift and form 2 a life request.
            SendAs(alice, "message_send", "\"recvURL\":\"1000\",\"message_type\":1,\"message_form\":1");
            SendAs(alice, "message_send", "\"recvURL\":\"1000\",\"message_type\":1,\"message_form\":2");
        });
        Commands.Call("Lobby.minusLife", new string[0]);
        Commands.Call("Lobby.minusLife", new string[0]);
        // A gift is taken only below full lives. Three leaves room for one more.
        Assert.Equal(3, Singleton<LifeManager>.Instance.life);

        Commands.Call("Lobby.ShowMessage", new string[0]);
        EngineLoop.RunFor(2f);
        Assert.Contains("message_get", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(new[] { 1, 2 }, Rows<MessageItem>().Select(r => r.message.message_form).OrderBy(f => f));
        // The first row pressed is the gift, as the one row left shows.
        Commands.Call("MessageItem.OnPressMessageButton", new string[0]);
        EngineLoop.RunFor(2f);

        Assert.Equal(4, Singleton<LifeManager>.Instance.life);
        Assert.Equal(4, (int)Server(User.ca_uid)["life"]);
        Assert.Equal(new[] { 2 }, Rows<MessageItem>().Select(r => r.message.message_form));

        Commands.Call("MessageItem.OnPressMessageButton", new string[0]);
        EngineLoop.RunFor(2f);

        // Answering the request removes the last message from the user's box.
        Assert.Empty((JArray)Server(User.ca_uid)["messages"]);
        Assert.Equal(2, ((JArray)Server(alice)["messages"]).Count);   // the thanks for the gift and the life asked for

        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.SENDLIFEPOPUP);
        EngineLoop.RunFor(2f);
        Commands.Call("SendLifePopup.OnPressButtonInvite", new string[0]);
        EngineLoop.RunFor(2f);
        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.ASKLIFEPOPUP);
        EngineLoop.RunFor(2f);
        Commands.Call("AskLifePopup.OnPressButtonInvite", new string[0]);
        EngineLoop.RunFor(2f);

        Commands.Call("Lobby.ShowRanking", new string[0]);
        EngineLoop.RunFor(3f);
        Commands.Click("toggleFriends");
        EngineLoop.RunFor(1f);
        Rows<ItemsAllRanking>().First(r => r.ca_uid == alice).OnPressSendLifeButton();
        EngineLoop.RunFor(1f);

        Assert.Contains("social_life", GameServerHost.Server.ReceivedCommands);
        JArray toAlice = (JArray)Server(alice)["messages"];
        // In order: the thanks and the asked life (1, 1), the send-life popup (1), the ask-life
        // popup (2), and the ranking row (1).
        Assert.Equal(new[] { 1, 1, 1, 2, 1 }, toAlice.Select(m => (int)m["message_form"]));
        Assert.All(toAlice, m => Assert.Equal(User.ca_uid, (string)m["from_ca_uid"]));
    }

    // Accepting a life with full lives shows the lives-full alert and keeps the message (nothing reaches the server);
    // back in the lobby from a level, the received messages are fetched again (MessageFetcher).
    [Fact]
    public void LifeGiftIsNotAcceptedPastFullLives()
    {
        SignInWithFacebook(() =>
        {
            string alice = AddFacebookPlayer("1001");
            // The tester's server user is made before sign-in, so the message has a recipient.
            AddFacebookPlayer("1000");
            SendAs(alice, "message_send", "\"recvURL\":\"1000\",\"message_type\":1,\"message_form\":1");
        });

        Commands.Call("Lobby.ShowMessage", new string[0]);
        EngineLoop.RunFor(2f);
        Commands.Call("MessageItem.OnPressMessageButton", new string[0]);
        EngineLoop.RunFor(2f);

        // Lives stay at 5, the full count.
        Assert.Equal(5, Singleton<LifeManager>.Instance.life);
        Assert.DoesNotContain("message_receipt", GameServerHost.Server.ReceivedCommands);
        Assert.Single((JArray)Server(User.ca_uid)["messages"]);
        Assert.True(PopupSingleton<LifeFullPopup>.Instance.Switch.activeSelf);

        // Emptied so that only a fresh fetch can bring the message back.
        Network.messageList.Clear();
        // Set as if returning from level 1, which makes the lobby fetch messages again.
        GameGlobalData.NowPlayLevel = 1;
        SceneManager.LoadScene("Lobby");
        EngineLoop.RunFor(2f);
        Assert.Single(Network.messageList);
    }

    // In a level the message box (popup 10, which DropManager opens) lists the messages too; an accepted life counts.
    [Fact]
    public void InALevelTheMessageBoxGivesALife()
    {
        SignInWithFacebook(() =>
        {
            string alice = AddFacebookPlayer("1001");
            AddFacebookPlayer("1000");
            SendAs(alice, "message_send", "\"recvURL\":\"1000\",\"message_type\":1,\"message_form\":1");
        });
        // The click is retried until the lobby's level ball answers.
        WaitFor(() => Commands.Click("btnLevelBall") == "clicked btnLevelBall");
        EngineLoop.RunFor(1f);
        Commands.Call("LevelInfoPopup.GameStartButton_Lobby", new string[0]);
        WaitFor(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        // Starting the level spent one life, leaving 4.
        Assert.Equal(4, Singleton<LifeManager>.Instance.life);

        // Queues the message box the same way DropManager does.
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_MESSAGE);
        EngineLoop.RunFor(3f);
        Commands.Call("MessageItem.OnPressMessageButton", new string[0]);
        EngineLoop.RunFor(2f);
        Assert.Equal(5, Singleton<LifeManager>.Instance.life);
    }

    // Sharing from the share popup goes through the share stand-in; a completed share earns the reward once
    // (set_claim_hwshare), a cancelled one nothing.
    [Theory]
    [InlineData(NativeShare.SharingResult.Shared, 10)]
    [InlineData(NativeShare.SharingResult.Cancelled, 0)]
    public void ShareEarnsTheRewardOnlyWhenCompleted(NativeShare.SharingResult result, int reward)
    {
        // These settings shape the user made at login, so they are cleared right after.
        Environment.SetEnvironmentVariable("HEXA_SERVER_HW_SHARE", "1");
        Environment.SetEnvironmentVariable("HEXA_SERVER_NEW_USER", "{\"game_level\":2}");
        LoginAsGuest();
        Environment.SetEnvironmentVariable("HEXA_SERVER_HW_SHARE", null);
        Environment.SetEnvironmentVariable("HEXA_SERVER_NEW_USER", null);
        NativeShare.StandInResult = result;
        int coins = User.coin;

        Singleton<PopupManager>.Instance.Showpopup((int)POPUP.SHARE_INTRO);
        EngineLoop.RunFor(2f);
        PopupSingleton<ShareIntroPopup>.Instance.GetComponentInChildren<UIShareButton>().GetComponent<UnityEngine.UI.Button>().Press();
        // Waits up to 5 s for the coins to change. The cancelled case always waits the full time.
        for (int i = 0; i < 10 && User.coin == coins; i++)
            EngineLoop.RunFor(0.5f);

        Assert.Equal(result, NativeShare.StandInShares.Single().Result);
        Assert.Equal(coins + reward, User.coin);
        Assert.Equal(coins + reward, (int)Server(User.ca_uid)["coin"]);
        Assert.Equal(reward > 0, GameServerHost.Server.ReceivedCommands.Contains("set_claim_hwshare"));
        // The claim flag flips only after a rewarded share.
        Assert.Equal(reward > 0, !Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward());

        // clearing the player's own level (2) counts a success: closing the clear popup opens the success share
        // popup, which shares the packaged picture (a blank one here) and pays nothing
        Assert.True(MetaContentsManager.Instance.hwShareManager.IsActivated);
        // Level 2's ball is the one whose name ends in "002".
        UnityEngine.Object.FindObjectsOfType<LevelBall>().First(b => b.name.EndsWith("002")).btnLevelBall.Press();
        EngineLoop.RunFor(1f);
        Commands.Call("LevelInfoPopup.GameStartButton_Lobby", new string[0]);
        WaitFor(() => SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput);
        // Up to 40 moves, each the game's own hint played by touch, 3 s apart, until the level
        // ends.
        for (int i = 0; i < 40 && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY; i++)
        {
            HintList hint = HintManager.Instance.nowHintList;
            if (hint != null)
                Commands.Touch(hint.moveBlock.transform.position, hint.targetBlock.transform.position);
            EngineLoop.RunFor(3f);
        }
        WaitFor(() => PopupSingleton<LevelClearPopup>.Instance.Switch.activeSelf);
        // the close button does nothing until the popup's opening has played
        WaitFor(() => Commands.Call("LevelClearPopup.Close", new string[0]) != null && !PopupSingleton<LevelClearPopup>.Instance.Switch.activeSelf);
        EngineLoop.RunFor(2f);
        PopupSingleton<SuccessSharePopup>.Instance.GetComponentInChildren<UIShareSuccessPopup>().ShareButton.Press();
        EngineLoop.RunFor(2f);
        Assert.Equal(2, NativeShare.StandInShares.Count);
        // The success share adds no set_claim_hwshare: still one for a completed intro share and
        // none for a cancelled one.
        Assert.Equal(reward > 0 ? 1 : 0, GameServerHost.Server.ReceivedCommands.Count(c => c == "set_claim_hwshare"));
    }

    // ---- helpers ----

    private static FacebookManager Facebook
    {
        get { return Singleton<FacebookManager>.Instance; }
    }

    private static NetworkManager Network
    {
        get { return Singleton<NetworkManager>.Instance; }
    }

    private static UserInfo_Jons User
    {
        get { return Network.userInfo; }
    }

    private static void LoginAsGuest()
    {
        FBStandIn.Reset();
        World.LoginAsGuest();
    }

    // As World.LoginAsGuest, with the title's Facebook button; prepare runs once the server is up.
    private static void SignInWithFacebook(Action prepare = null)
    {
        FBStandIn.Reset();
        World.Fresh();
        GameServerHost.EnsureRunning();
        // prepare runs before the title scene loads, so the players and messages it adds exist
        // when sign-in happens.
        if (prepare != null)
            prepare();
        SceneManager.LoadScene(Scenes.First);
        EngineLoop.RunFor(3f);
        Commands.Click("facebookLoginButton");
        WaitFor(() => SceneManager.ActiveSceneName == "Lobby");
        EngineLoop.RunFor(2f);
    }

    private static void WaitFor(Func<bool> condition)
    {
        // 120 half-second steps give up to 60 s of engine time. The final check then fails the
        // test if the condition still does not hold.
        for (int i = 0; i < 120 && !condition(); i++)
            EngineLoop.RunFor(0.5f);
        Assert.True(condition());
    }

    // Another device signing in with that Facebook user; returns its ca_uid.
    private static string AddFacebookPlayer(string fbUid)
    {
        // A token made of "standin-token-" plus the id signs in as that Facebook user.
        return (string)Answer("{\"cmd\":\"check_auth\",\"id\":0,\"params\":{\"login_type\":\"facebook\",\"access_token\":\"standin-token-" + fbUid + "\"}}")["result"]["ca_uid"];
    }

    private static void SendAs(string caUid, string cmd, string parameters)
    {
        // parameters is a JSON fragment of name:value pairs without braces, appended after ca_uid.
        Answer("{\"cmd\":\"" + cmd + "\",\"id\":0,\"params\":{\"ca_uid\":\"" + caUid + "\"," + parameters + "}}");
    }

    private static JObject Answer(string command)
    {
        // The server takes an array of commands, so one command is wrapped in an array and its
        // answer is the first element.
        return (JObject)JArray.Parse(GameServerHost.Server.Handle("[" + command + "]"))[0];
    }

    private static JObject Server(string caUid)
    {
        return GameServerHost.Server.UserState(caUid);
    }

    // The shown rows of a list (the copies the popup made, not the row it copies).
    private static T[] Rows<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(r => r.gameObject.activeInHierarchy).ToArray();
    }
}
