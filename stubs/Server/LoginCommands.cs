// Stand-in for the game's server ("magiccat" api.php): version check, login, game init data, user info, consent, language, offline sync.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private void RegisterLogin()
        {
            Add("check_version", CheckVersion, false);
            Add("check_auth", CheckAuth, false);
            Add("game_init_v2", GameInit, false);
            Add("user_info", c => Ok(UserInfo(c.user, true)));
            Add("user_item", c => Ok(MyItems(c.user, true)));
            Add("user_reset", UserReset);
            Add("get_gdpr", GetGdpr, false);
            Add("set_gdpr", SetGdpr);
            Add("set_coppa", SetCoppa);
            Add("set_tutorial", SetTutorial);
            Add("check_language", c => new JObject { ["lang"] = languages.Versions(), ["result"] = languages.Versions() }, false);
            Add("get_push_setting", c => Ok(Tables.PushSettings.DeepClone()), false);
            Add("game_offline_sync", OfflineSync);
        }

        // check_version: {version: newest, force: 1 when it is required, title, message, link, map_version}
        private JObject CheckVersion(Call c)
        {
            int clientVersion = Int(c.p, "version");
            int newest = ForceUpdate ? LatestVersion + 1 : LatestVersion;
            bool isNewer = newest > clientVersion;
            return Ok(new JObject
            {
                ["version"] = newest,
                ["force"] = ForceUpdate && isNewer ? 1 : 0,
                ["title"] = isNewer ? "Update" : "",
                ["message"] = isNewer ? "Version " + S(newest) + " is out (this is " + S(clientVersion) + ")." : "",
                ["link"] = isNewer ? Folder() + "store/" + S(newest) : "",
                ["map_version"] = S(levels.Count),
            });
        }

        // check_auth: logs a guest in (a new ca_uid when it has none) or a Facebook user (by its token).
        private JObject CheckAuth(Call c)
        {
            string caUid = Str(c.p, "ca_uid");
            string loginType = Str(c.p, "login_type") ?? "guest";
            UserData user = c.user;
            bool isNew = false;

            if (loginType == "facebook")
            {
                string token = Str(c.p, "access_token");
                if (string.IsNullOrEmpty(token))
                {
                    return Fail("no_token", "a Facebook login needs access_token");
                }
                string fbUid = FacebookUserOf(token);
                string linked;
                if (data.fb_users.TryGetValue(fbUid, out linked) && data.users.ContainsKey(linked))
                {
                    user = data.users[linked];
                }
                else
                {
                    if (user == null)
                    {
                        user = NewUser(IsUserId(caUid) ? caUid : null);
                        isNew = true;
                    }
                    if (user.fb_uid != null)
                    {
                        data.fb_users.Remove(user.fb_uid);
                    }
                    user.fb_uid = fbUid;
                    data.fb_users[fbUid] = user.ca_uid;
                }
                LinkFacebookProfile(user, fbUid);
            }
            else if (loginType != "guest")
            {
                return Fail("bad_login_type", "login_type must be guest or facebook");
            }
            else if (user == null)
            {
                user = NewUser(IsUserId(caUid) ? caUid : null);
                isNew = true;
            }

            Refresh(user);
            long now = Now();
            user.device_id = Str(c.p, "deviceID") ?? user.device_id;
            user.device = Str(c.p, "device") ?? user.device;
            user.version = Int(c.p, "version", user.version);
            user.prev_login_time = user.last_login_time;
            user.last_login_time = now;
            user.connect_count++;
            int daysAway = user.prev_login_time > 0 ? (int)((now - user.prev_login_time) / 86400) : 0;
            user.dormant_days = daysAway;
            StartComeback(user, daysAway);
            if (user.first_login_level == 0 && loginType == "facebook")
            {
                user.first_login_level = user.game_level;
            }

            return Ok(new JObject { ["ca_uid"] = user.ca_uid, ["fb_uid"] = user.fb_uid, ["is_new"] = isNew ? 1 : 0 });
        }

        // The sign-in stand-in's tokens are "standin-token-<fb user id>"; any other token is its own user key.
        private static string FacebookUserOf(string token)
        {
            const string prefix = "standin-token-";
            return token.StartsWith(prefix, StringComparison.Ordinal) ? token.Substring(prefix.Length) : token;
        }

        private UserData NewUser(string caUid)
        {
            if (caUid == null)
            {
                do
                {
                    caUid = S(data.next_uid++);
                }
                while (data.users.ContainsKey(caUid));
            }
            long now = Now();
            UserData user = new UserData();
            user.ca_uid = caUid;
            user.name = "Guest" + caUid;
            user.reg_time = now;
            user.life_time = now;
            user.ad_day = Today();
            foreach (int iid in Tables.KnownItems)
            {
                user.items[iid] = 0;
            }
            if (!string.IsNullOrEmpty(NewUserState))
            {
                JsonConvert.PopulateObject(NewUserState, user);
            }
            data.users[caUid] = user;
            return user;
        }

        // game_init_v2: [{"success": true, "result": UserGameDataContainer}] as GameDataManager.SetAllGameData reads it.
        private JObject GameInit(Call c)
        {
            UserData user = c.user;
            if (user == null)
            {
                string caUid = Str(c.p, "ca_uid");
                user = NewUser(IsUserId(caUid) ? caUid : null);
                Refresh(user);
            }
            int clientLevels = Int(c.p, "MAX_LEVEL");
            user.client_max_level = clientLevels;
            user.locale = Str(c.p, "locale") ?? user.locale;
            int maxLevel = Math.Max(clientLevels, levels.Count);
            EnsureQuests(user);

            JObject r = new JObject();
            r["userInfo"] = UserInfo(user, false);
            r["myItemList"] = MyItems(user, false);
            r["appevent_daily_status"] = user.connect_count <= 1 ? "1" : "0";
            r["gameOptionList"] = OptionRows(Tables.GameOptions);
            List<string[]> options = new List<string[]>(Tables.Options);
            options.Insert(0, new[] { "MAX_LEVEL", S(maxLevel) });
            options.Add(new[] { "gacha_start_level", S(GachaStartLevel) });
            if (HardwareShare > 0)
            {
                options.AddRange(new[] { new[] { "hw_share_image_on", "1" }, new[] { "hw_share_success", S(HardwareShare) }, new[] { "share_function_popup_level", "1" } });
            }
            r["optionList"] = OptionRows(options);
            r["tutorialList"] = Tables.Tutorials.DeepClone();
            JObject quests = QuestInfo(user);
            r["questProcessList"] = quests["questProcessInfo"];
            r["questBasicInfo"] = quests["questBasicInfo"];
            r["questExtraInfo"] = quests["questExtraInfo"];
            r["packageList"] = Tables.Packages.DeepClone();
            r["itemList"] = Tables.Items.DeepClone();
            r["lifeList"] = Tables.Lives.DeepClone();
            r["coinList"] = Tables.Coins.DeepClone();
            r["receiveHWShareReward"] = user.receive_hwshare_reward;
            r["friendsList"] = Friends(user);
            r["tooltipList"] = new JArray();
            r["hintorderList"] = new JArray();
            JObject treasure = TreasureInfo(user);
            r["tboxGameRankList"] = treasure["tboxGameRankList"];
            r["subTboxGameList"] = treasure["subTboxGameList"];
            r["tboxRewardList"] = treasure["tboxRewardList"];
            r["tboxRemainTime"] = treasure["tboxRemainTime"];
            r["tboxID"] = treasure["tboxID"];
            r["ADList"] = Tables.Ads.DeepClone();
            r["ADRewardList"] = Tables.AdRewards.DeepClone();
            r["ad_life_available_cnt"] = AdLeft(user, "life");
            r["ad_booster_available_cnt"] = AdLeft(user, "booster");
            r["ad_coin_available_cnt"] = AdLeft(user, "coin");
            r["ad_game_play_available_cnt"] = AdLeft(user, "game_play");
            r["ad_game_quit_available_cnt"] = AdLeft(user, "game_quit");
            r["ad_honor_double_available_cnt"] = AdLeft(user, "honor_double");
            r["ad_game_fail_tbox_available_cnt"] = AdLeft(user, "game_fail_tbox");
            r["ad_game_booster_available_cnt"] = AdLeft(user, "game_booster");
            r["ad_game_fail_available_cnt"] = AdLeft(user, "game_fail");
            r["hardLevelList"] = Tables.HardLevels.DeepClone();
            r["popupList"] = new JArray();
            r["logTutorial"] = new JArray(user.tutorial_flags.Select(pair => new JObject { ["type"] = pair.Key, ["flag"] = pair.Value }));
            r["starPointList"] = StarPointList(user);
            r["newLevelsInfo"] = levels.NewLevelsAfter(clientLevels);
            r["MaxLevelData"] = maxLevel;
            r["gameLevelRankingList"] = new JArray();
            r["messageInfo"] = Messages(user);
            r["leagueInfo"] = new JObject { ["join_league"] = user.league_type };
            r["leagueHonorPointInfo"] = Tables.HonorPoints.DeepClone();
            r["leagueRewardInfo"] = Tables.LeagueRewards();
            r["leagueResultInfo"] = Tables.LeagueResults();
            AddSaleData(r, user);
            AddContentData(r, user);
            return Ok(r);
        }

        /// <summary>userInfo; as user_info answers it every value is a string (NetworkManager.SetUserInfo parses .str).</summary>
        private JObject UserInfo(UserData user, bool asStrings)
        {
            long now = Now();
            int stars = 0;
            int gold = 0;
            int crystal = 0;
            foreach (LevelRecord record in user.levels.Values)
            {
                stars += record.stars;
                if (record.stars == 3)
                {
                    gold++;
                }
                if (record.stars == 4)
                {
                    crystal++;
                }
            }
            JObject info = new JObject
            {
                ["ca_uid"] = user.ca_uid,
                ["fb_uid"] = user.fb_uid,
                ["game_level"] = user.game_level,
                ["game_level_tbox"] = user.game_level_tbox,
                ["star_point"] = stars,
                ["gold_star_point"] = gold,
                ["crystal_star_point"] = crystal,
                ["life"] = user.life,
                ["coin"] = user.coin,
                ["league_honor_point"] = user.honor_point,
                ["leagueRank"] = user.league_week == Week() ? LeagueRank(user) : 0,
                ["league_type"] = user.league_type,
                ["fb_imgsrc"] = user.fb_uid != null ? "https://graph.facebook.com/" + user.fb_uid + "/picture" : "",
                ["fname"] = user.fname ?? "",
                ["name"] = user.name ?? "",
                ["life_remain_time"] = LifeRemainTime(user),
                ["life_once_received"] = user.life_once_received,
                ["pay_count"] = user.pay_count,
                ["pay_price"] = user.pay_price,
                ["is_new"] = user.connect_count <= 1 ? 1 : 0,
                ["reg_since_ago"] = (int)((now - user.reg_time) / 60),
                ["last_pay_since_ago"] = user.last_pay_time > 0 ? (int)((now - user.last_pay_time) / 60) : 0,
                ["last_login_since_ago"] = user.prev_login_time > 0 ? (int)((now - user.prev_login_time) / 60) : 0,
                ["reg_date"] = DateTimeOffset.FromUnixTimeSeconds(user.reg_time).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture),
                ["first_fail_level"] = user.first_fail_level,
                ["first_pay_level"] = user.first_pay_level,
                ["first_login_level"] = user.first_login_level,
                ["connect_count"] = user.connect_count,
                ["game_success_count"] = user.game_success_count,
                ["game_fail_count"] = user.game_fail_count,
                ["game_again_count"] = user.game_again_count,
                ["game_again_success_count"] = 0,
                ["game_again_fail_count"] = 0,
                ["total_play"] = user.total_play,
                ["move_once_received"] = user.move_once_received,
                ["vip_grade"] = user.pay_price >= 10000 ? "1" : "0",
            };
            if (asStrings)
            {
                foreach (JProperty property in info.Properties().ToList())
                {
                    if (property.Value.Type == JTokenType.Integer)
                    {
                        property.Value = property.Value.ToString();
                    }
                }
            }
            return info;
        }

        /// <summary>The held items: [{iid, item_cnt}] (strings for user_item: ParseMyItem reads .str).</summary>
        private static JArray MyItems(UserData user, bool asStrings)
        {
            JArray list = new JArray();
            foreach (KeyValuePair<int, int> item in user.items.OrderBy(pair => pair.Key))
            {
                list.Add(asStrings
                    ? new JObject { ["iid"] = S(item.Key), ["item_cnt"] = S(item.Value) }
                    : new JObject { ["iid"] = item.Key, ["item_cnt"] = item.Value });
            }
            return list;
        }

        private static JArray OptionRows(IEnumerable<string[]> options)
        {
            JArray rows = new JArray();
            int oid = 1;
            foreach (string[] option in options)
            {
                rows.Add(new JObject { ["oid"] = oid++, ["option_id"] = option[0], ["option_value"] = option[1] });
            }
            return rows;
        }

        // stars of the cleared levels, level 1 first (GameDataManager.GetStarPoint); 0 for a level not cleared
        private static JArray StarPointList(UserData user)
        {
            JArray list = new JArray();
            int last = user.levels.Count == 0 ? 0 : user.levels.Keys.Max();
            for (int gid = 1; gid <= last; gid++)
            {
                LevelRecord record;
                list.Add(user.levels.TryGetValue(gid, out record) ? record.stars : 0);
            }
            return list;
        }

        private JArray Friends(UserData user)
        {
            JArray list = new JArray();
            if (user.fb_uid == null)
            {
                return list;
            }
            foreach (UserData other in data.users.Values)
            {
                if (other == user || IsFacebookFriend(user, other))
                {
                    list.Add(UserInfo(other, false));
                }
            }
            return list;
        }

        private JObject UserReset(Call c)
        {
            UserData old = c.user;
            UserData user = NewUser(old.ca_uid);
            user.fb_uid = old.fb_uid;
            user.device_id = old.device_id;
            user.device = old.device;
            user.connect_count = old.connect_count;
            user.last_login_time = old.last_login_time;
            return Ok(new JObject { ["ca_uid"] = user.ca_uid, ["game_level"] = user.game_level, ["coin"] = user.coin });
        }

        // get_gdpr: GDPR_Json at the top of the answer (CoppaGDPRChecker reads the whole answer object).
        private JObject GetGdpr(Call c)
        {
            UserData user = c.user;
            int policy = GdprPolicy;
            if (user != null && user.gdpr_status > 0)
            {
                policy = 3;     // answered before: nobody asks again
            }
            bool hasBirth = user != null && user.coppa_year > 0 && user.coppa_month > 0;
            JObject gdpr = new JObject
            {
                ["gdpr_dorteria"] = new JObject { ["id"] = 1, ["status"] = policy == 3 ? 0 : policy == 1 ? 1 : 2, ["text_1"] = "", ["text_2"] = "" },
                ["gdpr_status"] = user != null ? user.gdpr_status : 0,
                ["gdpr_policy"] = policy,
                ["is_newmember"] = user == null || user.connect_count <= 1 ? 1 : 0,
                ["coppa_policy"] = CoppaPolicy,
                ["coppa_birth"] = hasBirth ? S(user.coppa_year) + "," + S(user.coppa_month) : "",
                ["info_shutdown"] = 0,
            };
            JObject answer = (JObject)gdpr.DeepClone();
            answer["result"] = gdpr;
            return answer;
        }

        private JObject SetGdpr(Call c)
        {
            int status = Int(c.p, "status", -1);
            if (status < 0)
            {
                return Fail("bad_params", "set_gdpr needs status");
            }
            c.user.gdpr_status = status;
            c.user.gdpr_locale = Str(c.p, "locale") ?? c.user.gdpr_locale;
            return Ok(new JObject { ["status"] = status, ["locale"] = c.user.gdpr_locale });
        }

        private JObject SetCoppa(Call c)
        {
            int year = Int(c.p, "year", -1);
            int month = Int(c.p, "month", -1);
            if (year < 1900 || year > Clock().Year || month < 1 || month > 12)
            {
                return Fail("bad_params", "set_coppa needs a birth year and month");
            }
            c.user.coppa_year = year;
            c.user.coppa_month = month;
            return Ok(new JObject { ["coppa_birth"] = S(year) + "," + S(month) });
        }

        private JObject SetTutorial(Call c)
        {
            if (c.p["type"] == null)
            {
                return Fail("bad_params", "set_tutorial needs type");
            }
            int type = Int(c.p, "type");
            int flag = Int(c.p, "flag");
            c.user.tutorial_flags[type] = flag;
            return Ok(new JObject { ["type"] = type, ["flag"] = flag });
        }

        // game_offline_sync: params hold the lists kept offline (OfflineDataManager); each entry is a command's params.
        private JObject OfflineSync(Call c)
        {
            string[] order = { "game_start", "item_use", "game_end", "game_start_tbox", "game_end_tbox" };
            JObject counts = new JObject();
            int failed = 0;
            foreach (string cmd in order)
            {
                JArray list = c.p[cmd] as JArray;
                int done = 0;
                if (list != null)
                {
                    foreach (JToken entry in list)
                    {
                        JObject p = entry as JObject;
                        if (p == null)
                        {
                            continue;
                        }
                        Call inner = new Call { cmd = cmd, command = c.command, p = p, user = c.user };
                        JObject answer = commands[cmd].handler(inner);
                        if (answer["success"] != null && !(bool)answer["success"])
                        {
                            failed++;
                        }
                        else
                        {
                            done++;
                        }
                    }
                }
                counts[cmd] = done;
            }
            counts["failed"] = failed;
            c.user.offline_syncs++;
            return Ok(counts);
        }

        // the folder of api.php: http://127.0.0.1:PORT/
        private string Folder()
        {
            string url = BaseUrl ?? "http://127.0.0.1/api.php";
            return url.Substring(0, url.LastIndexOf('/') + 1);
        }
    }
}
