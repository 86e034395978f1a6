// Stand-in for the game's server ("magiccat" api.php): coin shop, items and lives bought with coins, purchases, gacha, ads and logs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        public const int GachaStartLevel = 12;
        private const int KeptHashes = 100;

        private void RegisterShop()
        {
            Add("item_buy", ItemBuy);
            Add("life_buy", LifeBuy);
            Add("buy_coin", c => BuyCoin(c, Tables.Coins));
            Add("buy_coin_sale", c => BuyCoin(c, Tables.CoinSale));
            Add("buy_package", BuyPackage);
            Add("buy_labor_package", BuyLaborPackage);
            Add("get_coin_sale", c => Ok(new JObject { ["coinSaleList"] = Tables.CoinSale.DeepClone(), ["coinSaleInfo"] = CoinSaleInfo() }));

            Add("get_gacha_info", GachaInfo);
            Add("get_spec_gacha", c => Ok(new JArray(Tables.GachaRewards.Select((r, i) => new JObject
            {
                ["machine_type"] = r[0], ["tag"] = i == 0 || Tables.GachaRewards[i - 1][0] != r[0] ? 1 : 0, ["reward_1"] = r[1],
            }))));
            Add("set_gacha", SetGacha);

            Add("life_view_ad", c => AdReward(c, "life", u => u.life = Math.Min(LifeMax, u.life + 1)));
            Add("coin_view_ad", c => AdReward(c, "coin", u => u.coin += AdCoinReward));
            // the fail boost (AdRewardPopup.RewardType in reward_id) is used in the next play: the server counts the view
            Add("game_fail_view_ad", c => AdReward(c, "game_fail", null));
            Add("game_fail_tbox_view_ad", c => AdReward(c, "game_fail_tbox", null));
            Add("game_booster_view_ad", BoosterByAdOrCoin);
            Add("game_play_view_ad", c => AdReward(c, "game_play", null));
            Add("game_quit_view_ad", c => AdReward(c, "game_quit", null));
            Add("honor_double_view_ad", c => AdReward(c, "honor_double", u =>
            {
                u.honor_point += u.last_honor_gain;
                u.last_honor_gain = 0;
            }));
            Add("quest_view_ad", c => AdReward(c, "quest", u => u.next_quest_time = Now()));
            Add("set_life_once", c => Once(c, u => u.life_once_received, u =>
            {
                u.life_once_received = 1;
                u.life = LifeMax;
            }));
            Add("set_move_once", c => Once(c, u => u.move_once_received, u => u.move_once_received = 1));

            Add("action_ad", c => Log(c, "action_ad:" + Str(c.p, "action_type") + ":" + Str(c.p, "action_act")));
            Add("set_ad_log", c => Log(c, "ad_log:" + Str(c.p, "ad_type") + ":" + Str(c.p, "log_type")));
            Add("appevent", c => Log(c, "appevent:" + Str(c.p, "STEP")), false);
            Add("social_og", c => Log(c, "social_og:" + Str(c.p, "level")), false);
            Add("action_rate", ActionRate);
        }

        // item_buy: coins for an item bundle (iid 1, Move +5, is used at once). A hash already done is not charged again.
        private JObject ItemBuy(Call c)
        {
            UserData user = c.user;
            int iid = Int(c.p, "iid");
            int bundle = Int(c.p, "bundle_id", 1);
            string hash = Str(c.p, "hash");
            if (!string.IsNullOrEmpty(hash) && user.hashes.Contains(hash))
            {
                return new JObject { ["result"] = 0, ["result_code"] = "0", ["message"] = "already bought" };
            }
            JObject item = Tables.Find(Tables.Items, "iid", iid);
            if (item == null || bundle < 1 || bundle > 3 || Int(item, "bundle_" + S(bundle) + "_cnt") <= 0)
            {
                return Fail("unknown_item", "no item " + S(iid) + " bundle " + S(bundle));
            }
            int price = Int(item, "bundle_" + S(bundle) + "_price");
            int count = Int(item, "bundle_" + S(bundle) + "_cnt");
            if (user.coin < price)
            {
                return Fail("not_enough_coin", "item " + S(iid) + " costs " + S(price) + ", coins " + S(user.coin));
            }
            user.coin -= price;
            if (iid == 1)
            {
                user.game_again_count++;
            }
            else
            {
                AddItem(user, iid, count);
            }
            KeepHash(user, hash);
            return new JObject
            {
                ["result"] = new JObject { ["iid"] = iid, ["bundle_id"] = bundle, ["item_cnt"] = ItemCount(user, iid), ["coin"] = user.coin, ["price"] = price },
                ["result_code"] = "1",
            };
        }

        private JObject LifeBuy(Call c)
        {
            UserData user = c.user;
            string hash = Str(c.p, "hash");
            if (!string.IsNullOrEmpty(hash) && user.hashes.Contains(hash))
            {
                return new JObject { ["result"] = 0, ["result_code"] = "0", ["message"] = "already bought" };
            }
            JObject row = Tables.Find(Tables.Lives, "iid", Int(c.p, "iid", 1));
            if (row == null)
            {
                return Fail("unknown_item", "no life pack " + Str(c.p, "iid"));
            }
            int price = (int)row["price"];
            if (user.coin < price)
            {
                return Fail("not_enough_coin", "lives cost " + S(price) + ", coins " + S(user.coin));
            }
            user.coin -= price;
            user.life = Math.Min(LifeMax, user.life + (int)row["life_cnt"]);
            user.life_time = Now();
            KeepHash(user, hash);
            return new JObject { ["result"] = new JObject { ["life"] = user.life, ["coin"] = user.coin, ["price"] = price }, ["result_code"] = "1" };
        }

        private static void KeepHash(UserData user, string hash)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return;
            }
            user.hashes.Add(hash);
            if (user.hashes.Count > KeptHashes)
            {
                user.hashes.RemoveAt(0);
            }
        }

        // A store purchase the client reports: its receipt (signed_data or receipt) is granted once.
        private bool TakeReceipt(Call c, out JObject refusal)
        {
            refusal = null;
            string receipt = Str(c.p, "signed_data") ?? Str(c.p, "receipt");
            if (string.IsNullOrEmpty(receipt))
            {
                return true;
            }
            if (data.receipts.Contains(receipt))
            {
                refusal = Fail("receipt_used", "this purchase was already granted");
                return false;
            }
            data.receipts.Add(receipt);
            return true;
        }

        private void CountPayment(UserData user, int price)
        {
            user.pay_count++;
            user.pay_price += price;
            user.last_pay_time = Now();
            if (user.first_pay_level == 0)
            {
                user.first_pay_level = user.game_level;
            }
        }

        private JObject BuyCoin(Call c, JArray table)
        {
            int cid = Int(c.p, "cid");
            JObject row = Tables.Find(table, "cid", cid);
            if (row == null)
            {
                return Fail("unknown_product", "no coin product " + S(cid));
            }
            JObject refusal;
            if (!TakeReceipt(c, out refusal))
            {
                return refusal;
            }
            int coins = (int)row["coin"];
            c.user.coin += coins;
            CountPayment(c.user, (int)row["price"]);
            return Ok(new JObject { ["cid"] = cid, ["coin_added"] = coins, ["coin"] = c.user.coin, ["pay_count"] = c.user.pay_count });
        }

        private JObject GrantPackage(UserData user, JObject package)
        {
            int coins = (int)package["coin"];
            user.coin += coins;
            JArray items = new JArray();
            for (int n = 1; n <= 8; n++)
            {
                int iid = Int(package, "bundle_" + S(n) + "_id");
                int count = Int(package, "bundle_" + S(n) + "_cnt");
                if (iid == Tables.BundleUnlimitedLife && count > 0)
                {
                    user.unlimited_life_until = Math.Max(user.unlimited_life_until, Now()) + count;
                }
                else if (iid == Tables.BundleMedal && count > 0)
                {
                    user.honor_point += count;
                }
                else if (iid > 0 && count > 0)
                {
                    AddItem(user, iid, count);
                    items.Add(new JObject { ["iid"] = iid, ["item_cnt"] = ItemCount(user, iid) });
                }
            }
            int unlimited = Int(package, "unlimit_life_time");
            if (unlimited > 0)
            {
                user.unlimited_life_until = Math.Max(user.unlimited_life_until, Now()) + unlimited;
            }
            return new JObject { ["pid"] = package["pid"], ["coin_added"] = coins, ["coin"] = user.coin, ["items"] = items, ["unlimited_life_until"] = user.unlimited_life_until };
        }

        private JObject BuyPackage(Call c)
        {
            int pid = Int(c.p, "pid");
            JObject package = Tables.Find(Tables.Packages, "pid", pid) ?? OfferedPackage(pid);
            if (package == null || (int)package["price"] == 0)
            {
                return Fail("unknown_product", "no package " + S(pid));
            }
            JObject refusal;
            if (!TakeReceipt(c, out refusal))
            {
                return refusal;
            }
            JObject result = GrantPackage(c.user, package);
            CountPayment(c.user, (int)package["price"]);
            if (Tables.EventSalePackages.Contains(pid) && !c.user.labor_purchases.Contains(pid))
            {
                c.user.labor_purchases.Add(pid);
            }
            return Ok(result);
        }

        // buy_labor_package: the event sale's free package, once per user; it also gives a free premium gacha.
        private JObject BuyLaborPackage(Call c)
        {
            int pid = Int(c.p, "pid");
            JObject package = Tables.Find(Tables.Packages, "pid", pid);
            if (!Tables.EventSalePackages.Contains(pid) || (int)package["price"] != 0)
            {
                return Fail("unknown_product", "no event package " + S(pid));
            }
            if (c.user.labor_purchases.Contains(pid))
            {
                return Fail("already_bought", "event package " + S(pid) + " was already taken");
            }
            c.user.labor_purchases.Add(pid);
            c.user.free_premium_gacha++;
            return Ok(GrantPackage(c.user, package));
        }

        // the coin sale while one runs (CoinSaleSeconds): its picture, its rate and the time left; none: remain_time 0
        private JObject CoinSaleInfo()
        {
            int left = (int)Math.Max(0, coinSaleEnd - Now());
            return new JObject
            {
                ["subject_text"] = "", ["cont_imgsrc"] = left > 0 ? ImageUrl("coin_sale.png") : "", ["content_text"] = "",
                ["content_value"] = left > 0 ? "100" : "", ["btn_text"] = "", ["remain_time"] = left,
            };
        }

        // ---------------- gacha ----------------

        private JObject GachaState(UserData user)
        {
            long now = Now();
            long since = user.last_free_gacha > 0 ? user.last_free_gacha : user.reg_time;
            return new JObject
            {
                ["gacha_remain_time"] = (int)Math.Max(0, user.free_gacha_time - now),
                ["sale_pay_gacha"] = user.paid_gacha_count == 0 ? 1 : 0,
                ["paid_gacha_count"] = user.paid_gacha_count,
                ["is_tutorial"] = user.gacha_count == 0 && user.game_level >= GachaStartLevel ? 1 : 0,
                ["gacha_free_since_ago"] = S((int)(now - since)),
            };
        }

        // get_gacha_info: the gacha state at the top of the answer (the client reads the keys there).
        private JObject GachaInfo(Call c)
        {
            JObject state = GachaState(c.user);
            JObject answer = (JObject)state.DeepClone();
            answer["result"] = state;
            return answer;
        }

        // set_gacha: flag 1 free machine (1 reward), 2 coin machine (3 rewards), 3 the free premium draw (3 rewards).
        private JObject SetGacha(Call c)
        {
            UserData user = c.user;
            int flag = Int(c.p, "flag");
            int machine;
            int draws;
            if (flag == 1)
            {
                if (user.free_gacha_time > Now())
                {
                    return Fail("not_ready", "the free gacha is ready in " + S((int)(user.free_gacha_time - Now())) + " s");
                }
                user.free_gacha_time = Now() + GachaFreeSeconds;
                user.last_free_gacha = Now();
                machine = 1;
                draws = 1;
            }
            else if (flag == 2)
            {
                int price = user.paid_gacha_count == 0 ? GachaSalePrice : GachaPrice;
                if (user.coin < price)
                {
                    return Fail("not_enough_coin", "the coin gacha costs " + S(price) + ", coins " + S(user.coin));
                }
                user.coin -= price;
                user.paid_gacha_count++;
                machine = 2;
                draws = 3;
            }
            else if (flag == 3)
            {
                if (user.free_premium_gacha <= 0)
                {
                    return Fail("no_ticket", "no free premium gacha");
                }
                user.free_premium_gacha--;
                machine = 2;
                draws = 3;
            }
            else
            {
                return Fail("bad_params", "flag must be 1, 2 or 3");
            }

            int[][] pool = Tables.GachaRewards.Where(r => r[0] == machine).ToArray();
            JArray rewards = new JArray();
            for (int i = 0; i < draws; i++)
            {
                int[] reward = pool[Draw(user, pool.Length)];
                int total;
                user.gacha_rewards.TryGetValue(reward[1], out total);
                user.gacha_rewards[reward[1]] = total + reward[2];
                if (reward[1] >= 10 && reward[1] <= 12)
                {
                    user.unlimited_life_until = Math.Max(user.unlimited_life_until, Now()) + reward[2];
                }
                rewards.Add(new JObject { ["mid"] = machine, ["reward_id"] = reward[1], ["reward_num"] = reward[2] });
            }
            JObject answer = GachaState(user);
            answer["reward"] = rewards;
            answer["result"] = new JObject { ["reward"] = rewards.DeepClone(), ["coin"] = user.coin };
            return answer;
        }

        // The next draw of the user's gacha: a fixed sequence per user (runs repeat).
        private static int Draw(UserData user, int count)
        {
            long seed = 0;
            foreach (char ch in user.ca_uid)
            {
                seed = seed * 31 + ch;
            }
            seed = (seed * 1103515245L + 12345L * ++user.gacha_count) & 0x7fffffff;
            return (int)(seed % count);
        }

        // ---------------- ads and logs ----------------

        private JObject AdReward(Call c, string kind, Action<UserData> reward)
        {
            UserData user = c.user;
            if (!UseAd(user, kind))
            {
                return Fail("no_ad_left", "no " + kind + " ad left today");
            }
            if (reward != null)
            {
                reward(user);
            }
            return Ok(new JObject
            {
                ["ad_available_cnt"] = AdLeft(user, kind), ["life"] = user.life, ["coin"] = user.coin,
                ["honor_point"] = user.honor_point, ["item_cnt"] = c.p["reward_id"] != null ? ItemCount(user, Int(c.p, "reward_id")) : 0,
            });
        }

        // game_booster_view_ad: the in-game booster for an ad (flag 0, one of the day's views) or for coins (flag 1);
        // the booster is used in the level at once.
        private JObject BoosterByAdOrCoin(Call c)
        {
            if (Int(c.p, "flag") != 1)
            {
                return AdReward(c, "game_booster", null);
            }
            if (c.user.coin < BoosterCoinPrice)
            {
                return Fail("not_enough_coin", "the booster costs " + S(BoosterCoinPrice) + ", coins " + S(c.user.coin));
            }
            c.user.coin -= BoosterCoinPrice;
            return Ok(new JObject { ["coin"] = c.user.coin });
        }

        private static JObject Once(Call c, Func<UserData, int> done, Action<UserData> give)
        {
            if (done(c.user) == 1)
            {
                return Fail("already_received", c.cmd + " was already used");
            }
            give(c.user);
            return Ok(new JObject { ["life"] = c.user.life, ["life_once_received"] = c.user.life_once_received, ["move_once_received"] = c.user.move_once_received });
        }

        private static JObject Log(Call c, string key)
        {
            CountLog(c.user, key);
            int count = 0;
            if (c.user != null)
            {
                c.user.logs.TryGetValue(key, out count);
            }
            return Ok(new JObject { ["event"] = key, ["count"] = count });
        }

        private static JObject ActionRate(Call c)
        {
            int rate = Int(c.p, "rate", -1);
            if (rate < 0)
            {
                return Fail("bad_params", "action_rate needs rate");
            }
            c.user.rate = rate;
            return Ok(new JObject { ["rate"] = rate });
        }
    }
}
