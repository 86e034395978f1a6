using System;
using System.Linq;
using GoogleMobileAds.Api;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Coin shops and purchases, the event sale, rewarded ads, the gacha. Each test sets its user up through
// the server stand-in's settings before the guest logs in.
public class ShopTests : IDisposable
{
    /// <summary>
    /// Every environment setting a test may set. Dispose clears them all, so no setting carries
    /// into the next test.
    /// </summary>
    static readonly string[] Settings = { "HEXA_SERVER_NEW_USER", "HEXA_SERVER_NEW_COIN_SHOP", "HEXA_SERVER_COIN_SALE", "HEXA_SERVER_EVENT_SALE" };

    // The game keeps its session in static fields: each test starts from their first values, as a new run would.
    public ShopTests()
    {
        GameStatics.Restore();
        StandInStore.Reset();
        AdsStandIn.Reset();
    }

    public void Dispose()
    {
        GameServerHost.Stop();
        foreach (string name in Settings)
            Environment.SetEnvironmentVariable(name, null);
        StandInStore.Reset();
        AdsStandIn.Reset();
    }

    // A new guest whose server state starts with the given fields logs in; the lobby's start-up popups are put aside.
    static void LoginAs(string userJson, params string[] settings)
    {
        // A null userJson clears any earlier new-user setting and gives the default new user.
        Environment.SetEnvironmentVariable("HEXA_SERVER_NEW_USER", userJson);
        // The settings come as name/value pairs. An unpaired last name is ignored.
        for (int i = 0; i + 1 < settings.Length; i += 2)
            Environment.SetEnvironmentVariable(settings[i], settings[i + 1]);
        World.LoginAsGuest();
        EngineLoop.RunFor(3f);
        // Emptying the popup queue and its state keeps start-up popups from covering the popup a
        // test opens.
        POPUP_DEFINE.Clear();
        POPUP_DEFINE.POPUP_STATE = 0;
    }

    static long HoursAgo(int hours)
    {
        // Unix seconds, so HoursAgo(2) is now minus 7200.
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() - hours * 3600;
    }

    static UserInfo_Jons User
    {
        get { return Singleton<NetworkManager>.Instance.userInfo; }
    }

    static JObject ServerUser
    {
        get { return GameServerHost.Server.UserState(User.ca_uid); }
    }

    static int Count(string command)
    {
        return GameServerHost.Server.ReceivedCommands.Count(c => c == command);
    }

