using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Client side of the game server protocol.
///
/// Request: an HTTP POST to the game server address (NetworkManager.ServerURL) with one form field,
/// "commands", that holds either one command or a JSON array of commands:
///     {"cmd": "game_init_v2", "id": 0, "params": {"ca_uid": "...", "device": "android", "version": 100, ...}}
/// Answer: a JSON array with one answer object per command, in the order of the commands:
///     [{"id": 0, "success": true, "result": ...}]
/// The callers read the answer text themselves (HTTPResponse.DataAsText).
///
/// The login commands sent from here:
///     check_version  params: ca_uid, device, version
///                    result: {"version": newest version code, "force": 1 when that version is required,
///                             "title", "message", "link" (the update popup), "map_version" (shown in dev builds)}
///     check_auth     params: ca_uid ("none" before the first login), device, version, deviceID, login_type
///                    ("guest" or "facebook"), access_token (Facebook only)
///                    result: {"ca_uid": the player's server id}
///     get_game_rank  params: ca_uid, device, version, gid (level), access_token (Facebook only)
///                    result: [{"rank", "ca_uid", "fb_uid", "best_score", "star_point"}, ...]
/// </summary>
public class ServerProxy
{
    /// <summary>
    /// The login coroutine waits while the state is NONE or WAITING. Only FORCE_UPDATE stops the
    /// login; FAILED still goes on to check_auth.
    /// </summary>
    public enum VERSION_CHECK_STATE
    {
        NONE,           // not sent yet
        WAITING,        // sent, no answer yet
        PASSED,         // the running version may play
        FORCE_UPDATE,   // the server requires a newer version: the login stops here
        FAILED,         // no usable answer (server not reached)
    }

    public const string COMMANDS_FIELD = "commands";
    public const string LOBBY_SCENE_NAME = "Lobby";

    private const string CMD_CHECK_VERSION = "check_version";
    private const string CMD_CHECK_AUTH = "check_auth";
    private const string CMD_GET_GAME_RANK = "get_game_rank";

    private VERSION_CHECK_STATE versionCheckState = VERSION_CHECK_STATE.NONE;
    /// <summary>
    /// A login already running takes in later callers. isLoginDone makes every later call answer at
    /// once with the last auth result.
    /// </summary>
    private bool isLoginRunning = false;
    private bool isLoginDone = false;
    /// <summary>
    /// Holds every caller's callback as one multicast delegate. FinishLogin empties it before
    /// calling it.
    /// </summary>
    private Action<bool> loginFinishedCallbacks = null;

    public VERSION_CHECK_STATE VersionCheckState
    {
        get { return versionCheckState; }
    }

    #region Send

    private class PendingMessage
    {
        public string url;
        public string message;
        public string cmd;
        public int retry;
        public int tried;
        public double connectionTimeout;
        public double timeout;
        public Action<HTTPResponse, string, int> onSuccess;
        public Action<int> onFail;
        public string errorTag;
    }

    /// <summary>
    /// Posts the command(s) in message to url.
    /// retry: how many times a failed request is sent again (0 = once only).
    /// connectionTimeout, timeout: seconds for connecting and for the answer; the request gives up after both.
    /// onSuccess(response, cmd, retry): the server answered; cmd = the command name(s), retry = the retries used.
    /// onFail(errorCode): no answer after the last try (an ERROR_TYPE value).
    /// errorTag: names the call in the error log.
    /// </summary>
    public void SendMessage(string url, string message, int retry, double connectionTimeout, double timeout,
                            Action<HTTPResponse, string, int> onSuccess, Action<int> onFail = null, string errorTag = "")
    {
        PendingMessage pending = new PendingMessage();
        pending.url = url;
        // A null message is posted as an empty field. cmd below still comes from the original
        // message, and null gives an empty name.
        pending.message = message ?? string.Empty;
        pending.cmd = GetCommandNames(message);
        // A negative retry count is treated as 0, so the request is still sent once.
        pending.retry = Math.Max(0, retry);
        pending.tried = 0;
        pending.connectionTimeout = Math.Max(0d, connectionTimeout);
        pending.timeout = Math.Max(0d, timeout);
        pending.onSuccess = onSuccess;
        pending.onFail = onFail;
        pending.errorTag = errorTag ?? string.Empty;

        Post(pending);
    }

