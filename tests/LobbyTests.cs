using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using ToyParty.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Lobby scene (stage map, level info and start, lives, options, item shop).
public class LobbyTests : IDisposable
{
    /// <summary>
    /// GameGlobalData is static and the options test switches music and sound off, so both are put
    /// back on here; otherwise the next test in this process would start muted.
    /// </summary>
    public void Dispose()
    {
        GameServerHost.Stop();
        GameGlobalData.isBGM = true;
        GameGlobalData.isEffect = true;
    }

    // A guest logs in; the server stand-in makes every new user from `newUser` (UserData fields as JSON).
    static void Login(string newUser = null)
    {
        // Each login starts from World.Fresh, so coins, lives and popups never carry over between
        // tests or between the parts of one test.
        World.Fresh();
        GameServerHost.EnsureRunning();
        // This is set before LoginAsGuest because the user is made during that login; null passes
        // no fields.
        GameServerHost.Server.NewUserState = newUser;
        // POPUP_DEFINE is static, so it is cleared and its state set to 0 before every login;
        // anything left by an earlier test would carry over otherwise.
        POPUP_DEFINE.Clear();
        POPUP_DEFINE.POPUP_STATE = 0;
        World.LoginAsGuest();
        EngineLoop.RunFor(2f);
    }

    // The app started again on the same device (its saved data kept); returns in the Lobby.
    static void Relaunch()
    {
        World.Restart();
        POPUP_DEFINE.Clear();
        POPUP_DEFINE.POPUP_STATE = 0;
        SceneManager.LoadScene(Scenes.First);
        EngineLoop.RunFor(1f);
        // A saved user can reach the Lobby without the title button, so it is clicked only while
        // the Lobby is not yet shown: at most 60 tries half a second apart, about 30 seconds,
        // before the assert fails.
        for (int i = 0; i < 60 && SceneManager.ActiveSceneName != "Lobby"; i++)
        {
            Commands.Click("guestLoginButton");
            EngineLoop.RunFor(0.5f);
        }
        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        EngineLoop.RunFor(2f);
    }

    /// <summary>
    /// This is the server's record of the user the client is logged in as, so each test can check
    /// both sides of a change.
    /// </summary>
    static JObject ServerUser
    {
        get { return GameServerHost.Server.UserState(Singleton<NetworkManager>.Instance.userInfo.ca_uid); }
    }

    /// <summary>
    /// This counts the times the server received the command, e.g. to prove a refused buy sent
    /// nothing.
    /// </summary>
    static int Count(string command)
    {
        return GameServerHost.Server.ReceivedCommands.Count(c => c == command);
    }

    /// <summary>
    /// A popup counts as open only while its Switch object is active; one that exists but is hidden
    /// counts as closed. T needs a public GameObject field named Switch, or GetField returns null
    /// and this throws.
    /// </summary>
    static bool IsOpen<T>() where T : MonoBehaviour
    {
        T popup = UnityEngine.Object.FindObjectOfType<T>();
        return popup != null && ((GameObject)typeof(T).GetField("Switch").GetValue(popup)).activeSelf;
    }

    /// <summary>
    /// The two seconds of frames let whatever the handler starts finish before the next assert.
    /// </summary>
    static void Call(string target, params string[] args)
    {
        Commands.Call(target, args);
        EngineLoop.RunFor(2f);
    }

    // The map shows the stage's fifteen balls: open up to the player's level, the hard level marked, the rest
    // locked; coins and lives are counted; dragging the map and the mini map's home button move between stages.
    [Fact]
    public void StageMapShowsTheOpenLevelsAndMovesBetweenStages()
    {
        Login("{\"game_level\": 3, \"coin\": 120}");

        StageManager stages = Singleton<StageManager>.Instance;
        Stage stage = stages.stageRectOcclusion.FindStage(1);
        LevelBall[] balls = stage.levelBallList.Select(t => t.GetComponent<LevelBall>()).ToArray();
        Assert.Equal(15, balls.Length);
        // At game_level 3, balls 1 to 3 are open and ball 4 is locked.
        Assert.Equal(new[] { true, true, true, false }, balls.Take(4).Select(b => b.btnLevelBall.interactable));
        Assert.Same(stages.levelballSpriteList[(int)LevelBallType.HARD], balls[2].imgLevelBall.sprite);
        Assert.Same(stages.levelballSpriteList[(int)LevelBallType.LOCK], balls[3].imgLevelBall.sprite);
        Assert.Equal("120", Singleton<Lobby>.Instance.textCoin.text);
        Assert.Equal("5", Singleton<Lobby>.Instance.textLifeCount.text);

        var output = new System.IO.StringWriter();
        // The map is dragged 2000 upward, which scrolls it on to stage 2; the command writes
        // "dragged stageScroll" to its writer.
        new Commands(output).Run("drag stageScroll 0 -2000");
        Assert.Equal("dragged stageScroll", output.ToString().Trim());
        Assert.Equal(2, stages.stageRectOcclusion.CurrentStage);
        Assert.NotNull(stages.stageRectOcclusion.FindStage(2));

        Call("Lobby.OnMapShowButtonClick");
        Call("MiniMap.OnHomeButtonClick");
        Assert.Equal(1, stages.stageRectOcclusion.CurrentStage);
    }