    /// <summary>
    /// A popup counts as open when one exists and its "Switch" object is active. If an instance is
    /// found but the type has no Switch field, the call throws.
    /// </summary>
    static bool IsOpen<T>() where T : MonoBehaviour
    {
        T popup = UnityEngine.Object.FindObjectOfType<T>();
        var field = typeof(T).GetField("Switch", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        return popup != null && ((GameObject)field.GetValue(popup)).activeSelf;
    }

    static void Call(string target, params string[] args)
    {
        // Commands.Call answers "called…" only when it reached the target, so a wrong name fails
        // here rather than later. The 3 s after it let the call's effects land.
        Assert.StartsWith("called", Commands.Call(target, args));
        EngineLoop.RunFor(3f);
    }

    static string TextOf(string name)
    {
        return Commands.FindActive(name).GetComponent<Text>().text;
    }

    static void Press<T>(Func<T, Button> button) where T : Component
    {
        // Press must report true, or the test fails here.
        Assert.True(button(UnityEngine.Object.FindObjectOfType<T>()).Press());
        EngineLoop.RunFor(4f);
    }

    // until the level's board takes input
    static void WaitForBoardInput()
    {
        // Gives up after 40 half-second steps (20 s) without failing. The asserts that follow
        // catch a board that never became ready.
        for (int i = 0; i < 40 && !(SceneManager.ActiveSceneName == "GamePlay" && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput); i++)
            EngineLoop.RunFor(0.5f);
    }

    // Level 4 started from the lobby and quit from its pause popup: back in the lobby.
    static void PlayAndQuit()
    {
        Call("Lobby.GameStart", "4");
        Call("LevelInfoPopup.CloseToPlay");
        WaitForBoardInput();
        Call("UIManager.PauseButton");
        Call("InGameOptionPopup.GameQuit");
        // The same 20 s limit applies to the return to the lobby.
        for (int i = 0; i < 40 && SceneManager.ActiveSceneName != "Lobby"; i++)
            EngineLoop.RunFor(0.5f);
    }

    // Buying from the coin shop goes to the store, which answers unpaid: the purchase-failed popup, nothing
    // granted. Once the store pays (the test's own call), the coins and the bundle reach the user and the server.
    [Fact]
    public void CoinShopPurchasesEndUnpaidUntilTheStorePays()
    {
        LoginAs(null);
        int coins = User.coin;
        Call("Lobby.ShowCoinShopPopup");
        Assert.True(IsOpen<PackageCoinShop>());

        Call("CoinItem.BuyCoinButton");
        Assert.True(IsOpen<IAPFailPopup>());
        // The attempt is recorded, but a declined payment never sends buy_coin.
        Assert.Equal(PurchaseFailureReason.PaymentDeclined, StandInStore.Purchases.Single().FailureReason);
        Assert.Equal(LocaleManager.Instance.GetStr("Popup_Description_Payment_Failed_1"), TextOf("txtDesc"));
        Assert.Equal(0, Count("buy_coin"));
        Assert.Equal(coins, User.coin);
        Assert.Equal(coins, (int)ServerUser["coin"]);

        Call("IAPFailPopup.OnClose");
        // Lets only the next purchase succeed. Each paid purchase below calls it again.
        StandInStore.CompleteNextPurchaseForTest();
        Call("CoinItem.BuyCoinButton");
        Assert.Equal("mc_coin_110", StandInStore.Purchases.Last().ProductId);
        Assert.Equal(1, Count("buy_coin"));
        // mc_coin_110 adds 110 coins.
        Assert.Equal(coins + 110, User.coin);
        Assert.Equal(coins + 110, (int)ServerUser["coin"]);
        Assert.Equal(1, (int)ServerUser["pay_count"]);

        StandInStore.CompleteNextPurchaseForTest();
        Call("PackageItem.ClickBuyButton");
        Assert.Equal("mc_super_bundle_pack", StandInStore.Purchases.Last().ProductId);
        Assert.Equal(1, Count("buy_package"));
        // The bundle adds 700 more: coins + 110 + 700.
        Assert.Equal(coins + 110 + 700, User.coin);
        Assert.Equal(2, User.myItemList.Single(item => item.iid == 2).item_cnt);
        Assert.Equal(2, (int)ServerUser["items"]["2"]);
        // The bundle also grants unlimited life ending more than 7000 s from now.
        Assert.True((long)ServerUser["unlimited_life_until"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7000);
    }

    // The coin sale: a player of the sale's level back after six hours away is told of the running sale
    // (get_coin_sale); its popup leads to the classic coin shop's sale list at the store's sale prices.
    [Fact]
    public void ACoinSaleIsShownToAPlayerBackAfterHoursAway()
    {
        LoginAs("{\"game_level\": 31}", "HEXA_SERVER_NEW_COIN_SHOP", "0", "HEXA_SERVER_COIN_SALE", "36000");
        Assert.Equal(0, Count("get_coin_sale"));

        EngineLoop.SetPaused(true);
        // Resuming after 7 × 3600 = 25200 s away is more than the six hours that bring on the sale
        // check.
        EngineLoop.SetPaused(false, 7 * 3600f);
        EngineLoop.RunFor(4f);

        Assert.Equal(1, Count("get_coin_sale"));
        Assert.True(IsOpen<CoinSaleInfoPopup>());
        // A "100%" sale doubles the amount: 220 shown against the original 110.
        Assert.Equal("100%", TextOf("SaleRateText"));
        Call("CoinSaleInfoPopup.Close");
        Assert.True(IsOpen<CoinShopPopup>());
        Assert.Equal("220", TextOf("coinText2_Sale"));
        Assert.Equal("110", TextOf("coinText2_Origin"));
        Assert.Equal("$1.99", TextOf("coinPriceText2_Sale"));
    }

    // The event sale runs when the server says so: its time left counts down on the engine clock, the free
    // package is granted at once, the paid ones go through the store, and all three bought give the complete popup,
    // whose reward is a free premium gacha.
    [Fact]
    public void TheEventSaleCountsDownGrantsTheFreePackageAndCompletes()
    {
        // 7200 is the sale's time left in seconds, as the countdown checks below show.
        LoginAs("{\"game_level\": 16, \"gacha_count\": 1}", "HEXA_SERVER_EVENT_SALE", "7200");
        // the sale's curtain comes back after its group's number of plays (group a: 2)
        PlayAndQuit();
        Assert.False(IsOpen<EventSalePopup>());
        PlayAndQuit();
        Assert.True(IsOpen<EventSalePopup>());
        Call("EventSalePopup.Close");
        Lobby lobby = Singleton<Lobby>.Instance;
        Assert.True(lobby.uiSaleBtn.gameObject.activeSelf);
        Assert.True(lobby.uiSaleBtn.Btn.Press());
        EngineLoop.RunFor(2f);
        Assert.True(IsOpen<EventSalePopup>());

        TimeSpan before = TimeSpan.Parse(TextOf("txtReaminTime"));
        EngineLoop.RunFor(10f);
        TimeSpan after = TimeSpan.Parse(TextOf("txtReaminTime"));
        // Ten seconds of engine time move the countdown by 9 to 11 s, which allows for rounding of
        // the shown value.
        Assert.InRange((before - after).TotalSeconds, 9, 11);
        Assert.InRange(after.TotalSeconds, 7000, 7200);

        Press<UIEventSaleFreePackage>(p => p.BuyButton);
        Assert.Equal(1, Count("buy_labor_package"));
        Assert.Empty(StandInStore.Purchases);
        // The free package skips the store entirely. It gives 10 honor points and records package
        // 17.
        Assert.Equal(10, (int)ServerUser["honor_point"]);
        Assert.Equal(new[] { 17 }, ServerUser["labor_purchases"].Select(t => (int)t));

        Press<UIEventSaleCoinPackage>(p => p.BuyButton);
        Assert.True(IsOpen<IAPFailPopup>());
        Assert.Equal(0, Count("buy_package"));

        Call("IAPFailPopup.OnClose");
        StandInStore.CompleteNextPurchaseForTest();
        Press<UIEventSaleCoinPackage>(p => p.BuyButton);
        StandInStore.CompleteNextPurchaseForTest();
        Press<UIEventSaleBundlePackage>(p => p.BuyButton);
        // Only paid purchases are compared. The declined attempt stays in Purchases as unpaid.
        Assert.Equal(new[] { "tp_exclusive_499", "tp_exclusive_999" }, StandInStore.Purchases.Where(p => p.Paid).Select(p => p.ProductId));
        // 30 + 500 + 1200 = 1730: the new user's 30 coins plus the two paid packages.
        Assert.Equal(30 + 500 + 1200, User.coin);

        // The complete popup opens on its own after the third package is bought.
        EngineLoop.RunFor(4f);
        Assert.True(IsOpen<EventSaleCompletePopup>());
        Press<UIEventSaleCompletePopup>(p => p.OkButton);
        Assert.False(Singleton<EventSaleManager>.Instance.IsEventOn());
        Assert.True(IsOpen<GachaPopup>());
        Assert.Equal(3, Singleton<NetworkManager>.Instance.myGachaRewardList.Count);
        // The OK button's draw spends the free premium gacha, bringing the server count back to 0,
        // and that draw gives three rewards.
        Assert.Equal(0, (int)ServerUser["free_premium_gacha"]);
    }

    // A rewarded ad offered when the coin shop closes gives the ad's coin and tells the server (coin_view_ad);
    // the day's last view offers no further one.
    [Fact]
    public void WatchingTheCoinShopsAdGivesItsCoinAndTheDaysLimitEndsTheOffers()
    {
        // Days since the Unix epoch. ad_day set to today makes the four coin views count against
        // today's limit.
        int today = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400);
        LoginAs("{\"game_level\": 10, \"reg_time\": " + HoursAgo(2) + ", \"ad_day\": " + today + ", \"ad_views\": {\"coin\": 4}}");
        int coins = User.coin;
        Call("Lobby.ShowCoinShopPopup");
        Call("PackageCoinShop.Close");
        Assert.True(IsOpen<CoinShopADPopup>());

        Call("UICoinShopAD.OnShowADButtonClick");
        Assert.Equal("rewarded:ADMOB_REWARDED_UNIT_ID_PLACEHOLDER", AdsStandIn.Shown.Single());
        Assert.Equal(1, Count("coin_view_ad"));
        Assert.True(IsOpen<AdRewardPopup>());
        EngineLoop.RunFor(3f);
        Assert.Equal(coins + GameGlobalData.ad_coin_reward, User.coin);
        Assert.Equal(coins + GameGlobalData.ad_coin_reward, (int)ServerUser["coin"]);
        Assert.Equal(5, (int)ServerUser["ad_views"]["coin"]);
        // the fifth view of the day: the reward popup offers no other
        Assert.Equal(0, Singleton<NetworkManager>.Instance.ad_coin_available_cnt);
        Assert.False(PopupSingleton<AdRewardPopup>.Instance.ReShowObj.activeSelf);

        Call("AdRewardPopup.Close");
        Call("Lobby.ShowCoinShopPopup");
        Call("PackageCoinShop.Close");
        // With the day's views used up, closing the shop no longer offers an ad.
        Assert.False(IsOpen<CoinShopADPopup>());
    }

    // With no ad to be had, the booster offered on a level's start slide says so (AdExhaustedPopup).
    [Fact]
    public void WithNoAdFilledTheLevelStartBoosterShowsTheExhaustedPopup()
    {
        // NoFill makes every ad request come back empty, so the booster's ad is blocked.
        AdsStandIn.NoFill = true;
        LoginAs("{\"game_level\": 8, \"reg_time\": " + HoursAgo(2) + "}");
        Call("Lobby.GameStart", "4");
        Call("LevelInfoPopup.CloseToPlay");
        // the ad table's play_count 2: no booster on the first start, one on the retry
        WaitForBoardInput();
        Assert.Null(UnityEngine.Object.FindObjectOfType<InGameStartBoosterAD>());
        Call("UIManager.PauseButton");
        Call("InGameOptionPopup.ReStart");
        Call("LevelInfoPopup.CloseToPlay");
        // Waits up to 10 s. The asserts below fail if the popup never opens.
        for (int i = 0; i < 20 && !IsOpen<AdExhaustedPopup>(); i++)
            EngineLoop.RunFor(0.5f);

        Assert.Equal("GamePlay", SceneManager.ActiveSceneName);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<InGameStartBoosterAD>());
        Assert.True(Singleton<AdManager>.Instance.IsAdBlocked());
        Assert.True(IsOpen<AdExhaustedPopup>());
        Assert.Empty(AdsStandIn.Shown);
        Assert.Equal(0, Count("game_booster_view_ad"));
    }