    private void Post(PendingMessage pending)
    {
        Uri uri;
        // A missing or relative address fails at once, without using the retries.
        if (string.IsNullOrEmpty(pending.url) || !Uri.TryCreate(pending.url, UriKind.Absolute, out uri))
        {
            Debug.LogError("[ServerProxy] invalid server address : " + pending.url);
            Fail(pending, (int)ERROR_TYPE.API_ERROR_NETWORK_REQUEST);
            return;
        }

        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, res) => OnRequestFinished(pending, req, res));
        request.AddField(COMMANDS_FIELD, pending.message);
        request.ConnectTimeout = TimeSpan.FromSeconds(pending.connectionTimeout);
        // Timeout covers the whole request, so it is the sum of both limits. For example, 10 s to
        // connect plus 20 s to answer gives 30 s.
        request.Timeout = TimeSpan.FromSeconds(pending.connectionTimeout + pending.timeout);
        request.Send();
    }

    private void OnRequestFinished(PendingMessage pending, HTTPRequest request, HTTPResponse response)
    {
        // Only a finished request with a success status counts here. A finished request with an
        // error status becomes API_ERROR_NETWORK_RESPONSE below. The answer's own "success" field
        // is left to the callers.
        if (request.State == HTTPRequestStates.Finished && response != null && response.IsSuccess)
        {
            if (pending.onSuccess != null)
            {
                // The third argument is the number of retries actually used, not the number
                // allowed.
                pending.onSuccess(response, pending.cmd, pending.tried);
            }
            return;
        }

        int errorCode;
        switch (request.State)
        {
            case HTTPRequestStates.TimedOut:
            case HTTPRequestStates.ConnectionTimedOut:
                errorCode = (int)ERROR_TYPE.API_ERROR_NETWORK_TIMEOUT;
                break;
            case HTTPRequestStates.Finished:
                errorCode = (int)ERROR_TYPE.API_ERROR_NETWORK_RESPONSE;
                break;
            default:
                errorCode = (int)ERROR_TYPE.API_ERROR_NETWORK_REQUEST;
                break;
        }

        Debug.LogWarning(string.Format("[ServerProxy] {0} failed ({1}), try {2} of {3}", pending.cmd, (ERROR_TYPE)errorCode, pending.tried + 1, pending.retry + 1));

        // tried counts the retries already sent. With retry = 2 the request goes out up to 3
        // times, and the log reaches "try 3 of 3" before Fail.
        if (pending.tried < pending.retry)
        {
            pending.tried++;
            Retry(pending);
            return;
        }

        Fail(pending, errorCode);
    }

    private void Retry(PendingMessage pending)
    {
        // Without a NetworkManager the retry is posted at once, with no wait.
        NetworkManager network = Singleton<NetworkManager>.Instance;
        if (network != null)
        {
            network.WaitAndRety(() => Post(pending));
        }
        else
        {
            Post(pending);
        }
    }

    private void Fail(PendingMessage pending, int errorCode)
    {
        Debug.LogError(string.Format("[ServerProxy] {0} {1} gave up : {2}", pending.errorTag, pending.cmd, (ERROR_TYPE)errorCode));

        if (pending.onFail != null)
        {
            pending.onFail(errorCode);
        }
    }

    /// <summary>
    /// Used only for the log and onSuccess. Unparsable text gives an empty string. An array gives
    /// the names joined with commas, for example "check_version,check_auth", and entries without a
    /// cmd are skipped.
    /// </summary>
    private static string GetCommandNames(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return string.Empty;
        }

        JSONObject json;
        try
        {
            json = new JSONObject(message);
        }
        catch (Exception)
        {
            return string.Empty;
        }

        if (json.type == JSONObject.Type.ARRAY)
        {
            List<string> names = new List<string>();
            if (json.list != null)
            {
                foreach (JSONObject command in json.list)
                {
                    string name = GetCommandName(command);
                    if (!string.IsNullOrEmpty(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return string.Join(",", names.ToArray());
        }

        return GetCommandName(json);
    }

    private static string GetCommandName(JSONObject command)
    {
        if (command == null || command.type != JSONObject.Type.OBJECT)
        {
            return string.Empty;
        }

        JSONObject cmd = command.GetField("cmd");
        if (cmd == null || cmd.str == null)
        {
            return string.Empty;
        }
        return cmd.str;
    }

    #endregion

    #region Command helpers

    /// <summary>
    /// Every command gets id 0. Answers are matched by position (GetFirstAnswer), not by id.
    /// </summary>
    private static JSONObject MakeCommand(string cmd, JSONObject parameters)
    {
        JSONObject json = new JSONObject();
        json.SetCMD(cmd, 0);
        json.AddField("params", parameters);
        return json;
    }

    private static JSONObject MakeUserParams()
    {
        JSONObject parameters = new JSONObject();
        parameters.SetCAUID();
        parameters.AddField("device", Singleton<Version_TP>.Instance.Device_Text ?? string.Empty);
        parameters.AddField("version", Singleton<Version_TP>.Instance.versionAndroid);
        return parameters;
    }

    private static string GetAccessToken()
    {
        FacebookManager facebook = Singleton<FacebookManager>.Instance;
        if (facebook != null && facebook.isFBLogin && !string.IsNullOrEmpty(facebook.fbAccessToken))
        {
            return facebook.fbAccessToken;
        }
        return string.Empty;
    }

    // The answer to the first command of a request, or null when the text holds no answer.
    private static JSONObject GetFirstAnswer(HTTPResponse response)
    {
        if (response == null || string.IsNullOrEmpty(response.DataAsText))
        {
            return null;
        }

        // An array answer gives its first element. A lone object is taken as the answer itself.
        JSONObject json = new JSONObject(response.DataAsText);
        if (json.type == JSONObject.Type.ARRAY)
        {
            if (json.list == null || json.list.Count == 0)
            {
                return null;
            }
            return json.list[0];
        }
        if (json.type == JSONObject.Type.OBJECT)
        {
            return json;
        }
        return null;
    }

    private static string GetText(JSONObject value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value.type == JSONObject.Type.STRING)
        {
            return value.str ?? string.Empty;
        }
        return value.ToString();
    }

    #endregion

    #region Version check

    /// <summary>
    /// The first command of a start: asks the server whether this version may play.
    /// A required update opens the update popup and stops the login.
    /// </summary>
    public void SendCheckVersion()
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        versionCheckState = VERSION_CHECK_STATE.WAITING;
        // Reset first, so the flag stays false until this check gets a valid answer.
        network.InitialVersionCheckSuccessed = false;

        JSONObject command = MakeCommand(CMD_CHECK_VERSION, MakeUserParams());

        SendMessage(network.ServerURL, command.ToString(), GameConstant.NETWORK_CHECK_INITIAL_VERSION_CHECK_RETRY_COUNT,
                    network.connectionTimeout, network.timeout,
                    OnResponseCheckVersion, OnFailedCheckVersion, "0000_CHECK_VERSION");
    }

    private void OnResponseCheckVersion(HTTPResponse response, string cmd, int retry)
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        JSONObject answer = GetFirstAnswer(response);
        // Without a success answer the state becomes FAILED, which does not stop the login.
        if (answer == null || !answer.HasSuccess())
        {
            Debug.LogError("[ServerProxy] check_version : no valid answer");
            versionCheckState = VERSION_CHECK_STATE.FAILED;
            return;
        }

        ForceUpdate updateInfo = null;
        JSONObject result = answer.GetField("result");
        if (result != null && result.type == JSONObject.Type.OBJECT)
        {
            // Result keys that ForceUpdate lacks are ignored. Missing keys leave ForceUpdate's
            // defaults.
            updateInfo = JsonUtility.FromJson<ForceUpdate>(result.ToString());

            JSONObject mapVersion = result.GetField("map_version");
            if (mapVersion != null)
            {
                // A string is taken as it is. Any other JSON type is kept as its JSON text.
                network.mapVersionStr = GetText(mapVersion);
            }
        }

        network.forceUpdate = updateInfo;
        network.InitialVersionCheckSuccessed = true;

        // Only a strictly higher server version counts. For example, server 101 against running
        // 100 is an update, while 100 against 100 is none and "force" is then ignored.
        bool isNewerVersion = updateInfo != null && updateInfo.version > Singleton<Version_TP>.Instance.versionAndroid;
        GameGlobalData.updateExist = isNewerVersion;
        GameGlobalData.updatePrepared = isNewerVersion;

        if (isNewerVersion && updateInfo.force == 1)
        {
            versionCheckState = VERSION_CHECK_STATE.FORCE_UPDATE;
            PopupManager.Instance.Showpopup((int)POPUP.FORCEUPDATEPOPUP);
            return;
        }

        versionCheckState = VERSION_CHECK_STATE.PASSED;
    }

    private void OnFailedCheckVersion(int errorCode)
    {
        // FAILED lets the login go on to check_auth.
        versionCheckState = VERSION_CHECK_STATE.FAILED;
    }

    #endregion

    #region Auth

    /// <summary>
    /// Logs the player in: as guest, or with the Facebook access token when signed in to Facebook.
    /// A new player gets a server id (ca_uid); it is kept on the device. onResult(true) when logged in.
    /// </summary>
    public void SendCheckAuth(Action<bool> onResult)
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        // Cleared so that anyone waiting on checkAuthFinished waits for this request.
        network.checkAuthFinished = false;

        JSONObject parameters = MakeUserParams();
        parameters.AddField("deviceID", SystemInfo.deviceUniqueIdentifier ?? string.Empty);

        string token = GetAccessToken();
        // The login type follows the token alone. The token is empty unless Facebook is signed in
        // and holds a token.
        if (string.IsNullOrEmpty(token))
        {
            parameters.AddField("login_type", "guest");
        }
        else
        {
            parameters.AddField("login_type", "facebook");
            parameters.AddField("access_token", token);
        }

        JSONObject command = MakeCommand(CMD_CHECK_AUTH, parameters);

        SendMessage(network.ServerURL, command.ToString(), GameConstant.NETWORK_CHECK_AUTH_RETRY_COUNT,
                    GameConstant.NETWORK_CHECK_AUTH_CONNECTION_TIMEOUT, GameConstant.NETWORK_CHECK_AUTH_TIMEOUT,
                    (response, cmd, retry) =>
                    {
                        FinishCheckAuth(ReadAuthAnswer(response), onResult);
                    },
                    (errorCode) =>
                    {
                        FinishCheckAuth(false, onResult);
                    },
                    "0001_CHECK_AUTH");
    }

    private static bool ReadAuthAnswer(HTTPResponse response)
    {
        JSONObject answer = GetFirstAnswer(response);
        if (answer == null || !answer.HasSuccess())
        {
            Debug.LogError("[ServerProxy] check_auth : refused");
            return false;
        }

        JSONObject result = answer.GetField("result");
        string caUID = result != null ? GetText(result.GetField("ca_uid")) : string.Empty;
        // The reserved ids EMPTY_CA_UID and OFF_CA_UID count as no id, so they are never stored.
        if (string.IsNullOrEmpty(caUID) || caUID == GameConstant.EMPTY_CA_UID || caUID == GameConstant.OFF_CA_UID)
        {
            Debug.LogError("[ServerProxy] check_auth : no ca_uid in the answer");
            return false;
        }

        // Stored in both places before success is reported.
        Singleton<LocalDataManager>.Instance.SetCAUID(caUID);
        GameGlobalData.SetCAUID(caUID);
        return true;
    }

    private static void FinishCheckAuth(bool isSuccess, Action<bool> onResult)
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        // The success and failure paths both end here. The flags and the notification are set
        // before onResult runs, so the callback and subscribers see the same state.
        network.CheckAuthSuccessed = isSuccess;
        network.checkAuthFinished = true;
        network.authFinishNotification.OnNext(default(Unit));

        if (onResult != null)
        {
            onResult(isSuccess);
        }
    }

    #endregion

    #region Login

    /// <summary>
    /// The login of the title scene: once the version check has passed, logs in (SendCheckAuth), loads the
    /// game init data (NetworkManager.SendGameInit: user info, items, options, new levels) and enters the lobby.
    /// When the server cannot be reached the game starts with the data of the previous start
    /// (Login.StartWithPreviousGameInitData). onFinished(true) once the lobby loads; may be null.
    /// Calls made while the login runs join it; outside the title scene nothing is sent again.
    /// </summary>
    public void SetGameInitDataAfterSendAuth(Action<bool> onFinished)
    {
        // After a finished login, or outside the title scene, nothing is sent. The caller gets the
        // last auth result.
        if (isLoginDone || GameGlobalData.CURRENT_SCENE != GameGlobalData.MAIN_SCENE)
        {
            if (onFinished != null)
            {
                onFinished(Singleton<NetworkManager>.Instance.CheckAuthSuccessed);
            }
            return;
        }

        // Added before the running check, so a joining caller is answered by the same FinishLogin.
        loginFinishedCallbacks += onFinished;
        if (isLoginRunning)
        {
            return;
        }

        isLoginRunning = true;
        Singleton<NetworkManager>.Instance.StartCoroutine(CoSetGameInitDataAfterSendAuth());
    }

    private IEnumerator CoSetGameInitDataAfterSendAuth()
    {
        // One frame first: a Facebook login keeps its access token right after calling back.
        yield return null;

        // No time limit applies. The loop ends only after SendCheckVersion has been called and has
        // answered or failed.
        while (versionCheckState == VERSION_CHECK_STATE.NONE || versionCheckState == VERSION_CHECK_STATE.WAITING)
        {
            yield return null;
        }

        if (versionCheckState == VERSION_CHECK_STATE.FORCE_UPDATE)
        {
            FinishLogin(false);
            yield break;
        }

        bool? authResult = null;
        SendCheckAuth(isSuccess => authResult = isSuccess);
        while (authResult == null)
        {
            yield return null;
        }

        // Being offline counts as a failed login, so the game starts with the previous data.
        if (authResult != true || NetworkManager.IsOffLine)
        {
            StartWithPreviousData();
            FinishLogin(false);
            yield break;
        }

        // On a failed answer NetworkManager itself goes on with the previous data and leaves the title scene.
        bool? initResult = null;
        Singleton<NetworkManager>.Instance.SendGameInit(string.Empty, false, 0, isSuccess => initResult = isSuccess);
        // Also stops waiting once the title scene is left. initResult is then still null, and the
        // login ends with false.
        while (initResult == null && GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            yield return null;
        }

        if (initResult != true)
        {
            FinishLogin(false);
            yield break;
        }

        // The level data that ships with the game is read before the new levels of the answer join it.
        while (GameDataManager.LevelData == null)
        {
            yield return null;
        }

        UserGameDataContainer gameData = GameDataManager.GameData;
        if (gameData != null && gameData.newLevelsInfo != null)
        {
            Singleton<GameDataManager>.Instance.CompareAndUpdateCachedLevelDataFile(gameData.newLevelsInfo);
        }

        // Set before the callbacks run, so a callback that calls again is answered at once.
        isLoginDone = true;
        FinishLogin(true);
        SceneManager.LoadScene(LOBBY_SCENE_NAME);
    }

    private static void StartWithPreviousData()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
        {
            Login.Instance.StartWithPreviousGameInitData();
        }
    }

    private void FinishLogin(bool isSuccess)
    {
        isLoginRunning = false;

        // Copied and cleared before the call, so a callback that starts a new login collects into
        // a fresh list.
        Action<bool> callbacks = loginFinishedCallbacks;
        loginFinishedCallbacks = null;
        if (callbacks != null)
        {
            callbacks(isSuccess);
        }
    }

    #endregion

    #region Level ranking

    /// <summary>
    /// The ranking of one level (the player and friends) from the server.
    /// onResult(true, list) on an answer; onResult(false, empty list) otherwise.
    /// </summary>
    public void RequestLevelRankingData(int level, Action<bool, List<GameRank_Json>> onResult)
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;

        JSONObject parameters = MakeUserParams();
        parameters.AddField("gid", level);
        string token = GetAccessToken();
        if (!string.IsNullOrEmpty(token))
        {
            parameters.AddField("access_token", token);
        }

        JSONObject command = MakeCommand(CMD_GET_GAME_RANK, parameters);

        SendMessage(network.ServerURL, command.ToString(), network.retry, network.connectionTimeout, network.timeout,
                    (response, cmd, retry) =>
                    {
                        List<GameRank_Json> ranking;
                        bool isSuccess = ReadRanking(response, out ranking);
                        if (onResult != null)
                        {
                            onResult(isSuccess, ranking);
                        }
                    },
                    (errorCode) =>
                    {
                        if (onResult != null)
                        {
                            // A failure gives an empty list, never null.
                            onResult(false, new List<GameRank_Json>());
                        }
                    },
                    "0002_LEVEL_RANKING");
    }

    private static bool ReadRanking(HTTPResponse response, out List<GameRank_Json> ranking)
    {
        // ranking is never null, whatever the result.
        ranking = new List<GameRank_Json>();

        JSONObject answer = GetFirstAnswer(response);
        if (answer == null || !answer.HasSuccess())
        {
            return false;
        }

        JSONObject result = answer.GetField("result");
        // A success answer whose result is not an array still returns false.
        if (result == null || result.type != JSONObject.Type.ARRAY)
        {
            return false;
        }

        if (result.list != null)
        {
            foreach (JSONObject item in result.list)
            {
                GameRank_Json rank = JsonUtility.FromJson<GameRank_Json>(item.ToString());
                // Entries keep the server's order. Entries JsonUtility cannot map are left out.
                if (rank != null)
                {
                    ranking.Add(rank);
                }
            }
        }
        return true;
    }

    #endregion
}
