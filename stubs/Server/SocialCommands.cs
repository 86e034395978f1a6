// Stand-in for the game's server ("magiccat" api.php): messages and lives between users, the weekly league, the share reward, the Amazon challenge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private void RegisterSocial()
        {
            Add("message_get", c => Ok(Messages(c.user)));
            Add("message_receipt", MessageReceipt);
            Add("message_send", MessageSend);
            Add("message_invite", MessageInvite);
            Add("social_life", SocialLife);

            Add("league_check", LeagueCheck);
            Add("league_join", LeagueJoin);
            Add("league_rank", LeagueRankList);
            Add("league_check_reward", LeagueCheckReward);

            Add("set_claim_hwshare", ClaimShare);
            Add("get_ev_amazon_info", AmazonInfo);
            Add("get_ev_amazon_product", c => AmazonStockAnswer());
            Add("set_ev_amazon_reward", AmazonReward);
        }

        // ---------------- Facebook friends ----------------

        // What the sign-in service tells about a token's user (the Facebook stand-in's signed-in profile): name and friends.
        private static void LinkFacebookProfile(UserData user, string fbUid)
        {
            Facebook.Unity.FBStandIn.Profile profile = Facebook.Unity.FBStandIn.ReadProfile();
            if (profile.Me.Id != fbUid)
            {
                return;
            }
            user.name = profile.Me.Name;
            user.fname = profile.Me.FirstName;
            user.fb_friends = profile.Friends.Select(f => f.Id).ToList();
        }

        // Friends on Facebook when either one's sign-in named the other.
        private static bool IsFacebookFriend(UserData user, UserData other)
        {
            return user.fb_uid != null && other.fb_uid != null
                && (user.fb_friends.Contains(other.fb_uid) || other.fb_friends.Contains(user.fb_uid));
        }

        // ---------------- messages ----------------

        private JArray Messages(UserData user)
        {
            JArray list = new JArray();
            foreach (MessageState m in user.messages)
            {
                list.Add(new JObject
                {
                    ["mid"] = m.mid, ["message_type"] = m.message_type, ["message_form"] = m.message_form,
                    ["sender"] = m.from_ca_uid, ["fb_uid"] = m.fb_uid, ["name"] = m.name ?? "", ["fname"] = m.fname ?? m.name ?? "",
                    ["sender_cid"] = "", ["sender_c_name"] = "", ["sender_c_emblem"] = "",
                    ["reg_date"] = DateTimeOffset.FromUnixTimeSeconds(m.time).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                });
            }
            return list;
        }

        private void SendMessage(UserData from, UserData to, int type, int form)
        {
            to.messages.Add(new MessageState
            {
                mid = data.next_mid++, message_type = type, message_form = form, from_ca_uid = from.ca_uid,
                fb_uid = from.fb_uid, fname = from.fname, name = from.name, time = Now(),
            });
        }

        // message_receipt: takes a message away; a life gift (form 1) gives a life.
        private JObject MessageReceipt(Call c)
        {
            int mid = Int(c.p, "mid");
            MessageState message = c.user.messages.Find(m => m.mid == mid);
            if (message == null)
            {
                return Fail("no_message", "no message " + S(mid));
            }
            c.user.messages.Remove(message);
            if (message.message_form == 1)
            {
                c.user.life = Math.Min(LifeMax, c.user.life + 1);
            }
            return Ok(new JObject { ["mid"] = mid, ["life"] = c.user.life, ["message_count"] = c.user.messages.Count });
        }

        // The Facebook ids a request went to: recvURL is the "to" list, or the app request's raw result holding it.
        private static List<string> Recipients(string recv)
        {
            List<string> ids = new List<string>();
            if (string.IsNullOrEmpty(recv))
            {
                return ids;
            }
            string list = recv;
            if (recv.TrimStart().StartsWith("{"))
            {
                JObject raw = JObject.Parse(recv);
                JToken to = raw["to"];
                list = to is JArray array ? string.Join(",", array.Select(t => (string)t)) : (string)to ?? "";
            }
            foreach (string id in list.Split(','))
            {
                if (id.Trim().Length > 0)
                {
                    ids.Add(id.Trim());
                }
            }
            return ids;
        }

        // message_send: a Facebook life request (form 2) or life gift (form 1) to the users with those Facebook ids.
        private JObject MessageSend(Call c)
        {
            int type = Int(c.p, "message_type", 1);
            int form = Int(c.p, "message_form", 1);
            int sent = 0;
            foreach (string fbUid in Recipients(Str(c.p, "recvURL")))
            {
                string caUid;
                if (data.fb_users.TryGetValue(fbUid, out caUid) && data.users.ContainsKey(caUid) && caUid != c.user.ca_uid)
                {
                    SendMessage(c.user, data.users[caUid], type, form);
                    sent++;
                }
            }
            return Ok(new JObject { ["sent"] = sent });
        }

        private JObject MessageInvite(Call c)
        {
            int count = Recipients(Str(c.p, "recvURL")).Count;
            c.user.invites += count;
            return Ok(new JObject { ["invited"] = count, ["invites"] = c.user.invites });
        }

        // social_life: a life gift to another user by ca_uid.
        private JObject SocialLife(Call c)
        {
            string to = Str(c.p, "to");
            UserData friend;
            if (to == null || to == c.user.ca_uid || !data.users.TryGetValue(to, out friend))
            {
                return Fail("unknown_user", "no user " + to);
            }
            SendMessage(c.user, friend, 1, 1);
            return Ok(new JObject { ["to"] = to });
        }

        // ---------------- league ----------------

        // Members of a league week and tier: users in it now, and users whose closed weeks hold it.
        private List<KeyValuePair<UserData, int>> LeagueMembers(int week, int type)
        {
            List<KeyValuePair<UserData, int>> members = new List<KeyValuePair<UserData, int>>();
            foreach (UserData u in data.users.Values)
            {
                if (u.league_week == week && u.league_type == type)
                {
                    members.Add(new KeyValuePair<UserData, int>(u, u.honor_point));
                    continue;
                }
                LeagueRecord record = u.league_history.Find(h => h.week == week && h.league_type == type);
                if (record != null)
                {
                    members.Add(new KeyValuePair<UserData, int>(u, record.honor_point));
                }
            }
            return members.OrderByDescending(m => m.Value).ThenBy(m => m.Key.ca_uid, StringComparer.Ordinal).ToList();
        }

        private int LeagueRank(UserData user)
        {
            List<KeyValuePair<UserData, int>> members = LeagueMembers(user.league_week, user.league_type);
            return members.FindIndex(m => m.Key == user) + 1;
        }

        // The week is over: its rank is kept for league_check_reward and the tier moves by the result table.
        private void CloseLeagueWeek(UserData user)
        {
            int rank = LeagueRank(user);
            LeagueRecord record = new LeagueRecord
            {
                week = user.league_week, league_type = user.league_type, honor_point = user.honor_point,
                rank = rank, level = user.game_level, claimed = false,
            };
            user.league_history.Add(record);
            user.league_week = -1;
            user.honor_point = 0;
            user.league_type = Math.Max(1, Math.Min(LeagueTopType, user.league_type + LeagueResult(record.league_type, rank)));
            user.max_league_type = Math.Max(user.max_league_type, user.league_type);
        }

        private static int LeagueResult(int type, int rank)
        {
            foreach (JObject row in Tables.LeagueResults())
            {
                if ((int)row["league_type"] == type && rank >= (int)row["rank_s"] && rank <= (int)row["rank_e"])
                {
                    return (int)row["league_result"];
                }
            }
            return 0;
        }

        private JObject LeagueCheck(Call c)
        {
            UserData user = c.user;
            JObject answer = new JObject { ["league_end_time"] = WeekEnd(), ["gap_time"] = 0, ["max_league_type"] = user.max_league_type };
            if (user.game_level < LeagueStartLevel)
            {
                answer["message"] = "no league";
                answer["join_league"] = 0;
                answer["league_end_level"] = LeagueStartLevel;
                answer["league_available"] = "N";
                answer["join_available"] = "N";
            }
            else if (user.league_week == Week())
            {
                answer["message"] = "already joined league";
                answer["join_league_type"] = user.league_type;
                answer["league_available"] = "Y";
                answer["join_available"] = "N";
            }
            else
            {
                answer["join_league"] = user.league_type;
                answer["league_available"] = "Y";
                answer["join_available"] = "Y";
            }
            answer["result"] = new JObject { ["league_type"] = user.league_type, ["joined"] = user.league_week == Week() ? 1 : 0 };
            return answer;
        }

        private JObject LeagueJoin(Call c)
        {
            UserData user = c.user;
            if (user.game_level < LeagueStartLevel)
            {
                return new JObject { ["result"] = 0, ["message"] = "no league" };
            }
            if (user.league_week != Week())
            {
                user.league_week = Week();
                user.league_type = Math.Max(1, user.league_type);
                user.honor_point = 0;
                user.max_league_type = Math.Max(user.max_league_type, user.league_type);
            }
            return new JObject { ["result"] = 1, ["join_league_type"] = user.league_type, ["league_end_time"] = WeekEnd() };
        }

        private JObject LeagueRankList(Call c)
        {
            UserData user = c.user;
            if (user.game_level < LeagueStartLevel)
            {
                return new JObject { ["message"] = "no league", ["league_type"] = user.league_type };
            }
            if (user.league_week != Week())
            {
                return new JObject { ["message"] = "not joined league", ["league_type"] = user.league_type };
            }
            JArray list = new JArray();
            List<KeyValuePair<UserData, int>> members = LeagueMembers(user.league_week, user.league_type);
            for (int i = 0; i < members.Count; i++)
            {
                UserData m = members[i].Key;
                list.Add(new JObject
                {
                    ["ca_uid"] = m.ca_uid, ["fb_uid"] = m.fb_uid, ["fb_name"] = m.fname ?? m.name ?? "",
                    ["honor_point"] = members[i].Value, ["rank"] = i + 1,
                });
            }
            return new JObject { ["result"] = list, ["league_type"] = user.league_type };
        }

        // league_check_reward: the reward of the last closed week, once.
        private JObject LeagueCheckReward(Call c)
        {
            UserData user = c.user;
            LeagueRecord record = user.league_history.Find(h => !h.claimed);
            if (record == null)
            {
                string message = user.league_history.Count > 0 ? "already received reward"
                    : user.game_level < LeagueStartLevel ? "no league" : "league in progress";
                return new JObject { ["message"] = message, ["notice_term_reduce"] = LeagueTermNotice ? "Y" : "N" };
            }
            record.claimed = true;
            int coins = 0;
            int extraType = 0;
            int extraCount = 0;
            foreach (JObject row in Tables.LeagueRewards())
            {
                if ((int)row["league_type"] == record.league_type && (int)row["rank"] == record.rank)
                {
                    coins = (int)row["reward_1_num"];
                    extraType = (int)row["reward_2"];
                    extraCount = (int)row["reward_2_num"];
                }
            }
            GiveReward(user, Tables.RewardCoin, coins);
            GiveReward(user, extraType, extraCount);
            int result = LeagueResult(record.league_type, record.rank);
            JObject answer = new JObject
            {
                ["league_rank"] = record.rank,
                ["reward_value"] = coins,
                ["extra_reward_type"] = extraType,
                ["extra_reward_value"] = extraCount,
                ["at_honor_point"] = record.honor_point,
                ["league_result"] = result,
                ["league_before_type"] = record.league_type,
                ["league_after_type"] = Math.Max(1, Math.Min(LeagueTopType, record.league_type + result)),
                ["at_level"] = S(record.level),
                ["league_day_spent"] = "7",
                ["notice_term_reduce"] = LeagueTermNotice ? "Y" : "N",
            };
            answer["result"] = new JObject { ["coin"] = user.coin, ["week"] = record.week };
            return answer;
        }

        // set_claim_hwshare: ClaimHardwareShare {success, status_code} at the top; the share reward once.
        private JObject ClaimShare(Call c)
        {
            if (c.user.receive_hwshare_reward == 1)
            {
                return new JObject { ["success"] = false, ["status_code"] = 2, ["message"] = "already received" };
            }
            c.user.receive_hwshare_reward = 1;
            c.user.coin += ShareReward;
            return new JObject { ["status_code"] = 1, ["result"] = new JObject { ["coin"] = c.user.coin, ["coin_added"] = ShareReward } };
        }

        // ---------------- Amazon challenge (Amazon builds) ----------------

        // the client's moments: 50 levels (its flag and stock are named level30), 150 levels (level100), 5 treasure levels
        private static readonly string[] AmazonMoments = { "level50", "level150", "treasure5" };

        private int AmazonLeft(string moment)
        {
            int left;
            return data.amazon_stock.TryGetValue(moment, out left) ? left : AmazonStock;
        }

        private JObject AmazonInfo(Call c)
        {
            long start = (long)Week() * 7 * 86400;
            return new JObject
            {
                ["is_new_member"] = c.user.reg_time >= start ? 1 : 0,
                ["start_date"] = DateTimeOffset.FromUnixTimeSeconds(start).UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["end_date"] = DateTimeOffset.FromUnixTimeSeconds(WeekEnd() - 1).UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["remain_time"] = AmazonChallenge ? (int)(WeekEnd() - Now()) : -1,
                ["is_reward_treasurehunt"] = c.user.amazon_rewards.Contains("treasure5") ? 1 : 0,
                ["is_reward_level100"] = c.user.amazon_rewards.Contains("level150") ? 1 : 0,
                ["is_reward_level30"] = c.user.amazon_rewards.Contains("level50") ? 1 : 0,
                ["result"] = new JObject { ["rewards"] = c.user.amazon_rewards.Count },
            };
        }

        private JObject AmazonStockAnswer()
        {
            return new JObject
            {
                ["treasurehunt_remain"] = AmazonLeft("treasure5"), ["level100_remain"] = AmazonLeft("level150"), ["level30_remain"] = AmazonLeft("level50"),
                ["result"] = new JObject { ["moments"] = AmazonMoments.Length },
            };
        }

        private JObject AmazonReward(Call c)
        {
            UserData user = c.user;
            string moment = Str(c.p, "moment_id");
            bool reached = moment == "level50" ? user.game_level > 50
                : moment == "level150" ? user.game_level > 150
                : moment == "treasure5" && user.game_level_tbox > 5;
            if (!AmazonChallenge || !AmazonMoments.Contains(moment) || !reached)
            {
                return Fail("not_reached", "moment " + moment + " not reached");
            }
            if (user.amazon_rewards.Contains(moment) || AmazonLeft(moment) <= 0)
            {
                return Fail("not_available", "no reward left for " + moment);
            }
            user.amazon_rewards.Add(moment);
            data.amazon_stock[moment] = AmazonLeft(moment) - 1;
            string url = Folder() + "amazon/reward/" + user.ca_uid + "/" + moment;
            return new JObject { ["reward_notification_url"] = url, ["result"] = new JObject { ["reward_notification_url"] = url } };
        }
    }
}