    // A locked ball does not open; an open one shows its goals, a start booster can be chosen, and Play spends a
    // life, tells the server (game_start, which takes the booster) and loads the level.
    [Fact]
    public void ChoosingALevelShowsItsGoalsAndPlayStartsIt()
    {
        Login("{\"game_level\": 3, \"items\": {\"6\": 2}}");

        // A ball that is not interactable is not clicked; Click returns this message instead.
        Assert.Equal("btnLevelBall 4 is not interactable", Commands.Click("btnLevelBall 4"));
        EngineLoop.RunFor(2f);
        Assert.False(IsOpen<LevelInfoPopup>());

        Commands.Click("btnLevelBall 3");
        EngineLoop.RunFor(2f);
        LevelInfoPopup info = PopupSingleton<LevelInfoPopup>.Instance;
        Assert.True(IsOpen<LevelInfoPopup>());
        Assert.True(info.uiLevelInfo.HardLevelPivot.activeSelf);
        string[] goals = info.uiLevelInfo.listGoals.Where(g => g.gameObject.activeSelf)
            .Select(g => g.GetComponentsInChildren<Text>().Single().text).ToArray();
        Assert.Equal(new[] { "6" }, goals);

        // The UFO booster is item 6. The user had 2, game_start takes one, so both the server and
        // the client hold 1 afterwards.
        info.uiLevelInfo.uiBoosterUFO.ItemButton.Press();
        Call("ToyParty.UI.UILevelInfo.PlayClickHandler");
        EngineLoop.RunFor(3f);

        Assert.Equal("GamePlay", SceneManager.ActiveSceneName);
        Assert.Equal(4, Singleton<LifeManager>.Instance.life);
        Assert.Equal(1, Count("game_start"));
        Assert.Equal(1, (int)ServerUser["items"]["6"]);
        Assert.Equal(1, Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(i => i.iid == 6).item_cnt);
    }

