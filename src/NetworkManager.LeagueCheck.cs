/*
 * Checks the player's league status and pending league rewards against the game server, then
 * applies the answers to shared state and the lobby UI. Each request is a JSON object with cmd, id
 * and params fields. It is serialized and sent through a new ServerProxy to serverURL, and the
 * success callback reads only the first element of the parsed reply's list. LeagueAvailableCheck
 * sends league_check, and its reply handler updates leagueEndTime, userInfo.league_type, gapTime,
 * myMaxLeagueType, noLeague and showLeagueIcon. When that reply has no message key, it chains into
 * CheckLeagueReward, which sends league_check_reward and fills LeagueRewardPopup and
 * LeagueResultPopup. Lobby objects are touched only when IsLobbyScene() is true; otherwise the
 * handlers call FacebookManager.SendAppLeagueTimeFailed. GameGlobalData flags such as
 * isCompleteLeagueNetwork, isCheckQuestPopup, isLeagueNetworking and CheckingLeagueReward carry
 * progress between these callbacks and the rest of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using BestHTTP;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;


public partial class NetworkManager : Singleton<NetworkManager>
{
    // 리그 접속확인
    private void CallforLeagueCheckLoginByBestHTTP(string message)
    {
        // Sends an already built league status message and applies the reply. A new ServerProxy is
        // created for each call. Most steps match CallforLeagueAvailableCheckByBestHTTP; the
        // differences are in the branch with a message key and in calling CheckLeagueReward only
        // in the lobby.
        ServerProxy proxy = new ServerProxy();

        // The arguments are the URL, the message, this manager's retry count, connection timeout
        // and timeout, then a reply callback that receives the response, cmd and retry, an error
        // callback, and String.Empty as the final argument.
        proxy.SendMessage(serverURL, message, NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
            (response, cmd, retry) =>
            {
                // Every field below is read from list[0], the first element of this parsed reply.
                JSONObject jsonObj = new JSONObject(response.DataAsText);            

                if (jsonObj == null)
                {
                    // Reporting the error does not return. The combined guard below is what keeps
                    // a null value or a null list from being read.
                    SendJsonError(cmd, retry);
                }
                else if (jsonObj.list == null)
                {
                    // cmd and retry from the callback are passed on unchanged to the error
                    // reporter.
                    SendJsonListError(cmd, retry);
                }

                // An empty list is skipped silently. No field is read and no completion flag is
                // set by this handler in that case.
                if (jsonObj != null && jsonObj.list != null && jsonObj.list.Count > 0)
                {
                    if (jsonObj.list[0].keys.Contains("league_end_time"))
                    {
                        // league_end_time is parsed from the element's text form with no type
                        // check. int.Parse throws on text that is not an integer, and that ends
                        // this callback before any later step runs.
                        leagueEndTime = int.Parse(jsonObj.list[0]["league_end_time"].ToString());
                    }

                    // join_league_type is tried first, and join_league only when it is absent. If
                    // both keys exist, join_league is ignored; whichever is used becomes
                    // userInfo.league_type.
                    if (jsonObj.list[0].keys.Contains("join_league_type"))
                    {
                        // The value may arrive as a JSON number or as a string. A number is parsed
                        // from its text form, and any other type from its str field.
                        if (jsonObj.list[0]["join_league_type"].type == JSONObject.Type.NUMBER)
                        {
                            NetworkManager.Instance.userInfo.league_type = int.Parse(jsonObj.list[0]["join_league_type"].ToString());
                        }
                        else
                        {
                            string str = jsonObj.list[0]["join_league_type"].str;
                            NetworkManager.Instance.userInfo.league_type = int.Parse(str);
                        }

                        // The user picture is refreshed only when myPicture exists and the league
                        // type is positive. Outside the lobby, the failure report is sent instead.
                        if(IsLobbyScene())
                        {
                            if (Singleton<StageManager>.Instance.myPicture != null && NetworkManager.Instance.userInfo.league_type > 0)
                            {
                                Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                            }
                        }
                        else
                        {
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }

                    }
                    else if (jsonObj.list[0].keys.Contains("join_league"))
                    {
                        if (jsonObj.list[0]["join_league"].type == JSONObject.Type.NUMBER)
                        {
                            // Same number-or-string parsing as join_league_type, for the older key
                            // name.
                            NetworkManager.Instance.userInfo.league_type = int.Parse(jsonObj.list[0]["join_league"].ToString());
                        }
                        else
                        {
                            string str = jsonObj.list[0]["join_league"].str;
                            NetworkManager.Instance.userInfo.league_type = int.Parse(str);
                        }

                        if (IsLobbyScene())
                        {
                            // Same picture refresh as above, reached only when join_league_type
                            // was missing.
                            if (Singleton<StageManager>.Instance.myPicture != null && NetworkManager.Instance.userInfo.league_type > 0)
                            {
                                Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                            }
                        }
                        else
                        {
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }
                    }


                    // The beginner end level is touched only when one of the join keys was present
                    // and league_end_level is also in the reply.
                    if ((jsonObj.list[0].keys.Contains("join_league_type") || jsonObj.list[0].keys.Contains("join_league")))
                    {
                        if (jsonObj.list[0].keys.Contains("league_end_level"))
                        {
                            // A league_type of 0, just set above, stores a beginner end level. Any
                            // other value clears a stored one, writing 0 only when it is not
                            // already 0.
                            if (NetworkManager.Instance.userInfo.league_type == 0)
                            {
                                // levelNum stays 0 when league_end_level is neither a number nor a
                                // string. In that case the floor computed below becomes the stored
                                // value.
                                int levelNum = 0;

                                if (jsonObj.list[0]["league_end_level"].type == JSONObject.Type.NUMBER)
                                {
                                    levelNum = int.Parse(jsonObj.list[0]["league_end_level"].ToString());
                                }
                                else if (jsonObj.list[0]["league_end_level"].type == JSONObject.Type.STRING)
                                {
                                    string str = jsonObj.list[0]["league_end_level"].str;
                                    levelNum = int.Parse(str);
                                }

                                // Clamps the server level to a floor of max(16, leagueStartLevel)
                                // + 5. Example: leagueStartLevel 10 with server level 18 gives
                                // max(16,10)+5 = 21, so 21 is stored. leagueStartLevel 30 with
                                // server level 40 gives a floor of 35, so 40 is kept.
                                levelNum = Mathf.Max(levelNum, Mathf.Max(16, GameGlobalData.leagueStartLevel) + 5);

                                Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(levelNum);
                            }
                            else
                            {
                                if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0)
                                {
                                    Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(0);
                                }
                            }
                        }
                    }



                    // gap_time keeps its previous value when the key is missing or holds any type
                    // other than number or string.
                    if (jsonObj.list[0].keys.Contains("gap_time"))
                    {
                        if (jsonObj.list[0]["gap_time"].type == JSONObject.Type.NUMBER)
                        {
                            gapTime = int.Parse(jsonObj.list[0]["gap_time"].ToString());
                        }
                        else if (jsonObj.list[0]["gap_time"].type == JSONObject.Type.STRING)
                        {
                            string str = jsonObj.list[0]["gap_time"].str;
                            gapTime = int.Parse(str);
                        }
                    }

                    // Unlike gap_time, max_league_type falls back to 0 when its value is neither a
                    // number nor a string.
                    if(jsonObj.list[0].keys.Contains("max_league_type"))
                    {
                        if (jsonObj.list[0]["max_league_type"].type == JSONObject.Type.NUMBER)
                        {
                            myMaxLeagueType = int.Parse(jsonObj.list[0]["max_league_type"].ToString());
                        }
                        else if (jsonObj.list[0]["max_league_type"].type == JSONObject.Type.STRING)
                        {
                            string str = jsonObj.list[0]["max_league_type"].str;
                            myMaxLeagueType = int.Parse(str);
                        }
                        else
                        {
                            myMaxLeagueType = 0;
                        }
                    }

                    // CheckMyMaxLeague runs after myMaxLeagueType is updated, so the ranking popup
                    // sees this reply's value. It runs for every non-empty reply, whether or not
                    // the key was present.
                    if (IsLobbyScene())
                    {
                        PopupSingleton<LeagueRankingPopup>.Instance.CheckMyMaxLeague();
                    }
                    else
                    {
                        Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                    }

                    
                    // A message key sends the reply into one of two cases. A message that matches
                    // neither leaves noLeague, showLeagueIcon and isCompleteLeagueNetwork
                    // untouched in this handler.
                    if (jsonObj.list[0].keys.Contains("message"))
                    {
                        // 예외처리 유저, 하지만 리그 온
                        if( jsonObj.list[0].keys.Contains("league_available") && jsonObj.list[0].keys.Contains("join_available") &&
                            jsonObj.list[0]["league_available"].str == "Y" && jsonObj.list[0]["join_available"].str == "N")
                        {
                            // This case is tested before the message text, so league_available Y
                            // with join_available N wins even when the message says no league. The
                            // league is treated as on: the button is shown, and showLeagueIcon and
                            // isLeagueNetworking are raised.
                            noLeague = false;
                            if (IsLobbyScene())
                            {
                                Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                            }

                            // showLeagueIcon and isLeagueNetworking are set in every scene, unlike
                            // the button, which exists only in the lobby.
                            NetworkManager.Instance.showLeagueIcon = true;
                            GameGlobalData.isLeagueNetworking = true;

                            // 이상하게 메세지에 리그는 있지만 조인은 없다 (예외처리)
                            if (IsLobbyScene())
                            {
                                // With moveNextLevelFlag set, nothing opens now: completion is
                                // marked and leaguePopupNum is set to 2. Without it, the popups
                                // are checked only outside the treasure map, and RequestLeagueRank
                                // is called either way.
                                if (!Singleton<StageManager>.Instance.moveNextLevelFlag)
                                {
                                    if (GameGlobalData.isTreasureMap == false)
                                    {
                                        Singleton<Lobby>.Instance.CheckTbox();

                                        // isCheckQuestPopup is raised before CheckQuestPopup is
                                        // called, so the quest check runs at most once while the
                                        // flag stays true.
                                        if (!GameGlobalData.isCheckQuestPopup)
                                        {
                                            GameGlobalData.isCheckQuestPopup = true;
                                            Singleton<Lobby>.Instance.CheckQuestPopup();
                                        }


                                        // CheckLeaguePopup is given code 27 here. The reward
                                        // handler passes 31, 33 or 28 for its own outcomes.
                                        Singleton<Lobby>.Instance.CheckLeaguePopup(27, false);
                                        GameGlobalData.isCompleteLeagueNetwork = true;
                                    }

                                    // 리그랭킹 데이터를 불러오자
                                    RequestLeagueRank();

                                }
                                else
                                {
                                    GameGlobalData.isCompleteLeagueNetwork = true;
                                    Singleton<StageManager>.Instance.leaguePopupNum = 2;
                                }

                            }
                            else
                            {
                                // Outside the lobby, no popup or rank request is made, but
                                // completion is still marked before the failure report.
                                GameGlobalData.isCompleteLeagueNetwork = true;

                                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                            }

                        }
                        else if (jsonObj.list[0]["message"].str == "no league")
                        {
                            // The treasure box and quest checks run only if the quest flag was
                            // still false. After that the league is marked off in all scenes.
                            if (GameGlobalData.isCheckQuestPopup == false)
                            {
                                GameGlobalData.isCheckQuestPopup = true;
                                if (IsLobbyScene())
                                {
                                    Singleton<Lobby>.Instance.CheckTbox();

                                    if (GameGlobalData.isCheckQuestPopup == true)
                                    {
                                        GameGlobalData.isCheckQuestPopup = true;
                                        Singleton<Lobby>.Instance.CheckQuestPopup();
                                    }
                                }
                                else
                                {
                                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                                }
                            }

                            // noLeague is set regardless of scene. Only the button change needs
                            // the lobby.
                            noLeague = true;
                            
                            if (IsLobbyScene())
                            {
                                Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
                            }
                            else
                            {
                                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                            }

                            NetworkManager.Instance.showLeagueIcon = false;
                            // Completion is set here directly, because this path sends no
                            // follow-up request.
                            GameGlobalData.isCompleteLeagueNetwork = true;
                        }
                    }
                    else
                    {
                        // No message key means the league is on. In the lobby, the button is shown
                        // and CheckLeagueReward is called; its reply handler sets
                        // isCompleteLeagueNetwork once the request is actually sent. Outside the
                        // lobby no reward request is made, so completion is set here directly.
                        noLeague = false;
                        showLeagueIcon = true;
                        if (IsLobbyScene())
                        {
                            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);

                            CheckLeagueReward();
                        }
                        else
                        {
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();

                            GameGlobalData.isCompleteLeagueNetwork = true;
                        }
                    }
                }


            },
        (errorCode) =>
        {
            // On network failure, the lobby still gets its treasure box and quest checks once,
            // completion is marked, and the loading animation is hidden. League fields keep
            // whatever values they had before.
            if (GameGlobalData.isCheckQuestPopup == false)
            {
                GameGlobalData.isCheckQuestPopup = true;
                if (IsLobbyScene())
                {
                    Singleton<Lobby>.Instance.CheckTbox();

                    if (GameGlobalData.isCheckQuestPopup == true)
                    {
                        GameGlobalData.isCheckQuestPopup = true;
                        Singleton<Lobby>.Instance.CheckQuestPopup();
                    }
                }
                else
                {
                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                }
            }
            GameGlobalData.isCompleteLeagueNetwork = true;
            // The animation is hidden last, after the flags are updated.
            ShowLoadingAnimation(false);
        },
        String.Empty);
    }

    
    // 리그보상체크
    public void CheckLeagueReward()
    {
        // No request is sent when ca_uid is null, "off" or "none". On that early return no flag
        // changes, including isLeagueNetworking, isCompleteLeagueNetwork and CheckingLeagueReward.
        if (NetworkManager.Instance.userInfo.ca_uid == null)
        {
            return;
        }
        
        if (NetworkManager.Instance.userInfo.ca_uid == "off" || NetworkManager.Instance.userInfo.ca_uid == "none")
        {
            return;
        }

        // isLeagueNetworking is raised before sending. The reply handler lowers it only for the no
        // league message.
        GameGlobalData.isLeagueNetworking = true;

        JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);

        // The body is {"cmd":"league_check_reward","id":0,"params":{...}}.
        jsonObj.AddField("cmd", "league_check_reward");
        jsonObj.AddField("id", 0);

        JSONObject jsonParams = new JSONObject(JSONObject.Type.OBJECT);

        // jsonParams is filled through the ref call before being attached, so it must be populated
        // before AddField copies it into the request.
        AddDeviceAndVersionAndCAUID(ref jsonParams);
        jsonObj.AddField("params", jsonParams);

        // Print(false) produces the string that CallforCheckRewardByBestHTTP sends unchanged.
        string message = jsonObj.Print(false);

        CallforCheckRewardByBestHTTP(message);
    }

    /// <summary>
    /// Sends the reward request and applies its reply. A reply holding all five of league_rank,
    /// reward_value, league_before_type, league_after_type and league_result fills the reward and
    /// result popups; otherwise a message key selects the outcome by its text. This request passes
    /// 8888_LEAGUE_REWARD as the final SendMessage argument, where the other two pass String.Empty.
    /// </summary>
    private void CallforCheckRewardByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
            (response, cmd, retry) =>
            {
                // As in the other handlers, only list[0] of the parsed reply is read.
                JSONObject jsonObj = new JSONObject(response.DataAsText);

                if (jsonObj == null)
                {
                    SendJsonError(cmd, retry);
                }
                else if (jsonObj.list == null)
                {
                    SendJsonListError(cmd, retry);
                    
                }

                // A null, unparsable or empty reply ends here with completion set and
                // CheckingLeagueReward cleared, so no field below is read.
                if (jsonObj == null || jsonObj.list == null || jsonObj.list.Count == 0)
                {
                    GameGlobalData.isCompleteLeagueNetwork = true;
                    GameGlobalData.CheckingLeagueReward = false;
                    return;
                }
                

                // league_reduce_target is reset on every reply that reaches this point. It ends up
                // true only when this reply's notice_term_reduce equals Y.
                GameGlobalData.league_reduce_target = false;
                if (jsonObj.list[0].keys.Contains("notice_term_reduce"))
                {
                    if(jsonObj.list[0]["notice_term_reduce"].str == "Y")
                    {
                        GameGlobalData.league_reduce_target = true;
                    }
                }

                // 리그참여유저
                if (jsonObj.list[0].keys.Contains("league_rank") && jsonObj.list[0].keys.Contains("reward_value")
                    && jsonObj.list[0].keys.Contains("league_before_type") && jsonObj.list[0].keys.Contains("league_after_type") && jsonObj.list[0].keys.Contains("league_result"))
                {
                    
                    // leagueMemberList is created on first use and emptied on later ones. Nothing
                    // in this handler adds members to it.
                    if (leagueMemberList == null)
                    {
                        leagueMemberList = new List<UserInfo>();
                    }
                    else
                    {
                        leagueMemberList.Clear();
                    }

                    // Rank and league type are reset to -1 here, and this handler writes no new
                    // value to either.
                    userInfo.leagueRank = -1;
                    userInfo.league_type = -1;

                    // Each value below is parsed only in the lobby scene. Outside it, the reply
                    // fields are checked for type and then dropped.
                    if (jsonObj.list[0]["league_rank"].type == JSONObject.Type.NUMBER)
                    {                        
                        if (IsLobbyScene())
                        {
                            // league_rank goes to the reward popup's userRanking.
                            PopupSingleton<LeagueRewardPopup>.Instance.userRanking = int.Parse(jsonObj.list[0]["league_rank"].ToString());
                        }
                    }
                    else if (jsonObj.list[0]["league_rank"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["league_rank"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueRewardPopup>.Instance.userRanking = int.Parse(str);
                        }
                    }



                    if (jsonObj.list[0]["reward_value"].type == JSONObject.Type.NUMBER)
                    {
                        
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueRewardPopup>.Instance.coinReward = int.Parse(jsonObj.list[0]["reward_value"].ToString());
                            // LeagueResultPopup copies the coin reward just stored on
                            // LeagueRewardPopup, so both popups hold the same number.
                            PopupSingleton<LeagueResultPopup>.Instance.earnedCoinCount = PopupSingleton<LeagueRewardPopup>.Instance.coinReward;
                        }
                    }
                    else if (jsonObj.list[0]["reward_value"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["reward_value"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueRewardPopup>.Instance.coinReward = int.Parse(str);
                            PopupSingleton<LeagueResultPopup>.Instance.earnedCoinCount = PopupSingleton<LeagueRewardPopup>.Instance.coinReward;
                        }
                    }



                    if (jsonObj.list[0]["extra_reward_type"].type == JSONObject.Type.NUMBER)
                    {
                        if (IsLobbyScene())
                        {
                            // The extra reward type is also copied to the result popup as
                            // earnedItemID.
                            PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType = int.Parse(jsonObj.list[0]["extra_reward_type"].ToString());
                            PopupSingleton<LeagueResultPopup>.Instance.earnedItemID = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType;
                        }
                    }
                    else if (jsonObj.list[0]["extra_reward_type"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["extra_reward_type"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType = int.Parse(str);
                            PopupSingleton<LeagueResultPopup>.Instance.earnedItemID = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardType;
                        }
                    }




                    if (jsonObj.list[0]["extra_reward_value"].type == JSONObject.Type.NUMBER)
                    {
                        if (IsLobbyScene())
                        {
                            // The extra reward count is also copied to the result popup as
                            // earnedItemCount.
                            PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum = int.Parse(jsonObj.list[0]["extra_reward_value"].ToString());
                            PopupSingleton<LeagueResultPopup>.Instance.earnedItemCount = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum;
                        }
                    }
                    else if (jsonObj.list[0]["extra_reward_value"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["extra_reward_value"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum = int.Parse(str);
                            PopupSingleton<LeagueResultPopup>.Instance.earnedItemCount = PopupSingleton<LeagueRewardPopup>.Instance.extraRewardNum;
                        }
                    }





                    if (jsonObj.list[0]["at_honor_point"].type == JSONObject.Type.NUMBER)
                    {
                        if (IsLobbyScene())
                        {
                            // at_honor_point is stored only on the reward popup, as
                            // lastHonorPoint.
                            PopupSingleton<LeagueRewardPopup>.Instance.lastHonorPoint = int.Parse(jsonObj.list[0]["at_honor_point"].ToString());
                        }
                    }
                    else if (jsonObj.list[0]["at_honor_point"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["at_honor_point"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueRewardPopup>.Instance.lastHonorPoint = int.Parse(str);
                        }
                    }





                    if (jsonObj.list[0]["league_result"].type == JSONObject.Type.NUMBER)
                    {
                        if (IsLobbyScene())
                        {
                            // league_result is stored as upOrDown on the result popup.
                            PopupSingleton<LeagueResultPopup>.Instance.upOrDown = int.Parse(jsonObj.list[0]["league_result"].ToString());
                        }
                    }
                    else if (jsonObj.list[0]["league_result"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["league_result"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueResultPopup>.Instance.upOrDown = int.Parse(str);
                        }
                    }




                    if (jsonObj.list[0]["league_before_type"].type == JSONObject.Type.NUMBER)
                    {
                        if (IsLobbyScene())
                        {
                            // league_before_type goes to curreuntTier, and league_after_type below
                            // goes to nextTier.
                            PopupSingleton<LeagueResultPopup>.Instance.curreuntTier = int.Parse(jsonObj.list[0]["league_before_type"].ToString());
                        }
                    }
                    else if (jsonObj.list[0]["league_before_type"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["league_before_type"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueResultPopup>.Instance.curreuntTier = int.Parse(str);
                        }
                    }



                    if (jsonObj.list[0]["league_after_type"].type == JSONObject.Type.NUMBER)
                    {
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueResultPopup>.Instance.nextTier = int.Parse(jsonObj.list[0]["league_after_type"].ToString());
                        }
                    }
                    else if (jsonObj.list[0]["league_after_type"].type == JSONObject.Type.STRING)
                    {
                        string str = jsonObj.list[0]["league_after_type"].str;
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueResultPopup>.Instance.nextTier = int.Parse(str);
                        }
                    }

                    // at_level and league_day_spent are optional. They are read only through their
                    // str field, so they are parsed as strings.
                    if(jsonObj.list[0].keys.Contains("at_level"))
                    {
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueResultPopup>.Instance.at_level = int.Parse(jsonObj.list[0]["at_level"].str);
                        }
                    }

                    if(jsonObj.list[0].keys.Contains("league_day_spent"))
                    {
                        if (IsLobbyScene())
                        {
                            PopupSingleton<LeagueResultPopup>.Instance.league_day_spent = int.Parse(jsonObj.list[0]["league_day_spent"].str);
                        }
                    }

                    // The loading animation is hidden before any popup is opened, in every scene.
                    ShowLoadingAnimation(false);
                    if (IsLobbyScene())
                    {
                        // Without moveNextLevelFlag, the league popup opens with code 31 in the
                        // lobby outside the treasure map.
                        if (!Singleton<StageManager>.Instance.moveNextLevelFlag)
                        {
                            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && GameGlobalData.isTreasureMap == false)
                            {
                                Singleton<Lobby>.Instance.CheckTbox();

                                Singleton<Lobby>.Instance.CheckLeaguePopup(31, false);
                            }
                        }
                        else
                        {
                            // With the flag set, the popup still opens when popup state 40 or 41
                            // is current or contained, outside the treasure map, and the flag is
                            // then cleared. Otherwise leaguePopupNum is set to 0 instead.
                            if (POPUP_DEFINE.POPUP_STATE == 40 || POPUP_DEFINE.POPUP_STATE == 41 || POPUP_DEFINE.IsContain(40) || POPUP_DEFINE.IsContain(41))
                            {
                                if (GameGlobalData.isTreasureMap == false)
                                {
                                    Singleton<Lobby>.Instance.CheckTbox();

                                    Singleton<Lobby>.Instance.CheckLeaguePopup(31, false);
                                    Singleton<StageManager>.Instance.moveNextLevelFlag = false;
                                }

                            }
                            else
                            {
                                Singleton<StageManager>.Instance.leaguePopupNum = 0;
                            }
                        } 
                    }
                }
                else if (jsonObj.list[0].keys.Contains("message"))
                {
                    // For no league, the lobby checks run, then isLeagueNetworking and
                    // showLeagueIcon are cleared and the loading animation is hidden. noLeague is
                    // not changed here.
                    if (jsonObj.list[0]["message"].str == "no league")
                    {
                        if (IsLobbyScene())
                        {
                            // CheckTbox runs on every no league reply in the lobby, but the quest
                            // popup still depends on its flag.
                            Singleton<Lobby>.Instance.CheckTbox();
                        }

                        if (IsLobbyScene() && GameGlobalData.isCheckQuestPopup == false)
                        {
                            GameGlobalData.isCheckQuestPopup = true;
                            Singleton<Lobby>.Instance.CheckQuestPopup();
                        }

                        GameGlobalData.isLeagueNetworking = false;
                        NetworkManager.Instance.showLeagueIcon = false;
                        ShowLoadingAnimation(false);
                    }
                    else if (jsonObj.list[0]["message"].str == "already received reward")
                    {
                        // For already received reward, the popup opens with code 33 in the lobby
                        // outside the treasure map, without checking moveNextLevelFlag. The
                        // loading animation and isLeagueNetworking are left as they are.
                        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && GameGlobalData.isTreasureMap == false)
                        {
                            Singleton<Lobby>.Instance.CheckTbox();

                            if (GameGlobalData.isCheckQuestPopup == false)
                            {
                                GameGlobalData.isCheckQuestPopup = true;
                                Singleton<Lobby>.Instance.CheckQuestPopup();
                            }

                            Singleton<Lobby>.Instance.CheckLeaguePopup(33, false);
                        }
                    }
                    else
                    {
                        // Any other message opens code 28 when no level move is pending, or sets
                        // leaguePopupNum to 1 when one is.
                        if (!Singleton<StageManager>.Instance.moveNextLevelFlag)
                        {
                            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && GameGlobalData.isTreasureMap == false)
                            {
                                Singleton<Lobby>.Instance.CheckTbox();

                                if (GameGlobalData.isCheckQuestPopup == false)
                                {
                                    GameGlobalData.isCheckQuestPopup = true;
                                    Singleton<Lobby>.Instance.CheckQuestPopup();
                                }

                                Singleton<Lobby>.Instance.CheckLeaguePopup(28, false);

                            }
                        }
                        else
                        {
                            Singleton<StageManager>.Instance.leaguePopupNum = 1;
                        }
                    }
                }

                // Every reply that passes the empty check ends here with completion set and
                // CheckingLeagueReward cleared, whichever branch ran above.
                GameGlobalData.isCompleteLeagueNetwork = true;
                GameGlobalData.CheckingLeagueReward = false;
            },
        (errorCode) =>
        {
            // On network failure, the animation is hidden first, the quest checks run once in the
            // lobby, and both flags are settled as on a normal reply. No failure report is sent
            // from this handler.
            ShowLoadingAnimation(false);
            if (GameGlobalData.isCheckQuestPopup == false)
            {
                GameGlobalData.isCheckQuestPopup = true;
                if (IsLobbyScene())
                {
                    Singleton<Lobby>.Instance.CheckTbox();

                    if (GameGlobalData.isCheckQuestPopup == true)
                    {
                        GameGlobalData.isCheckQuestPopup = true;
                        Singleton<Lobby>.Instance.CheckQuestPopup();
                    }
                }
            }

            GameGlobalData.isCompleteLeagueNetwork = true;
            GameGlobalData.CheckingLeagueReward = false;
        },
        "8888_LEAGUE_REWARD");
    }
    

    // 리그 참여여부
    public void LeagueAvailableCheck()
    {
        // Same ca_uid guard as CheckLeagueReward. This request does not raise isLeagueNetworking.
        if (NetworkManager.Instance.userInfo.ca_uid == null)
        {
            return;
        }

        if (NetworkManager.Instance.userInfo.ca_uid == "off" || NetworkManager.Instance.userInfo.ca_uid == "none")
        {
            return;
        }

        JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);

        // The body is {"cmd":"league_check","id":0,"params":{...}}, and params is filled by the
        // same ref call as the reward request.
        jsonObj.AddField("cmd", "league_check");
        jsonObj.AddField("id", 0);

        JSONObject jsonParams = new JSONObject(JSONObject.Type.OBJECT);

        AddDeviceAndVersionAndCAUID(ref jsonParams);
        jsonObj.AddField("params", jsonParams);

        string message = jsonObj.Print(false);

        CallforLeagueAvailableCheckByBestHTTP(message);
    }

    /// <summary>
    /// Sends league_check and applies the reply. Field parsing matches
    /// CallforLeagueCheckLoginByBestHTTP; the differences are in the message branch, which sets
    /// completion after either case, and in the no-message branch, which calls CheckLeagueReward in
    /// every scene. Outside the lobby, a warning naming the unreachable object is logged before
    /// each failure report.
    /// </summary>
    private void CallforLeagueAvailableCheckByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, NetworkManager.Instance.retry, NetworkManager.Instance.connectionTimeout, NetworkManager.Instance.timeout,
            (response, cmd, retry) =>
            {
                // Only list[0] of this parsed reply is read below.
                JSONObject jsonObj = new JSONObject(response.DataAsText);

                if (jsonObj == null)
                {
                    SendJsonError(cmd, retry);
                }
                else if (jsonObj.list == null)
                {
                    SendJsonListError(cmd, retry);
                }

                // As in the login check, an empty list is skipped without setting any completion
                // flag.
                if (jsonObj != null && jsonObj.list != null && jsonObj.list.Count > 0)
                {
                    //일단 리그 참여,미참여에 상관 없이 리그 끝나는 시간은 표시

                    if (jsonObj.list[0].keys.Contains("league_end_time"))
                    {
                        // Parsed from the text form with no type check, and int.Parse throws on
                        // non-integer text.
                        leagueEndTime = int.Parse(jsonObj.list[0]["league_end_time"].ToString());
                    }




                    //json obj의 key값을 잘 보고 참여/ 미참여 분류하자
                    if (jsonObj.list[0].keys.Contains("join_league_type"))
                    {
                        // 리그 참여중이다!
                        if (jsonObj.list[0]["join_league_type"].type == JSONObject.Type.NUMBER)
                        {
                            // userInfo.league_type comes from join_league_type when present,
                            // otherwise from join_league below.
                            NetworkManager.Instance.userInfo.league_type = int.Parse(jsonObj.list[0]["join_league_type"].ToString());
                        }
                        else
                        {
                            string str = jsonObj.list[0]["join_league_type"].str;
                            NetworkManager.Instance.userInfo.league_type = int.Parse(str);
                        }

                        if (IsLobbyScene())
                        {
                            if (Singleton<StageManager>.Instance.myPicture != null && NetworkManager.Instance.userInfo.league_type > 0)
                            {
                                Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                            }
                        }
                        else
                        {
                            // The log names the object that could not be reached, and then the
                            // failure is reported.
                            Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access StageManager");
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }

                    }
                    else if (jsonObj.list[0].keys.Contains("join_league"))
                    {
                        if (jsonObj.list[0]["join_league"].type == JSONObject.Type.NUMBER)
                        {
                            NetworkManager.Instance.userInfo.league_type = int.Parse(jsonObj.list[0]["join_league"].ToString());
                        }
                        else
                        {
                            string str = jsonObj.list[0]["join_league"].str;
                            NetworkManager.Instance.userInfo.league_type = int.Parse(str);
                        }

                        if (IsLobbyScene())
                        {
                            if (Singleton<StageManager>.Instance.myPicture != null && NetworkManager.Instance.userInfo.league_type > 0)
                            {
                                Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                            }
                        }
                        else
                        {
                            Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access StageManager");
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }
                    }




                    // 리그 참여중인 유저이므로 렙 처리추가및 서버체크
                    if ((jsonObj.list[0].keys.Contains("join_league_type") || jsonObj.list[0].keys.Contains("join_league")))
                    {
                        // 처음오신 유저인지, 리그에 참여한적이 있는지
                        if (jsonObj.list[0].keys.Contains("league_end_level"))
                        {
                            // 리그 미참여 유저면 옵니다
                            if (NetworkManager.Instance.userInfo.league_type == 0)
                            {
                                int levelNum = 0;

                                if (jsonObj.list[0]["league_end_level"].type == JSONObject.Type.NUMBER)
                                {
                                    levelNum = int.Parse(jsonObj.list[0]["league_end_level"].ToString());
                                }
                                else if (jsonObj.list[0]["league_end_level"].type == JSONObject.Type.STRING)
                                {
                                    string str = jsonObj.list[0]["league_end_level"].str;
                                    levelNum = int.Parse(str);
                                }

                                // Same floor as the login check. With leagueStartLevel below 16
                                // the floor is 21, so a server level of 12 is stored as 21.
                                levelNum = Mathf.Max(levelNum, Mathf.Max(16, GameGlobalData.leagueStartLevel) + 5);

                                Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(levelNum);
                            }
                            else
                            {
                                // Any nonzero league type clears a stored beginner end level.
                                if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0)
                                {
                                    Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(0);
                                }
                            }
                        }
                    }



                    if (jsonObj.list[0].keys.Contains("gap_time"))
                    {
                        if (jsonObj.list[0]["gap_time"].type == JSONObject.Type.NUMBER)
                        {
                            // gap_time keeps its old value for a missing key or an unexpected
                            // type.
                            gapTime = int.Parse(jsonObj.list[0]["gap_time"].ToString());
                        }
                        else if (jsonObj.list[0]["gap_time"].type == JSONObject.Type.STRING)
                        {
                            string str = jsonObj.list[0]["gap_time"].str;
                            gapTime = int.Parse(str);
                        }
                    }

                    if (jsonObj.list[0].keys.Contains("max_league_type"))
                    {
                        if (jsonObj.list[0]["max_league_type"].type == JSONObject.Type.NUMBER)
                        {
                            // max_league_type falls back to 0 for an unexpected type, and keeps
                            // its old value only when the key is missing.
                            myMaxLeagueType = int.Parse(jsonObj.list[0]["max_league_type"].ToString());
                        }
                        else if (jsonObj.list[0]["max_league_type"].type == JSONObject.Type.STRING)
                        {
                            string str = jsonObj.list[0]["max_league_type"].str;
                            myMaxLeagueType = int.Parse(str);
                        }
                        else
                        {
                            myMaxLeagueType = 0;
                        }
                    }

                    if (IsLobbyScene())
                    {
                        // Runs after myMaxLeagueType is updated, so the popup compares against
                        // this reply.
                        PopupSingleton<LeagueRankingPopup>.Instance.CheckMyMaxLeague();
                    }
                    else
                    {
                        Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access LeagueRankingPopup");
                        Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                    }



                    // 리그 미참여자면
                    if (jsonObj.list[0].keys.Contains("message"))
                    {
                        Debug.LogWarning("CallForLeagueAvailableCheck == Joined");
                        // 예외처리 유저, 하지만 리그 온
                        if (jsonObj.list[0].keys.Contains("league_available") && jsonObj.list[0].keys.Contains("join_available") &&
                            jsonObj.list[0]["league_available"].str == "Y" && jsonObj.list[0]["join_available"].str == "N")
                        {
                            // Here the quest check additionally requires CURRENT_SCENE to equal
                            // LOBBY_SCENE and the quest flag to still be false.
                            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && GameGlobalData.isCheckQuestPopup == false)
                            {
                                GameGlobalData.isCheckQuestPopup = true;
                                if (IsLobbyScene())
                                {
                                    Singleton<Lobby>.Instance.CheckTbox();

                                    if (GameGlobalData.isCheckQuestPopup == true)
                                    {
                                        GameGlobalData.isCheckQuestPopup = true;
                                        Singleton<Lobby>.Instance.CheckQuestPopup();
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
                                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                                }
                            }

                            noLeague = false;

                            if (IsLobbyScene())
                            {
                                // LeagueTimeAndTextShow runs before the button is activated.
                                Singleton<Lobby>.Instance.LeagueTimeAndTextShow();
                                Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
                                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                            }

                            NetworkManager.Instance.showLeagueIcon = true;

                            // Rank data is requested only when NowPlayLevel is 0. Otherwise no
                            // rank request follows from this reply.
                            if (GameGlobalData.NowPlayLevel == 0)
                            {
                                RequestLeagueRankDataOnly();
                            }
                        }
                        else if (jsonObj.list[0]["message"].str == "no league")
                        {
                            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && GameGlobalData.isCheckQuestPopup == false)
                            {
                                GameGlobalData.isCheckQuestPopup = true;
                                if (IsLobbyScene())
                                {
                                    Singleton<Lobby>.Instance.CheckTbox();

                                    if (GameGlobalData.isCheckQuestPopup == true)
                                    {
                                        GameGlobalData.isCheckQuestPopup = true;
                                        Singleton<Lobby>.Instance.CheckQuestPopup();
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
                                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                                }

                            }

                            // For no league, the league is marked off: noLeague true, button
                            // hidden, icon off.
                            noLeague = true;
                            if (IsLobbyScene())
                            {
                                Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
                            }
                            else
                            {
                                Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
                                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                            }

                            NetworkManager.Instance.showLeagueIcon = false;
                        }

                        // Completion is set for any reply with a message key, including one that
                        // matches neither case.
                        GameGlobalData.isCompleteLeagueNetwork = true;
                    }
                    else
                    {
                        // 참여 미참여
                        Debug.LogWarning("CallForLeagueAvailableCheck == Not Joined");
                        // No message key means the league is on. CheckLeagueReward is then called
                        // in every scene, and completion is left to its reply handler.
                        noLeague = false;
                        
                        if (IsLobbyScene())
                        {
                            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }

                        NetworkManager.Instance.showLeagueIcon = true;
                        // When ca_uid makes CheckLeagueReward return early, no request is sent and
                        // isCompleteLeagueNetwork stays as it was.
                        CheckLeagueReward();
                            
                    }
                }


            },
        (errorCode) =>
        {
            // 리그 메세지 서버에 에러가 응답 오류 잘못된것 값 다르게 들어온 값 등등
            // ↑예외처리

            if (GameGlobalData.isCheckQuestPopup == false)
            {
                // Same recovery as the other error handlers: quest checks at most once, then
                // completion set and the loading animation hidden.
                GameGlobalData.isCheckQuestPopup = true;
                if (IsLobbyScene())
                {
                    Singleton<Lobby>.Instance.CheckTbox();

                    if (GameGlobalData.isCheckQuestPopup == true)
                    {
                        GameGlobalData.isCheckQuestPopup = true;
                        Singleton<Lobby>.Instance.CheckQuestPopup();
                    }
                }
                else
                {
                    Debug.LogWarning("[LEAGUE] : CallforLeagueAvailableCheckByBestHTTP access Lobby");
                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                }
            }

            GameGlobalData.isCompleteLeagueNetwork = true;
            // League fields keep their previous values after a failed request.
            ShowLoadingAnimation(false);
        },
        String.Empty);
    }


    /// <summary>
    /// A coroutine that checks POPUP_STATE every 0.1 seconds. Once the state becomes 27, it clears
    /// isLeagueNetworking and ends; if the state never becomes 27, it keeps looping. As a Unity
    /// iterator, it only runs when started through StartCoroutine.
    /// </summary>
    IEnumerator KeepWaitFBPopupClosed()
    {
        while (true)
        {
            // The wait comes before the first check, so the state is first read 0.1 seconds after
            // the coroutine starts.
            yield return new WaitForSeconds(0.1f);

            if (POPUP_DEFINE.POPUP_STATE == 27) // 리그FB정보 팝업
            {
                GameGlobalData.isLeagueNetworking = false;
                break;
            }
        }
    }
    

}