    // The gacha: the free draw shows its ball and prize; a coin draw spends its (first-time sale) price; with too
    // few coins the draw is refused and the coin shop opens instead.
    [Fact]
    public void GachaDrawsShowTheirPrizeSpendTheirCostAndRefuseTooFewCoins()
    {
        LoginAs("{\"game_level\": 12}");
        Call("Lobby.ClickGachButton");
        Assert.True(IsOpen<GachaPopup>());
        Assert.True(Count("get_gacha_info") >= 1);
        Call("GachaPopup.CloseInfo");

        Call("GachaPopup.OnClickFreeButton");
        // "3" picks which capsule ball is opened.
        Call("GachaPopup.ClickCapculeBall", "3");
        GachRewardList prize = Singleton<NetworkManager>.Instance.myGachaRewardList.Single();
        Assert.Equal("x" + prize.reward_num, UnityEngine.Object.FindObjectOfType<GachaBallItem>().ItemText.text);
        Assert.True(Singleton<NetworkManager>.Instance.freeGachaRemaintime > 0);
        // The free draw costs nothing, so the new user still has 30 coins.
        Assert.Equal(30, User.coin);

        Call("GachaPopup.GachaMoreBuntton", "0");
        Assert.Equal(2, Count("set_gacha"));
        Assert.Equal(3, Singleton<NetworkManager>.Instance.myGachaRewardList.Count);
        // The coin draw spent all 30 coins, which is its first-time sale price.
        Assert.Equal(0, User.coin);
        Assert.Equal(0, (int)ServerUser["coin"]);
        Assert.Equal(1, (int)ServerUser["paid_gacha_count"]);

        Call("GachaPopup.GachaMoreBuntton", "0");
        // The refused draw sends no set_gacha, so the count stays 2.
        Assert.Equal(2, Count("set_gacha"));
        Assert.False(IsOpen<GachaPopup>());
        Assert.True(IsOpen<PackageCoinShop>());
    }
}
