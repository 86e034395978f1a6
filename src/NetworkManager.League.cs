/*
 * Builds JSON command requests for the game server and handles their replies for coin-bought
 * lives, coin sales, starter-pack popup eligibility, one-time free life and move flags, and the
 * league flow. Each request is a JSONObject with cmd, id and params, usually with device, version
 * and CAUID fields added, sent through ServerProxy.SendMessage with the shared retry and timeout
 * settings. Success handlers read reply items by position and route the results into userInfo,
 * other managers and popups. The league path starts with league_check, whose reply sets the league
 * type, timers and lobby button and may chain league_join; league_rank replies fill
 * leagueMemberList and decide when isLeagueNetworking is cleared. UI work runs only in the
 * matching scene, and elsewhere the league handlers log a warning and send
 * SendAppLeagueTimeFailed.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Purchasing;

using UnityEngine.Networking;
using BestHTTP;


public partial class NetworkManager : Singleton<NetworkManager> {

    // userInfo.league_type values (0: beginner, not in a tier league yet)
    public const int PLAYER_BRONZE_LEAGUE = 1;
    public const int PLAYER_SILVER_LEAGUE = 2;
    public const int PLAYER_GOLD_LEAGUE = 3;
    public const int PLAYER_DIAMOND_LEAGUE = 4;

    /// <summary>
    /// Buys lives with coins by batching two commands into one request, life_buy with id 0 and
    /// user_info with id 1, so a single round trip also returns the refreshed user record. The coin
    /// total is captured first so the success handler can report how many coins the purchase took.
    /// </summary>
    public void SendLifeBuy() {
        // Snapshot taken before the request; CallforLifeBuyByBestHTTP subtracts the coin value it
        // reads after the reply, so 500 here and 400 afterwards reports 100 coins.
        diffItemCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
        
        // The loading animation stays up until either callback in CallforLifeBuyByBestHTTP turns
        // it off.
        ShowLoadingAnimation(true, true);
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("cmd", "life_buy");
        jsonObject.AddField("id", 0);

        JSONObject lifeObject = new JSONObject();
        // Device, version and CAUID fields are attached only when the stored CAUID is neither
        // CAUID_NONE nor CAUID_OFF; otherwise params carries just iid and hash.
        if(Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_NONE && Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_OFF) {
            AddDeviceAndVersionAndCAUID(ref lifeObject);
        }

        lifeObject.AddField("iid", 1);

		// A fresh GUID per purchase is kept in heartBuyHash and sent as hash; both callbacks reset
		// it to an empty string once the reply or the error arrives.
		heartBuyHash = Guid.NewGuid().ToString();
        lifeObject.AddField("hash", heartBuyHash);

        jsonObject.AddField("params", lifeObject);

        JSONObject userObject = new JSONObject();
        userObject.AddField("cmd", "user_info");
        userObject.AddField("id", 1);

        JSONObject userObjectParam = new JSONObject();
        // The user_info params follow the same CAUID rule as the life_buy params.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_NONE && Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_OFF) {
            AddDeviceAndVersionAndCAUID(ref userObjectParam);
        }

        userObject.AddField("params", userObjectParam);

        // Add appends both commands to mainObject in order, life_buy first and user_info second,
        // which is the order the reply handler expects when it matches items by index.
        JSONObject mainObject = new JSONObject();
        mainObject.Add(jsonObject);
        mainObject.Add(userObject);

        CallforLifeBuyByBestHTTP(mainObject.ToString());
    }

    /// <summary>
    /// Sends the batched life purchase. On success it walks the reply list and accepts an item only
    /// when it has a result key and its id equals its position, so item 0 answers life_buy and item
    /// 1 answers user_info.
    /// </summary>
    private void CallforLifeBuyByBestHTTP(string message) 
        {
        ServerProxy serverProxy = new ServerProxy();
        // SendMessage gets the shared retry count and both timeouts from the NetworkManager
        // instance, a success callback, an error callback and a label string for this request.
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            JSONObject jsonObject = new JSONObject(response.DataAsText);
            int result = 1;

            if(jsonObject == null) {
                SendJsonError(cmd, retry);
            } else if(jsonObject.list == null) {
                SendJsonListError(cmd, retry);
            }
            

            if(jsonObject != null && jsonObject.list != null && jsonObject.list.Count > 0) {
                for(int i = 0; i < jsonObject.list.Count; i++) {
                    if (jsonObject.list[i].keys.Contains("result") == true && jsonObject.list[i]["id"].i == i) {
                        if(i == 0) {
                            result = int.Parse(jsonObject.list[i]["result_code"].str);
                            if(result == 0 && string.IsNullOrEmpty(heartBuyHash)) {
                                break;
                            } else {
                                result = 1;
                            }
                        }
                        if(i == 1) {
                            // The user_info payload goes to SetUserInfo; the coin comparison below
                            // reads userInfo.coin after this call.
                            SetUserInfo(jsonObject.list[i]["result"]);
                        }
                    }
                }

                // Reports diffItemCoin minus the current userInfo.coin as the coins consumed,
                // under the LIFE subcategory.
                Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Life", "Life Pack : 5 Lives Items(10)", COIN_CONSUME_SUBCATEGORY.LIFE);

                // Lives are topped up and the shop popup for the current scene is told of success
                // whenever the reply list is non-empty; scenes other than lobby and in-game get no
                // popup callback.
                Singleton<LifeManager>.Instance.AddLifeMax();
                
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    PopupSingleton<LifeShopPopup>.Instance.OnPurchaseSuccessed();
                else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                    PopupSingleton<InGameLifeShopPopup>.Instance.OnPurchaseSuccessed();

                
                
            }
          
            // Cleared here on success and below on error, so the hash stays empty until the next
            // SendLifeBuy sets a new one.
            heartBuyHash = string.Empty;
            ShowLoadingAnimation(false, false);
        }, (errorCode) => {
            // On a transport failure, the shop popup for the lobby or the in-game scene is told
            // that the purchase failed, and no lives are added.
            Debug.Log("error");
            
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                PopupSingleton<LifeShopPopup>.Instance.OnPurchaseFailed();
            else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                PopupSingleton<InGameLifeShopPopup>.Instance.OnPurchaseFailed();
                    
            heartBuyHash = string.Empty;
            ShowLoadingAnimation(false, false);
        }, "8888_Life_BUY");

     }

    /// <summary>
    /// Asks the server for the current coin sale with get_coin_sale. The spinner is shown only in
    /// the lobby, but the reply handler hides it in every scene.
    /// </summary>
    public void CheckSaleData() {

        if( GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE ) {
            ShowLoadingAnimation(true, true);
        }

        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("cmd", "get_coin_sale");
        jsonObject.AddField("id", 0);
        JSONObject saleObject = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_NONE && Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_OFF) {
            AddDeviceAndVersionAndCAUID(ref saleObject);
        }

        jsonObject.AddField("params", saleObject);

        CallforGetCoinSaleByBestHTTP(jsonObject.ToString());

    }

    /// <summary>
    /// Hands item 0's result, re-serialized as text, to DataParseForUnity_CoinSaleResult, then
    /// triggers the scene's sale check: in the lobby only when coinSaleInfo is non-null, and in the
    /// in-game scene unconditionally.
    /// </summary>
    private void CallforGetCoinSaleByBestHTTP(string message) {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {

            JSONObject jsonObject = new JSONObject(response.DataAsText);

            if (jsonObject == null) {
                SendJsonError(cmd, retry);
            } else if (jsonObject.list == null) {
                        SendJsonListError(cmd, retry);
            }

            if ( jsonObject != null && jsonObject.list != null)
            {
                for (int i = 0; i < jsonObject.list.Count; i++)
                {


                    if (jsonObject.list[i].keys.Contains("result") == true && jsonObject.list[i]["id"].i == i)
                    {
                        if (i == 0)
                        {
                            // ToString() turns the result node back into JSON text for the parser.
                            DataParseForUnity_CoinSaleResult(jsonObject.list[i]["result"].ToString());
                        }
                    }
                }
            }

            ShowLoadingAnimation(false, true);

            if( GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE ) {
                // coinSaleInfo is not assigned in this handler; the lobby check runs only if it
                // already holds a value.
                if(coinSaleInfo != null) {
                    Singleton<Lobby>.Instance.CheckCoinSaleForLobby();
                }
            } else if( GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE ) {
                Singleton<GamePlay>.Instance.CheckSale();
            }
        }, (errorCode) => {
            // Errors only hide the spinner; no scene sale check runs.
            Debug.Log("error");
            ShowLoadingAnimation(false, false);
        }, "8888_GET_SALE_COIN");
    }

    /// <summary>
    /// Returns the package whose pid is 1, or null when packageList is null or holds no such entry.
    /// </summary>
    public PackageList_Json GetStarterPackageInfo() {
        if(packageList == null)
            return null;
        
        return packageList.Where(item => item.pid == 1).FirstOrDefault();
    }

    /// <summary>
    /// Queues the starter pack popup under a one-day flag. Nothing happens without package data or
    /// network, and the flag is set before queueing because the eligibility test requires
    /// GetOneDaySPData() to be 0.
    /// </summary>
    public void CheckOneDayStarterPack() {
        if(packageList == null || packageList.Count == 0 || Application.internetReachability == NetworkReachability.NotReachable)
            return;

        PackageList_Json starterPack = GetStarterPackageInfo();

        if(starterPack == null) {
            Debug.LogError("Can't find starter package info");
            return;
        }

        // Every condition must hold: game_level at least unlock_level, pay_count 0 or less,
        // registration age at least reg_since_ago, the one-day flag still 0, and popup id 39
        // neither queued nor showing. For example, unlock_level 10 with game_level 9 stops here.
        if(userInfo.game_level >= starterPack.unlock_level && userInfo.pay_count <= 0 && Singleton<LocalDataManager>.Instance.GetRegSinceAgo() >= starterPack.reg_since_ago && Singleton<LocalDataManager>.Instance.GetOneDaySPData() == 0 && POPUP_DEFINE.IsContain(39) == false && POPUP_DEFINE.POPUP_STATE != 39) {
            Singleton<LocalDataManager>.Instance.SetOneDaySPData();

            // Location 0 marks this path; CheckStarterPack stores its caller's value instead.
            Singleton<NetworkManager>.Instance.popupLocation = 0;
            // Before the start-up popups have been checked, the popup goes into the lobby's
            // first-show list; afterwards it is queued directly in POPUP_DEFINE.
            if(GameGlobalData.isCheckedGameStartUpPopup == false) {
                Singleton<Lobby>.Instance.FirstShowPopupList.Add((int)POPUP_DEFINE.STARTER_PACK);
            } else {
                POPUP_DEFINE.Add((int)POPUP_DEFINE.STARTER_PACK);
            }
        }

    }

    /// <summary>
    /// Queues the starter pack popup from a caller-given location. It uses the same level, payment
    /// and registration tests as CheckOneDayStarterPack but not the one-day flag, and it also
    /// returns early while an event sale is on or when showBeforeCoinshop holds 85.
    /// </summary>
    public void CheckStarterPack(int popupLocation) {
        if(packageList == null || packageList.Count == 0 || Application.internetReachability == NetworkReachability.NotReachable)
            return;

        PackageList_Json starterPack = GetStarterPackageInfo();

        if(starterPack == null) {
            Debug.LogError("Can't find starter package info");
            return;
        }

        if(Singleton<EventSaleManager>.Instance.IsEventOn()) {
            return;
        }

        if(GameGlobalData.showBeforeCoinshop.IsExist(85)) {
            return;
        }

        if(userInfo.game_level >= starterPack.unlock_level && userInfo.pay_count <= 0 && Singleton<LocalDataManager>.Instance.GetRegSinceAgo() >= starterPack.reg_since_ago && POPUP_DEFINE.IsContain(39) == false && POPUP_DEFINE.POPUP_STATE != 39) {
            Singleton<NetworkManager>.Instance.popupLocation = popupLocation;
            POPUP_DEFINE.Add((int)POPUP_DEFINE.STARTER_PACK);
        }
    }

    /// <summary>
    /// Tells the server with set_life_once that the first free life has been granted. The reply is
    /// only logged when item 0 has a success key, and errors are ignored.
    /// </summary>
    public void RequestSetEarnFreeLifeForFirstZeroLife() {

        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("cmd", "set_life_once");
        jsonObject.AddField("id", 0);

        JSONObject lifeObject = new JSONObject();
        if(Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_NONE && Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_OFF) {
            AddDeviceAndVersionAndCAUID(ref lifeObject);
        }

        lifeObject.AddField("iid", GameGlobalData.iid_FIRST_FREE_LIFE);

        jsonObject.AddField("params", lifeObject);

        ServerProxy serverProxy = new ServerProxy();

        serverProxy.SendMessage(serverURL, jsonObject.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) =>
        {
            JSONObject responseObject = new JSONObject(response.DataAsText);

            if(responseObject.list[0].keys.Contains("success")) {
                Debug.Log("[TP_NET] set_life_once success");
            }
        }, (errorCode) => {
            
        }, string.Empty);

    }

    /// <summary>
    /// Sends set_move_once and calls OnFinished after either success or failure, so a caller
    /// waiting on it always continues; passing null is allowed.
    /// </summary>
    public void RequestSetEarnFreeMoveForFirstFail(Action OnFinished = null) {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("cmd", "set_move_once");
        jsonObject.AddField("id", 0);
        
        JSONObject gameObject = new JSONObject();
        if(Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_NONE && Singleton<LocalDataManager>.Instance.GetCAUID() != GameGlobalData.CAUID_OFF) {
            AddDeviceAndVersionAndCAUID(ref gameObject);
        }

        gameObject.AddField("iid", 1);
        gameObject.AddField("bundle_id", 1);

        jsonObject.AddField("params", gameObject);

        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, jsonObject.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            if(OnFinished != null) {
                OnFinished();
            }
        }, (errorCode) => {
            if(OnFinished != null) {
                OnFinished();
            }
        }, string.Empty);
    }

    #region League Networking
    /// <summary>
    /// League replies use this to decide whether lobby-only objects, such as Lobby, StageManager's
    /// picture and LeagueRankingPopup, may be touched.
    /// </summary>
    private bool IsLobbyScene() {
        return GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE;
    }

    /// <summary>
    /// Starts the league flow with league_check and returns early when ca_uid is null, "off" or
    /// "none". Before sending, it marks the join as incomplete and the league request as in flight.
    /// </summary>
    public void CheckLeagueJoinable()
    {
        // League System Off이면 안하게.
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
            return;
        
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off" || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none") {
            return;
        }

        GameGlobalData.leagueJoinComplete = false;

        // The check reply handler does not change this flag; in this file it is cleared by
        // LoadLeagueRankDataToShow.
        GameGlobalData.isLeagueNetworking = true;

        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("cmd", "league_check");
        jsonObject.AddField("id", 0);

        JSONObject devObj = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref devObj);

        jsonObject.AddField("params", devObj);

        // Print(false) renders compact JSON without pretty-printing.
        string jsonText = jsonObject.Print(false);

        CallforLeagueCheckByBestHTTP(jsonText);
    }

    /// <summary>
    /// Applies the league_check reply from item 0: end time, league type, beginner end level, gap
    /// time and max league. It then shows or hides the league button and may chain a join request.
    /// Outside the lobby, each UI step is skipped, logged and reported through
    /// SendAppLeagueTimeFailed.
    /// </summary>
    private void CallforLeagueCheckByBestHTTP(string message) 
    {
        ServerProxy serverProxy = new ServerProxy();

        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            JSONObject jsonObject = new JSONObject(response.DataAsText);

            if (jsonObject == null) {
                SendJsonError(cmd, retry);
            } else if (jsonObject.list == null) {
                SendJsonListError(cmd, retry);
            }

            if(jsonObject != null && jsonObject.list != null && jsonObject.list.Count != 0) {
                if (jsonObject.list[0].keys.Contains("league_end_time") == true) {
                    leagueEndTime = int.Parse( jsonObject.list[0]["league_end_time"].ToString() ); // Unix Timestamp
                }

                // join_league_type takes priority over join_league. Either may arrive as a number
                // or as a numeric string, and both paths end in userInfo.league_type.
                if ( jsonObject.list[0].keys.Contains("join_league_type") == true) {
                    
                    if(jsonObject.list[0]["join_league_type"].type == JSONObject.Type.NUMBER) {
                        Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(jsonObject.list[0]["join_league_type"].ToString());
                    } else {
                        string tmp_join_league = jsonObject.list[0]["join_league_type"].str;
                        Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(tmp_join_league);
                    }

                    // The player picture is refreshed only in the lobby and only when the player
                    // is in a tier league, meaning a type above 0.
                    if ( IsLobbyScene() ) {
                        if (Singleton<StageManager>.Instance.myPicture != null && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                            Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                    }
                    else {
                        Debug.LogWarning("[LEAGUE] : CallforLeagueCheckByBestHTTP() access StageManager::SetUserImage()");
                        Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                    }

                }
                else if (jsonObject.list[0].keys.Contains("join_league") == true) {
                    if (jsonObject.list[0]["join_league"].type == JSONObject.Type.NUMBER) {
                        Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(jsonObject.list[0]["join_league"].ToString());
                    } else {
                        string tmp_join_league = jsonObject.list[0]["join_league"].str;
                        Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(tmp_join_league);
                    }
                    
                    if ( IsLobbyScene() ) {
                        if (Singleton<StageManager>.Instance.myPicture != null && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                            Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
                    }
                    else {
                        Debug.LogWarning("[LEAGUE] : CallforLeagueCheckByBestHTTP() access StageManager::SetUserImage()");
                        Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                    }
                }
                
                // The beginner end level is handled only when the reply carried a league type.
                if(jsonObject.list[0].keys.Contains("join_league_type") || jsonObject.list[0].keys.Contains("join_league")) {
                    if (jsonObject.list[0].keys.Contains("league_end_level") == true) {
                        // Type 0 is the beginner state, and the stored end level is set only then;
                        // any other type resets a non-zero stored value to 0.
                        if (Singleton<NetworkManager>.Instance.userInfo.league_type == 0) {

                            int endLevel = 0;
                            
                            if (jsonObject.list[0]["league_end_level"].type == JSONObject.Type.NUMBER) {
                                endLevel = int.Parse(jsonObject.list[0]["league_end_level"].ToString());
                            }
                            else if (jsonObject.list[0]["league_end_level"].type == JSONObject.Type.STRING) {
                                string parse = jsonObject.list[0]["league_end_level"].str;
                                endLevel = int.Parse(parse);
                            }

                            // Raises the server value to at least max(16, leagueStartLevel) + 5.
                            // With leagueStartLevel 20 and a server value of 18 the result is 25;
                            // with leagueStartLevel 10 the floor is 21.
                            endLevel = Mathf.Max(endLevel, Mathf.Max(16, GameGlobalData.leagueStartLevel) + 5);

                            Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(endLevel);
                        }
                        else {
                            if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0)
                                Singleton<LocalDataManager>.Instance.SetBeginnerEndLevel(0);
                        }
                    }
                }

                // gapTime keeps its previous value when gap_time is absent or is neither a number
                // nor a string.
                if (jsonObject.list[0].keys.Contains("gap_time") == true ) {
                    
                    if (jsonObject.list[0]["gap_time"].type == JSONObject.Type.NUMBER) {
                        gapTime = int.Parse( jsonObject.list[0]["gap_time"].ToString() );
                    }
                    else if (jsonObject.list[0]["gap_time"].type == JSONObject.Type.STRING) {
                        string parse = jsonObject.list[0]["gap_time"].str;
                        gapTime = int.Parse(parse);
                    }
                }

                // A max_league_type of any type other than number or string resets myMaxLeagueType
                // to 0; when the key is absent the old value is kept.
                if(jsonObject.list[0].keys.Contains("max_league_type")) {
                    if (jsonObject.list[0]["max_league_type"].type == JSONObject.Type.NUMBER) {
                        myMaxLeagueType = int.Parse( jsonObject.list[0]["max_league_type"].ToString() );
                    }
                    else if (jsonObject.list[0]["max_league_type"].type == JSONObject.Type.STRING) {
                        string parse = jsonObject.list[0]["max_league_type"].str;
                        myMaxLeagueType = int.Parse(parse);
                    }
                    else {
                        myMaxLeagueType = 0;
                    }
                }


                // Runs after every non-empty reply, so the ranking popup re-evaluates the max
                // league even when max_league_type was missing.
                if ( IsLobbyScene() )
                    PopupSingleton<LeagueRankingPopup>.Instance.CheckMyMaxLeague();
                else {
                    Debug.LogWarning("[LEAGUE] : CallforLeagueCheckByBestHTTP() call LeagueRankingPopup.Instance.CheckMyMaxLeague()");
                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                }


                // With a message present, league_available Y together with join_available N shows
                // the button and icon without sending a join request. A message of "no league"
                // hides them and sets noLeague, and any other message changes nothing here.
                if (jsonObject.list[0].keys.Contains("message") == true) {
                    if (jsonObject.list[0].keys.Contains("league_available") == true && jsonObject.list[0].keys.Contains("join_available") == true
                        && jsonObject.list[0]["league_available"].str == "Y" && jsonObject.list[0]["join_available"].str == "N") {
                        noLeague = false;
                        if ( IsLobbyScene() )
                            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);
                        else {
                            Debug.LogWarning("[LEAGUE] : CallforLeagueCheckByBestHTTP() access Lobby");
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }
                        Singleton<NetworkManager>.Instance.showLeagueIcon = true;
                    }
                    else if (jsonObject.list[0]["message"].str == "no league") {
                        noLeague = true;

                        if ( IsLobbyScene() )
                            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
                        else {
                            Debug.LogWarning("[LEAGUE] : CallforLeagueCheckByBestHTTP() access Lobby");
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }
                        Singleton<NetworkManager>.Instance.showLeagueIcon = false;
                    }
                }
                else {
                    // Without a message, the button and icon are shown, and a join request follows
                    // only when both availability flags are Y.
                    noLeague = false;
                    if ( IsLobbyScene() )
                        Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);
                    else {
                        Debug.LogWarning("[LEAGUE] : CallforLeagueCheckByBestHTTP() access Lobby");
                        Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                    }
                    Singleton<NetworkManager>.Instance.showLeagueIcon = true;

                    if (jsonObject.list[0]["league_available"].str == "Y" && jsonObject.list[0]["join_available"].str == "Y") {
                        // RequestLeagueJoin repeats the ca_uid checks and resets
                        // leagueJoinComplete before it sends.
                        RequestLeagueJoin();
                    }
                }
            }
        }, (errorCode) => {
            // Errors only hide the spinner; isLeagueNetworking keeps the value the caller set.
            ShowLoadingAnimation(false, false);
        }, "8888_LEAGUE_CHECK");
    }

    /// <summary>
    /// Sends league_join under the same ca_uid guard as the check; leagueJoinComplete stays false
    /// unless the reply's result is 1.
    /// </summary>
    public void RequestLeagueJoin() {
        // League System Off이면 안하게.
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
            return;
        
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off" || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none") {
            return;
        }

        GameGlobalData.leagueJoinComplete = false;

        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("cmd", "league_join");
        jsonObject.AddField("id", 0);

        JSONObject devObj = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref devObj);

        jsonObject.AddField("params", devObj);

        string jsonText = jsonObject.Print(false);

        CallforRequestLeagueJoinByBestHTTP(jsonText);
    }

    private void CallforRequestLeagueJoinByBestHTTP(string message) 
    {
        ServerProxy serverProxy = new ServerProxy();

        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            JSONObject jsonObject = new JSONObject(response.DataAsText);

            if (jsonObject == null) {
                SendJsonError(cmd, retry);
            } else if (jsonObject.list == null) {
                SendJsonListError(cmd, retry);
            }

            if(jsonObject != null && jsonObject.list != null && jsonObject.list.Count != 0) {
                if (jsonObject.list[0].keys.Contains("result") == true ) {
                    // A value of -1 stands for a result that was neither a number nor a string,
                    // which leaves leagueJoinComplete false; 1 as a number or "1" as a string both
                    // set it true.
                    int tmpValue = -1;
                    if (jsonObject.list[0]["result"].type == JSONObject.Type.NUMBER)
                        tmpValue = int.Parse(jsonObject.list[0]["result"].ToString());
                    else if (jsonObject.list[0]["result"].type == JSONObject.Type.STRING) {
                        string tmp = jsonObject.list[0]["result"].str;
                        tmpValue = int.Parse(tmp);
                    }

                    if (tmpValue == 1)
                        GameGlobalData.leagueJoinComplete = true;
                }
                // A "no league" message after joining hides the button and icon the same way the
                // check reply does.
                if ( jsonObject.list[0].keys.Contains("message") == true ) {
                    if (jsonObject.list[0]["message"].str == "no league") {
                        noLeague = true;

                        if ( IsLobbyScene() )
                            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
                        else {
                            Debug.LogWarning("[LEAGUE] : CallforRequestLeagueJoinByBestHTTP() access Lobby");
                            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                        }
                        Singleton<NetworkManager>.Instance.showLeagueIcon = false;
                    }
                }
            }
        }, (errorCode) => {
            ShowLoadingAnimation(false, false);
        }, "8888_LEAGUE_JOIN");
    }

    /// <summary>
    /// Requests the league ranking with league_rank; unlike the check and join requests, it sends
    /// without the ca_uid guard.
    /// </summary>
    public void RequestLeagueRank() {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("cmd", "league_rank");
        jsonObject.AddField("id", 0);

        JSONObject devObj = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref devObj);

        jsonObject.AddField("params", devObj);

        string jsonText = jsonObject.Print(false);

        CallforRequestLeagueRankByBestHTTP(jsonText);
    }

    private void CallforRequestLeagueRankByBestHTTP(string message) 
    {
        ServerProxy serverProxy = new ServerProxy();

        serverProxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) => {
            // The reply text goes to LoadLeagueRankDataToShow together with the command and retry
            // values passed to this callback.
            LoadLeagueRankDataToShow(response.DataAsText, cmd, retry);
        }, (errorCode) => {
            // Failures are reported through SendOurServerCount, with the error code in the
            // message, before the spinner is hidden.
            Singleton<NetworkManager>.Instance.SendOurServerCount($"[TP] CallforRequestLeagueRankByBestHTTP - {errorCode}","");
            ShowLoadingAnimation(false, false);
        }, "8888_LEAGUE_RANK");
    }

    /// <summary>
    /// Turns a league_rank reply into leagueMemberList and the player's league type. It then
    /// updates the lobby league text and releases isLeagueNetworking, or waits for certain popups
    /// to close first.
    /// </summary>
    public void LoadLeagueRankDataToShow(string result, string cmd, int retry) {

        JSONObject jsonObject = new JSONObject(result);

        if (jsonObject == null) {
            SendJsonError(cmd, retry);
        } else if (jsonObject.list == null) {
            SendJsonListError(cmd, retry);
        }

        // A message reply means there is no ranking to show. "no league" closes the ranking popup,
        // and "not joined league" also closes it and checks for league rewards, in the lobby only.
        if ( jsonObject.list[0].keys.Contains("message") == true ) {
            if (jsonObject.list[0]["message"].str == "no league") {
                if ( IsLobbyScene() )
                    PopupSingleton<LeagueRankingPopup>.Instance.Close();
                else {
                    Debug.LogWarning("[LEAGUE] : LeagueRankingPopup.Instance.Close()");
                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                }

            } else if (jsonObject.list[0]["message"].str == "not joined league") {
                if ( IsLobbyScene() ) {
                    PopupSingleton<LeagueRankingPopup>.Instance.Close();
                    CheckLeagueReward();
                }
                else {
                    Debug.LogWarning("[LEAGUE] : LeagueRankingPopup.Instance.Close() and CheckLeagueReward()");
                    Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
                }
            }
        }
        else if ( jsonObject.list[0].keys.Contains("result") == true ) {
            // An existing list is cleared and reused rather than replaced, so each reply's members
            // replace the previous ones.
            if (leagueMemberList == null)
                leagueMemberList = new List<UserInfo>();
            else
                leagueMemberList.Clear();

            for (int i = 0; i < jsonObject.list[0]["result"].Count; i++) {
                UserInfo tmpUser = new UserInfo();
                tmpUser.ca_uid = jsonObject.list[0]["result"][i]["ca_uid"].str;

                // fb_uid is copied only when it is a string, so any other type leaves the UserInfo
                // default.
                if (jsonObject.list[0]["result"][i]["fb_uid"].type == JSONObject.Type.STRING) {
                    tmpUser.fb_uid = jsonObject.list[0]["result"][i]["fb_uid"].str;
                }
                // honor_point may be a number or a numeric string; rank is parsed from the node's
                // text form.
                if (jsonObject.list[0]["result"][i]["honor_point"].type == JSONObject.Type.NUMBER) {
                    tmpUser.honor_point = int.Parse(jsonObject.list[0]["result"][i]["honor_point"].ToString());
                } else {
                    string tmp = jsonObject.list[0]["result"][i]["honor_point"].str;
                    tmpUser.honor_point = int.Parse(tmp);
                }
                tmpUser.fname = jsonObject.list[0]["result"][i]["fb_name"].str;
                tmpUser.leagueRank = int.Parse(jsonObject.list[0]["result"][i]["rank"].ToString());

                leagueMemberList.Add(tmpUser);
            }
        }

        // league_type may come with either reply shape, and it updates the picture under the same
        // lobby rule as the check reply.
        if(jsonObject.list[0].keys.Contains("league_type")) {
            if (jsonObject.list[0]["league_type"].type == JSONObject.Type.NUMBER) {
                Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(jsonObject.list[0]["league_type"].ToString());
            } else {
                string tmp_join_league = jsonObject.list[0]["league_type"].str;
                Singleton<NetworkManager>.Instance.userInfo.league_type = int.Parse(tmp_join_league);
            }

            if ( IsLobbyScene() ) {
                if (Singleton<StageManager>.Instance.myPicture != null && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                    Singleton<StageManager>.Instance.myPicture.GetComponent<UserPicture>().SetUserImage();
            }
            else {
                Debug.LogWarning("[LEAGUE] : LoadLeagueRankDataToShow access StageManager");
                Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
            }
        }

        // The fetch time is stamped as a UTC timestamp only for tier-league players, meaning a
        // type above 0.
        if (Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
            getLeagueDataLastTime = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
            Singleton<Lobby>.Instance.LeagueTimeAndTextShow();
            // While popup state 25, 22, STARTER_PACK, 36 or 38 is showing, KeepWaitFBPopupClosed
            // is started instead of clearing isLeagueNetworking here; any other state clears it at
            // once.
            if(POPUP_DEFINE.POPUP_STATE == 25 || POPUP_DEFINE.POPUP_STATE == 22 || POPUP_DEFINE.POPUP_STATE == (int)POPUP_DEFINE.STARTER_PACK || POPUP_DEFINE.POPUP_STATE == 36 || POPUP_DEFINE.POPUP_STATE == 38)
                StartCoroutine(KeepWaitFBPopupClosed());
            else 
                GameGlobalData.isLeagueNetworking = false;
        } else {
            // Outside the lobby, the flag is released so the league flow is not left marked in
            // flight, and the attempt is logged and reported.
            if(GameGlobalData.isLeagueNetworking == true)
                GameGlobalData.isLeagueNetworking = false;
            
            Debug.LogWarning("[LEAGUE] : LoadLeagueRankDataToShow access Lobby");
            Singleton<FacebookManager>.Instance.SendAppLeagueTimeFailed();
        }
    }

    /// <summary>
    /// Login-time variant of CheckLeagueJoinable with the same ca_uid guard and league_check body.
    /// It empties leagueMemberList first, leaves leagueJoinComplete unchanged and routes the reply
    /// to CallforLeagueCheckLoginByBestHTTP.
    /// </summary>
    public void CheckLeagueJoinableLogin() {
        // League System Off이면 안하게.
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
            return;
        
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off" || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none") {
            return;
        }

        GameGlobalData.isLeagueNetworking = true;

        if (leagueMemberList == null)
            leagueMemberList = new List<UserInfo>();
        else
            leagueMemberList.Clear();

        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("cmd", "league_check");
        jsonObject.AddField("id", 0);

        JSONObject devObj = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref devObj);

        jsonObject.AddField("params", devObj);

        string jsonText = jsonObject.Print(false);

        CallforLeagueCheckLoginByBestHTTP(jsonText);
    }
    #endregion
}
