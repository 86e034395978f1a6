/*
 * Exposes the shared game state held by GameDataManager through forwarding properties, sends JSON
 * commands to the game server, and stores the replies. Most requests are built the same way: an
 * object with "cmd", "id" and a "params" object, to which AddDeviceAndVersionAndCAUID adds the
 * device and user identity. The request then goes through a new ServerProxy to serverURL, using
 * the manager's retry and timeout settings. Reply handlers either write into GameData through
 * these properties, fill fields such as costuemSpecList or leagueMemberList, or invoke a callback
 * the caller passed in. Some callbacks are parked in shared fields (Call_ServerSend_CallBack,
 * QuestActionDelegate) and read only when a reply arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using BestHTTP;
using BeldeRio.Utils;

public partial class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Level and sub-level tables come from GameDataManager.LevelData; every other property here
    /// reads GameDataManager.GameData.
    /// </summary>
    public List<GameInfo_Json> levelInfoList
    {
        get { return GameDataManager.LevelData.gameRankList; }
    }
    public List<SubGameInfo_Json> subLevelInfo
    {
        get { return GameDataManager.LevelData.subGameList; }
    }
    /// <summary>
    /// Only this getter and questInfoList's getter return null when GameData is not loaded yet; the
    /// other properties dereference GameData directly and need it to exist.
    /// </summary>
    public UserInfo_Jons userInfo
    {
        get
        {
            if (GameDataManager.GameData == null) return null;
            return GameDataManager.GameData.userInfo;
        }
        // The setter reads value.game_level for the log line before assigning, so value must not
        // be null.
        set
        {
            Debug.LogError(" user level " + value.game_level);
            GameDataManager.GameData.userInfo = value;
        }
    }
    public List<UserInfo_Jons> friendsList
    {
        get
        {
            return GameDataManager.GameData.friendsList;
        }
    }
    public List<ItemList_Json> itemList
    {
        get
        {
            return GameDataManager.GameData.itemList;
        }
    }
    public List<LifList_json> lifeList
    {
        get
        {
            return GameDataManager.GameData.lifeList;
        }
    }
    public List<MessageInfo_Json> messageList
    {
        get
        {
            return GameDataManager.GameData.messageInfo;
        }
        set
        {
            GameDataManager.GameData.messageInfo = value;
        }
    }
    public List<TutorialInfo_Json> tutorialList
    {
        get
        {
            return GameDataManager.GameData.tutorialList;
        }
    }
    public List<GameOptionInfo_List> gameOptionList
    {
        get
        {
            return GameDataManager.GameData.gameOptionList;
        }
    }
    public List<CoinList_Json> coinList
    {
        get { return GameDataManager.GameData.coinList; }
    }
    public List<ToolTipInfo_Json> toolTipList
    {
        get { return GameDataManager.GameData.tooltipList; }
    }
    public List<HintInfo_Json> hintInfoList
    {
        get
        {
            return GameDataManager.GameData.hintorderList;
        }
    }

    public List<QuestInfo_Json> questInfoList
    {
        get { return GameDataManager.GameData != null ? GameDataManager.GameData.questProcessList : null; }
        set
        {
            GameDataManager.GameData.questProcessList = value;
        }
    }
    public QuestBasicInfo_Json questBasicInfo
    {
        get
        {
            return GameDataManager.GameData.questBasicInfo;
        }
        set
        {
            GameDataManager.GameData.questBasicInfo = value;
        }
    }
    public QuestExtraInfo_Json questExtraInfo
    {
        get
        {
            return GameDataManager.GameData.questExtraInfo;
        }
        set
        {
            GameDataManager.GameData.questExtraInfo = value;
        }
    }
    public List<LeagueHonorInfo_Json> leagueHonorPointInfo
    {
        get
        {
            return GameDataManager.GameData.leagueHonorPointInfo;
        }
    }
    public List<LeagueRewardInfo_Json> leagueRewardInfo
    {
        get
        {
            return GameDataManager.GameData.leagueRewardInfo;
        }
    }
    public List<LeagueResultInfo_Json> leagueResultInfo
    {
        get
        {
            return GameDataManager.GameData.leagueResultInfo;
        }
    }
    public List<PackageList_Json> packageList
    {
        get { return GameDataManager.GameData.packageList; }
    }
    /// <summary>
    /// This property is private, unlike the rest, so only NetworkManager code reads the option
    /// list.
    /// </summary>
    private List<OptionInfo_List> optionList
    {
        get { return GameDataManager.GameData.optionList; }
    }
    public LeaguInfo_Json leagueInfo
    {
        get { return GameDataManager.GameData.leagueInfo; }
    }
    public List<ADList_Json> adList
    {
        get { return GameDataManager.GameData.ADList; }
    }
    public List<AdRewardTable_Json> adRewardTable
    {
        get { return GameDataManager.GameData.adRewardTable; }
    }
    public List<CoinSaleList_Json> coinSaleList
    {
        get { return GameDataManager.GameData.coinSaleList; }
        set { GameDataManager.GameData.coinSaleList = value; }
    }
    public CoinSaleInfo_Json coinSaleInfo
    {
        get { return GameDataManager.GameData.coinSaleInfo; }
        set { GameDataManager.GameData.coinSaleInfo = value; }
    }
    public List<PopupList_Json> popupList
    {
        get { return GameDataManager.GameData.popupList; }
    }
    /// <summary>
    /// These tBox properties have setters because DataParseForUnity_treasureCheck copies each part
    /// of a treasure-check reply into GameData through them.
    /// </summary>
    public List<tBoxGameInfo_Json> tBoxlevelInfoList
    {
        get { return GameDataManager.GameData.tboxGameRankList; }
        set { GameDataManager.GameData.tboxGameRankList = value; }
    }
    public List<tBoxSubGameInfo_Json> tBoxsubLevelInfo
    {
        get { return GameDataManager.GameData.subTboxGameList; }
        set { GameDataManager.GameData.subTboxGameList = value; }
    }
    public List<TreasureRewardsInfo> tBoxRewardList
    {
        get { return GameDataManager.GameData.tboxRewardList; }
        set { GameDataManager.GameData.tboxRewardList = value; }
    }
    public ShopList shopListInfo
    {
        get { return GameDataManager.GameData.shopInfo; }
    }
    public int tBoxRemainTime
    {
        get { return GameDataManager.GameData.tboxRemainTime; }
        set { GameDataManager.GameData.tboxRemainTime = value; }
    }
    /// <summary>
    /// The ad_*_available_cnt counters and receiveHWShareReward are plain integers stored on
    /// GameData; these properties add no checks or clamping.
    /// </summary>
    public int ad_life_available_cnt
    {
        get { return GameDataManager.GameData.ad_life_available_cnt; }
        set { GameDataManager.GameData.ad_life_available_cnt = value; }
    }
    public int ad_booster_available_cnt
    {
        get { return GameDataManager.GameData.ad_booster_available_cnt; }
        set { GameDataManager.GameData.ad_booster_available_cnt = value; }
    }
    public int ad_coin_available_cnt
    {
        get { return GameDataManager.GameData.ad_coin_available_cnt; }
        set { GameDataManager.GameData.ad_coin_available_cnt = value; }
    }
    public int ad_game_play_available_cnt
    {
        get { return GameDataManager.GameData.ad_game_play_available_cnt; }
        set { GameDataManager.GameData.ad_game_play_available_cnt = value; }
    }
    public int ad_game_quit_available_cnt
    {
        get { return GameDataManager.GameData.ad_game_quit_available_cnt; }
        set { GameDataManager.GameData.ad_game_quit_available_cnt = value; }
    }
    public int ad_honor_double_available_cnt
    {
        get { return GameDataManager.GameData.ad_honor_double_available_cnt; }
        set { GameDataManager.GameData.ad_honor_double_available_cnt = value; }
    }
    public int receiveHWShareReward
    {
        get { return GameDataManager.GameData.receiveHWShareReward; }
        set { GameDataManager.GameData.receiveHWShareReward = value; }
    }
    public int ad_game_fail_tbox_available_cnt
    {
        get { return GameDataManager.GameData.ad_game_fail_tbox_available_cnt; }
        set { GameDataManager.GameData.ad_game_fail_tbox_available_cnt = value; }
    }
    public int tboxID
    {
        get { return GameDataManager.GameData.tboxID; }
        set { GameDataManager.GameData.tboxID = value; }
    }
    /// <summary>
    /// The getter returns GameData's own dictionary, so changing its entries changes GameData
    /// directly; the setter replaces the whole dictionary.
    /// </summary>
    public Dictionary<GameConstant.FlagType, int> dicFlag
    {
        get { return GameDataManager.GameData.dicFlag; }
        set { GameDataManager.GameData.dicFlag = value; }
    }
    /// <summary>
    /// Until the costume spec has been parsed, this reports 9999 and silently ignores writes, so
    /// callers get a large remaining time rather than an exception.
    /// </summary>
    public int myChargeRemainTime
    {
        get
        {
            if (costuemSpecList == null) return 9999;
            return costuemSpecList.chargeRemainTime;
        }
        set
        {
            if (null != costuemSpecList)
            {
                costuemSpecList.chargeRemainTime = value;
            }
        }
    }

    /// <summary>
    /// On success this copies the costuemSpecList reference into costumeInfo; on failure
    /// costumeInfo keeps whatever the caller passed in.
    /// </summary>
    public bool TryToGetCostumeData(ref CostumeInfo costumeInfo)
    {
        if (costuemSpecList == null)
        {
            Debug.LogWarning("costume info is not ready yet.");
            return false;
        }
        costumeInfo = costuemSpecList;
        return true;
    }

    public void RequestLeagueRankDataOnly()
    {
        // Skips the request when the user has no server id or the id is one of the placeholder
        // values "off" or "none".
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null) return;
        else if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off" || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none")
        {
            return;
        }

        // Builds {"cmd":"league_rank","id":0,"params":{...}}; LeagueRankDataSave reads the reply
        // at list index 0 to match this id.
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "league_rank");
        json.AddField("id", 0);

        JSONObject param = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref param);

        json.AddField("params", param);

        // Print(false) serializes the request compactly before it is handed to the sender.
        string message = json.Print(false);
        CallforRequestLeagueRankDataOnlyByBestHTTP(message);
    }

    /// <summary>
    /// Sends the league request with the configured retry count and routes the reply text, command
    /// and retry count to LeagueRankDataSave; a failed transport only hides the loading animation.
    /// </summary>
    private void CallforRequestLeagueRankDataOnlyByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                LeagueRankDataSave(response.DataAsText, cmd, retry);
            },
            (errorcode) =>
            {
                ShowLoadingAnimation(false, false);
            },
            string.Empty
        );
    }

    /// <summary>
    /// Parses a league_rank reply. A "result" array replaces leagueMemberList and updates the
    /// player's own rank, and "league_type" updates userInfo. When the player is in a league, the
    /// time of this fetch is recorded.
    /// </summary>
    public void LeagueRankDataSave(string result, string cmd, int retry)
    {
        JSONObject receive_data = new JSONObject(result);
        int id = 0;


        // A reply that does not parse into a JSON object, or has no list, is reported through
        // SendJsonError or SendJsonListError together with the command and retry count.
        if (receive_data == null)
        {
            SendJsonError(cmd, retry);
        }
        else if (receive_data.list == null)
        {
            SendJsonListError(cmd, retry);
        }

        if (receive_data.list[id].keys.Contains("message"))
        {
            if (receive_data.list[id]["message"].str == "no league")
            {
                if (userInfo.game_level >= GameGlobalData.leagueStartLevel)
                {
                }
            }
            else if (receive_data.list[id]["message"].str == "not joined league")
            {
            }
        }
        else if (receive_data.list[id].keys.Contains("result"))
        {

            // The member list object is reused and cleared rather than replaced, so any code
            // holding a reference to leagueMemberList sees the new members.
            if (leagueMemberList == null)
            {
                leagueMemberList = new List<UserInfo>();
            }

            else
            {
                leagueMemberList.Clear();
            }

            UserInfo leagueUserInfo;

            for (int i = 0; i < receive_data.list[id]["result"].Count; i++)
            {
                leagueUserInfo = new UserInfo();

                leagueUserInfo.ca_uid = receive_data.list[id]["result"][i]["ca_uid"].str;

                // fb_uid is copied only when it is a JSON string, so a null or missing value
                // leaves the field at its default.
                if (receive_data.list[id]["result"][i]["fb_uid"].type == JSONObject.Type.STRING)
                {
                    leagueUserInfo.fb_uid = receive_data.list[id]["result"][i]["fb_uid"].str;
                }

                // honor_point may arrive as a number or as a quoted string; both forms go through
                // int.Parse, so "120" and 120 both give 120. A non-numeric string throws a
                // FormatException.
                if (receive_data.list[id]["result"][i]["honor_point"].type == JSONObject.Type.NUMBER)
                {
                    leagueUserInfo.honor_point = int.Parse(receive_data.list[id]["result"][i]["honor_point"].ToString());
                }
                else
                {
                    string str = receive_data.list[id]["result"][i]["honor_point"].str;
                    leagueUserInfo.honor_point = int.Parse(str);
                }
                leagueUserInfo.fname = receive_data.list[id]["result"][i]["fb_name"].str;
                // rank is parsed from the node's ToString(), which only succeeds when the server
                // sends it as a bare number.
                leagueUserInfo.leagueRank = int.Parse(receive_data.list[id]["result"][i]["rank"].ToString());

                // When an entry is the current player, for example an entry whose ca_uid equals
                // userInfo.ca_uid and whose rank is 3, userInfo.leagueRank becomes 3, so the
                // player's rank stays in step with the list.
                if (leagueUserInfo.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
                {
                    Singleton<NetworkManager>.Instance.userInfo.leagueRank = leagueUserInfo.leagueRank;
                }

                leagueMemberList.Add(leagueUserInfo);
            }

        }

        // league_type is parsed from a number or a string in the same way as honor_point, and the
        // rest of the method relies on it.
        if (receive_data.list[id].keys.Contains("league_type"))
        {
            if (receive_data.list[id]["league_type"].type == JSONObject.Type.NUMBER)
            {
                Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(receive_data.list[id]["league_type"].ToString());
            }
            else
            {
                string str = receive_data.list[id]["league_type"].str;
                Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(str);
            }

            // The profile picture is refreshed only in the lobby, only when it exists and only
            // when league_type is above zero.
            if (IsLobbyScene())
            {
                if (Singleton<StageManager>.Instance.myPicture != null)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                    {
                        Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                    }
                }


            }
            else
            {
                // Outside the lobby, StageManager is not touched; the reply is logged and reported
                // through FacebookManager instead.
                Debug.LogWarning("[LEAGUE] : LeagueRankDataSave access StageManager");

                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
            }
        }

        ///리그에 참가하고 있다면 호출 시간 갱신.
        if (Singleton<NetworkManager>.Instance.userInfo.league_type != 0)
        {
            getLeagueDataLastTime = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }



    }

    /// <summary>
    /// Fetches the goal data for level gid and stores it on the matching entry of levelInfoList.
    /// Users whose stored id is "none" or "off" get no request, and the loading animation is hidden
    /// instead.
    /// </summary>
    public void GetLevelCollectData(int gid)
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", "get_game_collect_data");

        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        else
        {
            ShowLoadingAnimation(false, false);
            return;
        }

        param.AddField("gid", gid);

        json.AddField("params", param);

        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, json.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                Debug.Log(response.DataAsText);

                JSONObject receive_data = new JSONObject(response.DataAsText);

                if (receive_data == null) return;
                if (receive_data.list == null) return;

                // The reply is used only when entry 0 has a "success" key whose boolean is true;
                // anything else is dropped silently.
                if (!receive_data.list[0].keys.Contains("success")) return;

                bool isCompleted = receive_data.list[0]["success"].b;

                if (!isCompleted) return;

                if (receive_data.list[0].keys.Contains("result"))
                {
                    // gid is 1-based while the list is 0-based, so gid 1 writes levelInfoList[0].
                    // gid must be between 1 and the list's count, or the index throws.
                    levelInfoList[gid - 1].collect_data = receive_data.list[0]["result"].str;

                    // The level info popup is re-initialised only when it is the popup currently
                    // open, so it shows the data that just arrived.
                    if (POPUP_DEFINE.GetNowPopupState() == (int)POPUP_DEFINE.POP_TYPE.LevelInfoPopup)
                    {
                        PopupSingleton<LevelInfoPopup>.Instance.InitGoal(gid);
                    }
                }
            },
            (errorCode) =>
            {
            },
            "8888_COIN_BUY"
        );
    }



    /// <summary>
    /// Asks the server for the language version, sending only the device text and no user identity.
    /// Exactly one of OnSuccessed or OnFailed runs for each reply or transport error.
    /// </summary>
    public void GetServerLangVerserion(System.Action<string> OnSuccessed, System.Action OnFailed)
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", "check_language");
        json.AddField("id", 0);
        JSONObject param = new JSONObject();
        param.AddField("device", Singleton<Version_TP>.Instance.Device_Text);
        json.AddField("params", param);
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, json.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
          (response, cmd, retry) =>
          {
              JSONObject receive_data = new JSONObject(response.DataAsText);

              if (receive_data == null)
              {
                  SendJsonError(cmd, retry);
              }
              else if (receive_data.list == null)
              {
                  SendJsonListError(cmd, retry);
              }

              // Any reply that was reported as malformed falls through to OnFailed below.
              if (receive_data != null && receive_data.list != null)
              {
                  for (int i = 0; i < receive_data.list.Count; i++)
                  {
                      for (int j = 0; j < receive_data.list[i].keys.Count; j++)
                      {
                          // JSONObject keeps keys and values in parallel lists, so index j in keys
                          // locates the value in list. The first "lang" found in any entry wins,
                          // and its value is passed in the serialized form ToString gives rather
                          // than as .str.
                          if (receive_data.list[i].keys[j] == "lang")
                          {
                              OnSuccessed(receive_data.list[i].list[j].ToString());
                              return;
                          }
                      }
                  }
              }
              // Reached when no entry holds a "lang" key.
              OnFailed();
          },
          (errorCode) =>
          {
              ShowLoadingAnimation(false, false);
              OnFailed();
          },
          string.Empty
        );
    }

    #region Make User
    /// <summary>
    /// Asks the server to reset the user and calls action once it answers. The identity is added
    /// only when the stored id is not "none" or "off"; otherwise the command goes out with empty
    /// params.
    /// </summary>
    public void SendMakePureUser(System.Action action)
    {
        ShowLoadingAnimation(true, false);
        JSONObject json = new JSONObject();

        json.AddField("cmd", "user_reset");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        json.AddField("params", param);

        CallforAppEventByBestHTTP_Reset(json.ToString(), action);
    }

    private void CallforAppEventByBestHTTP_Reset(string message, System.Action action)
    {
        ServerProxy proxy = new ServerProxy();

        // Retry is 0 here, so a reset request is sent only once. On error, action is never invoked
        // and only the loading animation is hidden.
        proxy.SendMessage(serverURL, message, 0, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
           (response, cmd, retry) =>
           {
               if (action != null) action();
           },
            (errorCode) =>
            {
                Debug.Log("error");
                ShowLoadingAnimation(false, false);
            },
            string.Empty
       );
    }
    #endregion



    #region otherLife

    /// <summary>
    /// Sends a "social_og" event carrying the Facebook access token, the level and a count of 1. No
    /// device or user identity is attached.
    /// </summary>
    public void SendGameSuccess(int level)
    {
        JSONObject json = new JSONObject();

        json.AddField("cmd", "social_og");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();
        param.AddField("access_token", Singleton<FacebookManager>.Instance.fbAccessToken);
        param.AddField("level", level);
        param.AddField("num", 1);

        json.AddField("params", param);

        CallforAppEventByBestHTTP(json.ToString());
    }

    /// <summary>
    /// Records an analytics step on the game server. Both values are sent as strings, and the
    /// request is sent without waiting for any reply.
    /// </summary>
    public void SendOurServerCount(string parmaName, string vtSum)
    {
        JSONObject json = new JSONObject();

        json.AddField("cmd", "appevent");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();
        param.AddField("STEP", parmaName);
        param.AddField("valueToSum", vtSum);

        AddDeviceAndVersionAndCAUID(ref param);

        json.AddField("params", param);

        CallforAppEventByBestHTTP(json.ToString());
    }

    /// <summary>
    /// Forwards to FacebookManager rather than the game server. vtSum must parse as a float under
    /// the current culture, or float.Parse throws.
    /// </summary>
    public void SendNetworkLog(string parmaName, string vtSum)
    {
        Singleton<FacebookManager>.Instance.SendAppEventSerVerCall(parmaName, float.Parse(vtSum));
    }

    /// <summary>
    /// Sends the cross promotion impression.
    /// </summary>
    /// <param name="parmaName">Parma name.</param>
    public void SendCrossPromotionImpression(string parmaName)
    {
        // The base address is the HEXA_SERVER_URL environment variable cut just after its last
        // '/', so a value such as "a/b/c.php" becomes "a/b/mobile_xpromo/log.php". When the
        // variable is unset, the built-in base is used instead.
        HTTPRequest request = new HTTPRequest(new Uri((Environment.GetEnvironmentVariable("HEXA_SERVER_URL") is string url ? url.Substring(0, url.LastIndexOf('/') + 1) : "https://banner.xpromo.example/") + "mobile_xpromo/log.php"), HTTPMethods.Post);
        request.AddField("origin", "TP");
        request.AddField("target", Singleton<CrossPromotionManager>.Instance.TargetProjectCode);
        request.AddField("id", Singleton<CrossPromotionManager>.Instance.TargetProjectID);
        // The platform field is "aws" for Amazon builds and "android" for every other build.
        if (Singleton<Version_TP>.Instance.isAmazon)
            request.AddField("platform", "aws");
        else
            request.AddField("platform", "android");
        request.AddField("action", parmaName);
        // The impression is posted as form fields directly with BestHTTP, outside ServerProxy,
        // with no retry and no response handler.
        request.AddField("device_key", Singleton<NetworkManager>.Instance.userInfo.ca_uid);
        request.Send();
    }

    /// <summary>
    /// Sends a message once (retry 0) with both callbacks null, so its reply and any failure are
    /// ignored.
    /// </summary>
    private void CallforAppEventByBestHTTP(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, 0, Singleton<NetworkManager>.Instance.connectionTimeout,
            Singleton<NetworkManager>.Instance.timeout, null, null, string.Empty);
    }

    #endregion

    #region Life Send & Receipt network

    /// <summary>
    /// Claims the life attached to message mid, then runs Callback when the server answers.
    /// Callback is stored in the shared Call_ServerSend_CallBack field, so a later call made before
    /// this reply arrives replaces it.
    /// </summary>
    public void GetLifeByMessageForNetwork(int mid, System.Action Callback)
    {
        Call_ServerSend_CallBack = Callback;

        JSONObject json = new JSONObject();
        json.AddField("cmd", "message_receipt");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        // The global id is used when it is set. Otherwise the locally stored id is copied into
        // GameGlobalData first, unless it is "none". Unlike other requests, "off" is not excluded
        // here, and with neither id the params carry no identity.
        if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        else if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
        {
            GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
            AddDeviceAndVersionAndCAUID(ref param);
        }

        param.AddField("mid", mid);

        json.AddField("params", param);

        CallforReceiptHeart(json.ToString());
    }

    /// <summary>
    /// Sends a Facebook invite. It does not set Call_ServerSend_CallBack, so when the reply arrives
    /// CallforSendHeart invokes whatever callback the last life request stored.
    /// </summary>
    public void FaceBookInviteAppRequestServer(string recvURL)
    {
        JSONObject json = new JSONObject();

        json.AddField("cmd", "message_invite");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        else if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
        {
            GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
            AddDeviceAndVersionAndCAUID(ref param);
        }
        param.AddField("recvURL", recvURL);

        json.AddField("params", param);

        CallforSendHeart(json.ToString());
    }

    /// <summary>
    /// Sends a Facebook app request with its message type and form. Like the invite, it leaves
    /// Call_ServerSend_CallBack unchanged, so the reply runs the last stored callback.
    /// </summary>
    public void FaceBookAppRequestServer(string recvURL, int messageType, int messageForm)
    {
        JSONObject json = new JSONObject();

        json.AddField("cmd", "message_send");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        else if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
        {
            GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
            AddDeviceAndVersionAndCAUID(ref param);
        }

        param.AddField("recvURL", recvURL);
        param.AddField("message_type", messageType);
        param.AddField("message_form", messageForm);

        json.AddField("params", param);

        CallforSendHeart(json.ToString());
    }

    /// <summary>
    /// Sends a life to the friend whose id is friendCAUID. The sender's identity is added here
    /// without checking for "none" or "off".
    /// </summary>
    public void LifeSendNetwork(string friendCAUID, System.Action Callback)
    {
        Call_ServerSend_CallBack = Callback;

        JSONObject json = new JSONObject();

        json.AddField("cmd", "social_life");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();
        param.AddField("to", friendCAUID);
        AddDeviceAndVersionAndCAUID(ref param);

        json.AddField("params", param);

        CallforSendHeart(json.ToString());
    }

    /// <summary>
    /// The callback is read from the shared field when the reply arrives, not when the request is
    /// sent. A transport error only logs and hides the loading animation, and the callback is not
    /// invoked.
    /// </summary>
    private void CallforSendHeart(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                if (Call_ServerSend_CallBack != null)
                {
                    Call_ServerSend_CallBack();
                }
            },
            (errorCode) =>
            {
                Debug.Log("error");
                ShowLoadingAnimation(false, false);
            },
            string.Empty
        );
    }

    /// <summary>
    /// Behaves the same as CallforSendHeart; it is the sender used for claiming lives from
    /// messages.
    /// </summary>
    private void CallforReceiptHeart(string message)
    {
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                if (Call_ServerSend_CallBack != null)
                {
                    Call_ServerSend_CallBack();
                }
            },
            (errorCode) =>
            {
                Debug.Log("error");
                ShowLoadingAnimation(false, false);
            },
            string.Empty
        );
    }
    #endregion

    #region Receive Life Data

    /// <summary>
    /// Downloads the message list into GameData.messageInfo and then hands go back to OnComplete.
    /// OnComplete runs after success, after a malformed reply and after a transport error alike, so
    /// the caller is always released.
    /// </summary>
    public void GetMessageList(GameObject go, Action<GameObject> OnComplete)
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", "message_get");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        if (GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID)
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }
        else if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
        {
            GameGlobalData.SetCAUID(Singleton<LocalDataManager>.Instance.GetCAUID());
            AddDeviceAndVersionAndCAUID(ref param);
        }

        json.AddField("params", param);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, json.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                JSONObject receive_data = new JSONObject(response.DataAsText);

                if (receive_data == null)
                {
                    SendJsonError(cmd, retry);
                }
                else if (receive_data.list == null)
                {
                    SendJsonListError(cmd, retry);
                }

                if (receive_data != null && receive_data.list != null)
                {
                    for (int i = 0; i < receive_data.list.Count; i++)
                    {
                        // Only the entry whose "id" equals its position is accepted. With this
                        // single command sent as id 0, that is the entry at index 0.
                        if (receive_data.list[i].keys.Contains("result") && receive_data.list[i]["id"].i == i)
                        {
                            // The whole entry is deserialized with JsonUtility into ItemMessage.
                            // Its result list replaces messageList as a new list rather than being
                            // merged into the old one.
                            ItemMessage guestData = JsonUtility.FromJson<ItemMessage>(receive_data.list[i].ToString());
                            messageList = guestData.result;
                            break;
                        }
                    }
                }

                if (OnComplete != null)
                {
                    OnComplete(go);
                }
            },
            (errorCode) =>
            {
                Debug.Log("error");
                if (OnComplete != null)
                {
                    OnComplete(go);
                }
            },
            string.Empty
        );
    }
    #endregion

    #region add server sript

    /// <summary>
    /// These DataParseForUnity helpers deserialize a reply's JSON text with JsonUtility and keep
    /// the object in a field. The Try/Is/Can methods below read those fields.
    /// </summary>
    void DatatParseForUnity_MyGachaReward(string data)
    {

        myAllRewardList = JsonUtility.FromJson<GachRewardAllList>(data);
    }

    void DataParseForUnity_GachaRewardItem(string data)
    {
        gachaRewardItemList = JsonUtility.FromJson<GachaList>(data);
    }

    void DataParseForUnity_CostuemSpec(string data)
    {
        costuemSpecList = JsonUtility.FromJson<CostumeInfo>(data);
    }

    void DataParseForUnity_WelcomebackOver7Days(string data)
    {
        welcomebackOver7DaysRewardInfo = JsonUtility.FromJson<WelcomebackRewardInfo>(data);
    }

    /// <summary>
    /// On success info receives the stored reference; when nothing has been parsed it is left
    /// unchanged and false is returned.
    /// </summary>
    public bool TryToGetWelcomeOver7Days(ref WelcomebackRewardInfo info)
    {
        if (welcomebackOver7DaysRewardInfo == null)
        {
            return false;
        }
        info = welcomebackOver7DaysRewardInfo;
        return true;
    }

    /// <summary>
    /// A user counts as a returning user only when reward info was parsed and its rewardInfo list
    /// has at least one entry.
    /// </summary>
    public bool IsWelcomebackOver7DaysUser()
    {
        if (welcomebackOver7DaysRewardInfo != null && welcomebackOver7DaysRewardInfo.rewardInfo.Count != 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only a can_receive value of exactly 1 allows the reward; any other value, or no parsed info,
    /// returns false.
    /// </summary>
    public bool CanReceiveOver7DaysReward()
    {
        if (welcomebackOver7DaysRewardInfo != null && welcomebackOver7DaysRewardInfo.can_receive == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Keeps the parsed treasure-check object and also copies its rank list, sub-level list,
    /// remaining time, rewards and id into GameData through the tBox properties.
    /// </summary>
    void DataParseForUnity_treasureCheck(string data)
    {
        treasureCheckInfo = JsonUtility.FromJson<TreasureCheckInfo>(data);
        tBoxlevelInfoList = treasureCheckInfo.tboxGameRankList;
        tBoxsubLevelInfo = treasureCheckInfo.subTboxGameList;
        tBoxRemainTime = treasureCheckInfo.tboxRemainTime;
        tBoxRewardList = treasureCheckInfo.tboxRewardList;
        tboxID = treasureCheckInfo.tboxID;
    }


    /// <summary>
    /// Keeps the parsed treasure result; the branches below only write log messages depending on
    /// what the reply contained.
    /// </summary>
    void DataParseForUnity_treasureResult(string data)
    {
        treasureResult = JsonUtility.FromJson<TreasureResult_Json>(data);
        if (treasureResult == null)
        {
            Debug.Log("okok");
        }
        else if (treasureResult.rewardInfo == null)
        {
            Debug.Log("okok11");
        }
        else
        {
            Debug.Log("okok22" + treasureResult.rewardInfo.Count);
            if (treasureResult.rewardInfo.Count > 0 && GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
            }
        }
    }

    /// <summary>
    /// Keeps the coin-sale result and copies its sale info and sale list into GameData.
    /// </summary>
    void DataParseForUnity_CoinSaleResult(string data)
    {
        coinSaleResult = JsonUtility.FromJson<CoinSaleResult_Json>(data);
        coinSaleInfo = coinSaleResult.coinSaleInfo;
        coinSaleList = coinSaleResult.coinSaleList;
    }


    /// <summary>
    /// Stores the quest progress, basic info and extra info from a game result into GameData, then
    /// reports each quest through FacebookManager.
    /// </summary>
    void DataParseForUnity_GameResultForQuest(string data)
    {
        gameResultQuest = JsonUtility.FromJson<QuestResult_Json>(data);
        questInfoList = gameResultQuest.questProcessInfo;
        questBasicInfo = gameResultQuest.questBasicInfo;
        questExtraInfo = gameResultQuest.questExtraInfo;

        // The lobby is told about the quest state only when GameGlobalData.MAIN_SCENE equals
        // LOBBY_SCENE.
        if (GameGlobalData.MAIN_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.Set3QuestsComplete();
        }

        // One analytics event is sent per quest entry, with the analytics call's two flags passed
        // as false. questProcessBy is set to 2 only when at least one quest arrived.
        if (questInfoList != null && questInfoList.Count > 0)
        {
            for (int i = 0; i < questInfoList.Count; i++)
            {
                Singleton<FacebookManager>.Instance.SendAppEventQuestInfo(questInfoList[i].qid, questInfoList[i].q_order, questInfoList[i].q_goal,
             questInfoList[i].process_value, questInfoList[i].q_goal_num, questInfoList[i].q_reward_1_num, questInfoList[i].q_reward_1, false, false);
            }

            GameGlobalData.questProcessBy = 2;
        }
    }

    /// <summary>
    /// Keeps the parsed extra-quest reward reply for later use.
    /// </summary>
    void DataParseForUnity_ExtraQuestReward(string data)
    {
        extraQuestreward = JsonUtility.FromJson<ExtraQuestResult_Json>(data);
    }

    public void ParseGameInit(string data)
    {


    }
        #endregion



    /// <summary>
    /// Stores questAction in QuestActionDelegate for the reply handler, shows the loading
    /// animation, and sends "quest_view_ad" followed by "quest_process" together in one message.
    /// </summary>
    public void AdViewAndCallNetwork(System.Action questAction)
    {
        QuestActionDelegate = questAction;
        ShowLoadingAnimation(true, true);

        JSONObject json = new JSONObject();

        json.AddField("cmd", "quest_view_ad");
        json.AddField("id", 0);

        JSONObject param = new JSONObject();

        // Both commands get the identity only when the stored id is not "none" or "off".
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param);
        }

        json.AddField("params", param);

        // The second command carries id 1 so it can be told apart from the first command, which
        // uses id 0.
        JSONObject json2 = new JSONObject();

        json2.AddField("cmd", "quest_process");
        json2.AddField("id", 1);

        JSONObject param2 = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref param2);
        }

        json2.AddField("params", param2);

        // tmp gathers both command objects through Add, and the pair is serialized and sent as one
        // message.
        JSONObject tmp = new JSONObject();
        tmp.Add(json);
        tmp.Add(json2);
        CallforAdViewQuestByBestHTTP(tmp.ToString());
    }
}
