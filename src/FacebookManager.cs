/*
 * Drives the Facebook SDK side of the game: start-up, login and logout, permission checks, friend
 * lists, app requests, cached profile pictures and app-event logging. Init starts the SDK, and
 * OnFBInitCompleted then restores any existing session and sends launch events. CallFBLogin and
 * CallFBLoginByTitle open the SDK login dialog, and their callbacks parse the raw JSON result
 * before Login_All_OK passes the access token to NetworkManager. The fields isFBLogin,
 * fbAccessToken and the permission flags hold the session state that these methods share. Graph
 * and dialog calls hand their caller's callback to a single field, so the last caller's callback
 * is the one that runs. Profile pictures are loaded one at a time by coroutines, which check a
 * dictionary to see whether each request is still wanted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using Facebook.Unity;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

public partial class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Becomes true only when a /me/permissions response contains the granted publish_actions
	/// entry. Only FBLogOut sets it back to false.
	/// </summary>
	public bool Permission_Publish_Actions;

	public bool Permission_User_Friends;

	/// <summary>
	/// Copied from FB.IsLoggedIn after init or a successful login dialog, and cleared by logout or
	/// a failed login.
	/// </summary>
	public bool isFBLogin;

	/// <summary>
	/// True only on the run where the stored first-launch funnel value was still 0; Init writes
	/// that value straight away.
	/// </summary>
	public bool isFirstAppEvent;

	[HideInInspector]
	public bool isLaunchFunnel;

	/// <summary>
	/// Blocks CallFBLogin from opening a second dialog. LoginCallback and LoginCallbackWithTitle
	/// clear it when a result arrives.
	/// </summary>
	private bool isLoginAction;

	private Action _LoginCallBack;

	/// <summary>
	/// LoginCallback invokes this once on every path and then sets it to null.
	/// </summary>
	private Action OnLoginFinishCallback;

	private Action<FB_Friends> CallAPI_invitable_friends_CallBack;

	private Action<FB_Friends> CallAPI_game_friends_CallBack;

	private Action<bool> CallAPI_AppRequest_CallBack;

	/// <summary>
	/// LoginCallback for app requests compares this with the GameConstant send types to choose
	/// which server call to make.
	/// </summary>
	private string CallAPI_AppRequest_SendType;

	/// <summary>
	/// Makes profile downloads run one after another: each coroutine waits until this is false,
	/// sets it while loading and clears it at the end.
	/// </summary>
	private bool isLoadingProfileImage;

	private int continueFailCount;

	private bool isSendOff;

	private const string URL_JANDI_NORMAL = "https://wh.jandi.com/connect-api/webhook/<team-id>/<webhook-token>";

	private const string URL_JANDI_CALRANIA = "https://wh.jandi.com/connect-api/webhook/<team-id>/<webhook-token>";

	public string fbAccessToken = string.Empty;

	/// <summary>
	/// Key and value are the same RawImage. While an entry exists its request is still wanted;
	/// cancelling removes it, so a pending coroutine skips or stops.
	/// </summary>
	private Dictionary<RawImage, RawImage> dicLoadProfileImages = new Dictionary<RawImage, RawImage>();

	private DateTime timeLastStep = DateTime.Now;

	public List<string> pastStep = new List<string>();

	private List<AppEventData> AppEventQueue = new List<AppEventData>();

	private bool isSendToJandi;

	private TempBox m_TempBox = new TempBox();

	public class TempBox
	{
		public DateTime dateTimeLoadGame = DateTime.Now;
	}

	protected FacebookManager()
	{
	}

	private void Start()
	{
		Init();
	}

	/// <summary>
	/// InitSendToJandi runs first so isSendToJandi is set before any event goes through
	/// SendAppEvent. The first-launch value is read and then written, so only the first run sees 0.
	/// </summary>
	public void Init()
	{
		InitSendToJandi();
		if (Singleton<LocalDataManager>.Instance.getAppEventFirstLaunchFunnel() == 0)
		{
			isFirstAppEvent = true;
			Singleton<LocalDataManager>.Instance.SetAppEventFirstLaunchFunnel();
		}
		else
		{
			isFirstAppEvent = false;
		}
		// If the SDK is already initialised, the completion handler is called directly so the same
		// session setup still runs.
		if (!FB.IsInitialized)
		{
			FB.Init(OnFBInitCompleted, OnHideUnity);
		}
		else
		{
			OnFBInitCompleted();
		}
	}

	/// <summary>
	/// On success this copies the login state, reads the token and permissions of an existing
	/// session, activates the app and sends the launch events. Launch-funnel events are enabled
	/// only after that.
	/// </summary>
	private void OnFBInitCompleted()
	{
		if (FB.IsInitialized)
		{
			PerformanceChecker.SendAppEvent("01. Facebook SDK Reset");
			isFBLogin = FB.IsLoggedIn;
			if (isFBLogin)
			{
				CheckPermissions_Init();
				fbAccessToken = AccessToken.CurrentAccessToken.TokenString;
				Debug.Log((object)"fbAccessToken received");
			}
			FB.ActivateApp();
			AndroidNativeUtils.CheckFBPushOpen();
			InitialLaunchFunnelManager.SendAppEvent("00. App Launched");
			if (Singleton<LocalDataManager>.Instance.GetFreeLifeUp() != 0)
			{
				Singleton<FacebookManager>.Instance.SendAppEventFreeLife(2, "NULL", Singleton<LocalDataManager>.Instance.GetGameLevel().ToString());
			}
			isLaunchFunnel = true;
		}
		else
		{
			Debug.LogError((object)"Failed to Initialize the Facebook SDK");
		}
		// Runs whether or not the SDK started, so game init data is requested even when Facebook
		// is unavailable.
		if (Singleton<LocalDataManager>.Instance.GetFirstTitleShow() != 0)
		{
			Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(null);
		}
	}

	/// <summary>
	/// The SDK reports when its overlay hides the game; time scale 0 pauses gameplay until the game
	/// is shown again.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// Grants are found by plain substring search of the raw JSON. Each flag is only ever set to
	/// true here, and a failed query leaves both flags unchanged.
	/// </summary>
	private void CheckPermissions_Init()
	{
		FB.API("/me/permissions", HttpMethod.GET, delegate(IGraphResult response)
		{
			if (response.Error == null)
			{
				if (response.RawResult.Contains("{\"permission\":\"publish_actions\",\"status\":\"granted\"}"))
				{
					Permission_Publish_Actions = true;
				}
				if (response.RawResult.Contains("{\"permission\":\"user_friends\",\"status\":\"granted\"}"))
				{
					Permission_User_Friends = true;
				}
			}
		});
	}

	/// <summary>
	/// Shows the loading UI (and the lobby blocker when in the lobby) before logging out, then
	/// marks the logout as user-initiated.
	/// </summary>
	public void CallFBLogout()
	{
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			Singleton<Lobby>.Instance.LoadingBlocker.SetActive(value: true);
		}
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: true);
		FBLogOut();
		GameGlobalData.isClickLogout = true;
	}

	/// <summary>
	/// Resets every field that depends on the session so that none of them outlive the SDK logout.
	/// </summary>
	public void FBLogOut()
	{
		FB.LogOut();
		isFBLogin = false;
		Permission_Publish_Actions = false;
		Permission_User_Friends = false;
		fbAccessToken = string.Empty;
	}

	/// <summary>
	/// Asks again for user_friends alone, then rechecks permissions. Only Permission_User_Friends
	/// can change here.
	/// </summary>
	public void GetPermission_UserFriends()
	{
		List<string> list = new List<string>();
		list.Add("user_friends");
		FB.LogInWithReadPermissions(list, delegate(ILoginResult result)
		{
			if (result.Error == null)
			{
				FB.API("/me/permissions", HttpMethod.GET, delegate(IGraphResult response)
				{
					if (response.Error == null)
					{
						print("response.Text = " + response.RawResult);
						if (response.RawResult.Contains("{\"permission\":\"user_friends\",\"status\":\"granted\"}"))
						{
							print("Permission_User_Friends OK");
							Permission_User_Friends = true;
						}
					}
				});
			}
		});
	}

	/// <summary>
	/// Title-screen login always asks for user_friends and email. The callback is stored for
	/// LoginCallbackWithTitle.
	/// </summary>
	public void CallFBLoginByTitle(Action LoginCallback)
	{
		_LoginCallBack = LoginCallback;
		List<string> obj = new List<string>
		{
			"user_friends",
			"email"
		};
		FB.LogInWithReadPermissions(obj, LoginCallbackWithTitle);
	}

	private void LoginCallbackWithTitle(ILoginResult result)
	{
		if (result.Error == null)
		{
			// The SDK can report errors or a cancel inside RawResult while Error is null, so the
			// parsed keys are checked as well.
			Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			if (dictionary.ContainsKey("error_code") || dictionary.ContainsKey("error"))
			{
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
				{
					Singleton<Login>.Instance.SetActiveButton(active: true);
				}
			}
			else if (dictionary.ContainsKey("cancelled"))
			{
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
				{
					Singleton<Login>.Instance.SetActiveButton(active: true);
				}
			}
			else
			{
				isFBLogin = FB.IsLoggedIn;
				if (isFBLogin)
				{
					if (_LoginCallBack != null)
					{
						// The caller's callback runs before fbAccessToken is set and before the
						// permission query returns.
						_LoginCallBack();
					}
					fbAccessToken = AccessToken.CurrentAccessToken.TokenString;
					FB.API("/me/permissions", HttpMethod.GET, delegate(IGraphResult response)
					{
						if (response.Error == null)
						{
							if (response.RawResult.Contains("{\"permission\":\"publish_actions\",\"status\":\"granted\"}"))
							{
								print("Permission_Publish_Actions OK");
								Permission_Publish_Actions = true;
							}
							if (response.RawResult.Contains("{\"permission\":\"user_friends\",\"status\":\"granted\"}"))
							{
								print("Permission_User_Friends OK");
								Permission_User_Friends = true;
							}
						}
					});
				}
			}
		}
		else
		{
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
			{
				Singleton<Login>.Instance.SetActiveButton(active: true);
			}
			isFBLogin = false;
		}
		isLoginAction = false;
	}

	/// <summary>
	/// Repeat calls are ignored while a login is pending. The loading animation and scene blockers
	/// stay up until LoginCallback or the auth flow clears them.
	/// </summary>
	public void CallFBLogin(Action OnLoginFinished = null)
	{
		if (!isLoginAction)
		{
			isLoginAction = true;
			OnLoginFinishCallback = OnLoginFinished;
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: true);
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			{
				Singleton<Lobby>.Instance.LoadingBlocker.SetActive(value: true);
			}
			else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
			{
				Singleton<GamePlay>.Instance.LoadingBlocker.SetActive(value: true);
			}
			// Email is requested only when GameGlobalData.isOnEmailPermission is set; otherwise
			// only user_friends is requested.
			if (GameGlobalData.isOnEmailPermission)
			{
				List<string> obj = new List<string>
				{
					"user_friends",
					"email"
				};
				FB.LogInWithReadPermissions(obj, LoginCallback);
			}
			else
			{
				List<string> obj2 = new List<string>();
				obj2.Add("user_friends");
				List<string> permissions = obj2;
				FB.LogInWithReadPermissions(permissions, LoginCallback);
			}
		}
	}

	/// <summary>
	/// On error or cancel this hides the loading animation, cancels the pending level display and
	/// re-enables the main-scene login button. Success passes to the permission check.
	/// </summary>
	private void LoginCallback(ILoginResult result)
	{
		if (result.Error == null)
		{
			Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			if (dictionary.ContainsKey("error_code") || dictionary.ContainsKey("error"))
			{
				Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
				GameGlobalData.isNeedShowGameLevel = false;
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
				{
					Singleton<Login>.Instance.SetActiveButton(active: true);
				}
			}
			else if (dictionary.ContainsKey("cancelled"))
			{
				Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
				GameGlobalData.isNeedShowGameLevel = false;
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
				{
					Singleton<Login>.Instance.SetActiveButton(active: true);
				}
			}
			else
			{
				isFBLogin = FB.IsLoggedIn;
				if (isFBLogin)
				{
					// On success the loading animation stays on; Login_All_OK continues the flow
					// once the permission query returns.
					CheckPermissions_CallFBLogin();
				}
			}
		}
		else
		{
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
			{
				Singleton<Login>.Instance.SetActiveButton(active: true);
			}
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
			isFBLogin = false;
			GameGlobalData.isNeedShowGameLevel = false;
		}
		// Invoked on every path. After a success it runs before the server auth that Login_All_OK
		// sends.
		if (OnLoginFinishCallback != null)
		{
			OnLoginFinishCallback();
			OnLoginFinishCallback = null;
		}
		isLoginAction = false;
	}

	/// <summary>
	/// Login_All_OK runs even when the permission query fails, so server auth does not depend on
	/// reading permissions.
	/// </summary>
	private void CheckPermissions_CallFBLogin()
	{
		FB.API("/me/permissions", HttpMethod.GET, delegate(IGraphResult response)
		{
			if (response.Error == null)
			{
				if (response.RawResult.Contains("{\"permission\":\"publish_actions\",\"status\":\"granted\"}"))
				{
					print("Permission_Publish_Actions OK");
					Permission_Publish_Actions = true;
				}
				if (response.RawResult.Contains("{\"permission\":\"user_friends\",\"status\":\"granted\"}"))
				{
					print("Permission_User_Friends OK");
					Permission_User_Friends = true;
				}
			}
			Login_All_OK();
		});
	}

	private void LoginWithPublishAction()
	{
		List<string> obj = new List<string>
		{
			"publish_actions"
		};
		FB.LogInWithReadPermissions(obj, LoginCallback);
	}

	/// <summary>
	/// Turns a pending level clear into isNeedShowGameLevel, clears both level flags, then sends
	/// the current token to the server for auth.
	/// </summary>
	private void Login_All_OK()
	{
		GameGlobalData.isClickLogout = false;
		fbAccessToken = AccessToken.CurrentAccessToken.TokenString;
		if (GameGlobalData.isClearLevel)
		{
			GameGlobalData.isNeedShowGameLevel = true;
		}
		GameGlobalData.isClearLevel = false;
		GameGlobalData.isLastStageLevelClear = false;
		Singleton<NetworkManager>.Instance.SendCheckAuthWithFB(fbAccessToken, false, true);
	}

	/// <summary>
	/// Passes no recipient list, so the SDK dialog itself offers the choice of friends. The result
	/// is handled by RequestLifeRequestCallBack.
	/// </summary>
	public void RequestHeartAppRequest(string friends)
	{
		string message = "Request Heart";
		int? actionType = null;
		string objectID = string.Empty;
		string title = "Request Heart Title";
		FB.AppRequest(message, null, null, null, actionType, objectID, title, RequestLifeRequestCallBack);
	}

	/// <summary>
	/// The "error" substring also matches "error_code", and any match stops the server call. The
	/// value of the last top-level "to" key is sent with type 2. If there is no such key, an empty
	/// string is still sent.
	/// </summary>
	public static void RequestLifeRequestCallBack(IResult result)
	{
		if (result.Error != null || result.RawResult.Contains("cancelled") || result.RawResult.Contains("error_code") || result.RawResult.Contains("error"))
		{
			return;
		}
		JSONObject jSONObject = new JSONObject(result.RawResult);
		string text = string.Empty;
		for (int i = 0; i < jSONObject.list.Count; i++)
		{
			string text2 = jSONObject.keys[i];
			JSONObject jSONObject2 = jSONObject.list[i];
			if (text2 == "to")
			{
				text = jSONObject2.str;
			}
		}
		Singleton<NetworkManager>.Instance.FaceBookAppRequestServer(text, 1, 2);
	}

	/// <summary>
	/// Same dialog as RequestHeartAppRequest, but its callback reports type 1 instead of 2.
	/// </summary>
	public void SendHeartAppRequest(string friends)
	{
		string message = "Send Heart";
		int? actionType = null;
		string objectID = string.Empty;
		string title = "Send Heart Title";
		FB.AppRequest(message, null, null, null, actionType, objectID, title, SendLifeRequestCallBack);
	}

	public static void SendLifeRequestCallBack(IResult result)
	{
		if (result.Error != null || result.RawResult.Contains("cancelled") || result.RawResult.Contains("error_code") || result.RawResult.Contains("error"))
		{
			return;
		}
		JSONObject jSONObject = new JSONObject(result.RawResult);
		string text = string.Empty;
		for (int i = 0; i < jSONObject.list.Count; i++)
		{
			string text2 = jSONObject.keys[i];
			JSONObject jSONObject2 = jSONObject.list[i];
			if (text2 == "to")
			{
				text = jSONObject2.str;
			}
		}
		Singleton<NetworkManager>.Instance.FaceBookAppRequestServer(text, 1, 1);
	}

	/// <summary>
	/// Shows the loading animation until the callback hides it. Requests up to 1000 invitable
	/// friends with 50x50 pictures.
	/// </summary>
	public void CallAPI_invitable_friends(Action<FB_Friends> _callAPI_invitable_friends_CallBack)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: true);
		CallAPI_invitable_friends_CallBack = _callAPI_invitable_friends_CallBack;
		FB.API("/me/invitable_friends?fields=id,name,first_name,picture&width=50&height=50&offset=0&limit=1000", HttpMethod.GET, CallBack_invitable_friends);
	}

	/// <summary>
	/// A null result returns without hiding the loading animation.
	/// </summary>
	private void CallBack_invitable_friends(IGraphResult result)
	{
		if (result == null)
		{
			return;
		}
		if (result.Error != null)
		{
			Debug.Log((object)"Error()");
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
			return;
		}
		Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		if (dictionary.ContainsKey("error_code") || dictionary.ContainsKey("cancelled") || dictionary.ContainsKey("error"))
		{
			Debug.Log((object)"Error()");
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
			return;
		}
		// JsonFx maps the raw Graph JSON into FB_Friends for the stored callback.
		FB_Friends fB_Friends = JsonReader.Deserialize<FB_Friends>(result.RawResult);
		if (CallAPI_invitable_friends_CallBack != null)
		{
			CallAPI_invitable_friends_CallBack(fB_Friends);
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
		}
	}

	/// <summary>
	/// Same pattern as CallAPI_invitable_friends but for friends who use the app; the callback is
	/// stored in its own field.
	/// </summary>
	public void CallAPI_game_friends(Action<FB_Friends> _callAPI_game_friends_CallBack)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: true);
		CallAPI_game_friends_CallBack = _callAPI_game_friends_CallBack;
		FB.API("/me/friends?fields=id,name,first_name,picture&width=50&height=50&offset=0&limit=1000", HttpMethod.GET, CallBack_game_friends);
	}

	private void CallBack_game_friends(IGraphResult result)
	{
		if (result == null)
		{
			return;
		}
		if (result.Error != null)
		{
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
			return;
		}
		Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		if (dictionary.ContainsKey("error_code") || dictionary.ContainsKey("cancelled") || dictionary.ContainsKey("error"))
		{
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
			return;
		}
		FB_Friends fB_Friends = JsonReader.Deserialize<FB_Friends>(result.RawResult);
		if (CallAPI_game_friends_CallBack != null)
		{
			CallAPI_game_friends_CallBack(fB_Friends);
		}
		// Unlike the invitable-friends handler, the loading animation is hidden whether or not a
		// callback was stored.
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(value: false);
	}

	/// <summary>
	/// The callback and send type are kept in fields, so a second call made before the first result
	/// arrives replaces both. A null friends array lets the dialog choose recipients.
	/// </summary>
	public void CallAPI_AppRequest(string[] friends, string _title, string msg, string _sendType, Action<bool> _callAPI_AppRequest_CallBack = null)
	{
		CallAPI_AppRequest_CallBack = _callAPI_AppRequest_CallBack;
		CallAPI_AppRequest_SendType = _sendType;
		List<string> list = new List<string>();
		if (friends != null)
		{
			for (int i = 0; i < friends.Length; i++)
			{
				list.Add(friends[i]);
			}
			FB.AppRequest(msg, list, null, null, null, string.Empty, _title, CallBack_CallAPI_AppRequest);
		}
		else
		{
			FB.AppRequest(msg, null, null, null, null, null, _title, CallBack_CallAPI_AppRequest);
		}
	}

	private void CallBack_CallAPI_AppRequest(IAppRequestResult result)
	{
		Debug.Log((object)("call back" + result.RawResult));
		if (result == null || result.Error != null)
		{
			if (CallAPI_AppRequest_CallBack != null)
			{
				CallAPI_AppRequest_CallBack(obj: false);
			}
			return;
		}
		Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		if (dictionary.ContainsKey("error_code") || dictionary.ContainsKey("cancelled") || dictionary.ContainsKey("error"))
		{
			if (CallAPI_AppRequest_CallBack != null)
			{
				CallAPI_AppRequest_CallBack(obj: false);
			}
			return;
		}
		// A send type that matches none of the three constants makes no server call, but the
		// callback still reports true.
		if (CallAPI_AppRequest_SendType != null)
		{
			if (CallAPI_AppRequest_SendType == GameConstant.FB_SENDTYPE_REQUEST_LIFE)
			{
				Singleton<NetworkManager>.Instance.FaceBookAppRequestServer(result.RawResult, 1, 2);
			}
			else if (CallAPI_AppRequest_SendType == GameConstant.FB_SENDTYPE_INVITE)
			{
				Singleton<NetworkManager>.Instance.FaceBookInviteAppRequestServer(result.RawResult);
			}
			else if (CallAPI_AppRequest_SendType == GameConstant.FB_SENDTYPE_SEND_LIFE)
			{
				Singleton<NetworkManager>.Instance.FaceBookAppRequestServer(result.RawResult, 1, 1);
			}
		}
		if (CallAPI_AppRequest_CallBack != null)
		{
			CallAPI_AppRequest_CallBack(obj: true);
		}
	}

	/// <summary>
	/// An empty fbID is ignored. Any earlier reservation for the image is cleared and then re-added
	/// before a new coroutine is queued behind the download lock.
	/// </summary>
	public void ReserveDownloadProfileImage(string fbID, string url, RawImage targetImage)
	{
		if (!string.IsNullOrEmpty(fbID))
		{
			StopCoroutine(ProgressLoadProfileImage(targetImage, fbID, url));
			CancelReserveDownloadProfileImage(targetImage);
			if (!dicLoadProfileImages.ContainsKey(targetImage))
			{
				dicLoadProfileImages.Add(targetImage, targetImage);
			}
			StartCoroutine(ProgressLoadProfileImage(targetImage, fbID, url));
		}
	}

	/// <summary>
	/// Removing the entry makes a waiting coroutine exit, and a running one skip assigning its
	/// texture.
	/// </summary>
	public void CancelReserveDownloadProfileImage(RawImage targetImage)
	{
		if (dicLoadProfileImages.ContainsKey(targetImage))
		{
			dicLoadProfileImages.Remove(targetImage);
		}
	}

	private bool CanIDownloadImage()
	{
		return !isLoadingProfileImage;
	}

	/// <summary>
	/// The access_token part is always appended, so the query is never empty. For example, width 50
	/// with no height or type gives "&amp;width=50&amp;access_token=" plus the token, placed after
	/// "?g".
	/// </summary>
	public string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null, bool secure = true)
	{
		string text = "https://graph.facebook.com/" + facebookID + "/picture";
		string text2 = ((!width.HasValue) ? string.Empty : ("&width=" + width));
		text2 += ((!height.HasValue) ? string.Empty : ("&height=" + height));
		text2 += ((type == null) ? string.Empty : ("&type=" + type));
		text2 = text2 + "&access_token=" + fbAccessToken;
		if (text2 != string.Empty)
		{
			text = text + "?g" + text2;
		}
		return text;
	}

	/// <summary>
	/// Images are cached as &lt;fbID&gt;.jpg under persistentDataPath: a cached file is read from
	/// disk, otherwise url is downloaded and saved. The entry and the lock are released at the end.
	/// </summary>
	private IEnumerator ProgressLoadProfileImage(RawImage targetImage, string fbID, string url)
	{
		yield return StartCoroutine(GameUtils.WaitFor(CanIDownloadImage, 0.1f));
		if (!dicLoadProfileImages.ContainsKey(targetImage))
		{
			yield break;
		}
		isLoadingProfileImage = true;
		string fileURL = Application.persistentDataPath + "/" + fbID + ".jpg";
		if (File.Exists(fileURL))
		{
			using (WWW wwwFile = new WWW("file:///" + fileURL))
			{
				yield return wwwFile;
				// The bool test on targetImage uses Unity's destroyed-object check, so a texture
				// is never set on a destroyed image.
				if (wwwFile.texture != null && targetImage && dicLoadProfileImages.ContainsKey(targetImage) && dicLoadProfileImages[targetImage] != null)
				{
					dicLoadProfileImages[targetImage].texture = wwwFile.texture;
				}
			}
		}
		else
		{
			using (WWW www = new WWW(url))
			{
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					if (www.texture != null && targetImage && dicLoadProfileImages.ContainsKey(targetImage) && dicLoadProfileImages[targetImage] != null)
					{
						dicLoadProfileImages[targetImage].texture = www.texture;
					}
					try
					{
						// A failed cache write is only logged. The texture is already applied, and
						// the next request downloads again.
						File.WriteAllBytes(fileURL, www.bytes);
					}
					catch (Exception ex)
					{
						Debug.Log((object)ex.Message);
					}
				}
			}
		}
		if (dicLoadProfileImages.ContainsKey(targetImage))
		{
			dicLoadProfileImages.Remove(targetImage);
		}
		isLoadingProfileImage = false;
	}

	/// <summary>
	/// Resets the load and step timestamps. Events are forwarded by SendAppEvent only when
	/// GameGlobalData.errorJandiSend equals 1.
	/// </summary>
	private void InitSendToJandi()
	{
		m_TempBox.dateTimeLoadGame = DateTime.Now;
		timeLastStep = DateTime.Now;
		isSendToJandi = GameGlobalData.errorJandiSend == 1;
	}

	/// <summary>
	/// A null parameter dictionary is replaced by an empty one, so both loggers always receive a
	/// dictionary.
	/// </summary>
	public void SendAppEvent(string name, float? valueToSum, Dictionary<string, object> eventParameters)
	{
		if (eventParameters == null)
		{
			eventParameters = new Dictionary<string, object>();
		}
		Singleton<AppEventManager>.Instance.LogFacebookEvent(name, valueToSum, eventParameters);
		if (isSendToJandi)
		{
			AppEventManager.SendAppEventToJandi(name, valueToSum, eventParameters);
		}
	}

	/// <summary>
	/// The enum member's name becomes the event name string.
	/// </summary>
	public void SendAppEvent(AppEventParam.AF_ACTION_ID actionID, float? valueToSum, Dictionary<string, object> dicParams)
	{
		SendAppEvent(actionID.ToString(), valueToSum, dicParams);
	}

	/// <summary>
	/// Sends the event to the ad tracker with a single PLAYER_UID parameter, read from
	/// LocalDataManager.
	/// </summary>
	public void AppsFlyerRetentionEvent(string eventName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		Singleton<AppEventManager>.Instance.LogAdTrackerEvent(eventName, dictionary);
	}
}
