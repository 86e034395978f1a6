/*
 * Builds and sends the server commands that start a treasure-box (tbox) level and report the end
 * of normal and tbox levels, then parses the replies back into shared state. Each sender first
 * updates share counters and analytics and builds a JSON request with "cmd", "id" and "params". If
 * there is no internet, or the stored CAUID is "none" or "off", it queues the params with
 * OfflineDataManager; otherwise it posts the message through ServerProxy. The reply handlers read
 * a JSON list and update GameGlobalData, tBoxlevelInfoList, quest progress or treasure rewards.
 * The tbox start callback waits in tBoxgameStartCallback between send and reply; the offline path
 * and both server handlers run it and then clear it. The remaining helpers copy server key/value
 * pairs into UserInfo, item lists and CAUID state.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using static OfflineDataManager;

public partial class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Starts a tbox level on the server. gid is sent as the level id, and each iID entry becomes a
    /// special_ball_N field numbered from 1. _gameStartCallback is stored in tBoxgameStartCallback
    /// so the offline path or the later server reply can run it once the level data is in place.
    /// </summary>
    public void SendGameStarttBox(int gid, List<int> iID, Action _gameStartCallback = null)
    {
        // Reset before the request; both server handlers reset it again when the reply or the
        // error arrives.
        GameGlobalData.gameLevelMoveHandle = 0;
        // Kept in a field because the ServerProxy lambdas read it later; a second call before the
        // reply replaces the pending callback.
        tBoxgameStartCallback = _gameStartCallback;

        JSONObject startData = new JSONObject();
        startData.AddField("cmd", "game_start_tbox");
        startData.AddField("id", 0);

        JSONObject param = new JSONObject();

        
        // Device, version and CAUID fields are added only for a real CAUID; "none" and "off" are
        // the same two values that send the request down the offline path below.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        param.AddField("gid", gid);

        // tboxID is a field of this class, not an argument, so it must already be set when this
        // runs.
        param.AddField("tboxID", tboxID);


        if (iID == null) // iID 에 파라메터가 없으면 0으로 채워준다
        {
            iID = new List<int>();
            // The loop runs from Count 0 up to 3, so a null argument always produces
            // special_ball_1 through special_ball_4, each 0.
            for (int i = iID.Count; i < 4; i++)
            {
                iID.Add(0);
            }
        }

        // A non-null list is sent as given and is not padded: a list of two ids yields only
        // special_ball_1 and special_ball_2.
        for (int i = 0; i < iID.Count; i++)
        {
            param.AddField("special_ball_" + (i + 1), iID[i]);
        }

        startData.AddField("params", param);

        //-------------------------intenet false case-------------------------------
        if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<LocalDataManager>.Instance.GetCAUID() == "none" || Singleton<LocalDataManager>.Instance.GetCAUID() == "off")
        {
            // Offline, only the params object is queued, not the cmd wrapper; the enum value tells
            // OfflineDataManager which command it belongs to.
            Singleton<OfflineDataManager>.Instance.AddOfflineData(EnumOfflineDataType.game_start_tbox, param);

            // The callback runs at once with no server data, so tBoxlevelInfoList keeps whatever
            // it already held for this level.
            if (tBoxgameStartCallback != null)
            {
                tBoxgameStartCallback();
            }
            tBoxgameStartCallback = null;

            return;
        }
        //-------------------------End of intenet false case-------------------------------===========> 

        CallfortBoxGameStartByBestHTTP(startData.ToString());
    }

    /// <summary>
    /// Posts the start message with retry count 0 and the game-start timeouts from GameConstant.
    /// The success lambda copies the returned gameInfo into the local level table; the error lambda
    /// hides the loading animation. Both end by running and clearing the pending start callback.
    /// </summary>
    private void CallfortBoxGameStartByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(
            serverURL, 
            message,
            0,
            GameConstant.NETWORK_GAME_START_CONNECTION_TIMEOUT,
            GameConstant.NETWORK_GAME_START_TIMEOUT,
            (response, cmd, retry) =>
            {
                // Set before any parsing, so it is true even when the body is null or does not
                // parse.
                downloadGameInitCompleted = true;
                if (response.DataAsText != null)
                {
                // A null result or a result with no list is logged through SendJsonError or
                // SendJsonListError, and the data copy below is skipped.
                JSONObject root = new JSONObject(response.DataAsText, -2, false, false);

                if (root == null)
                {
                    SendJsonError(cmd, retry);
                }
                else if (root.list == null)
                {
                    SendJsonListError(cmd, retry);
                }

                if (root != null)
                {
                    if (root.list != null)
                    {
                        for (int inner = 0; inner < root.list.Count; inner++)
                        {
                            // Only list entries that contain a gameInfo key are deserialized; all
                            // other entries in the reply are ignored.
                            if (root.list[inner].keys.Contains("gameInfo"))
                            {
                                _gameTboxInfo = JsonUtility.FromJson<GameStartTbox_Json>(root.list[inner].ToString());

                                if (_gameTboxInfo.success)
                                {
                                    // NowPlayTreasureLevel is 1-based, so level 3 writes
                                    // tBoxlevelInfoList[2]; a value of 0 skips the copy.
                                    if (GameGlobalData.NowPlayTreasureLevel > 0)
                                    {
                                        // The copy happens only while a start callback is pending;
                                        // with no callback the returned level data is dropped.
                                        if (tBoxgameStartCallback != null)
                                        {
                                            // Ten fields of the stored level are overwritten one
                                            // by one; any other fields keep their earlier values.
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].block_data = _gameTboxInfo.gameInfo.block_data;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].block_data_add = _gameTboxInfo.gameInfo.block_data_add;

                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].moves = _gameTboxInfo.gameInfo.moves;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].game_mode = _gameTboxInfo.gameInfo.game_mode;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].tile_data = _gameTboxInfo.gameInfo.tile_data;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].drop_rate = _gameTboxInfo.gameInfo.drop_rate;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].collect_data = _gameTboxInfo.gameInfo.collect_data;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].star_point = _gameTboxInfo.gameInfo.star_point;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].is_drop = _gameTboxInfo.gameInfo.is_drop;
                                            tBoxlevelInfoList[GameGlobalData.NowPlayTreasureLevel - 1].fence_data = _gameTboxInfo.gameInfo.fence_data;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                }
                // Reached for every response, parsed or not, so the caller's callback runs as soon
                // as the server answers.
                GameGlobalData.gameLevelMoveHandle = 0;
                if (tBoxgameStartCallback != null)
                {
                    tBoxgameStartCallback();
                }
                tBoxgameStartCallback = null;
            },
            errorCode =>
            {
                // On a transport error the callback still runs, so the caller goes on with the
                // level data it already had.
                GameGlobalData.gameLevelMoveHandle = 0;
                Debug.Log("error");
                ShowLoadingAnimation(false, false);

                if (tBoxgameStartCallback != null)
                {
                    tBoxgameStartCallback();
                }
                tBoxgameStartCallback = null;
            },
            "8888_GAME_START");
    }

    /// <summary>
    /// Reports the end of a normal level. It updates share counters and analytics first, then
    /// builds a game_end command and a quest_process command. Offline, only the game_end params are
    /// queued; online, both commands are sent together in one JSON array. isQuestTest 0 reports
    /// real quest progress, while 1 to 3 force quest index 0 to 2 to its goal value.
    /// </summary>
    public void GameResult(bool isSuccess, int score, int level, int moves, int addMove, int item1, int item2, int item3, int item4, int item5, int resultReason, int isQuestTest = 0)
    {
        if (isSuccess) 
        {
            // A level other than userInfo.game_level leaves the normal success and fail counters
            // untouched.
            if(level == userInfo.game_level)
            {
                Singleton<MetaContentsManager>.Instance.hwShareManager.IncreaseNormalSuccessCount();
                // After a success the normal-fail counter is reset unless NormalFail.IsGreater()
                // returns true.
                if (!Singleton<MetaContentsManager>.Instance.hwShareManager.NormalFail.IsGreater())
                {
                    Singleton<MetaContentsManager>.Instance.hwShareManager.NormalFail.Reset();
                }
            }
            // SetNoMoreMoveClear receives true exactly when moves is 0.
            Singleton<MetaContentsManager>.Instance.hwShareManager.SetNoMoreMoveClear(moves == 0);
            Singleton<FacebookManager>.Instance.SendAppEventLevelClear(GameGlobalData.collectList, moves, score, Singleton<ScoreManager>.Instance.TrophyIndex);
            Singleton<FacebookManager>.Instance.SendAppEventLevelClearedUsingMove();
            // false selects the normal-level history; GameResulttBox passes true for treasure
            // levels.
            Singleton<LocalDataManager>.Instance.ClearBuyingMove5History(GameGlobalData.NowPlayLevel, false);

            //Send First App Event - Level Cleared (90)
            if (Singleton<FacebookManager>.Instance.isFirstAppEvent)
            {
                InitialLaunchFunnelManager.SetParameter(GameGlobalData.NowPlayLevel.ToString());
                InitialLaunchFunnelManager.SendAppEvent("90. Level Cleared");
            }
        }
        else
        {
            if (level == userInfo.game_level)
            {
                // On a failure the success counter is reset before the fail count is raised, the
                // mirror of the success branch.
                Singleton<MetaContentsManager>.Instance.hwShareManager.NormalSuccess.Reset();
                Singleton<MetaContentsManager>.Instance.hwShareManager.IncreaseNormalFailCount();
            }
            Singleton<FacebookManager>.Instance.SendAppEventLevelFail(GameGlobalData.collectList, moves, score, resultReason);

            //Send First App Event - No More Lives(81), Level Failed(91)
            if (Singleton<FacebookManager>.Instance.isFirstAppEvent)
            {
                // When lives are 0 or below, "81" is sent as well as "91", each preceded by its
                // own SetParameter call.
                if (Singleton<LifeManager>.Instance.life <= 0)
                {
                    InitialLaunchFunnelManager.SetParameter(GameGlobalData.NowPlayLevel.ToString());
                    InitialLaunchFunnelManager.SendAppEvent("81. No More Lives");
                }

                InitialLaunchFunnelManager.SetParameter(GameGlobalData.NowPlayLevel.ToString());
                InitialLaunchFunnelManager.SendAppEvent("91. Level Failed");
            }
        }

        // Update oneClear info
        if( GameGlobalData.oneClearInfo.IsAvailable )
        {
            // oneClearInfo is updated locally before any server reply; the reply handler later
            // calls UpdateOnGameEnd with the server's oneClearResult.
            GameGlobalData.oneClearInfo.UpdateOnGameResult(isSuccess, level);
        }

        JSONObject resultData = new JSONObject();
        resultData.AddField("cmd", "game_end");
        resultData.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        param.AddField("score", score);
        param.AddField("gid", level);

        if (isSuccess)
        {
            param.AddField("result", "success");

            // The session counters are raised before the offline check, so they count results
            // whether or not the request reaches the server.
            GameGlobalData.sessionCleartCount++;
        }
        else
        {
            param.AddField("result", "fail");

            GameGlobalData.sessionFailCount++;
        }

        param.AddField("moves", moves);
        param.AddField("addmove", addMove);

        param.AddField("ingameitem1", item1);
        param.AddField("ingameitem2", item2);
        param.AddField("ingameitem3", item3);
        param.AddField("ingameitem4", item4);
        param.AddField("ingameitem5", item5);

        param.AddField("resultreason", resultReason);

		// Mode 0 is the normal path: CheckQuest runs before the counts are read, and only on
		// success.
		if (isQuestTest == 0)
        {
			JSONObject jo = new JSONObject();

			// When questInfoList is null, the quest field is still added, as an empty JSONObject.
			if (Singleton<NetworkManager>.Instance.questInfoList != null)
			{
				if (isSuccess)
				{
					Singleton<GameManager>.Instance.CheckQuest();
				}

				// Only indexes 0, 1 and 2 are given a value field, from quest_cnt_1, _2 and _3;
				// any later entry carries only its qid.
				for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
				{
					JSONObject json = new JSONObject();
					json.AddField("qid", Singleton<NetworkManager>.Instance.questInfoList[i].qid);

					if (i == 0)
					{
						// Local process_value is advanced only on success, while the count is sent
						// either way. For example, quest_cnt_1 = 2 on a fail sends value 2 and
						// leaves process_value unchanged.
						if (isSuccess)
						{
							Singleton<NetworkManager>.Instance.questInfoList[i].process_value += Singleton<GameManager>.Instance.quest_cnt_1;
						}
						json.AddField("value", Singleton<GameManager>.Instance.quest_cnt_1);
					}
					else if (i == 1)
					{
						if (isSuccess)
						{
							Singleton<NetworkManager>.Instance.questInfoList[i].process_value += Singleton<GameManager>.Instance.quest_cnt_2;
						}
						json.AddField("value", Singleton<GameManager>.Instance.quest_cnt_2);
					}
					else if (i == 2)
					{
						if (isSuccess)
						{
							Singleton<NetworkManager>.Instance.questInfoList[i].process_value += Singleton<GameManager>.Instance.quest_cnt_3;
						}
						json.AddField("value", Singleton<GameManager>.Instance.quest_cnt_3);
					}

					jo.Add(json);
				}
			}

			param.AddField("quest", jo);
		}
		else if (isQuestTest == 1)
        {
			JSONObject jo = new JSONObject();
			JSONObject first = new JSONObject();

			// Test modes 1 to 3 set the chosen quest's local progress to its goal and send only
			// that quest, with value q_goal_num. They index questInfoList directly, so the list
			// must exist and hold that entry.
			Singleton<NetworkManager>.Instance.questInfoList[0].process_value = Singleton<NetworkManager>.Instance.questInfoList[0].q_goal_num;

			first.AddField("qid", Singleton<NetworkManager>.Instance.questInfoList[0].qid);
			first.AddField("value", Singleton<NetworkManager>.Instance.questInfoList[0].q_goal_num);
			jo.Add(first);
			param.AddField("quest", jo);
        }
		else if (isQuestTest == 2)
        {
			JSONObject jo = new JSONObject();
			JSONObject first = new JSONObject();

			Singleton<NetworkManager>.Instance.questInfoList[1].process_value = Singleton<NetworkManager>.Instance.questInfoList[1].q_goal_num;

			first.AddField("qid", Singleton<NetworkManager>.Instance.questInfoList[1].qid);
			first.AddField("value", Singleton<NetworkManager>.Instance.questInfoList[1].q_goal_num);
			jo.Add(first);
			param.AddField("quest", jo);
		}
		else if (isQuestTest == 3)
        {
			JSONObject jo = new JSONObject();
			JSONObject first = new JSONObject();

			Singleton<NetworkManager>.Instance.questInfoList[2].process_value = Singleton<NetworkManager>.Instance.questInfoList[2].q_goal_num;

			first.AddField("qid", Singleton<NetworkManager>.Instance.questInfoList[2].qid);
			first.AddField("value", Singleton<NetworkManager>.Instance.questInfoList[2].q_goal_num);
			jo.Add(first);
			param.AddField("quest", jo);
        }

        // crystal is 1 when GameGlobalData.isChallenge is set, otherwise 0.
        param.AddField("crystal", GameGlobalData.isChallenge ? 1 : 0);

        resultData.AddField("params", param);

        JSONObject quest = new JSONObject();
        quest.AddField("cmd", "quest_process");
        // id 1 matches the position this command takes in RootJson, which the reply handler relies
        // on to pair each answer.
        quest.AddField("id", 1);

        JSONObject questParam = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref questParam);
        }
        quest.AddField("params", questParam);

        //-------------------------intenet false case-------------------------------
        if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<LocalDataManager>.Instance.GetCAUID() == "none" || Singleton<LocalDataManager>.Instance.GetCAUID() == "off")
        {
            // Offline, the quest_process command is dropped and no reply handling runs, so
            // oneClear and the update flag are not refreshed.
            Singleton<OfflineDataManager>.Instance.AddOfflineData(EnumOfflineDataType.game_end, param);
            return;
        }
        //-------------------------End of intenet false case-------------------------------===========>

        JSONObject RootJson = new JSONObject();
        // Order matters. game_end must sit at index 0 and quest_process at index 1, because the
        // reply handler only accepts an entry whose id equals its position.
        RootJson.Add(resultData);
        RootJson.Add(quest);



        CallforGameResultByBestHTTP(RootJson.ToString());
    }

    /// <summary>
    /// Posts the combined array using this instance's retry and timeout settings. The success
    /// lambda treats entry 0 as the game_end reply (update flag and oneClear result) and passes
    /// entry 1 to DataParseForUnity_GameResultForQuest. The error lambda only logs and hides the
    /// loading animation.
    /// </summary>
    private void CallforGameResultByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(
            serverURL, 
            message,
            Singleton<NetworkManager>.Instance.retry,
            Singleton<NetworkManager>.Instance.connectionTimeout,
            Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                JSONObject root = new JSONObject(response.DataAsText, -2, false, false);

                Debug.Log("Game End : " + response.DataAsText);

                if (root == null)
                {
                    SendJsonError(cmd, retry);
                }
                else if (root.list == null)
                {
                    SendJsonListError(cmd, retry);
                }

                if (root != null && root.list != null)
                {
                    for (int i = 0; i < root.list.Count; i++)
                    {
                        // An entry is used only when it has a result key and its id equals its
                        // index; entries that come back in another order are skipped.
                        if (root.list[i].keys.Contains("result"))
                        {
                            if (root.list[i]["id"].i == i)
                            {
                                if (i == 0)
                                {
                                    if (root.list[i].keys.Contains("check_update"))
                                    {
                                        // check_update is compared with the string "1"; any other
                                        // value clears updateExist, while a missing key leaves the
                                        // previous value.
                                        if (root.list[i]["check_update"].str == "1")
                                        {
                                            GameGlobalData.updateExist = true;
                                        }
                                        else
                                        {
                                            GameGlobalData.updateExist = false;
                                        }
                                    }

                                    if (root.list[i].keys.Contains("oneClearResult"))
                                    {
                                        // The oneClearResult sub-object is deserialized with
                                        // JsonUtility and passed by ref to UpdateOnGameEnd.
                                        JsonOneClearResult oneClearResult = JsonUtility.FromJson<JsonOneClearResult>(root.list[i]["oneClearResult"].ToString());
                                        GameGlobalData.oneClearInfo.UpdateOnGameEnd(ref oneClearResult);
                                    }
                                }
                                else if (i == 1)
                                {
                                    DataParseForUnity_GameResultForQuest(root.list[i].ToString());
                                }
                            }
                        }
                    }
                }
            },
            errorCode =>
            {
                Debug.Log("error");
                ShowLoadingAnimation(false, false);
            },
            string.Empty);
    }

    /// <summary>
    /// Reports the end of a treasure-box level as a single game_end_tbox command that carries
    /// tboxID. Unlike GameResult, it does no level check on the share counters and sends no quest
    /// data; isQuit only reaches the treasure-fail analytics event. isSuceesTreasureResult is set
    /// from the outcome here and cleared again when the request is queued offline or when the reply
    /// or error arrives.
    /// </summary>
    public void GameResulttBox(bool isSuccess, int score, int level, int moves, int addMove, int item1, int item2, int item3, int item4, int item5, int resultReason, bool isQuit = false)
    {
        JSONObject resultData = new JSONObject();

        resultData.AddField("cmd", "game_end_tbox");
        resultData.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        param.AddField("score", score);
        param.AddField("gid", level);
        param.AddField("tboxID", tboxID);

        if (isSuccess)
        {
            Singleton<MetaContentsManager>.Instance.hwShareManager.IncreaseTreasureSuccessCount();
            if (!Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureFail.IsGreater())
            {
                Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureFail.Reset();
            }
            Singleton<MetaContentsManager>.Instance.hwShareManager.SetNoMoreMoveClear(moves == 0);
            Singleton<FacebookManager>.Instance.SendAppEventLevelClear(GameGlobalData.collectList, moves, score, Singleton<ScoreManager>.Instance.TrophyIndex);
            Singleton<FacebookManager>.Instance.SendAppEventTreasureLevelClear(GameGlobalData.NowPlayTreasureLevel, moves);
            Singleton<FacebookManager>.Instance.SendAppEventLevelClearedUsingMove();
            Singleton<LocalDataManager>.Instance.ClearBuyingMove5History(GameGlobalData.NowPlayTreasureLevel, true);

            // For levels 5 and 10 the loading animation is shown; the reply handler checks
            // NowPlayTreasureLevel for the same two values before parsing a treasure result.
            if (level == 5 || level == 10)
            {
                ShowLoadingAnimation(true, true);
            }

            param.AddField("result", "success");

            isSuceesTreasureResult = true;

            GameGlobalData.sessionCleartCount++;
        }
        else
        {
            Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureSuccess.Reset();
            Singleton<MetaContentsManager>.Instance.hwShareManager.IncreaseTreasureFailCount();
            // The fail count is stored under NowPlayTreasureLevel, not under the level argument.
            Singleton<LocalDataManager>.Instance.SetTreasureLevelFailCount(GameGlobalData.NowPlayTreasureLevel);
            Singleton<FacebookManager>.Instance.SendAppEventTreasureLevelFail(GameGlobalData.NowPlayTreasureLevel, moves, resultReason, isQuit);
            Singleton<FacebookManager>.Instance.SendAppEventLevelFail(GameGlobalData.collectList, moves, score, resultReason);
            param.AddField("result", "fail");

            isSuceesTreasureResult = false;

            GameGlobalData.sessionFailCount++;

            // A failure sets userInfo.game_level_tbox back to 1 locally, whatever happens to the
            // server request.
            userInfo.game_level_tbox = 1;


            
        }

        param.AddField("moves", moves);
        param.AddField("addmove", addMove);

        param.AddField("ingameitem1", item1);
        param.AddField("ingameitem2", item2);
        param.AddField("ingameitem3", item3);
        param.AddField("ingameitem4", item4);
        param.AddField("ingameitem5", item5);

        param.AddField("resultreason", resultReason);

        resultData.AddField("params", param);

        //-------------------------intenet false case-------------------------------
        if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<LocalDataManager>.Instance.GetCAUID() == "none" || Singleton<LocalDataManager>.Instance.GetCAUID() == "off")
        {
            // Offline, a level-5 result is not queued, while every other level's params are. The
            // animation shown above for levels 5 and 10 is hidden here because no reply will come.
            if (level != 5)
            {
                Singleton<OfflineDataManager>.Instance.AddOfflineData(EnumOfflineDataType.game_end_tbox, param);
            }
            ShowLoadingAnimation(false, false);
            isSuceesTreasureResult = false;
            return;
        }
        //-------------------------End of intenet false case-------------------------------===========>
        CallforGameResultTboxByBestHTTP(resultData.ToString());
    }

    /// <summary>
    /// Fills treasureResult.rewardInfo from the local reward table row whose gid equals level. It
    /// returns without change if tBoxRewardList is null or has no such row. Otherwise it makes sure
    /// treasureResult and its list exist, empties the list, and adds one entry per non-zero reward
    /// slot. Example: reward_1 = 2, reward_1_num = 50 and reward_2 = 0 give one entry with type 2
    /// and value "50".
    /// </summary>
    void SetLocalReward(int level)
    {
        TreasureRewardsInfo Temp = null;

        if( Singleton<NetworkManager>.Instance.tBoxRewardList == null )
        {
            return;
        }
        //Find - Reward  Srver version
        //    => gid : 레벨
        //    => reward_1 : 리워드타입ID (테이블로 보상 파악 필요, gems, lives, coins)
        //    => reward_1_num : 보상 수
        Temp = Singleton<NetworkManager>.Instance.tBoxRewardList.Find(Item => Item.gid == level);

        if( Temp != null )
        {
            if( Singleton<NetworkManager>.Instance.treasureResult == null )
            {
                // A fresh TreasureResult_Json is created when none exists; the following check
                // covers whatever state its constructor leaves rewardInfo in.
                Singleton<NetworkManager>.Instance.treasureResult = new TreasureResult_Json();
                if( Singleton<NetworkManager>.Instance.treasureResult.rewardInfo == null )
                {
                    Singleton<NetworkManager>.Instance.treasureResult.rewardInfo = new List<TreasureRewardInfo>();
                }
                else
                {
                    Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Clear();
                }
            }
            else if ( Singleton<NetworkManager>.Instance.treasureResult.rewardInfo == null )
            {
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo = new List<TreasureRewardInfo>();
            }
            else
            {
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Clear();
            }

            // Each slot is checked on its own, so a zero in slot 2 does not stop slot 3 from being
            // added; the count is stored in its string form.
            if(Temp.reward_1 !=0 )
            {
                TreasureRewardInfo RewardInfo = new TreasureRewardInfo();
                RewardInfo.reward_type = Temp.reward_1;
                RewardInfo.reward_value = Temp.reward_1_num.ToString();
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Add(RewardInfo);
            }
            if(Temp.reward_2 !=0 )
            {
                TreasureRewardInfo RewardInfo = new TreasureRewardInfo();
                RewardInfo.reward_type = Temp.reward_2;
                RewardInfo.reward_value = Temp.reward_2_num.ToString();
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Add(RewardInfo);
            }
            if(Temp.reward_3 !=0 )
            {
                TreasureRewardInfo RewardInfo = new TreasureRewardInfo();
                RewardInfo.reward_type = Temp.reward_3;
                RewardInfo.reward_value = Temp.reward_3_num.ToString();
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Add(RewardInfo);
            }
            if(Temp.reward_4 !=0 )
            {
                TreasureRewardInfo RewardInfo = new TreasureRewardInfo();
                RewardInfo.reward_type = Temp.reward_4;
                RewardInfo.reward_value = Temp.reward_4_num.ToString();
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Add(RewardInfo);
            }
            if(Temp.reward_5 !=0 )
            {
                TreasureRewardInfo RewardInfo = new TreasureRewardInfo();
                RewardInfo.reward_type = Temp.reward_5;
                RewardInfo.reward_value = Temp.reward_5_num.ToString();
                Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Add(RewardInfo);
            }
        }
    }

    /// <summary>
    /// Posts the game_end_tbox command and handles the reply. The loading animation is hidden
    /// first. Then, for the entry whose id is 0, updateExist is refreshed, the treasure result is
    /// parsed on treasure levels 5 and 10, isSuceesTreasureResult is cleared, and the reward popup
    /// may open.
    /// </summary>
    private void CallforGameResultTboxByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(
            serverURL, 
            message,
            Singleton<NetworkManager>.Instance.retry,
            Singleton<NetworkManager>.Instance.connectionTimeout,
            Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                JSONObject root = new JSONObject(response.DataAsText, -2, false, false);

                Debug.Log("Game End tbox : " + response.DataAsText);

                // Hidden before any parsing, so the animation shown for levels 5 and 10 goes away
                // even when the reply is bad.
                ShowLoadingAnimation(false, false);

                if (root == null)
                {
                    SendJsonError(cmd, retry);
                    isSuceesTreasureResult = false;
                }
                else if (root.list == null)
                {
                    SendJsonListError(cmd, retry);

                    isSuceesTreasureResult = false;
                }

                if (root != null && root.list != null)
                {
                    for (int i = 0; i < root.list.Count; i++)
                    {
                        if (root.list[i].keys.Contains("result"))
                        {
                            // Same rule as the game_end handler: only an entry whose id equals its
                            // index is used, and only index 0 is acted on.
                            if (root.list[i]["id"].i == i)
                            {
                                if (i == 0)
                                {
                                    if (root.list[i].keys.Contains("check_update"))
                                    {
                                        if (root.list[i]["check_update"].str == "1")
                                        {
                                            GameGlobalData.updateExist = true;
                                        }
                                        else
                                        {
                                            GameGlobalData.updateExist = false;
                                        }
                                    }

                                    // Checks the global NowPlayTreasureLevel rather than the level
                                    // passed to GameResulttBox; the result sub-object is passed on
                                    // as text.
                                    if (GameGlobalData.NowPlayTreasureLevel == 5 || GameGlobalData.NowPlayTreasureLevel == 10)
                                    {
                                        DataParseForUnity_treasureResult(root.list[i]["result"].ToString());
                                    }
                                    
                                    // Cleared only after a valid id 0 entry is handled. If root
                                    // and its list parse but hold no such entry, the value set in
                                    // GameResulttBox stays.
                                    isSuceesTreasureResult = false;

                                    // The reward popup opens only while the in-game scene is
                                    // current and isOffTreasure is set; the flag is cleared first,
                                    // so the popup opens once per flag.
                                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE && Singleton<GameManager>.Instance.isOffTreasure)
                                    {
                                        Singleton<GameManager>.Instance.isOffTreasure = false;

                                        PopupSingleton<TreasureRewardPopup>.Instance.InitPopup();
                                        PopupSingleton<TreasureRewardPopup>.Instance.ShowGold();
                                    }
                                }

                                
                            }
                        }
                    }
                }
            },
            errorCode =>
            {
                Debug.Log("error");

                isSuceesTreasureResult = false;

                ShowLoadingAnimation(false, false);
            },
            string.Empty);
    }

    /// <summary>
    /// Loads the GamePlay scene by name; Unity needs that scene in the build settings for LoadScene
    /// to find it.
    /// </summary>
    private void StartCallback()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene ("GamePlay");
    }

    /// <summary>
    /// Handles a body that did not parse: it hides the loading animation and sends a network log
    /// tagged with the command and retry. Example: cmd "game_end" with retry 2 gives
    /// "[game_end]_40_JsonError_2".
    /// </summary>
    void SendJsonError(string cmd, int retry)
    {
        ShowLoadingAnimation(false, false);
        Debug.Log("[ServerProxy] JsonError_ : " + cmd);
        
        string errNum = String.Format("[{0}]_40_JsonError_{1}", cmd, retry);
        Singleton<NetworkManager>.Instance.SendNetworkLog(errNum, "0");
    }

    /// <summary>
    /// Same as SendJsonError, but for a parsed reply whose list is null; the tag uses 41, for
    /// example "[game_end]_41_JsonListError_0".
    /// </summary>
    void SendJsonListError(string cmd, int retry)
    {
        ShowLoadingAnimation(false, false);
        Debug.Log("[ServerProxy] JsonListError_ : " + cmd);
        
        string errNum = String.Format("[{0}]_41_JsonListError_{1}", cmd, retry);
        Singleton<NetworkManager>.Instance.SendNetworkLog(errNum, "0");
    }


    /// <summary>
    /// Only logs an error; its arguments are not used.
    /// </summary>
    private void CheckVersionIsValid(string result, string cmd, int retry)
    {
        Debug.LogError("여기로 진입 안됨. 호출되는 로직 제거됨. 들어오면 오류");
    }

    /// <summary>
    /// Walks a JSON tree depth first, recursing into every child of objects and arrays. For each
    /// key named ca_uid it stores the string in GameGlobalData, LocalDataManager and the AppsFlyer
    /// customer user id. A ca_uid at any depth is applied, and if several appear the last one
    /// visited wins; other node types end that branch.
    /// </summary>
    private void ParseIDs(JSONObject obj)
    {
        switch (obj.type)
        {
            case JSONObject.Type.OBJECT:
                for (int i = 0; i < obj.list.Count; i++)
                {
                    string key = (string)obj.keys[i];
                    JSONObject j = (JSONObject)obj.list[i];

                    if (key == "ca_uid")
                    {
                        GameGlobalData.SetCAUID(j.str);
                        Singleton<LocalDataManager>.Instance.SetCAUID(j.str);

                        AppsFlyer.setCustomerUserID(j.str);
                    } 

                    ParseIDs(j);
                }
                break;
            case JSONObject.Type.ARRAY:
                foreach (JSONObject j in obj.list)
                {
                    ParseIDs(j);
                }
                break;
        }
    }

    /// <summary>
    /// Makes sure the list has entries for iids 2, 3, 4, 5 and 15, appending any that are missing
    /// with item_cnt 0. The list is changed in place, and existing entries, duplicates included,
    /// are left alone. Example: a list holding only iid 3 gains 2, 4, 5 and 15, in that order.
    /// </summary>
    private void CheckInGameItem(List<MyItem_Json> items)
    {
        bool flag2 = false;
        bool flag3 = false;
        bool flag4 = false;
        bool flag5 = false;
        bool flag_magic = false;
        for (int i=0; i<items.Count; i++)
        {
            if (items[i].iid == 2) flag2 = true;
            if (items[i].iid == 3) flag3 = true;
            if (items[i].iid == 4) flag4 = true;
            if (items[i].iid == 5) flag5 = true;
            if (items[i].iid == 15) flag_magic = true;
        }
		if (!flag2) { 
			MyItem_Json i2 = new MyItem_Json();
			i2.iid = 2;
			i2.item_cnt = 0;
			items.Add(i2);
		}	
		if (!flag3) { 
			MyItem_Json i3 = new MyItem_Json();
			i3.iid = 3;
			i3.item_cnt = 0;
			items.Add(i3);
		}	
		if (!flag4) { 
			MyItem_Json i4 = new MyItem_Json();
			i4.iid = 4;
			i4.item_cnt = 0;
			items.Add(i4);
		}	
		if (!flag5) { 
			MyItem_Json i5 = new MyItem_Json();
			i5.iid = 5;
			i5.item_cnt = 0;
			items.Add(i5);
		}	
		if (!flag_magic) { 
			MyItem_Json ip = new MyItem_Json();
			ip.iid = 15;
			ip.item_cnt = 0;	
			items.Add(ip);
		}	
    }

    /// <summary>
    /// Reads iid and item_cnt from an object whose values are strings. Other keys are ignored, a
    /// missing key leaves the default, and int.Parse throws on non-numeric text.
    /// </summary>
    private MyItem_Json ParseMyItem(JSONObject itemListJson)
    {
        MyItem_Json item = new MyItem_Json();
        for (int i = 0; i < itemListJson.list.Count; i++)
        {
            string key = (string)itemListJson.keys[i];
            JSONObject j = (JSONObject)itemListJson.list[i];

            if (key.Equals("iid"))
            {
                item.iid = int.Parse(j.str);
            }
            else if (key.Equals("item_cnt"))
            {
                item.item_cnt = int.Parse(j.str);
            }
        }
        return item;
    }




    /// <summary>
    /// Copies recognized keys from a server object onto the existing userInfo; fields for absent
    /// keys keep their values. Numeric fields arrive as strings and go through Int32.Parse, which
    /// throws on bad text. Nothing happens when obj, its list or userInfo is null.
    /// </summary>
    private void SetUserInfo(JSONObject obj)
    {
        if(obj == null || obj.list == null)
            return;
    
        if(userInfo == null)
            return;

        for (int i = 0; i < obj.list.Count; i++)
        {
            string key = (string)obj.keys[i];
            JSONObject j = (JSONObject)obj.list[i];
            if (key.Equals("ca_uid"))
                userInfo.ca_uid = j.str;
            if (key.Equals("fb_uid"))
                userInfo.fb_uid = j.str;
            if (key.Equals("game_level"))
                userInfo.game_level = Int32.Parse(j.str);
            if (key.Equals("star_point"))
                userInfo.star_point = Int32.Parse(j.str);
            if (key.Equals("gold_star_point"))
                userInfo.gold_star_point = Int32.Parse(j.str);
            if (key.Equals("crystal_star_point"))
                userInfo.crystal_star_point = Int32.Parse(j.str);
            if (key.Equals("coin"))
                userInfo.coin = Int32.Parse(j.str);
            if (key.Equals("fname"))
                userInfo.fname = j.str;
            if (key.Equals("name"))
                userInfo.name = j.str;
            if (key.Equals("league_honor_point"))
            {
                // The matching league member is found by userInfo.ca_uid as it stands at this
                // point, so the lookup depends on ca_uid appearing earlier in the object or being
                // set already.
                userInfo.league_honor_point = Int32.Parse(j.str);
                if( leagueMemberList != null )
                {
                    UserInfo m = leagueMemberList.Find(Item => Item.ca_uid == userInfo.ca_uid);

                    if (  m != null )
                    {
                        m.honor_point = userInfo.league_honor_point;
                    }
                }
            }
            if (key.Equals("fb_imgsrc"))
                userInfo.fb_imgsrc = j.str;

            if (key.Equals("pay_count"))
                userInfo.pay_count = Int32.Parse(j.str);

            if (key.Equals("reg_since_ago"))
                userInfo.reg_since_ago = Int32.Parse(j.str);

            if (key.Equals("pay_price"))
                userInfo.pay_price = Int32.Parse(j.str);

            if (key.Equals("vip_grade"))
                userInfo.vip_grade = j.str;
        }
    }

    /// <summary>
    /// Builds a new UserInfo from a server object, or returns null when obj or its list is null. A
    /// ca_uid of "none" is skipped, leaving that field unset. With isMy true, the same pass also
    /// overwrites this NetworkManager's pay, day-count, install-date and game-count fields.
    /// </summary>
    private UserInfo ParseUserInfo(JSONObject obj, bool isMy = false)
    {
        if (obj == null || obj.list == null)
            return null;

        UserInfo user = new UserInfo();
        for (int i = 0; i < obj.list.Count; i++)
        {
            string key = (string)obj.keys[i];
            JSONObject j = (JSONObject)obj.list[i];

            if (key.Equals("ca_uid"))
            {
                if(j.str != "none")
                    user.ca_uid = j.str;
            }
            else if (key.Equals("fb_uid"))
                user.fb_uid = j.str;
            else if (key.Equals("game_level"))
                user.gameLevel = Int32.Parse(j.str);
            else if (key.Equals("star_point"))
                user.starPoint = Int32.Parse(j.str);
            else if (key.Equals("gold_star_point"))
                user.goldPoint = Int32.Parse(j.str);
            else if (key.Equals("coin"))
                user.coin = Int32.Parse(j.str);
            else if (key.Equals("fname"))
                user.fname = j.str;
            else if (key.Equals("name"))
                user.name = j.str;
            else if (key.Equals("fb_imgsrc"))
                user.fbImgsrc = j.str;
            else if (key.Equals("life_remain_time"))
                user.sendAbleTime = Int32.Parse(j.str);

            
            // added for User Clustering
            if(isMy)
            {
                if (key.Equals("pay_count"))
                    pay_count = Int32.Parse(j.str);
                else if (key.Equals("pay_price"))
                    pay_price = Int32.Parse(j.str);
                else if (key.Equals("is_new"))
                    is_new_player = j.str;
                else if (key.Equals("reg_since_ago"))
                    days_last_install = Int32.Parse(j.str);
                else if (key.Equals("last_pay_since_ago"))
                    days_purchase_after = Int32.Parse(j.str);
                else if (key.Equals("last_login_since_ago"))
                    days_last_login = Int32.Parse(j.str);
                else if (key.Equals("reg_date"))
                    date_install = j.str;

                else if (key.Equals("game_success_count"))
                    game_success_count = j.str;
                else if (key.Equals("game_fail_count"))
                    game_fail_count = j.str;
                else if (key.Equals("game_again_count"))
                    game_again_count = j.str;

                // Once More success & fail chance added
                else if (key.Equals("game_again_success_count"))
                    game_again_success_count = j.str;
                else if (key.Equals("game_again_fail_count"))
                    game_again_fail_count = j.str;

            }
        }
        return user;
    }

    /// <summary>
    /// Linear search of friendsList that returns the first entry with a matching fb_uid, or null
    /// when none matches.
    /// </summary>
    public UserInfo_Jons GetUserInfoByFBUid(string fb_uid)
    {
        for (int i = 0; i < friendsList.Count; i++)
        {
            if (friendsList[i].fb_uid == fb_uid)
                return friendsList[i];
        }

        return null;
    }

    /// <summary>
    /// Posts form fields to serverURL with BestHTTP, skipping and warning about any entry whose
    /// value is null; BestHTTP calls finishedDelegate when the request completes.
    /// </summary>
    private void RequestSend(Dictionary<string, string> data, OnRequestFinishedDelegate finishedDelegate)
    {
        HTTPRequest request = new HTTPRequest(new Uri(serverURL), HTTPMethods.Post, finishedDelegate);

        foreach (KeyValuePair<string, string> kvp in data)
        {
            if (kvp.Value == null)
            {
                Debug.LogWarning(kvp.Key + " value is null");
                continue;
            }
            request.AddField(kvp.Key, kvp.Value);
        }

        request.Send();
    }
}
