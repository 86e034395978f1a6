// Stand-in for the game's server ("magiccat" api.php): its shop, ad, league, quest, gacha and option tables.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>The server's master data: what the shops sell, what ads and quests give, the league rules.</summary>
    internal static class Tables
    {
        // Reward types used by quests, notices, league and comeback rewards.
        public const int RewardCoin = 9;
        public const int RewardMedal = 1;            // quest medal: counted as league honor
        public const int RewardUnlimitedLife = 10;   // seconds of unlimited life (11 too)
        public const int RewardMedalBuff = 13;       // seconds of medal buff: a timer the client keeps
        public const int RewardTurtleBuff = 17;      // seconds of turtle buff: a timer the client keeps

        public static readonly int[] KnownItems = { 2, 3, 4, 5, 6, 7, 8, 15 };

        // iid, name, unlock level, bundle counts and prices
        public static readonly JArray Items = new JArray(
            Item(1, 1, "Move +5", "Five more moves", 1, 5, 9, 0, 0, 0, 0),
            Item(2, 2, "Punch Gun", "Removes one block", 5, 1, 10, 5, 45, 10, 80),
            Item(3, 2, "Sand Shovel", "Removes a row", 8, 1, 10, 5, 45, 10, 80),
            Item(4, 2, "Cross Dart", "Removes a cross", 11, 1, 12, 5, 54, 10, 96),
            Item(5, 2, "Net Gun", "Removes one color", 14, 1, 15, 5, 68, 10, 120),
            Item(15, 2, "Scissors", "Cuts an obstacle", 20, 1, 12, 5, 54, 10, 96),
            Item(6, 3, "Start UFO", "Starts with a UFO", 3, 1, 8, 5, 36, 10, 64),
            Item(7, 3, "Start Turtle", "Starts with a turtle", 3, 1, 8, 5, 36, 10, 64),
            Item(8, 3, "Start Move +3", "Starts with three more moves", 3, 1, 8, 5, 36, 10, 64));

        // cid 1..6 are the store products mc_coin_60 .. mc_coin_1650 (CoinItem, CoinShopPopup); price in cents
        public static readonly JArray Coins = new JArray(
            Coin(1, "Coin Pack 1", 60, 99, 0, 0),
            Coin(2, "Coin Pack 2", 110, 199, 0, 10),
            Coin(3, "Coin Pack 3", 230, 399, 1, 17),
            Coin(4, "Coin Pack 4", 500, 799, 0, 25),
            Coin(5, "Coin Pack 5", 1100, 1599, 2, 33),
            Coin(6, "Coin Pack 6", 1650, 2299, 0, 40));

        public static readonly JArray Lives = new JArray(
            new JObject { ["iid"] = 1, ["life_cnt"] = GameServer.LifeMax, ["price"] = 10 });

        // hard levels (HardLevelInfo): marked on the stage map and in the level info, with the start booster advised
        public static readonly JArray HardLevels = new JArray(new JObject { ["gid"] = 3, ["best_iid"] = 6 });

        // tutorialList (TutorialInfo_Json): the in-game tutorial of level 3 (location 0), shown step by step
        public static readonly JArray Tutorials = new JArray(
            Tutorial(3, 1, "0", "move", "", "", 0, 0, 0, 0),
            Tutorial(3, 2, "1", "3_4^3_5^3_6^4_5", "3_5^4_5", "4_5", 6, 1, 1, 1));

        // Bundle ids of the packages: items by iid, 10 seconds of unlimited life, 14 medals (league honor).
        public const int BundleUnlimitedLife = 10;
        public const int BundleMedal = 14;

        // pid 1: the starter pack (mc_starter_pack); 12..16: the coin shop's bundles (mc_toy_bundle_pack ..
        // mc_legendary_bundle_pack); 17, 21, 24: the event sale's free, coin and bundle packages (tp_exclusive_*).
        public static readonly JArray Packages = new JArray(
            Package(1, 1, "Starter Pack", 100, 199, 7, 0, 3600, 40, new[] { 2, 1, 3, 1, 4, 1 }),
            Package(12, 2, "Toy Bundle", 300, 499, 1, 0, 0, 0, new[] { 10, 3600, 2, 1, 3, 1 }),
            Package(13, 2, "Super Bundle", 700, 999, 1, 0, 0, 0, new[] { 10, 7200, 2, 2, 3, 2, 4, 2 }),
            Package(14, 2, "Mega Bundle", 1500, 1999, 1, 0, 0, 0, new[] { 10, 10800, 2, 3, 3, 3, 4, 3, 5, 3 }),
            Package(15, 2, "Giant Bundle", 4000, 4999, 1, 0, 0, 0, new[] { 10, 21600, 2, 5, 3, 5, 4, 5, 5, 5, 15, 3 }),
            Package(16, 2, "Legendary Bundle", 9000, 9999, 1, 0, 0, 0, new[] { 10, 43200, 2, 10, 3, 10, 4, 10, 5, 10, 15, 5, 6, 5, 7, 5 }),
            Package(17, 1, "Event Free Gift", 0, 0, 1, 0, 0, 0, new[] { 10, 1800, 14, 10 }),
            Package(21, 1, "Event Coin Pack", 500, 499, 1, 0, 0, 50, new[] { 10, 3600 }),
            Package(24, 1, "Event Bundle", 1200, 999, 1, 0, 0, 60, new[] { 10, 7200, 2, 3, 3, 3, 4, 3 }));

        // the event sale's packages in the order its popup shows them; the free one (price 0) is buy_labor_package's
        public static readonly int[] EventSalePackages = { 17, 21, 24 };

        // the coin shop's first page (PackageCoinShop): two bundles and three coin packs
        public static readonly int[] ShopPackages = { 13, 14 };
        public static readonly int[] ShopCoins = { 2, 3, 4 };

        // the coin sale (coinSaleList): cid 1..5 are the store products tp_coin_60_sale .. tp_coin_1100_sale
        public static readonly JArray CoinSale = new JArray(
            SaleCoin(1, 120, 60, 99, 0), SaleCoin(2, 220, 110, 199, 0), SaleCoin(3, 460, 230, 399, 1),
            SaleCoin(4, 1000, 500, 799, 0), SaleCoin(5, 2200, 1100, 1599, 2));

        // ad_type: 3 fail boost, 4 coin, 6 interstitial (play), 7 interstitial (quit), 11 in-game booster (from level 3,
        // every 2nd play: play_count 2); the quests' 1 new quest, 8 skip a quest, 10 twice the medals (from level 7)
        public static readonly JArray Ads = new JArray(
            Ad(1, 3, 1, 5, 0, 0, 1), Ad(2, 3, 1, 5, 0, 0, 1),
            Ad(3, 4, 1, 5, 0, 5, 0),
            Ad(4, 6, 0, 10, 0, 0, 3), Ad(5, 6, 0, 10, 0, 0, 5),
            Ad(6, 7, 0, 10, 0, 0, 0), Ad(7, 7, 0, 10, 0, 0, 0),
            Ad(8, 11, 1, 3, 0, 3, 2),
            Ad(9, 1, 1, 7, 0, 3, 0), Ad(10, 8, 1, 7, 0, 3, 0), Ad(11, 10, 1, 7, 0, 3, 0));

        // reward of the fail / booster ads: rid is an item iid
        public static readonly JArray AdRewards = new JArray(
            new JObject { ["rid"] = 2, ["name"] = "Punch Gun", ["cnt"] = 1, ["rate"] = 30 },
            new JObject { ["rid"] = 3, ["name"] = "Sand Shovel", ["cnt"] = 1, ["rate"] = 30 },
            new JObject { ["rid"] = 4, ["name"] = "Cross Dart", ["cnt"] = 1, ["rate"] = 20 },
            new JObject { ["rid"] = 5, ["name"] = "Net Gun", ["cnt"] = 1, ["rate"] = 20 });

        // views a day per ad kind (the answer's ad_*_available_cnt)
        public static readonly Dictionary<string, int> AdLimits = new Dictionary<string, int>
        {
            { "life", 5 }, { "booster", 5 }, { "coin", 5 }, { "game_play", 10 }, { "game_quit", 10 },
            { "honor_double", 3 }, { "game_fail_tbox", 3 }, { "game_booster", 3 }, { "game_fail", 5 }, { "quest", 3 },
        };

        public static readonly JArray HonorPoints = new JArray(
            new JObject { ["clear_type"] = 1, ["honor_point"] = 10 },
            new JObject { ["clear_type"] = 2, ["honor_point"] = 20 },
            new JObject { ["clear_type"] = 3, ["honor_point"] = 30 },
            new JObject { ["clear_type"] = 4, ["honor_point"] = 40 });

        public static JArray LeagueRewards()
        {
            JArray list = new JArray();
            for (int type = 1; type <= GameServer.LeagueTopType; type++)
            {
                list.Add(new JObject { ["league_type"] = type, ["rank"] = 1, ["reward_1"] = RewardCoin, ["reward_1_num"] = 100 * type, ["reward_2"] = 2, ["reward_2_num"] = type });
                list.Add(new JObject { ["league_type"] = type, ["rank"] = 2, ["reward_1"] = RewardCoin, ["reward_1_num"] = 60 * type, ["reward_2"] = 0, ["reward_2_num"] = 0 });
                list.Add(new JObject { ["league_type"] = type, ["rank"] = 3, ["reward_1"] = RewardCoin, ["reward_1_num"] = 30 * type, ["reward_2"] = 0, ["reward_2_num"] = 0 });
            }
            return list;
        }

        // league_result per rank range: 1 up, 0 stay, -1 down
        public static JArray LeagueResults()
        {
            JArray list = new JArray();
            for (int type = 1; type <= GameServer.LeagueTopType; type++)
            {
                list.Add(new JObject { ["league_type"] = type, ["rank_s"] = 1, ["rank_e"] = 3, ["league_result"] = type < GameServer.LeagueTopType ? 1 : 0 });
                list.Add(new JObject { ["league_type"] = type, ["rank_s"] = 4, ["rank_e"] = 10, ["league_result"] = 0 });
                list.Add(new JObject { ["league_type"] = type, ["rank_s"] = 11, ["rank_e"] = 100, ["league_result"] = type > 1 ? -1 : 0 });
            }
            return list;
        }

        public sealed class QuestDef
        {
            public int type;
            public int goal;            // 1: clear levels, 2..7: block colors (GameManager.CheckCountQuest)
            public int goal_num;
            public string name;
            public int reward;
            public int reward_num;
            public int cancelable;
        }

        public static readonly QuestDef[] Quests =
        {
            new QuestDef { type = 1, goal = 1, goal_num = 3, name = "Clear 3 levels", reward = RewardCoin, reward_num = 10, cancelable = 0 },
            new QuestDef { type = 2, goal = 2, goal_num = 30, name = "Pop 30 red blocks", reward = RewardCoin, reward_num = 5, cancelable = 1 },
            new QuestDef { type = 2, goal = 3, goal_num = 30, name = "Pop 30 orange blocks", reward = RewardCoin, reward_num = 5, cancelable = 1 },
            new QuestDef { type = 2, goal = 4, goal_num = 30, name = "Pop 30 yellow blocks", reward = RewardMedal, reward_num = 1, cancelable = 1 },
            new QuestDef { type = 2, goal = 5, goal_num = 30, name = "Pop 30 green blocks", reward = RewardCoin, reward_num = 5, cancelable = 1 },
            new QuestDef { type = 2, goal = 6, goal_num = 30, name = "Pop 30 blue blocks", reward = RewardCoin, reward_num = 5, cancelable = 1 },
        };

        // quest box of quest_extra_claim: reward type, count
        public static readonly int[] QuestBox = { RewardCoin, 20, 2, 1 };

        // gacha machines: machine_type 1 free, 2 coin; reward ids of REWARD_ID with their counts (seconds)
        public static readonly int[][] GachaRewards =
        {
            new[] { 1, 10, 1800 }, new[] { 1, 13, 60 }, new[] { 1, 16, 60 }, new[] { 1, 19, 1 },
            new[] { 2, 11, 1800 }, new[] { 2, 12, 3600 }, new[] { 2, 14, 60 }, new[] { 2, 15, 300 },
            new[] { 2, 17, 60 }, new[] { 2, 18, 300 }, new[] { 2, 20, 30 }, new[] { 2, 21, 10 },
        };

        public static readonly JArray PushSettings = new JArray(
            new JObject { ["nid"] = 1, ["is_activated"] = 1, ["type"] = 1, ["min_level"] = 5, ["repeat_con"] = 1, ["interval_con"] = 3, ["end_con"] = 3 },
            new JObject { ["nid"] = 2, ["is_activated"] = 1, ["type"] = 3, ["min_level"] = 3, ["repeat_con"] = 1, ["interval_con"] = 1, ["end_con"] = 2 });

        // gameOptionList (read by GameManager / UserGameDataContainer)
        public static readonly string[][] GameOptions =
        {
            new[] { "world_ranking_activated", "1" },
            new[] { "boomerang_rate", "1:100,2:50,3:60,4:80,5:100" },
            new[] { "bunny_move_probability", "1:50_2:50" },
            new[] { "free_move_level", "45" },
            new[] { "sale_popup_enable_level", "31" },
        };

        // optionList (read by GameDataManager.PostParseOptionList); MAX_LEVEL is added per answer
        public static readonly string[][] Options =
        {
            new[] { "quest_min_level", GameServer.QuestMinLevel.ToString() },
            new[] { "quest_max_level", "225" },
            new[] { "league_start_level", GameServer.LeagueStartLevel.ToString() },
            new[] { "beginner_end_level", "30" },
            new[] { "ad_coin_reward", GameServer.AdCoinReward.ToString() },
            new[] { "treasure_start_level", GameServer.TreasureStartLevel.ToString() },
            new[] { "coin_gacha_price", GameServer.GachaPrice.ToString() },
            new[] { "from_free_to_coin_price", GameServer.GachaSalePrice.ToString() },
            new[] { "share_function_coin_reward", GameServer.ShareReward.ToString() },
            // the order of the lobby's popups at the start of a session and after a level (first shown first)
            new[] { "popup_order_num", "65_33_52_36_67_73_71_39_83_85" },
            new[] { "end_popup_order_num", "6_33_36_52_67_73_77_87_89_49_39_40" },
        };

        public static JObject Find(JArray table, string key, int value)
        {
            foreach (JObject row in table)
            {
                if ((int)row[key] == value)
                {
                    return row;
                }
            }
            return null;
        }

        private static JObject Item(int iid, int type, string name, string desc, int unlock, int c1, int p1, int c2, int p2, int c3, int p3)
        {
            return new JObject
            {
                ["iid"] = iid, ["item_type"] = type, ["name"] = name, ["item_desc"] = desc, ["unlock_level"] = unlock,
                ["bundle_1_cnt"] = c1, ["bundle_1_price"] = p1, ["bundle_1_saleRate"] = 0,
                ["bundle_2_cnt"] = c2, ["bundle_2_price"] = p2, ["bundle_2_sale_rate"] = c2 > 0 ? 100 - p2 * 100 / (p1 * c2) : 0,
                ["bundle_3_cnt"] = c3, ["bundle_3_price"] = p3, ["bundle_3_sale_rate"] = c3 > 0 ? 100 - p3 * 100 / (p1 * c3) : 0,
                ["time_limit"] = 0,
            };
        }

        private static JObject Tutorial(int gid, int order, string textLocation, string coordination, string movePosition, string startPoint, int arrow, int character, int action, int tileMode)
        {
            return new JObject
            {
                ["location"] = 0, ["gid"] = gid, ["order"] = order, ["text_key"] = "Tutorial_Level" + gid + "_" + order,
                ["text_location"] = textLocation, ["coordination"] = coordination, ["move_position"] = movePosition,
                ["start_block_point"] = startPoint, ["arrow_index"] = arrow, ["character_index"] = character,
                ["is_action"] = action, ["item_index"] = 0, ["boomerang_coord"] = "", ["tile_mode"] = tileMode,
            };
        }

        private static JObject Coin(int cid, string name, int coin, int price, int tag, int saleRate)
        {
            return new JObject { ["cid"] = cid, ["name"] = name, ["coin"] = coin, ["price"] = price, ["tag"] = tag, ["sale_rate"] = saleRate, ["life_time"] = 0 };
        }

        private static JObject SaleCoin(int cid, int coin, int original, int price, int tag)
        {
            return new JObject
            {
                ["cid"] = cid, ["name"] = "Coin Sale " + cid, ["coin"] = coin, ["ori_coin"] = original, ["price"] = price, ["tag"] = tag,
                ["sale_text"] = "x2",
            };
        }

        public static JArray Rows(JArray table, string key, int[] values)
        {
            JArray rows = new JArray();
            foreach (int value in values)
            {
                rows.Add(Find(table, key, value).DeepClone());
            }
            return rows;
        }

        private static JObject Package(int pid, int type, string name, int coin, int price, int unlock, int regSince, int unlimitedLife, int tag, int[] bundles)
        {
            JObject row = new JObject
            {
                ["pid"] = pid, ["package_type"] = type, ["name"] = name, ["coin"] = coin, ["price"] = price,
                ["unlock_level"] = unlock, ["reg_since_ago"] = regSince, ["unlimit_life_time"] = unlimitedLife,
                ["discountrate_tag"] = tag, ["target_group_name"] = "",
            };
            for (int n = 1; n <= 8; n++)
            {
                int k = (n - 1) * 2;
                row["bundle_" + n + "_id"] = k < bundles.Length ? bundles[k] : 0;
                row["bundle_" + n + "_cnt"] = k < bundles.Length ? bundles[k + 1] : 0;
            }
            return row;
        }

        private static JObject Ad(int aid, int type, int active, int unlock, int regSince, int viewLimit, int playCount)
        {
            return new JObject
            {
                ["aid"] = aid, ["ad_type"] = type, ["ad_activation"] = active, ["unlock_level"] = unlock, ["cooltime"] = 0,
                ["reg_since_ago"] = regSince, ["reg_since_after"] = 0, ["view_limit"] = viewLimit, ["play_count"] = playCount,
                ["exclude_country"] = "",
            };
        }
    }
}