    // The player left with two lives 21 minutes ago: one came back; the shop refills the rest for coins.
    static void LoginWithLives(int lives, int secondsAgo, string newUser = null)
    {
        Login(newUser);
        // The saved lives are written after the login and only read at the relaunch, which is what
        // applies them. HeartTick is Unix seconds, set secondsAgo back from now.
        PlayerPrefs.SetInt("HeartCount", lives);
        PlayerPrefs.SetInt("HeartTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow) - secondsAgo);
        Relaunch();
    }

    // Lives come back over time, the shop refills them for coins (life_buy) and says when they are full.
    [Fact]
    public void LivesRefillOverTimeAndAreBoughtWithCoins()
    {
        LoginWithLives(2, 21 * 60);

        Assert.Equal(3, Singleton<LifeManager>.Instance.life);
        Assert.Equal("3", Singleton<Lobby>.Instance.textLifeCount.text);
        Assert.Matches("^(19:[0-5][0-9]|20:00)$", Singleton<Lobby>.Instance.textLifeTime.text);

        Call("Lobby.ShowLifeShop");
        Assert.True(IsOpen<LifeShopPopup>());
        Call("LifeShopPopup.OnBuyButton");
        EngineLoop.RunFor(2f);
        Assert.Equal(5, Singleton<LifeManager>.Instance.life);
        // After the buy, the client's coins must equal the server's, so the client takes the
        // server's answer.
        Assert.Equal(20, Singleton<NetworkManager>.Instance.userInfo.coin);
        Assert.Equal(20, (int)ServerUser["coin"]);
        Assert.Equal("FULL", Singleton<Lobby>.Instance.textLifeTime_FULL.text);

        // With lives full, Buy opens LifeFullPopup and sends nothing, so life_buy stays at 1.
        Call("Lobby.ShowLifeShop");
        Call("LifeShopPopup.OnBuyButton");
        Assert.True(IsOpen<LifeFullPopup>());
        Assert.Equal(1, Count("life_buy"));
    }

    // Too few coins send the player to the coin shop. With no life left Play does not start the level: the first
    // time the game gives an hour of free lives, later it opens the life shop.
    [Fact]
    public void LivesAreNotSoldWithoutCoinsAndNoLifeMeansNoPlay()
    {
        // Five coins are too few for the refill, so no life_buy is sent and the coin shop opens.
        LoginWithLives(4, 0, "{\"coin\": 5}");
        Call("Lobby.ShowLifeShop");
        Call("LifeShopPopup.OnBuyButton");
        EngineLoop.RunFor(2f);
        Assert.Equal(0, Count("life_buy"));
        Assert.Equal(4, Singleton<LifeManager>.Instance.life);
        Assert.True(IsOpen<PackageCoinShop>());

        LoginWithLives(0, 0);
        PlayWithoutLives();
        Assert.True(IsOpen<FreeLifePopup>());
        Assert.Equal(1, Singleton<LifeManager>.Instance.isFreeLife);
        Assert.True(Singleton<Lobby>.Instance.infiniteLifeObj.activeSelf);

        // life_once_received marks the free hour as already given, so the life shop opens instead.
        LoginWithLives(0, 0, "{\"life_once_received\": 1}");
        PlayWithoutLives();
        Assert.True(IsOpen<LifeShopPopup>());
        Assert.Equal(0, Count("game_start"));
    }

    /// <summary>
    /// Presses Play on level 1 with no life. The scene must stay Lobby.
    /// </summary>
    static void PlayWithoutLives()
    {
        Commands.Click("btnLevelBall 1");
        EngineLoop.RunFor(2f);
        Call("ToyParty.UI.UILevelInfo.PlayClickHandler");
        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
    }

    // Music and sound switch off, the switch is kept for the next start; the language changes.
    [Fact]
    public void OptionsSwitchMusicAndSoundOffAndKeepIt()
    {
        Login();
        Assert.Contains(SoundCommon.LOBBY_BGM, AudioController.StandInPlaying);

        Call("Lobby.ShowOption");
        Assert.True(IsOpen<OptionPopup>());
        Call("OptionPopup.SoundOnButton");
        Call("OptionPopup.EffectOnButton");
        Assert.DoesNotContain(SoundCommon.LOBBY_BGM, AudioController.StandInPlaying);
        // Language index 1 is Korean, as the assert shows.
        Call("OptionPopup.OnLanguageSelect", "1");
        Assert.Equal(LocaleManager.LOCALE_CODE.ko, Singleton<LocaleManager>.Instance.LocaleCode);

        // The relaunch reads the switches back from the device, so both stay off and the lobby
        // music does not start.
        Relaunch();
        Assert.False(GameGlobalData.isBGM);
        Assert.False(GameGlobalData.isEffect);
        Assert.DoesNotContain(SoundCommon.LOBBY_BGM, AudioController.StandInPlaying);
    }

    // A start booster the player has none of opens the item shop; a bundle is bought with coins on the server
    // (item_buy); a bundle dearer than the coins leads to the coin shop instead.
    [Fact]
    public void ItemShopSellsBoostersForCoins()
    {
        // The single bundle of item 7 costs 8 coins: 40 before, 32 after.
        Login("{\"game_level\": 3, \"coin\": 40}");
        Commands.Click("btnLevelBall 3");
        EngineLoop.RunFor(2f);
        PopupSingleton<LevelInfoPopup>.Instance.uiLevelInfo.uiBoosterTurtle.ItemButton.Press();
        EngineLoop.RunFor(3f);
        Assert.True(IsOpen<LobbyItemShopPopup>());
        // The turtle booster is item 7 and none is owned, so pressing it opens the shop on that
        // item.
        Assert.Equal(7, PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem);

        Call("LobbyItemShopPopup.BuyItem", "1");
        Assert.Equal(1, (int)ServerUser["items"]["7"]);
        Assert.Equal(32, (int)ServerUser["coin"]);
        Assert.Equal("32", Singleton<Lobby>.Instance.textCoin.text);
        Assert.Equal(1, Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(i => i.iid == 7).item_cnt);

        EngineLoop.RunFor(2f);
        Assert.True(IsOpen<LevelInfoPopup>());
        PopupSingleton<LevelInfoPopup>.Instance.uiLevelInfo.uiBoosterUFO.ItemButton.Press();
        EngineLoop.RunFor(3f);
        Assert.Equal(6, PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem);
        // Bundle 3 costs more than the 32 coins left, so it never reaches the server; item_buy
        // stays at 1 and the coin shop opens.
        Call("LobbyItemShopPopup.BuyItem", "3");
        EngineLoop.RunFor(2f);
        Assert.Equal(1, Count("item_buy"));
        Assert.True(IsOpen<PackageCoinShop>());
    }
}
