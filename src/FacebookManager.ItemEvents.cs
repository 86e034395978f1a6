/*
 * Builds analytics events about the player and hands each one to SendAppEvent as an event name, a
 * float value and a parameter dictionary. The events cover daily player status, session start,
 * coin spending, in-game item and booster use, move-pack purchases, league entry, per-level item
 * histories and time spent. Each public method builds a new Dictionary<string, object> from the
 * singleton managers and GameGlobalData statics, writing some keys directly and others through
 * AppEventParam.AppEventParameters.SetParam by ParamType. The methods keep no state of their own,
 * so userInfo, itemList and the level globals must be loaded before any call. Several senders
 * return without sending when offline, when the item is not in the catalog, or when a history
 * totals zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using DG.Tweening;


public partial class FacebookManager : Singleton<FacebookManager>
{
    #region Facebook AppEvent
    public void SendAppEventPlayerState()
    {
        // Among the senders here, only this one checks NetworkManager.IsOffLine before building
        // anything.
        if (NetworkManager.IsOffLine) return;//로컬로만 플레이할때 보내지 않게 합시다

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // The UID parameter is the value from GetCAUID, the same call every sender here uses for
        // the player id.
        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // Any state other than a Facebook login, including not being logged in at all, is reported
        // as Guest.
        if (isFBLogin == true)
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Facebook";
        else
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Guest";

        // Only the exact string "android" takes the first branch; every other Device_Text value is
        // labeled Mobile Amazon, and both branches report versionAndroid as the app version.
        if (Singleton<Version_TP>.Instance.Device_Text == "android")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Android";
            parameters[AppEventParam.ParamType.PLAYER_APP_VERSION.ToString()] = Singleton<Version_TP>.Instance.versionAndroid;
        }
        else
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Amazon";
            parameters[AppEventParam.ParamType.PLAYER_APP_VERSION.ToString()] = Singleton<Version_TP>.Instance.versionAndroid;
        }

        // Balance, spend and purchase count come from NetworkManager; pay_price is divided by 100
        // to give the dollar figure, so 1998 is reported as 19.98.
        parameters[AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT.ToString()] = Singleton<NetworkManager>.Instance.userInfo.coin;
        parameters[AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR.ToString()] = Singleton<NetworkManager>.Instance.pay_price / 100f;
        parameters[AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT.ToString()] = Singleton<NetworkManager>.Instance.pay_count;

        // Average price is computed only when there was at least one purchase, which keeps the
        // division below from dividing by zero; with no purchases 0 is sent.
        if (Singleton<NetworkManager>.Instance.pay_count > 0)
        {
            // Worked example: pay_price 2997 over pay_count 3 gives 999.0; rounding 99900 gives
            // 999, and dividing by 100 in the next step reports 9.99. Rounding to two places
            // happens before the division by 100.
            double averagePrice = (float)Singleton<NetworkManager>.Instance.pay_price / (float)Singleton<NetworkManager>.Instance.pay_count;
            averagePrice = Math.Round((averagePrice * 100)) / 100;

            parameters[AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE.ToString()] = (float)averagePrice / 100f;
        }
        else
        {
            parameters[AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE.ToString()] = 0f;
        }

        // The three day counts come straight from userInfo fields without conversion.
        parameters[AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL.ToString()] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
        parameters[AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE.ToString()] = Singleton<NetworkManager>.Instance.userInfo.last_pay_since_ago;
        parameters[AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN.ToString()] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;

        parameters[AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE.ToString()] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        // Language is the locale code from LocaleManager turned into a string; country comes from
        // LocalDataManager.
        parameters[AppEventParam.ParamType.PLAYER_LANGUAGE.ToString()] = Singleton<LocaleManager>.Instance.LoadLocaleCode().ToString();
        parameters[AppEventParam.ParamType.PLAYER_COUNTRY.ToString()] = Singleton<LocalDataManager>.Instance.GetCountryCode();

        // A null friends list is reported as zero friends instead of being read.
        if (Singleton<NetworkManager>.Instance.friendsList == null)
        {
            parameters[AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FIRENDS.ToString()] = 0;
        }
        else
        {
            parameters[AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FIRENDS.ToString()] = Singleton<NetworkManager>.Instance.friendsList.Count;
        }

        // The ever-paid flag is "NO" only when pay_count is exactly zero.
        if (Singleton<NetworkManager>.Instance.pay_count == 0)
        {
            parameters["DID_PLAYER_EVER_PAY"] = "NO";
        }
        else
        {
            parameters["DID_PLAYER_EVER_PAY"] = "YES";
        }

        // COUNT_STARS_EARNED_IN_TOTAL reports userInfo.star_point.
        parameters["COUNT_STARS_EARNED_IN_TOTAL"] = Singleton<NetworkManager>.Instance.userInfo.star_point;

        // Each line searches the owned-item list in userInfo for one ItemID and reports its
        // item_cnt, so each of these IDs is expected to be present in myItemList.
        parameters["PLAYER_ITEM_REMAINS_PUNCHGUN"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.GLOVE).item_cnt;
        parameters["PLAYER_ITEM_REMAINS_SANDSHOVEL"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.SHOVEL).item_cnt;
        parameters["PLAYER_ITEM_REMAINS_DART"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.DART).item_cnt;
        parameters["PLAYER_ITEM_REMAINS_NETGUN"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.NET).item_cnt;
        parameters["PLAYER_ITEM_REMAINS_SCISSORS"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.SCISSORS).item_cnt;

        // The start-item keys are filled from the MOVE5M, UFO and TURTLE entries.
        parameters["PLAYER_ITEM_REMAINS_START_PLUS3MOVE"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.MOVE5M).item_cnt;
        parameters["PLAYER_ITEM_REMAINS_START_UFO"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.UFO).item_cnt;
        parameters["PLAYER_ITEM_REMAINS_START_TURTLE"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.TURTLE).item_cnt;

        float currency = Singleton<NetworkManager>.Instance.userInfo.coin;
        // The event value is the current coin balance, the same number sent as the
        // balance-before-event parameter.
        SendAppEvent("DAILY_PLAYER_STATUS_M_1", currency, parameters);//10.	Ingame_Daily_Player_Status_M_1
    }
    //퍼체이스 코인치르고 아이템살때
    public void SendAppEventBuyCoinForFacebook(string itemString)
    {
        // Sends the standard Facebook purchase event name with a value of 0; the item is
        // identified only by the caller's string.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();
        parameters["LEVEL_INFO"] =GameGlobalData.NowPlayLevel;

        // WHEN has two labels: challenge levels are reported as the crystal trophy challenge,
        // everything else as the gold trophy challenge.
        if (GameGlobalData.isChallenge == true)
            parameters["WHEN"] = "Crystal trophy challenge";
        else
            parameters["WHEN"] = "Gold trophy challenge";

        parameters["ITEM_ID"] = itemString;

        float currency = 0;
        SendAppEvent("fb_mobile_purchase", currency, parameters);
    }


    //코인으로 인게임 아이템 살때
    public void SendAppEventItemSpend(string itemString)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // Both the CAUID key and the UID key receive the same GetCAUID value.
        parameters[AppEventParam.ParamType.PLAYER_CAUID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();
        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();
        parameters["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;

        // Treasure mode is checked first, so a level flagged as both treasure and challenge is
        // reported as a treasure hunt; only that branch adds the treasure level number.
        if (GameGlobalData.isTreauseLevel == true)
        {
            parameters["WHEN"] = "Treasure hunt";
            parameters["TREASURE_LEVEL_INFO"] = GameGlobalData.NowPlayTreasureLevel;
        }
        else if (GameGlobalData.isChallenge == true)
            parameters["WHEN"] = "Crystal trophy challenge";
        else
            parameters["WHEN"] = "Gold trophy challenge";

        // Only these three exact, case-sensitive strings are marked as rewarded by an ad; any
        // other item string gets "NO".
        if (itemString == "Start Boomerang" ||
            itemString == "Start Rocket" ||
            itemString == "Start Tnt")
        {
            parameters["IS_REWARDED_BY_AD"] = "YES";
        }
        else
        {
            parameters["IS_REWARDED_BY_AD"] = "NO";
        }

        parameters["ITEM_ID"] = itemString;


        // The value is 0 for this event, so it carries no coin amount.
        float currency = 0;
        SendAppEvent("ITEM_SPEND_M_1", currency, parameters);//08 Ingame_Item_Spend_M_1
    }

    //인게임 아이템 사용
    public void SendAppEventItemUSED(string itemString, int item_id)
    {
        // Reports one use of an in-game item; item_id selects the catalog entry and the owned
        // count, while itemString is sent as given.
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters["ITEM_TYPE"] = itemString;
        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // The catalog itemList, not the owned myItemList, supplies the price; if the id is not in
        // the catalog the method returns and no event is sent, even though some keys were already
        // filled.
        ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid.Equals(item_id));

        if (item == null)
            return;

        parameters["ITEM_PRICE_IN_COIN"] = item.bundle_1_price;

        // Three Device_Text values are recognized; any other value leaves PLATFORM out of the
        // dictionary.
        if (Singleton<Version_TP>.Instance.Device_Text == "iOS")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile iOS";
        }
        else if (Singleton<Version_TP>.Instance.Device_Text == "android")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile android";
        }
        else if (Singleton<Version_TP>.Instance.Device_Text == "aws")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Amazon";
        }

        // A vip_grade that is null, empty or the literal text "null" counts as Non-payer;
        // otherwise the grade is prefixed, so "2" becomes "VIP 2".
        if (Singleton<NetworkManager>.Instance.userInfo.vip_grade == null || Singleton<NetworkManager>.Instance.userInfo.vip_grade == string.Empty || Singleton<NetworkManager>.Instance.userInfo.vip_grade == "null")
        {
            parameters[AppEventParam.ParamType.PLAYER_VIP_TIER.ToString()] = "Non-payer";
        }
        else
        {
            parameters[AppEventParam.ParamType.PLAYER_VIP_TIER.ToString()] = "VIP " + Singleton<NetworkManager>.Instance.userInfo.vip_grade;
        }

        if (isFBLogin == true)
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Facebook";
        else
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Guest";


        // These four keys are filled by SetParam from its own sources; this sender passes false as
        // the third argument, while the booster sender passes true.
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.WHERE, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.LEVEL_PLAY_TYPE, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.LEVEL_NUMBER, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.STAGE_NUMBER, false);

        // IS_PARTY_TIME carries step.Value from GameGlobalData.oneClearInfo.
        parameters["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;

        // Reports the owned count minus one, so an owned count of 3 is sent as 2; the booster
        // sender reports its count without subtracting.
        parameters["NUMBER_OF_THIS_ITEM_AFTER_USED"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(x => x.iid.Equals(item_id)).item_cnt - 1;

        // The total already used is the sum of the five quest_*_use counters in GameGlobalData,
        // for example 2 punch gun plus 1 scissors gives 3.
        parameters["NUMBER_OF_ITEMS_ALREADY_USED"] = GameGlobalData.quest_punchgun_use +
             GameGlobalData.quest_netgun_use +
             GameGlobalData.quest_scissors_use +
             GameGlobalData.quest_crossdart_use +
             GameGlobalData.quest_sandshovel_use;

        // A timed buff counts as applied when either the turtle or the UFO flag equals 1.
        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1 || Singleton<LifeManager>.Instance.isUFOBuff == 1)
            parameters["IS_TIMED_BUFF_APPLIED"] = "YES";
        else
            parameters["IS_TIMED_BUFF_APPLIED"] = "NO";

        // With isFreeLife at 0 the numeric life count is sent; any other value sends the string
        // "100", so the parameter's type differs between the two cases.
        if (Singleton<LifeManager>.Instance.isFreeLife == 0)
        {
            parameters["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
        }
        else
        {
            parameters["PLAYER_LIFE_REMAINS"] = "100";
        }

        // Moves given come from GameManager and moves left from MoveManager, letting the two be
        // compared in one event.
        parameters["NUMBER_OF_MOVES_GIVEN"] = Singleton<GameManager>.Instance.givenMoveCount;
        parameters["NUMBER_OF_MOVES_LEFT"] = Singleton<MoveManager>.Instance.moveCount;

        // The event value is the catalog price of a single bundle of the item.
        float currency = item.bundle_1_price;
        SendAppEvent("ITEM_INGAME_USED_M", currency, parameters);//11 Ingame_Item_Used_M
    }






    /// <summary>
    /// Builds the league-entry event almost entirely through SetParam with false, then adds owned
    /// counts for the three boosters and five in-game items; the value is 0.
    /// </summary>
    public void SendAppEventChampLeagueJoined()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        float currency = 0;

        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_UID, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLATFORM, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_VIP_TIER, false);

        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE, false);

        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN, false);

        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE, false);

        // Booster counts use the same MOVE5M, UFO and TURTLE lookups as the daily status event,
        // under different key names.
        parameters["PLAYER_BOOSTER_REMAINS_3MOVE"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.MOVE5M).item_cnt;
        parameters["PLAYER_BOOSTER_REMAINS_UFO"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.UFO).item_cnt;
        parameters["PLAYER_BOOSTER_REMAINS_TURTLE"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.TURTLE).item_cnt;

        parameters["PLAYER_INGAME_ITEM_REMAINS_PUNCHGUN"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.GLOVE).item_cnt;
        parameters["PLAYER_INGAME_ITEM_REMAINS_SANDSHOVEL"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.SHOVEL).item_cnt;
        parameters["PLAYER_INGAME_ITEM_REMAINS_DART"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.DART).item_cnt;
        parameters["PLAYER_INGAME_ITEM_REMAINS_NETGUN"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.NET).item_cnt;
        parameters["PLAYER_INGAME_ITEM_REMAINS_SCISSORS"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == (int)NetworkManager.ItemID.SCISSORS).item_cnt;

        SendAppEvent("CHAMP_LEAGUE_JOINED_M", currency, parameters);//15 Ingame_Champ_League_Joined_M
    }




    /// <summary>
    /// Follows the same steps as the in-game item sender, with three differences: SetParam gets
    /// true, the owned count is sent without subtracting, and no move or items-used totals are
    /// added.
    /// </summary>
    public void SendAppEventBoosterUSED(string itemString, int item_id)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters["ITEM_TYPE"] = itemString;
        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // A booster id missing from the catalog ends the method with nothing sent.
        ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid.Equals(item_id));

        if (item == null)
            return;

        parameters["ITEM_PRICE_IN_COIN"] = item.bundle_1_price;

        if (Singleton<Version_TP>.Instance.Device_Text == "iOS")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile iOS";
        }
        else if (Singleton<Version_TP>.Instance.Device_Text == "android")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile android";
        }
        else if (Singleton<Version_TP>.Instance.Device_Text == "aws")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Amazon";
        }

        if (Singleton<NetworkManager>.Instance.userInfo.vip_grade == null || Singleton<NetworkManager>.Instance.userInfo.vip_grade == string.Empty || Singleton<NetworkManager>.Instance.userInfo.vip_grade == "null")
        {
            parameters[AppEventParam.ParamType.PLAYER_VIP_TIER.ToString()] = "Non-payer";
        }
        else
        {
            parameters[AppEventParam.ParamType.PLAYER_VIP_TIER.ToString()] = "VIP " + Singleton<NetworkManager>.Instance.userInfo.vip_grade;
        }

        if (isFBLogin == true)
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Facebook";
        else
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Guest";


        // True here as the third SetParam argument, where the item-used and move-pack senders pass
        // false.
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.WHERE, true);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.LEVEL_PLAY_TYPE, true);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.LEVEL_NUMBER, true);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.STAGE_NUMBER, true);

        parameters["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;

        // The owned count is sent as read, with no subtraction for this use.
        parameters["NUMBER_OF_THIS_ITEM_AFTER_USED"] = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(x => x.iid.Equals(item_id)).item_cnt;

        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1 || Singleton<LifeManager>.Instance.isUFOBuff == 1)
            parameters["IS_TIMED_BUFF_APPLIED"] = "YES";
        else
            parameters["IS_TIMED_BUFF_APPLIED"] = "NO";

        if (Singleton<LifeManager>.Instance.isFreeLife == 0)
        {
            parameters["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
        }
        else
        {
            parameters["PLAYER_LIFE_REMAINS"] = "100";
        }

        // As with items, the value is the single-bundle price from the catalog.
        float currency = item.bundle_1_price;
        SendAppEvent("BOOSTER_USED_M", currency, parameters);//12 Ingame_Booster_Used_M
    }








    /// <summary>
    /// Reports a move-pack purchase; the price comes from catalog entry 1, and the purchase count
    /// comes from GameGlobalData.move5ItemCount.
    /// </summary>
    public void SendAppEventMovePurchase()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();

        ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid.Equals(1));//1번이 무브팩
        parameters["ITEM_PRICE_IN_COIN"] = item.bundle_1_price;

        parameters["PURCHASE_COUNT_INCLUDING_THIS"] = GameGlobalData.move5ItemCount;

        // Level context keys are filled with false, as in the in-game item sender.
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.WHERE, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.LEVEL_PLAY_TYPE, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.LEVEL_NUMBER, false);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.STAGE_NUMBER, false);

        if (Singleton<Version_TP>.Instance.Device_Text == "iOS")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile iOS";
        }
        else if (Singleton<Version_TP>.Instance.Device_Text == "android")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile android";
        }
        else if (Singleton<Version_TP>.Instance.Device_Text == "aws")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Amazon";
        }

        if (Singleton<NetworkManager>.Instance.userInfo.vip_grade == null || Singleton<NetworkManager>.Instance.userInfo.vip_grade == string.Empty || Singleton<NetworkManager>.Instance.userInfo.vip_grade == "null")
        {
            parameters[AppEventParam.ParamType.PLAYER_VIP_TIER.ToString()] = "Non-payer";
        }
        else
        {
            parameters[AppEventParam.ParamType.PLAYER_VIP_TIER.ToString()] = "VIP " + Singleton<NetworkManager>.Instance.userInfo.vip_grade;
        }

        if (isFBLogin == true)
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Facebook";
        else
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Guest";

        parameters["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;

        if (Singleton<LifeManager>.Instance.isFreeLife == 0)
        {
            parameters["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
        }
        else
        {
            parameters["PLAYER_LIFE_REMAINS"] = "100";
        }

        // Worked example: a balance of 500 read after a 900-coin purchase is reported as 1400
        // before the event.
        parameters["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin + item.bundle_1_price;//구매하고 자동으로 -되어있는 상태니까 다시 +해줌

        // Same five-counter sum as the item-used event, sent under a different key.
        parameters["COUNT_ALREADY_SPENT_INAGAME_ITEM"] = GameGlobalData.quest_punchgun_use +
                                                        GameGlobalData.quest_netgun_use +
                                                        GameGlobalData.quest_scissors_use +
                                                        GameGlobalData.quest_crossdart_use +
                                                        GameGlobalData.quest_sandshovel_use;

        // A booster whose timed buff is active has its use counter counted as zero here; the
        // 3-move counter is always included as read.
        int quest_turtle_use = GameGlobalData.quest_turtle_use;
        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
            quest_turtle_use = 0;

        int quest_ufo_use = GameGlobalData.quest_ufo_use;
        if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
            quest_ufo_use = 0;

        // For example 1 three-move use, 2 UFO uses with the UFO buff active and 1 turtle use gives
        // 1 + 0 + 1 = 2.
        parameters["COUNT_ALREADY_SPENT_BOOSTER"] = GameGlobalData.quest_3move_use +
                                                    quest_ufo_use +
                                                    quest_turtle_use;

        parameters["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = Singleton<NetworkManager>.Instance.userInfo.last_pay_since_ago;

        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1 || Singleton<LifeManager>.Instance.isUFOBuff == 1)
            parameters["IS_TIMED_BUFF_APPLIED"] = "YES";
        else
            parameters["IS_TIMED_BUFF_APPLIED"] = "NO";


        // Level 0 and the highest playable level (userInfo.game_level) both report "NO"; any other
        // level reports "YES", so with game_level 40 a replay of level 37 sends "YES".
        if (GameGlobalData.NowPlayLevel == 0)
        {
            parameters["IS_THIS_LEVEL_EVER_CLEARED"] = "NO";
        }
        else if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
        {
            parameters["IS_THIS_LEVEL_EVER_CLEARED"] = "NO";
        }
        else
        {
            parameters["IS_THIS_LEVEL_EVER_CLEARED"] = "YES";
        }


        // The value is the move-pack price, the same amount added back to the balance above.
        float currency = item.bundle_1_price;
        SendAppEvent("MOVE_PACK_PURCHASED_M", currency, parameters); //18	Ingame_Move_Pack_Purchased_M
    }







    public void SendAppEventItemBuy(string itemString)
    {
        // Builds the same parameters as the coin-purchase sender, WHEN, LEVEL_INFO and ITEM_ID,
        // under a different event name, with a value of 0.
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();
        parameters["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;

        if (GameGlobalData.isChallenge == true)
            parameters["WHEN"] = "Crystal trophy challenge";
        else
            parameters["WHEN"] = "Gold trophy challenge";

        parameters["ITEM_ID"] = itemString;

        float currency = 0;
        SendAppEvent("CRYSTAL_TROPHY_ITEM_BUY_M", currency, parameters);//13 Ingame_Crystal_Trophy_Item_Buy_M
    }






    public void SendAppEventPlayerSessionState()
    {
        // Session-start event with device, locale, spend and progress details; its value is 0.
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters[AppEventParam.ParamType.PLAYER_UID.ToString()] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // Same two-way platform split as the daily status event: only "android" is labeled
        // Android.
        if (Singleton<Version_TP>.Instance.Device_Text == "android")
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Android";
            parameters[AppEventParam.ParamType.PLAYER_APP_VERSION.ToString()] = Singleton<Version_TP>.Instance.versionAndroid;
        }
        else
        {
            parameters[AppEventParam.ParamType.PLATFORM.ToString()] = "Mobile Amazon";
            parameters[AppEventParam.ParamType.PLAYER_APP_VERSION.ToString()] = Singleton<Version_TP>.Instance.versionAndroid;
        }

        parameters["DEVICE_MODEL"] = SystemInfo.deviceModel;
        // The string is height first, so a 1080 by 1920 portrait screen is sent as "1920 x 1080".
        parameters["SCREEN_RESOLUTION"] = (Screen.height).ToString() + " x " + (Screen.width).ToString();

        if (isFBLogin == true)
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Facebook";
        else
            parameters[AppEventParam.ParamType.PLAYER_LOGGED_IN_AS.ToString()] = "Guest";

        parameters[AppEventParam.ParamType.PLAYER_LANGUAGE.ToString()] = Singleton<LocaleManager>.Instance.LoadLocaleCode().ToString();
        parameters[AppEventParam.ParamType.PLAYER_COUNTRY.ToString()] = Singleton<LocalDataManager>.Instance.GetCountryCode();


        // Spend and purchase count here come from userInfo, while the ever-paid check below reads
        // NetworkManager.pay_count.
        parameters[AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR.ToString()] = Singleton<NetworkManager>.Instance.userInfo.pay_price / 100f;
        parameters[AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT.ToString()] = Singleton<NetworkManager>.Instance.userInfo.pay_count;

        parameters[AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL.ToString()] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
        parameters[AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE.ToString()] = Singleton<NetworkManager>.Instance.userInfo.last_pay_since_ago;
        parameters[AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN.ToString()] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;

        parameters[AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE.ToString()] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        // Stage is the highest level grouped by 15 with integer division: level 1 to 15 gives
        // stage 1, level 16 gives (15 / 15) + 1 = 2, and level 31 gives 3.
        parameters[AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE.ToString()] = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;


        if (Singleton<NetworkManager>.Instance.pay_count > 0)
        {
            parameters["DID_PLAYER_EVER_PAY"] = "YES";
        }
        else
        {
            parameters["DID_PLAYER_EVER_PAY"] = "NO";
        }



        // DayOfWeek uses the device's local clock and is sent as the English enum name, such as
        // "Monday".
        parameters["TIME_STAMP_DAY"] = System.DateTime.Now.DayOfWeek.ToString();//파라미터 6번

        parameters["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();//파라미터 7번

        float currency = 0;
        SendAppEvent("DAILY_PLAYER_SESSION_START_M", currency, parameters);//09 Ingame_Daily_Player_Session_Start_M
    }

    // Start items (boosters) used on this level until it was cleared: Move+3, UFO, Turtle
    public void SendAppeventBoosterUseHistory(int level)
    {
        // The history is read from LocalDataManager by level and needs at least three entries,
        // since indexes 0 to 2 are read.
        int[] history = Singleton<LocalDataManager>.Instance.GetStartItemUseHistory(level);
        // When all three counts are zero the method returns and no event is sent.
        if (history[0] + history[1] + history[2] == 0)
            return;

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // The two-argument SetParam form fills player id, platform and ever-paid; the level number
        // is written directly from the argument.
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        parameters[AppEventParam.ParamType.LEVEL_NUMBER.ToString()] = level;

        parameters["MOVE3_USED"] = history[0];
        parameters["UFO_USED"] = history[1];
        parameters["TURTLE_USED"] = history[2];

        // The event value is the total booster count, for example 1 + 0 + 2 = 3.
        float currency = history[0] + history[1] + history[2];
        SendAppEvent("BOOSTER_USE_HISTORY_M", currency, parameters);
    }

    // In-game items used on this level until it was cleared: Punch gun, Sand shovel, Cross dart, Net gun, Scissors
    public void SendAppeventInGameItemUseHistory(int level)
    {
        // Use and purchase histories are reported through the same helper and differ only in the
        // event name and the LocalDataManager source.
        int[] history = Singleton<LocalDataManager>.Instance.GetInGameItemUseHistory(level);
        SendInGameItemHistory("INGAME_ITEM_USE_HISTORY_M", level, history);
    }

    // In-game items bought on this level until it was cleared, in the same order
    public void SendAppeventInGameItemPurchaseHistory(int level)
    {
        int[] history = Singleton<LocalDataManager>.Instance.GetInGameItemPurchaseHistory(level);
        SendInGameItemHistory("INGAME_ITEM_PURCHASE_HISTORY_M", level, history);
    }

    /// <summary>
    /// Sums every entry of the history array to decide whether to send; the five named keys read
    /// indexes 0 to 4, so the array must hold at least five entries.
    /// </summary>
    private void SendInGameItemHistory(string eventName, int level, int[] history)
    {
        int total = 0;
        for (int i = 0; i < history.Length; i++)
            total += history[i];
        // A zero total means nothing was used or bought on the level, so no event is sent.
        if (total == 0)
            return;

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        parameters[AppEventParam.ParamType.LEVEL_NUMBER.ToString()] = level;

        parameters["PUNCH_GUN"] = history[0];
        parameters["SAND_SHOVEL"] = history[1];
        parameters["CROSS_DART"] = history[2];
        parameters["NET_GUN"] = history[3];
        parameters["SCISSORS"] = history[4];

        // The value is the summed count, so 2 punch guns and 1 net gun give 3.
        float currency = total;
        SendAppEvent(eventName, currency, parameters);
    }

    /// <summary>
    /// Reports time spent in one place; level, stage and play type arrive as strings from the
    /// caller and are written as given.
    /// </summary>
    public void SendAppEventTimeSpent(TimeSpent.WHERE where, int elapsedSec, string level, string stage, string playType, int isUnlimitLife)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(parameters, AppEventParam.ParamType.PLATFORM);

        // WHERE is the enum member name from where.ToString(), not a numeric code.
        parameters[AppEventParam.ParamType.WHERE.ToString()] = where.ToString();
        parameters[AppEventParam.ParamType.LEVEL_NUMBER.ToString()] = level;
        parameters[AppEventParam.ParamType.STAGE_NUMBER.ToString()] = stage;
        parameters[AppEventParam.ParamType.LEVEL_PLAY_TYPE.ToString()] = playType;
        // Only the value 1 counts as unlimited life; 0 or any other number sends "No".
        parameters[AppEventParam.ParamType.IS_UNLIMITED_LIFE_ON.ToString()] = (isUnlimitLife == 1) ? "Yes" : "No";
        parameters["TIME_SPENT_IN_SECONDS"] = elapsedSec;

        // The value is the elapsed seconds, so 95 seconds is sent as 95.
        float currency = elapsedSec;
        SendAppEvent("TIME_SPENT_M", currency, parameters);
    }
    #endregion
}
