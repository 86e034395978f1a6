// Stand-in for the game's server ("magiccat" api.php): welcome back and comeback rewards, notices, the one clear event, targeted offers, cross promotion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        public const int WelcomebackDays = 4;           // away 4 to 6 days: the welcome back gift (7+: the comeback boxes)
        public const int WelcomebackSeconds = 24 * 60 * 60;
        public const int ComebackBoxes = 3;             // one comeback box a day, three days

        // The comeback box of each day: reward id, count pairs (9 coins, 2..8 items, 10 seconds of unlimited life).
        private static readonly int[][] ComebackBoxRewards =
        {
            new[] { 9, 50, 2, 1, 3, 1, 10, 1800, 6, 1 },
            new[] { 9, 100, 4, 1, 5, 1, 10, 3600, 7, 1 },
            new[] { 9, 200, 2, 2, 3, 2, 4, 2, 5, 2, 10, 7200, 8, 2 },
        };

        // The one clear event's boosters for 1, 2 and 3 clears in a row (booster ids: 2 rocket, 3 TNT, 5 UFO).
        private static readonly string[][] OneClearBoosters = { new[] { "2", "1" }, new[] { "2,3", "1,1" }, new[] { "2,3,5", "1,1,1" } };

        // The targeted offers: 201 a free gift (package_type 4), 202 a bundle, 203 coins and unlimited life, 204 coins.
        private static readonly JArray OptimovePackages = new JArray(
            OfferRow(201, 4, "Free Gift", 0, 0, 9, 100, 0, 0),
            OfferRow(202, 2, "Exclusive Bundle", 500, 499, 2, 2, 3, 2),
            OfferRow(203, 2, "Coins and Lives", 300, 299, 10, 7200, 0, 0),
            OfferRow(204, 2, "Exclusive Coins", 800, 199, 0, 0, 0, 0));

        private readonly JArray notices = new JArray();
        private readonly List<string> promotionLog = new List<string>();
        private long oneClearEnd;

        /// <summary>Notices (NoticeInfo_Json rows: nid, is_activate, is_force, remain_time, reward_1, reward_1_num ...) the server offers;
        /// environment HEXA_SERVER_NOTICES (a JSON array of rows), none by default.</summary>
        public JArray Notices
        {
            get { return notices; }
        }

        /// <summary>The welcome back gift: reward id, count, reward id, count (default an hour of unlimited life and half
        /// an hour of the turtle buff; an event's coin gift is { 9, coins, 0, 0 }).</summary>
        public int[] WelcomebackGift { get; set; }

        /// <summary>one_clear_start_level of the options (environment HEXA_SERVER_ONECLEAR_LEVEL, default 1).</summary>
        public int OneClearStartLevel { get; set; }

        /// <summary>The pid of the targeted offer every user gets (201..204, 0: none); environment HEXA_SERVER_OPTIMOVE.</summary>
        public int OptimoveOffer { get; set; }

        /// <summary>Cross promotion on (is_on_crosspromotion, and one app in .../mobile_xpromo/list.php);
        /// environment HEXA_SERVER_CROSS_PROMOTION=1.</summary>
        public bool CrossPromotion { get; set; }

        /// <summary>review_first_level of the options: the level whose reach asks for a review (environment
        /// HEXA_SERVER_REVIEW_LEVEL, default 999: never).</summary>
        public int ReviewLevel { get; set; }

        /// <summary>The cross promotion log (.../mobile_xpromo/log.php) so far: "action target" lines (a copy).</summary>
        public List<string> PromotionLog
        {
            get
            {
                lock (sync)
                {
                    return new List<string>(promotionLog);
                }
            }
        }

        /// <summary>Starts the one clear event for that many seconds from now (0 ends it). Environment: HEXA_SERVER_ONECLEAR.</summary>
        public void StartOneClear(int seconds)
        {
            oneClearEnd = Now() + seconds;
        }

        private void InitContent()
        {
            string noticesJson = Environment.GetEnvironmentVariable("HEXA_SERVER_NOTICES");
            if (!string.IsNullOrEmpty(noticesJson))
            {
                foreach (JToken row in JArray.Parse(noticesJson))
                {
                    notices.Add(row);
                }
            }
            WelcomebackGift = new[] { 10, 3600, 17, 1800 };
            OneClearStartLevel = EnvInt("HEXA_SERVER_ONECLEAR_LEVEL", 1);
            StartOneClear(EnvInt("HEXA_SERVER_ONECLEAR", 0));
            OptimoveOffer = EnvInt("HEXA_SERVER_OPTIMOVE", 0);
            CrossPromotion = Environment.GetEnvironmentVariable("HEXA_SERVER_CROSS_PROMOTION") == "1";
            ReviewLevel = EnvInt("HEXA_SERVER_REVIEW_LEVEL", 999);

            Add("get_dormant_info", DormantInfo);
            Add("set_claim_dormant", ClaimDormant);
            Add("set_ev_welcomeback_reward", WelcomebackReward);
            Add("set_notice_reward", NoticeReward);
            Add("set_ev_optimove_view", c =>
            {
                c.user.optimove_views++;
                return Ok(new JObject { ["views"] = c.user.optimove_views });
            });
            Add("set_ev_optimove_bonus", OptimoveBonus);
        }

        // game_init_v2's parts of these events.
        private void AddContentData(JObject r, UserData user)
        {
            JArray options = (JArray)r["optionList"];
            string[][] contentOptions =
            {
                new[] { "one_clear_start_level", S(OneClearStartLevel) },
                new[] { "review_first_level", S(ReviewLevel) },
                new[] { "is_on_crosspromotion", CrossPromotion ? "1" : "0" },
            };
            foreach (string[] option in contentOptions)
            {
                options.Add(new JObject { ["oid"] = options.Count + 1, ["option_id"] = option[0], ["option_value"] = option[1] });
            }

            r["welcomeback"] = Welcomeback(user);
            r["notice"] = OpenNotices(user);
            int left = OneClearLeft();
            r["oneClearInfo"] = new JObject { ["oneClearStep"] = left > 0 ? user.oneclear_step : 0, ["oneClearReainTime"] = left };
            JArray steps = new JArray();
            for (int step = 1; step <= OneClearBoosters.Length; step++)
            {
                steps.Add(new JObject { ["step"] = step, ["reward_ids"] = OneClearBoosters[step - 1][0], ["reward_values"] = OneClearBoosters[step - 1][1] });
            }
            r["oneClearRewardInfo"] = steps;
            JObject offer = Tables.Find(OptimovePackages, "pid", OptimoveOffer);
            int offerLeft = offer != null ? (int)(WeekEnd() - Now()) : 0;
            r["ev_optimove_expose_info"] = new JObject
            {
                ["pack_remain_time"] = offerLeft, ["is_view"] = user.optimove_views > 0 ? 1 : 0, ["show_playcount"] = 2, ["is_once"] = 1,
                ["is_before_coinshop"] = 0,
            };
            r["ev_optimove_expose_list"] = offer != null ? new JArray(offer.DeepClone()) : new JArray();
        }

        // ---------------- welcome back (4..6 days away) and comeback (7+ days away) ----------------

        // At check_auth: a user back after 4..6 days gets the welcome back gift for a day; after 7+ days the comeback boxes start.
        private void StartComeback(UserData user, int daysAway)
        {
            if (daysAway >= DormantDays)
            {
                user.comeback_day = Today();
                user.dormant_claimed = 0;
                user.dormant_claim_day = -1;
            }
            else if (daysAway >= WelcomebackDays)
            {
                user.welcomeback_until = Now() + WelcomebackSeconds;
                user.welcomeback_claimed = 0;
            }
        }

        // the welcomeback object of game_init_v2 (Respnse_Welcomeback); sid 0 when there is none
        private JObject Welcomeback(UserData user)
        {
            bool open = user.welcomeback_claimed == 0 && user.welcomeback_until > Now();
            return new JObject
            {
                ["sid"] = open ? 1 : 0, ["name"] = open ? "Welcome back" : "", ["remain_time"] = open ? (int)(user.welcomeback_until - Now()) : 0,
                ["reward_1"] = open ? WelcomebackGift[0] : 0, ["reward_1_num"] = open ? WelcomebackGift[1] : 0,
                ["reward_2"] = open ? WelcomebackGift[2] : 0, ["reward_2_num"] = open ? WelcomebackGift[3] : 0,
            };
        }

        private JObject WelcomebackReward(Call c)
        {
            UserData user = c.user;
            if (user.welcomeback_claimed == 1 || user.welcomeback_until <= Now())
            {
                return Fail("nothing_to_claim", "no welcome back gift");
            }
            user.welcomeback_claimed = 1;
            GiveReward(user, WelcomebackGift[0], WelcomebackGift[1]);
            GiveReward(user, WelcomebackGift[2], WelcomebackGift[3]);
            return Ok(new JObject { ["coin"] = user.coin });
        }

        // The comeback runs until its last box was opened on an earlier day.
        private bool ComebackOpen(UserData user)
        {
            return user.comeback_day >= 0 && !(user.dormant_claimed >= ComebackBoxes && Today() > user.dormant_claim_day);
        }

        // One box a day: the next one once the day of the last one has passed.
        private bool CanClaimComeback(UserData user)
        {
            return ComebackOpen(user) && user.dormant_claimed < ComebackBoxes && Today() > user.dormant_claim_day;
        }

        // get_dormant_info: WelcomebackRewardInfo {rewardInfo (the three days), days_num, can_receive, remain_time}, [] for no comeback.
        private JObject DormantInfo(Call c)
        {
            UserData user = c.user;
            if (!ComebackOpen(user))
            {
                return Ok(new JArray());
            }
            JArray days = new JArray();
            for (int day = 1; day <= ComebackBoxes; day++)
            {
                JObject row = new JObject { ["days"] = day };
                int[] rewards = ComebackBoxRewards[day - 1];
                for (int n = 1; n <= 10; n++)
                {
                    row["reward_" + S(n)] = 2 * n <= rewards.Length ? rewards[2 * n - 2] : 0;
                    row["reward_" + S(n) + "_num"] = 2 * n <= rewards.Length ? rewards[2 * n - 1] : 0;
                }
                days.Add(row);
            }
            bool canReceive = CanClaimComeback(user);
            return Ok(new JObject
            {
                ["rewardInfo"] = days, ["days_num"] = canReceive ? user.dormant_claimed + 1 : user.dormant_claimed,
                ["can_receive"] = canReceive ? 1 : 0, ["remain_time"] = (int)(86400 - Now() % 86400),
            });
        }

        // set_claim_dormant: today's comeback box.
        private JObject ClaimDormant(Call c)
        {
            UserData user = c.user;
            if (!CanClaimComeback(user))
            {
                return Fail("nothing_to_claim", "no comeback box to open today");
            }
            user.dormant_claimed++;
            user.dormant_claim_day = Today();
            int[] rewards = ComebackBoxRewards[user.dormant_claimed - 1];
            for (int i = 0; i + 1 < rewards.Length; i += 2)
            {
                GiveReward(user, rewards[i], rewards[i + 1]);
            }
            return Ok(new JObject { ["days_num"] = user.dormant_claimed, ["coin"] = user.coin });
        }

        // ---------------- notices ----------------

        private JArray OpenNotices(UserData user)
        {
            JArray list = new JArray();
            foreach (JObject notice in notices)
            {
                if (Int(notice, "is_activate") == 1 && !user.notices_claimed.Contains(Int(notice, "nid")))
                {
                    list.Add(notice.DeepClone());
                }
            }
            return list;
        }

        // set_notice_reward: a notice's rewards, once.
        private JObject NoticeReward(Call c)
        {
            int nid = Int(c.p, "nid");
            JObject notice = OpenNotices(c.user).OfType<JObject>().FirstOrDefault(n => Int(n, "nid") == nid);
            if (notice == null)
            {
                return Fail("no_notice", "no open notice " + S(nid));
            }
            c.user.notices_claimed.Add(nid);
            for (int n = 1; n <= 3; n++)
            {
                GiveReward(c.user, Int(notice, "reward_" + S(n)), Int(notice, "reward_" + S(n) + "_num"));
            }
            return Ok(new JObject { ["nid"] = nid, ["coin"] = c.user.coin });
        }

        // ---------------- one clear ----------------

        private int OneClearLeft()
        {
            return (int)Math.Max(0, oneClearEnd - Now());
        }

        // game_end's oneClearResult: clears of the next level in a row (up to 3) while the event runs; a failure starts over.
        private JObject OneClearGameEnd(UserData user, int gid, bool success)
        {
            bool counts = OneClearLeft() > 0 && user.game_level >= OneClearStartLevel && gid == user.game_level;
            if (counts)
            {
                user.oneclear_step = success ? Math.Min(OneClearBoosters.Length, user.oneclear_step + 1) : 0;
            }
            return new JObject
            {
                ["code"] = 0,
                ["ev_oneclear_result"] = new JObject { ["available"] = counts, ["step"] = user.oneclear_step, ["oneClearReainTime"] = OneClearLeft() },
            };
        }

        // ---------------- targeted offers ----------------

        private static JObject OfferRow(int pid, int type, string name, int coin, int price, int id1, int count1, int id2, int count2)
        {
            JObject row = new JObject
            {
                ["pid"] = pid, ["package_type"] = type, ["name"] = name, ["coin"] = coin, ["price"] = price, ["unlock_level"] = 1,
                ["reg_since_ago"] = 0, ["unlimit_life_time"] = 0, ["discountrate_tag"] = 50, ["target_group_name"] = "segment_" + S(pid),
            };
            for (int n = 1; n <= 8; n++)
            {
                row["bundle_" + S(n) + "_id"] = n == 1 ? id1 : n == 2 ? id2 : 0;
                row["bundle_" + S(n) + "_cnt"] = n == 1 ? count1 : n == 2 ? count2 : 0;
            }
            return row;
        }

        /// <summary>The targeted package on offer with that pid, or null (buy_package sells it).</summary>
        private JObject OfferedPackage(int pid)
        {
            return pid == OptimoveOffer ? Tables.Find(OptimovePackages, "pid", pid) : null;
        }

        // set_ev_optimove_bonus: the free gift of the offer, once.
        private JObject OptimoveBonus(Call c)
        {
            int pid = Int(c.p, "pid");
            JObject offer = OfferedPackage(pid);
            if (offer == null || Int(offer, "package_type") != 4)
            {
                return Fail("no_offer", "no free gift " + S(pid) + " is offered");
            }
            if (c.user.optimove_bonus.Contains(pid))
            {
                return Fail("already_claimed", "gift " + S(pid) + " was claimed");
            }
            c.user.optimove_bonus.Add(pid);
            GiveReward(c.user, Int(offer, "bundle_1_id"), Int(offer, "bundle_1_cnt"));
            return Ok(new JObject { ["pid"] = pid, ["coin"] = c.user.coin });
        }

        // ---------------- cross promotion ----------------

        // .../mobile_xpromo/list.php: the apps to promote (one while CrossPromotion is on); .../log.php: impressions and hits.
        private string CrossPromotionAnswer(string path, HttpListenerRequest request)
        {
            if (path.EndsWith("/list.php", StringComparison.OrdinalIgnoreCase))
            {
                JArray apps = new JArray();
                if (CrossPromotion)
                {
                    apps.Add(new JObject
                    {
                        ["id"] = "1", ["destination_app"] = "HP", ["store_url"] = Folder() + "store/hexa-pop",
                        ["icon_url"] = ImageUrl("xpromo_icon.png"), ["image_url"] = ImageUrl("xpromo_image.png"),
                    });
                }
                return apps.ToString(Formatting.None);
            }
            string form;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }
            lock (sync)
            {
                promotionLog.Add((FormField(form, "action") ?? "") + " " + (FormField(form, "target") ?? ""));
            }
            return new JObject { ["result"] = 1 }.ToString(Formatting.None);
        }
    }
}
