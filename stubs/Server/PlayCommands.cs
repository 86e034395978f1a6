// Stand-in for the game's server ("magiccat" api.php): levels, game start and end, items used, quests, treasure map, rankings.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private void RegisterPlay()
        {
            Add("get_game", GetGame, false);
            Add("get_game_collect_data", GetCollectData);
            Add("game_start", GameStart);
            Add("game_end", GameEnd);
            Add("item_use", ItemUse);
            Add("quest_process", c => QuestInfo(c.user));
            Add("quest_claim", QuestClaim);
            Add("quest_cancel", QuestCancel);
            Add("quest_extra_claim", QuestExtraClaim);
            Add("quest_test", QuestTest);
            Add("get_tbox_info", c => TreasureInfo(c.user));
            Add("game_start_tbox", GameStartTreasure);
            Add("game_end_tbox", GameEndTreasure);
            Add("get_game_rank", GameRank);
            Add("get_world_rank", WorldRank);
        }

        private JObject GetGame(Call c)
        {
            int gid = Int(c.p, "gid");
            JObject level = levels.Get(gid);
            if (level == null)
            {
                return Fail("unknown_level", "no level " + S(gid));
            }
            return new JObject { ["result"] = level.DeepClone(), ["gameInfo"] = level.DeepClone() };
        }

        private JObject GetCollectData(Call c)
        {
            int gid = Int(c.p, "gid");
            JObject level = levels.Get(gid);
            if (level == null)
            {
                return Fail("unknown_level", "no level " + S(gid));
            }
            return Ok(Str(level, "collect_data") ?? "");
        }

        // game_start: the level's data (gameInfo, GameStart_Json) for a level the user has reached; start boosters are used.
        private JObject GameStart(Call c)
        {
            UserData user = c.user;
            int gid = Int(c.p, "gid");
            if (gid < 1 || gid > user.game_level)
            {
                return Fail("level_locked", "level " + S(gid) + " is not open (next level " + S(user.game_level) + ")");
            }
            JObject level = levels.Get(gid);
            if (level == null)
            {
                return Fail("unknown_level", "no level " + S(gid));
            }
            List<int> boosters = new List<int>();
            for (int n = 1; n <= 4; n++)
            {
                int iid = Int(c.p, "special_ball_" + S(n));
                if (iid > 0)
                {
                    boosters.Add(iid);
                }
            }
            foreach (IGrouping<int, int> booster in boosters.GroupBy(iid => iid))
            {
                if (ItemCount(user, booster.Key) < booster.Count())
                {
                    return Fail("no_item", "no item " + S(booster.Key) + " left");
                }
            }
            foreach (int iid in boosters)
            {
                AddItem(user, iid, -1);
            }

            LevelRecord record = Record(user.levels, gid);
            record.play_count++;
            user.total_play++;
            user.last_start_gid = gid;
            int moveHandle = Math.Min(3, record.fail_count);

            return new JObject
            {
                ["result"] = new JObject { ["gid"] = gid, ["play_count"] = record.play_count, ["life"] = user.life, ["coin"] = user.coin },
                ["gameInfo"] = level.DeepClone(),
                ["move_handle"] = moveHandle,
                ["except_point"] = 0,
            };
        }

        // game_end: the result of a level; a clear opens the next level, a failure costs a life; quest counts go up.
        private JObject GameEnd(Call c)
        {
            UserData user = c.user;
            int gid = Int(c.p, "gid");
            int score = Int(c.p, "score");
            string outcome = Str(c.p, "result");
            if (outcome != "success" && outcome != "fail")
            {
                return Fail("bad_params", "result must be success or fail");
            }
            if (score < 0)
            {
                return Fail("bad_params", "score below 0");
            }
            if (gid < 1 || gid > user.game_level)
            {
                return Fail("level_locked", "level " + S(gid) + " is not open (next level " + S(user.game_level) + ")");
            }

            LevelRecord record = Record(user.levels, gid);
            int stars = 0;
            int honor = 0;
            JObject oneClear = OneClearGameEnd(user, gid, outcome == "success");
            if (outcome == "success")
            {
                stars = Int(c.p, "crystal") == 1 ? 4 : levels.StarsFor(gid, score);
                record.clear_count++;
                record.best_score = Math.Max(record.best_score, score);
                record.stars = Math.Max(record.stars, stars);
                user.game_success_count++;
                if (gid == user.game_level)
                {
                    user.game_level = gid + 1;
                }
                if (user.league_week == Week())
                {
                    JObject row = Tables.Find(Tables.HonorPoints, "clear_type", stars);
                    honor = row != null ? (int)row["honor_point"] : 0;
                    user.honor_point += honor;
                }
                AddQuestProgress(user, c.p["quest"] as JArray);
            }
            else
            {
                record.fail_count++;
                user.game_fail_count++;
                if (user.first_fail_level == 0)
                {
                    user.first_fail_level = gid;
                }
                if (user.unlimited_life_until <= Now() && user.life > 0)
                {
                    if (user.life >= LifeMax)
                    {
                        user.life_time = Now();
                    }
                    user.life--;
                }
            }
            user.last_honor_gain = honor;
            if (Int(c.p, "addmove") > 0)
            {
                user.game_again_count++;
            }

            int newest = ForceUpdate ? LatestVersion + 1 : LatestVersion;
            return new JObject
            {
                ["result"] = new JObject
                {
                    ["gid"] = gid, ["score"] = score, ["best_score"] = record.best_score, ["star"] = stars,
                    ["game_level"] = user.game_level, ["life"] = user.life, ["coin"] = user.coin, ["honor_point"] = user.honor_point,
                },
                ["check_update"] = Int(c.p, "version", newest) < newest ? "1" : "0",
                ["oneClearResult"] = oneClear,
            };
        }

        private JObject ItemUse(Call c)
        {
            int iid = Int(c.p, "iid");
            if (ItemCount(c.user, iid) <= 0)
            {
                return Fail("no_item", "no item " + S(iid) + " left");
            }
            AddItem(c.user, iid, -1);
            return Ok(new JObject { ["iid"] = iid, ["item_cnt"] = ItemCount(c.user, iid) });
        }

        private static LevelRecord Record(Dictionary<int, LevelRecord> records, int gid)
        {
            LevelRecord record;
            if (!records.TryGetValue(gid, out record))
            {
                record = new LevelRecord();
                records[gid] = record;
            }
            return record;
        }

        // ---------------- quests ----------------

        // Fills the empty quest slots once the wait after the last claim or cancel is over.
        private void EnsureQuests(UserData user)
        {
            if (user.game_level < QuestMinLevel)
            {
                return;
            }
            while (user.quests.Count < QuestSlots && Now() >= user.next_quest_time)
            {
                int index = user.quest_serial % Tables.Quests.Length;
                user.quest_serial++;
                user.quests.Add(new QuestState { qid = "q" + S(user.quest_serial), table_index = index, process_value = 0 });
            }
            for (int i = 0; i < user.quests.Count; i++)
            {
                user.quests[i].order = i + 1;
            }
        }

        // quest_process: QuestResult_Json fields at the top of the answer (the client parses the whole answer).
        private JObject QuestInfo(UserData user)
        {
            EnsureQuests(user);
            JArray list = new JArray();
            foreach (QuestState quest in user.quests)
            {
                Tables.QuestDef def = Tables.Quests[quest.table_index];
                list.Add(new JObject
                {
                    ["qid"] = quest.qid, ["q_name"] = def.name, ["q_script"] = def.name, ["q_order"] = quest.order,
                    ["q_type"] = def.type, ["q_goal"] = def.goal, ["q_goal_num"] = def.goal_num, ["process_value"] = quest.process_value,
                    ["q_limit_level_s"] = QuestMinLevel, ["q_limit_level_e"] = 225, ["q_activation"] = 1,
                    ["q_reward_1"] = def.reward, ["q_reward_1_num"] = def.reward_num, ["q_cancelable"] = def.cancelable,
                });
            }
            bool waiting = user.game_level >= QuestMinLevel && user.quests.Count < QuestSlots;
            JObject basic = new JObject
            {
                ["newQuestRemainTime"] = waiting ? Math.Max(0, user.next_quest_time - Now()) : 0,
                ["quest_status_code"] = user.game_level < QuestMinLevel ? 1 : 0,
                ["quest_status_message"] = user.game_level < QuestMinLevel ? "quests open at level " + S(QuestMinLevel) : "",
                ["ad_available_cnt"] = AdLeft(user, "quest"),
                ["no_more_quest"] = user.game_level < QuestMinLevel ? "1" : "0",
                ["quest_cancel_able_cnt"] = user.quest_cancel_left,
            };
            // a quest box waiting to be opened shows a full gauge (the client opens it at QuestSlots)
            JObject extra = new JObject { ["extraGoalNum"] = QuestSlots, ["extraGoalProcess"] = user.extra_box > 0 ? QuestSlots : user.quest_claims % QuestSlots };
            return new JObject
            {
                ["result"] = new JObject { ["quest_count"] = list.Count },
                ["questProcessInfo"] = list,
                ["questBasicInfo"] = basic,
                ["questExtraInfo"] = extra,
            };
        }

        private void AddQuestProgress(UserData user, JArray progress)
        {
            if (progress == null)
            {
                return;
            }
            foreach (JToken entry in progress)
            {
                string qid = Str(entry, "qid");
                QuestState quest = user.quests.Find(q => q.qid == qid);
                if (quest != null)
                {
                    int goal = Tables.Quests[quest.table_index].goal_num;
                    quest.process_value = Math.Min(goal, quest.process_value + Math.Max(0, Int(entry, "value")));
                }
            }
        }

        private JObject QuestClaim(Call c)
        {
            UserData user = c.user;
            string qid = Str(c.p, "qid");
            QuestState quest = user.quests.Find(q => q.qid == qid);
            if (quest == null)
            {
                return Fail("no_quest", "no quest " + qid);
            }
            Tables.QuestDef def = Tables.Quests[quest.table_index];
            if (quest.process_value < def.goal_num)
            {
                return Fail("not_done", "quest " + qid + " is at " + S(quest.process_value) + " of " + S(def.goal_num));
            }
            int count = def.reward_num * (Int(c.p, "ad_watch") == 1 ? 2 : 1);
            GiveReward(user, def.reward, count);
            user.quests.Remove(quest);
            user.quest_claims++;
            if (user.quest_claims % QuestSlots == 0)
            {
                user.extra_box++;
            }
            user.next_quest_time = Math.Max(user.next_quest_time, Now() + QuestWaitSeconds);
            return Ok(new JObject { ["qid"] = qid, ["reward"] = def.reward, ["reward_num"] = count, ["coin"] = user.coin });
        }

        private JObject QuestCancel(Call c)
        {
            UserData user = c.user;
            string qid = Str(c.p, "qid");
            QuestState quest = user.quests.Find(q => q.qid == qid);
            if (quest == null)
            {
                return Fail("no_quest", "no quest " + qid);
            }
            if (Tables.Quests[quest.table_index].cancelable == 0 || user.quest_cancel_left <= 0)
            {
                return Fail("not_cancelable", "quest " + qid + " cannot be cancelled now");
            }
            user.quests.Remove(quest);
            user.quest_cancel_left--;
            user.next_quest_time = Math.Max(user.next_quest_time, Now() + QuestWaitSeconds);
            return Ok(new JObject { ["qid"] = qid, ["quest_cancel_able_cnt"] = user.quest_cancel_left });
        }

        // quest_extra_claim: the quest box earned by claiming QuestSlots quests (ExtraQuestResult_Json).
        private JObject QuestExtraClaim(Call c)
        {
            UserData user = c.user;
            if (user.extra_box <= 0)
            {
                return Fail("no_box", "no quest box to open");
            }
            user.extra_box--;
            GiveReward(user, Tables.QuestBox[0], Tables.QuestBox[1]);
            GiveReward(user, Tables.QuestBox[2], Tables.QuestBox[3]);
            return Ok(new JObject
            {
                ["q_box_id"] = user.quest_claims / QuestSlots, ["q_box_probability"] = 100,
                ["q_box_reward_1"] = Tables.QuestBox[0], ["q_box_reward_1_num"] = Tables.QuestBox[1],
                ["q_box_reward_2"] = Tables.QuestBox[2], ["q_box_reward_2_num"] = Tables.QuestBox[3],
                ["q_box_reward_3"] = 0, ["q_box_reward_4_num"] = 0,
            });
        }

        // quest_test (cheat menu): completes the first quest.
        private JObject QuestTest(Call c)
        {
            EnsureQuests(c.user);
            if (c.user.quests.Count == 0)
            {
                return Fail("no_quest", "no quest to complete");
            }
            QuestState quest = c.user.quests[0];
            quest.process_value = Tables.Quests[quest.table_index].goal_num;
            return Ok(new JObject { ["qid"] = quest.qid, ["process_value"] = quest.process_value });
        }

        // ---------------- treasure map ----------------

        private int TreasureId(UserData user)
        {
            return user.game_level >= TreasureStartLevel ? Week() + 1 : 0;
        }

        // get_tbox_info: TreasureCheckInfo at the top of the answer and no "result" (the client parses it that way).
        private JObject TreasureInfo(UserData user)
        {
            int id = TreasureId(user);
            if (id != 0 && user.tbox_id != id)
            {
                user.tbox_id = id;
                user.game_level_tbox = 1;
                user.tbox_levels.Clear();
            }
            JArray rewards = new JArray(
                new JObject { ["gid"] = 5, ["reward_1"] = Tables.RewardCoin, ["reward_1_num"] = 20 },
                new JObject { ["gid"] = TreasureLevelCount, ["reward_1"] = Tables.RewardCoin, ["reward_1_num"] = 50, ["reward_2"] = 2, ["reward_2_num"] = 1 });
            return new JObject
            {
                ["tboxGameRankList"] = id != 0 ? levels.TreasureLevels(TreasureLevelCount) : new JArray(),
                ["subTboxGameList"] = new JArray(),
                ["tboxRemainTime"] = id != 0 ? (int)(WeekEnd() - Now()) : 0,
                ["tboxRewardList"] = id != 0 ? rewards : new JArray(),
                ["tboxID"] = id,
            };
        }

        private JObject GameStartTreasure(Call c)
        {
            UserData user = c.user;
            JObject info = TreasureInfo(user);
            int id = (int)info["tboxID"];
            int gid = Int(c.p, "gid");
            if (id == 0 || Int(c.p, "tboxID", id) != id)
            {
                return Fail("no_treasure", "no treasure map is open");
            }
            JArray treasureLevels = (JArray)info["tboxGameRankList"];
            if (gid < 1 || gid > user.game_level_tbox || gid > treasureLevels.Count)
            {
                return Fail("level_locked", "treasure level " + S(gid) + " is not open");
            }
            Record(user.tbox_levels, gid).play_count++;
            return new JObject { ["result"] = new JObject { ["gid"] = gid, ["tboxID"] = id }, ["gameInfo"] = treasureLevels[gid - 1] };
        }

        private JObject GameEndTreasure(Call c)
        {
            UserData user = c.user;
            JObject info = TreasureInfo(user);
            int id = (int)info["tboxID"];
            int gid = Int(c.p, "gid");
            string outcome = Str(c.p, "result");
            if (id == 0)
            {
                return Fail("no_treasure", "no treasure map is open");
            }
            if (outcome != "success" && outcome != "fail")
            {
                return Fail("bad_params", "result must be success or fail");
            }
            if (gid < 1 || gid > user.game_level_tbox)
            {
                return Fail("level_locked", "treasure level " + S(gid) + " is not open");
            }
            LevelRecord record = Record(user.tbox_levels, gid);
            JArray rewardInfo = new JArray();
            if (outcome == "success")
            {
                record.clear_count++;
                record.best_score = Math.Max(record.best_score, Int(c.p, "score"));
                if (gid == user.game_level_tbox)
                {
                    user.game_level_tbox = gid + 1;
                    JObject reward = Tables.Find((JArray)info["tboxRewardList"], "gid", gid);
                    for (int n = 1; reward != null && n <= 5; n++)
                    {
                        int type = Int(reward, "reward_" + S(n));
                        int count = Int(reward, "reward_" + S(n) + "_num");
                        if (type != 0)
                        {
                            GiveReward(user, type, count);
                            rewardInfo.Add(new JObject { ["reward_type"] = type, ["reward_value"] = S(count) });
                        }
                    }
                }
            }
            else
            {
                // a lost treasure level costs its life (the client took it at the start) and the map starts over
                record.fail_count++;
                user.game_level_tbox = 1;
                if (user.unlimited_life_until <= Now() && user.life > 0)
                {
                    if (user.life >= LifeMax)
                    {
                        user.life_time = Now();
                    }
                    user.life--;
                }
            }
            int newest = ForceUpdate ? LatestVersion + 1 : LatestVersion;
            return new JObject
            {
                ["result"] = new JObject { ["gid"] = gid, ["game_level_tbox"] = user.game_level_tbox, ["coin"] = user.coin, ["rewardInfo"] = rewardInfo },
                ["check_update"] = Int(c.p, "version", newest) < newest ? "1" : "0",
            };
        }

        // ---------------- rankings ----------------

        // get_game_rank: the best on the level of the user and the user's Facebook friends, best first (GameRank_Json).
        private JObject GameRank(Call c)
        {
            int gid = Int(c.p, "gid");
            var entries = data.users.Values
                .Where(u => (u == c.user || IsFacebookFriend(c.user, u)) && u.levels.ContainsKey(gid) && u.levels[gid].clear_count > 0)
                .OrderByDescending(u => u.levels[gid].best_score)
                .ThenBy(u => u.ca_uid, StringComparer.Ordinal)
                .ToList();
            JArray list = new JArray();
            for (int i = 0; i < entries.Count; i++)
            {
                LevelRecord record = entries[i].levels[gid];
                list.Add(new JObject
                {
                    ["rank"] = i + 1, ["ca_uid"] = entries[i].ca_uid, ["fb_uid"] = entries[i].fb_uid,
                    ["best_score"] = S(record.best_score), ["star_point"] = record.stars,
                });
            }
            return Ok(list);
        }

        // get_world_rank: rank_top_100 {"ca_uid|fb_uid|name": "value"} best first, rank_my, rank_champ_point.
        private JObject WorldRank(Call c)
        {
            string key = Str(c.p, "rank_key") ?? "";
            Func<UserData, int> value;
            if (key.EndsWith("gold_trophy", StringComparison.Ordinal))
            {
                value = u => u.levels.Values.Count(r => r.stars == 3);
            }
            else if (key.EndsWith("crystal_trophy", StringComparison.Ordinal))
            {
                value = u => u.levels.Values.Count(r => r.stars == 4);
            }
            else if (key.EndsWith("game_level", StringComparison.Ordinal))
            {
                value = u => u.game_level;
            }
            else
            {
                return Fail("bad_params", "unknown rank_key " + key);
            }
            List<UserData> ranked = data.users.Values.OrderByDescending(value).ThenBy(u => u.ca_uid, StringComparer.Ordinal).ToList();
            JObject top = new JObject();
            JObject champ = new JObject();
            for (int i = 0; i < ranked.Count && i < 100; i++)
            {
                UserData u = ranked[i];
                string name = u.ca_uid + "|" + (u.fb_uid ?? "") + "|" + (u.fname ?? u.name ?? "");
                top[name] = S(value(u));
                champ[u.ca_uid] = S(u.levels.Values.Sum(r => r.stars));
            }
            int my = ranked.IndexOf(c.user) + 1;
            return new JObject { ["result"] = top.DeepClone(), ["rank_top_100"] = top, ["rank_my"] = my, ["rank_champ_point"] = champ };
        }
    }
}
