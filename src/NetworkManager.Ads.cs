/*
 * Sends game events to the server as JSON commands, mostly ad rewards, ratings, tutorial flags and
 * treasure checks, and also looks up the country code and saves user data to PlayerPrefs. Each
 * command is an object with "cmd", "id" and "params". It goes either through RequestSend inside a
 * "commands" form field, or straight to serverURL through a ServerProxy with the shared retry and
 * timeout settings. Batched calls put two commands into a JSON array, and the reply handler
 * matches each result's "id" to its array position, with position 1 holding user_info for
 * SetUserInfo. Most ad reward calls take one from an availability counter and show the loading
 * animation before sending, then hide it in both the success and the error callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using JsonFx.Json;
using BestHTTP;
using System;
using UnityEngine.SceneManagement;
using System.Threading;
using UniRx;
using System.Security.Cryptography;

public partial class NetworkManager : Singleton<NetworkManager> 
{
	/// <summary>
	/// Fire-and-forget rating report with no completion callback. "rate" is added even when the
	/// identity fields are skipped, so the server can still get a rating with no CAUID.
	/// </summary>
	public void SendReviewEvent(int rate)
	{
		JSONObject jsonCMDRoot = new JSONObject();
		jsonCMDRoot.AddField("cmd", "action_rate");
		jsonCMDRoot.AddField("id", 0);

		JSONObject jsonParam = new JSONObject ();
		// Device, version and CAUID fields are added only when the stored CAUID is a real id, not
		// the sentinels "none" or "off". In those two cases params carries only the rate. The same
		// guard recurs in most commands below.
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		jsonParam.AddField ("rate", rate);
		
		jsonCMDRoot.AddField ("params", jsonParam);

		Dictionary<string,string> testData = new Dictionary<string, string>();             
		testData.Add("commands", jsonCMDRoot.ToString());
		RequestSend (testData, null);
	}

	/// <summary>
	/// Sends get_tbox_info and user_info in one request, so the treasure state and the refreshed
	/// user data come back together.
	/// </summary>
	public void SendCheckTreasure() 
	{
		// This stays true until either callback in CallforTreasureCheckByBestHTTP clears it.
		isCheckTreasureNetwork = true;
		JSONObject jsonCMDRoot = new JSONObject();
		jsonCMDRoot.AddField("cmd", "get_tbox_info");
		jsonCMDRoot.AddField("id", 0);

		JSONObject jsonParam = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		jsonCMDRoot.AddField ("params", jsonParam);


		JSONObject jsonCMDRoot2 = new JSONObject();
		jsonCMDRoot2.AddField("cmd", "user_info");
		jsonCMDRoot2.AddField("id", 1);

		JSONObject jsonParam2 = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref jsonParam2);
		}
		jsonCMDRoot2.AddField ("params", jsonParam2);

		// Array order matters: the reply handler treats position 0 as the treasure result and
		// position 1 as user_info, matching the ids 0 and 1 set above.
		JSONObject jsonsend = new JSONObject ();
		jsonsend.Add (jsonCMDRoot);
		jsonsend.Add (jsonCMDRoot2);
		CallforTreasureCheckByBestHTTP(jsonsend.ToString());
	}

	/// <summary>
	/// Posts the batched treasure request and handles both replies. On failure it only logs and
	/// clears the in-progress flag, with no retry.
	/// </summary>
	void CallforTreasureCheckByBestHTTP(string message)
	{
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,

			(resultMessage, cmd, retry) => {
				// Cleared as soon as any reply arrives, before parsing, so the flag doesn't stay
				// set when the body turns out to be malformed.
				isCheckTreasureNetwork = false;
				JSONObject resultMessageJSON = new JSONObject(resultMessage.DataAsText);
				if (resultMessageJSON == null) {
					// A reply that can't be read as JSON, or that isn't a list, is reported with
					// the command and retry data. The loop below then does nothing.
					SendJsonError(cmd, retry);
				} else if (resultMessageJSON.list == null) {
					SendJsonListError(cmd, retry);
				}
				if (resultMessageJSON != null && resultMessageJSON.list != null) {
					for (int i = 0; i < resultMessageJSON.list.Count; ++i) {
						// An entry passes when it has a "result" key and its "id" equals its array
						// index. For example, list[1] with id 1 and a result goes to SetUserInfo.
						if (resultMessageJSON.list[i].keys.Contains("result") == true && resultMessageJSON.list[i]["id"].i == i) {
							if (i == 1) {
								SetUserInfo (resultMessageJSON.list [i] ["result"]);		
							}
						}else
						{
							// The treasure entry at index 0 is passed on as its full JSON text. If
							// the lobby is the current scene, the lobby then re-checks its
							// treasure box display.
							if (i == 0) {
								DataParseForUnity_treasureCheck (resultMessageJSON.list [i].ToString());		
								if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
									Singleton<Lobby>.Instance.CheckTbox();
								}
							}
						}
					}
				}
			}, (errorCode) => {
				
				Debug.Log("error");
				isCheckTreasureNetwork = false;
			}, "check_treasure");

	}
    

	/// <summary>
	/// The base quit handling runs first. The last-session time is then stored only if
	/// LocalDataManager still exists, since the singleton may already be gone during shutdown.
	/// </summary>
	public override void OnApplicationQuit()
	{
		base.OnApplicationQuit();

		if (Singleton<LocalDataManager>.Instance != null)
		{
			Singleton<LocalDataManager>.Instance.SetLastSessionTime();
		}
	}

	/// <summary>
	/// Delays the given retry by one frame through a coroutine on this component, so it doesn't run
	/// inside the current call stack.
	/// </summary>
	public void WaitAndRety(Action retry)
	{
		this.StartCoroutine(waitAndRetry(retry));
	}

	IEnumerator waitAndRetry(Action retry)
	{
		// Yielding null resumes on the next frame, so the retry runs exactly one frame later.
		yield return null;
		retry();
	}

	public static bool IsOffLine
	{
		get
		{
			// True only when Unity reports no reachability at all. A carrier or local network
			// connection counts as online even if the server can't be reached.
			return Application.internetReachability == NetworkReachability.NotReachable;
		}
	}

	/// <summary>
	/// The server-side flag is 1 once the free life has been claimed. Any other value, including 0,
	/// reads as not yet claimed.
	/// </summary>
	public bool IsEarnFreeLifeForFirstZeroLife()
	{
		return Singleton<NetworkManager>.Instance.userInfo.life_once_received == 1;
	}

	/// <summary>
	/// The flag is set in memory, then in local storage, and only then sent to the server. Later
	/// checks in this session therefore see it as claimed even before the request completes.
	/// </summary>
	public void SetEarnFreeLifeForFirstZeroLife()
	{
		Singleton<NetworkManager>.Instance.userInfo.life_once_received = 1;	
		Singleton<LocalDataManager>.Instance.SetFirstZeroLifeEarned();
		Singleton<NetworkManager>.Instance.RequestSetEarnFreeLifeForFirstZeroLife();
	}

	public bool IsEarnFreeMoveForFirstFail()
	{
		return Singleton<NetworkManager>.Instance.userInfo.move_once_received == 1;
	}

	/// <summary>
	/// Same order as the free-life setter. The optional callback is passed through to the server
	/// request.
	/// </summary>
	public void SetEarnFreeMoveForFirstFail(Action OnFinished = null)
	{
		Singleton<NetworkManager>.Instance.userInfo.move_once_received = 1;	
		Singleton<LocalDataManager>.Instance.SetFirstFreeMoveEarned();
		Singleton<NetworkManager>.Instance.RequestSetEarnFreeMoveForFirstFail(OnFinished);
	}

	public bool IsShowJoyceDailyMissionTutorial()
	{
		int isShow = 0;
		// The result is true only when the stored tutorial flag is exactly 1.
		GetTutorialFlag(GameConstant.FlagType.JOYCE_DAYLY_MISSION_TUTORIAL, out isShow);
		return isShow == 1;
	}

	public void SetShowJoyceDailyMissionTutorial()
	{
		Singleton<LocalDataManager>.Instance.SetDailyTutorial();
		// SendSetTutorialFlag also updates the in-memory tutorial flag before sending, so local
		// and remote state both move to 1.
		SendSetTutorialFlag(GameConstant.FlagType.JOYCE_DAYLY_MISSION_TUTORIAL, 1, null);
	}


	public void GetCountryCode(Action<string> OnResult)
	{		
		this.StartCoroutine(getCountryCode(OnResult));
	}

	/// <summary>
	/// Polls the WWW request once per frame until it finishes, then disposes it through using. The
	/// callback gets an empty string on a transport error, an empty body or a null parse result.
	/// Otherwise the country code is stored locally and passed on as-is.
	/// </summary>
	IEnumerator getCountryCode(Action<string> OnResult)
	{		
		using (WWW www = new WWW(GameConstant.IP_API_URL))
		{
			do
			{
				yield return null;
			} while (!www.isDone);
			
			if (www.error != null)
			{
				OnResult(string.Empty);
				yield break;
			}
			
			if (string.IsNullOrEmpty(www.text))
			{
				OnResult(string.Empty);
				yield break;
			}
			
			Dorteria.GDPR.LocationData data = JsonUtility.FromJson<Dorteria.GDPR.LocationData>(www.text);
			if (data == null)
			{
				OnResult(string.Empty);
				yield break;
			}
			
			Singleton<LocalDataManager>.Instance.SetCountryCode(data.countryCode);
			OnResult(data.countryCode);		
		}
	}
	
	/// <summary>
	/// The CAUID is sent as stored, with no "none"/"off" check. OnFinished(true) means only that
	/// the server replied, because the body isn't inspected. OnFinished(false) means the request
	/// failed.
	/// </summary>
	public void SendSetCoppa(int year, int month, Action<bool> OnFinished)
	{
		JSONObject cmdRoot = new JSONObject();
		cmdRoot.AddField ("cmd", "set_coppa");
		cmdRoot.AddField ("id", 0);
		
		JSONObject param = new JSONObject ();
		
		param.AddField ("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
		param.AddField ("year", year);
		param.AddField ("month", month);
		
		
		cmdRoot.AddField ("params", param);
		
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
			
			(resultMessage, cmd, retry) => 
		    {	
				if (OnFinished != null)
					OnFinished(true);
			},			
			(errorCode) => {

			if (OnFinished != null)
				OnFinished(false);
			}			
		, string.Empty);
	}

    /// <summary>
    /// The counter goes down before the request and isn't restored on failure. With 3 ads
    /// available, a failed request still leaves 2.
    /// </summary>
    public void WatchingAdForLife(Action OnSuccessed, Action OnFailed)
	{
		ad_life_available_cnt -= 1;

		ShowLoadingAnimation(true, true);

		JSONObject cmdRoot = new JSONObject ();
		cmdRoot.AddField ("cmd", "life_view_ad");
		cmdRoot.AddField ("id", 0);
		JSONObject param = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref param);
		}
		cmdRoot.AddField("params", param);
		
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,

		    (resultMessage, cmd, retry) => {
				// Each callback is invoked before the loading animation is hidden, in both the
				// success and the error path.
				if(OnSuccessed != null)
					OnSuccessed();

				ShowLoadingAnimation(false, false);

			}, (errorCode) => {
				if (OnFailed != null)
					OnFailed();

				ShowLoadingAnimation(false, false);
			}
			, string.Empty);
	}

	/// <summary>
	/// Reports a watched ad after a failed game. The counter and loading handling are the same as
	/// for the life ad.
	/// </summary>
	public void WatchingAdForBooster(int rewardID, Action OnSuccessed, Action OnFailed)
	{
		ad_booster_available_cnt -= 1;

		ShowLoadingAnimation(true, true);

		JSONObject cmdRoot = new JSONObject ();
		cmdRoot.AddField ("cmd", "game_fail_view_ad");
		cmdRoot.AddField ("id", 0);
		JSONObject param = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref param);
			// reward_id is inside the CAUID guard, so it is sent only when the CAUID is a real id.
			param.AddField("reward_id", rewardID);
		}
		cmdRoot.AddField("params", param);
		
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
		                  
		    (resultMessage, cmd, retry) => {
				if(OnSuccessed != null)
					OnSuccessed();

				ShowLoadingAnimation(false, false);
		}, (errorCode) => {
				if(OnFailed != null)
					OnFailed();

				ShowLoadingAnimation(false, false);

		}, string.Empty);
	}


	/// <summary>
	/// Treasure-box variant of the failed-game ad. It uses its own counter and command name, and
	/// the same reward_id guard.
	/// </summary>
	public void WatchingAdForBooster_Treasure(int rewardID, Action OnSuccessed, Action OnFailed)
	{
		ad_game_fail_tbox_available_cnt -= 1;

		ShowLoadingAnimation(true, true);

		JSONObject cmdRoot = new JSONObject ();
		cmdRoot.AddField ("cmd", "game_fail_tbox_view_ad");
		cmdRoot.AddField ("id", 0);
		JSONObject param = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref param);
			param.AddField("reward_id", rewardID);
		}
		cmdRoot.AddField("params", param);

		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,

		                  (resultMessage, cmd, retry) => {
			if(OnSuccessed != null)
				OnSuccessed();

			ShowLoadingAnimation(false, false);
		}, (errorCode) => {
			if(OnFailed != null)
				OnFailed();

			ShowLoadingAnimation(false, false);

		}, string.Empty);
	}

	/// <summary>
	/// Report with empty callbacks: the result and any error are ignored.
	/// </summary>
	public void WatchingInterstitialPlay()
	{
		JSONObject cmdRoot = new JSONObject ();
		cmdRoot.AddField ("cmd", "game_play_view_ad");
		cmdRoot.AddField ("id", 0);
		JSONObject param = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref param);
		}
		cmdRoot.AddField("params", param);
		
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
		
		(resultMessage, cmd, retry) => {
			
		}, (errorCode) => {
			
		}, string.Empty);
	}


    public void WatchingInterstitialQuit()
    {
        JSONObject cmdRoot = new JSONObject ();
        cmdRoot.AddField ("cmd", "game_quit_view_ad");
        cmdRoot.AddField ("id", 0);
        JSONObject param = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {	
            // This command adds only the CAUID, unlike the others, which add device and version
            // fields as well.
            param.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        }
        cmdRoot.AddField("params", param);

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,

        (resultMessage, cmd, retry) => {

        }, (errorCode) => {

        }, string.Empty);
    }

	/// <summary>
	/// Sends coin_view_ad together with user_info (id 1), so the coin balance changed by the ad
	/// comes back in the same reply.
	/// </summary>
	public void WatchingAdForCOIN(Action OnSuccessed, Action OnFailed)
	{
		ad_coin_available_cnt -= 1;
		
		ShowLoadingAnimation(true, true);
		
		JSONObject cmdRoot = new JSONObject ();
		cmdRoot.AddField ("cmd", "coin_view_ad");
		cmdRoot.AddField ("id", 0);
		JSONObject param = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref param);
		}
		cmdRoot.AddField("params", param);


		JSONObject cmdRoot2 = new JSONObject();
		cmdRoot2.AddField("cmd", "user_info");
		cmdRoot2.AddField("id", 1);
		
		JSONObject param2 = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref param2);
		}
		cmdRoot2.AddField ("params", param2);
		
		JSONObject jsonsend = new JSONObject ();
		jsonsend.Add (cmdRoot);
		jsonsend.Add (cmdRoot2);


		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, jsonsend.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,

		(resultMessage, cmd, retry) => {
			// Loading is hidden first, and OnSuccessed runs at the end even when the reply failed
			// to parse. Parse failures are only reported.
			ShowLoadingAnimation(false, false);
			JSONObject resultMessageJSON = new JSONObject(resultMessage.DataAsText);
			if (resultMessageJSON == null) {
				SendJsonError(cmd, retry);
			} else if (resultMessageJSON.list == null) {
				SendJsonListError(cmd, retry);
			}
			if (resultMessageJSON != null && resultMessageJSON.list != null) {
				for (int i = 0; i < resultMessageJSON.list.Count; ++i) {
				if (resultMessageJSON.list[i].keys.Contains("result") == true && resultMessageJSON.list[i]["id"].i == i) {
					if (i == 1) {
							SetUserInfo (resultMessageJSON.list [i] ["result"]);

							// The app event for one earned coin is sent only when the user_info
							// entry matches its index and has been applied.
							Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(1, "AD Watching Reward", false, false);
						}
			        }
			    }
			}

			if (OnSuccessed != null)
				OnSuccessed();

		}, (errorCode) => {
			ShowLoadingAnimation(false, false);
			
			if (OnFailed != null)
				OnFailed();
			
		}, string.Empty);
	}
		
	/// <summary>
	/// The enum values are sent as their integer codes, and the level is sent as "gid". The call is
	/// fire-and-forget through RequestSend.
	/// </summary>
	public void Statistics_WatchingAD(GameConstant.ADType adType, GameConstant.ADActionType act, int level)
	{
		JSONObject jsonCMDRoot = new JSONObject();
		jsonCMDRoot.AddField("cmd", "action_ad");
		jsonCMDRoot.AddField("id", 0);

		JSONObject jsonParam = new JSONObject ();
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
		{	
			this.AddDeviceAndVersionAndCAUID(ref jsonParam);
		}
		jsonParam.AddField("action_type", (int)adType);
		jsonParam.AddField("action_act", (int)act);
		jsonParam.AddField("gid", level);

		jsonCMDRoot.AddField ("params", jsonParam);
		
		Dictionary<string,string> testData = new Dictionary<string, string>();             
		testData.Add("commands", jsonCMDRoot.ToString());
		RequestSend (testData, null);		}


	/// <summary>
	/// Identity fields are added with no CAUID guard here. log_type is 0 for an ad start and 1
	/// otherwise, and the current game level comes from userInfo.
	/// </summary>
	public void SetAdLog(GameConstant.ADType adType, bool isAdStart, string log1 = "", string log2 = "", string log3 = "")
	{
		JSONObject jsonCMDRoot = new JSONObject();
		jsonCMDRoot.AddField("cmd", "set_ad_log");
		jsonCMDRoot.AddField("id", 0);

		JSONObject jsonParam = new JSONObject ();
		this.AddDeviceAndVersionAndCAUID(ref jsonParam);
		jsonParam.AddField("game_level", userInfo.game_level);
		jsonParam.AddField("ad_type", (int)adType);
		jsonParam.AddField("log_1", log1);
		jsonParam.AddField("log_2", log2);
		jsonParam.AddField("log_3", log3);
		jsonParam.AddField("log_type", isAdStart ? 0 : 1);
		jsonCMDRoot.AddField("params", jsonParam);

		Dictionary<string, string> testData = new Dictionary<string, string>();
		testData.Add("commands", jsonCMDRoot.ToString());
		RequestSend(testData, null);
	}

	/// <summary>
	/// The CAUID is sent unguarded along with the flag and reward id. As in SendSetCoppa, success
	/// means only that some reply arrived.
	/// </summary>
	public void SendEarnIngameBoosterByAD(int rewardID, int flag, Action<bool> OnFinished)
	{
		JSONObject cmdRoot = new JSONObject ();
		cmdRoot.AddField ("cmd", "game_booster_view_ad");
		cmdRoot.AddField ("id", 0);
		
		JSONObject param = new JSONObject ();

		param.AddField ("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
		param.AddField ("flag", flag);
		param.AddField("reward_id", rewardID);
		
		cmdRoot.AddField ("params", param);
		
		ServerProxy proxy = new ServerProxy();
		proxy.SendMessage(serverURL, cmdRoot.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
		                  
		(resultMessage, cmd, retry) => 
		{	
			if (OnFinished != null)
				OnFinished(true);
		},			
		(errorCode) => {
			
			if (OnFinished != null)
				OnFinished(false);
		}			
		, string.Empty);
	}

	/// <summary>
	/// Failure handler that only hides the loading animation.
	/// </summary>
	void OnFailed(int errorCode)
	{
		ShowLoadingAnimation(false, false);
	}

	/// <summary>
	/// Fetches the IP lookup and emits one status code for each response. Success needs a "status"
	/// of exactly "success". On success the country code is stored locally and set as an app event
	/// user property.
	/// </summary>
	public UniRx.IObservable<NETWORK_ERROR_CODE> GetCountryCode()
	{
		return Observable.Create<NETWORK_ERROR_CODE>(observer =>
		{
			ObservableWWW.GetWWW(URL_IP_API).Subscribe(
				(resultMessage) => {
					Debug.Log(string.Format("[TP_NET] IP API : {0}", resultMessage.text));
					try
					{
						// A body that fails to deserialize throws, which is mapped to
						// JSON_PARSING_FAILED and not passed on as an error.
						ipAPIData data = JsonReader.Deserialize<ipAPIData>(resultMessage.text);
						if (data == null)
						{
							observer.OnNext(NETWORK_ERROR_CODE.EMPTY_RESPONSE);
						}
						else if (string.IsNullOrEmpty(data.status) || data.status != "success")
						{
							observer.OnNext(NETWORK_ERROR_CODE.RESULT_FAILED);
						}
						else
						{
							string countryCode = data.countryCode;
							Singleton<LocalDataManager>.Instance.SetCountryCode(countryCode);
							Singleton<AppEventManager>.Instance.SetUserCountryProperty(countryCode);
							observer.OnNext(NETWORK_ERROR_CODE.SUCCESS);
						}
					}
					catch (Exception)
					{
						observer.OnNext(NETWORK_ERROR_CODE.JSON_PARSING_FAILED);
					}
				},
				(e) => {
					// On a transport error, ERROR is emitted first and then the exception through
					// OnError, so subscribers see both.
					observer.OnNext(NETWORK_ERROR_CODE.ERROR);
					observer.OnError(e);
				},
				() => {
					observer.OnCompleted();
				});

			// The returned disposable does nothing, so unsubscribing doesn't cancel the web
			// request in flight.
			return Disposable.Create(() => { });
		});
	}

	/// <summary>
	/// Waits ad_interstitial_country_sec seconds, then requests the country code, and schedules
	/// itself again after the same delay for every non-success code. A transport error emits ERROR
	/// before OnError, so it schedules a retry and is then also logged.
	/// </summary>
	void GetCountryCodeBackGround()
	{
		Observable.Timer(TimeSpan.FromSeconds(GameGlobalData.ad_interstitial_country_sec)).Subscribe((val) =>
		{
			GetCountryCode().Subscribe(
				(resultCode) => {
					if (resultCode != NETWORK_ERROR_CODE.SUCCESS)
						GetCountryCodeBackGround();
				},
				(e) => {
					Debug.LogError(string.Format("[TP_NET] GetCountryCode Error: {0} {1} {2}", e.Message, e.Source, e.StackTrace));
				});
		});
	}

	#region com code

	/// <summary>
	/// Level is compared with the treasure-level count. With 10 entries, level 5 sets the clear
	/// flag when the user's treasure level is 5 or lower, and level 10 sets the last-stage flag
	/// instead. The clear flag isn't reset here.
	/// </summary>
	public void RefreshRankDataTbox(int level, int score, int starPoint)
	{
		GameGlobalData.isLastStageLevelTboxClear = false;

		if (tBoxlevelInfoList.Count > level && userInfo.game_level_tbox <= level )
		{
			GameGlobalData.isClearLevelTbox = true;
		}
		else if (level == tBoxlevelInfoList.Count)
		{
			GameGlobalData.isLastStageLevelTboxClear = true;
		}
	}


	public void RefreshRankData(int level, int score, int starPoint)
	{
		// Ranking data is indexed from zero, so the 1-based level is shifted down by one.
		GameRank_Json rankData = GameDataManager.LevelRnakingManager.CheckAndAddRankData(level - 1, score, starPoint);

		GameGlobalData.isLastStageLevelClear = false;

		// This is the progress branch: the level exists in levelInfoList and is at or beyond the
		// user's current level.
		if (level <= levelInfoList.Count && userInfo.game_level <= level)
		{
			if (level == levelInfoList.Count)
			{
				Debug.LogWarning("Last Stage level clear");
				GameGlobalData.isLastStageLevelClear = true;
			}
			
			GameGlobalData.isClearLevel = true;

			// Retention events fire for level 1, level 5 and every multiple of 15. Level 45 gives
			// 45 / 15 = 3, so "ca_stage_complete_3".
			if (level == 1)
			{
				Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_level_achieved_1");
			}
			else if (level == 5)
			{
				Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_level_achieved_5");
			}
			else if (level % 15 == 0)
			{
				int value = level / 15;
				string eventName = "ca_stage_complete_" + value.ToString();
				Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent(eventName);
			}

			if (level == 45)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
				{
					Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_stage_complete_3_payer");
				}
			}

			// A star point of 3 counts as a gold star and 4 as a crystal star. Other values change
			// no counters.
			if (starPoint == 3) 
			{
				Singleton<NetworkManager>.Instance.userInfo.gold_star_point += 1;	
			}

			if (starPoint == 4)
			{
				Singleton<NetworkManager>.Instance.userInfo.crystal_star_point += 1;
			}

			if (Singleton<FacebookManager>.Instance.isFBLogin && Singleton<NetworkManager>.Instance.friendsList != null)
			{
				// On level 1 the user's own record is added to the friends list, so the lookup by
				// fb_uid below can find it.
				if (level == 1) {
						Singleton<NetworkManager>.Instance.friendsList.Add (Singleton<NetworkManager>.Instance.userInfo);
				}
				if (Singleton<NetworkManager>.Instance.userInfo.fb_uid != null)
				{
					if (Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid) != null)
					{
						Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).game_level = level;
						Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).star_point += starPoint;

						if (starPoint == 3) 
						{
							Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).gold_star_point += 1;	
						}

						if (starPoint == 4)
						{
							Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).crystal_star_point += 1;
						}
					}
				}
			}
		}

		// best_score is stored as a string and must hold an integer, or int.Parse throws. It is
		// replaced only by a strictly higher score.
		if (int.Parse(rankData.best_score) < score) 
		{
			rankData.best_score = score.ToString();
		}

		// Star counters also change when this run beats the stored star point for the level, and
		// so does the user's friends-list entry when logged in with 3 or more stars.
		if (rankData.star_point < starPoint) 
		{
			rankData.star_point = starPoint;

			if (starPoint == 3) 
			{
				Singleton<NetworkManager>.Instance.userInfo.gold_star_point += 1;	
			}
			
			if (starPoint == 4)
			{
				Singleton<NetworkManager>.Instance.userInfo.crystal_star_point += 1;
			}

			if (Singleton<FacebookManager>.Instance.isFBLogin && starPoint >= 3 && Singleton<NetworkManager>.Instance.friendsList != null)
			{
				if (Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid) != null)
				{
					if (starPoint == 3) 
					{
						Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).gold_star_point += 1;	
					}

					if (starPoint == 4)
					{
						Singleton<NetworkManager>.Instance.friendsList.Find(Item => Item.fb_uid == Singleton<NetworkManager>.Instance.userInfo.fb_uid).crystal_star_point += 1;
					}
				}
			}
		}


	}

	public void SaveGameInitData()
	{
	}

	/// <summary>
	/// Only these seven fields go to PlayerPrefs under "userInfo". Other userInfo data isn't kept
	/// by this save.
	/// </summary>
	public void SaveUserInfo()
	{
		JSONObject userInfoJson = new JSONObject();
		userInfoJson.AddField("ca_uid", userInfo.ca_uid);
		userInfoJson.AddField("fb_uid", userInfo.fb_uid);
		userInfoJson.AddField("game_level", userInfo.game_level);
		userInfoJson.AddField("coin", userInfo.coin);
		userInfoJson.AddField("name", userInfo.name);
		userInfoJson.AddField("fname", userInfo.fname);
		userInfoJson.AddField("fb_imgsrc", userInfo.fb_imgsrc);

		PlayerPrefs.SetString("userInfo", userInfoJson.ToString());
	}

	public void SaveOptionList()
	{
	}

	/// <summary>
	/// Stores the item list as a JSON array of iid/item_cnt pairs under "myItemList".
	/// </summary>
	public void SaveMyItemList()
	{
		JSONObject myItemData = new JSONObject();
		for (int i = 0; i < userInfo.myItemList.Count; i++)
		{
			JSONObject data = new JSONObject();
			data.AddField("iid", userInfo.myItemList[i].iid);
			data.AddField("item_cnt", userInfo.myItemList[i].item_cnt);
			myItemData.Add(data);
		}
		
		PlayerPrefs.SetString("myItemList", myItemData.ToString());
	}

	public void LoadUserInfo()
	{
		// GetString returns an empty string when the key has never been saved.
		string userInfoStr = PlayerPrefs.GetString("userInfo");

		Debug.Log("userInfoStr is " + userInfoStr);

		JSONObject userInfoJson = new JSONObject(userInfoStr);
		if (userInfoJson != null)
		{
			// The data is parsed with ParseUserInfo, which reads back the JSON written by
			// SaveUserInfo. The logs after it show the pay and install fields as they stand after
			// parsing.
			ParseUserInfo(userInfoJson);
		}

		Debug.Log("pay_count is " + pay_count);
		Debug.Log("pay_price is " + pay_price);
		Debug.Log("is_new_player is " + is_new_player);
		Debug.Log("days_last_install is " + days_last_install);
	}

	/// <summary>
	/// The CAUID is sent unguarded. The optional callback is passed to RequestSend.
	/// </summary>
	public void SendSetTutorialFlag(GameConstant.FlagType type, int flag, BestHTTP.OnRequestFinishedDelegate onRequestFinished = null)
	{
		JSONObject cmdRoot = new JSONObject();
		cmdRoot.AddField ("cmd", "set_tutorial");
		cmdRoot.AddField ("id", 0);
		
		JSONObject param = new JSONObject ();
		
		param.AddField ("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
		param.AddField ("type", (int)type);
		param.AddField ("flag", flag);
		
		// The in-memory flag is updated before the request is built, so local checks see the new
		// value whether or not the server call succeeds.
		SetTutorialFlag(type, flag);

		cmdRoot.AddField ("params", param);
		
		Dictionary<string,string> testData = new Dictionary<string, string>();             
		testData.Add("commands", cmdRoot.ToString());
		
		RequestSend (testData, onRequestFinished);
	}


	public void LoadOptionList()
	{
	}

	public void LoadMyItemList()
	{
	}
	#endregion
}
