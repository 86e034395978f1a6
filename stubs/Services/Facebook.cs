// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, AccessToken, results), written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Newtonsoft.Json.Linq;
using StandIn.Services;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// Fakes the Facebook SDK in-process, with no network and no dialog. Login and app-request
	/// outcomes come from FBStandIn settings, which are read once from environment variables. The
	/// user and friends come from a JSON file or a built-in tester. FB methods add what the game
	/// sends to FBStandIn's lists. Any given callback gets a Result whose RawResult is JSON, posted
	/// through EngineLoop.Post. FBStandIn.Reset clears those lists and FB's state together.
	/// </summary>
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	/// <summary>
	/// Only GET is defined here; the SDK's enum also has POST and DELETE.
	/// </summary>
	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }

		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = new List<string>(permissions);
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		internal string UserId { get; private set; }

		internal List<string> Permissions { get; private set; }
	}

	/// <summary>An app event that the game logged (FB.LogAppEvent / FB.ActivateApp).</summary>
	public sealed class FBLoggedEvent
	{
		public string Name;
		public float? ValueToSum;
		public Dictionary<string, object> Parameters;
	}

	/// <summary>An app request (invite / gift) that the game sent through FB.AppRequest.</summary>
	public sealed class FBSentRequest
	{
		public string Message;
		public string Title;
		public string Data;
		public List<string> To;
		public bool Cancelled;
	}

	/// <summary>
	/// Settings and records of the Facebook stand-in. The start or a test sets them; the environment
	/// gives the start values once, at first use:
	/// HEXA_FB_LOGIN = ok (default) | cancel | error | auto (already logged in when FB.Init runs);
	/// HEXA_FB_USER_FILE = path of a JSON file {"id","name","first_name","friends":[{"id","name","first_name"}],
	/// "invitable_friends":[...]} (default: user "Tester" id "1000" with two friends);
	/// HEXA_FB_DECLINE = comma-separated permissions the user declines (e.g. user_friends);
	/// HEXA_FB_REQUEST = cancel (app requests are cancelled) or send (default).
	/// </summary>
	public static class FBStandIn
	{
		public enum LoginOutcome { Success, Cancel, Error }

		private static bool loaded;
		private static LoginOutcome login;
		private static bool startLoggedIn;
		private static string userFile;
		private static List<string> declined;
		private static bool requestsCancelled;

		public static LoginOutcome Login { get { Load(); return login; } set { Load(); login = value; } }

		public static bool StartLoggedIn { get { Load(); return startLoggedIn; } set { Load(); startLoggedIn = value; } }

		public static string UserFile { get { Load(); return userFile; } set { Load(); userFile = value; } }

		public static List<string> DeclinedPermissions { get { Load(); return declined; } }

		public static bool AppRequestsCancelled { get { Load(); return requestsCancelled; } set { Load(); requestsCancelled = value; } }

		/// <summary>Every app event logged, in order.</summary>
		public static readonly List<FBLoggedEvent> AppEvents = new List<FBLoggedEvent>();

		/// <summary>Every app request sent, in order.</summary>
		public static readonly List<FBSentRequest> AppRequests = new List<FBSentRequest>();

		/// <summary>Every Graph query asked, in order.</summary>
		public static readonly List<string> GraphQueries = new List<string>();

		/// <summary>Logs out, forgets records and reads the environment again at next use.</summary>
		public static void Reset()
		{
			loaded = false;
			AppEvents.Clear();
			AppRequests.Clear();
			GraphQueries.Clear();
			FB.ResetState();
		}

		private static void Load()
		{
			if (loaded)
			{
				return;
			}
			loaded = true;
			string mode = (Environment.GetEnvironmentVariable("HEXA_FB_LOGIN") ?? string.Empty).Trim().ToLowerInvariant();
			login = mode == "cancel" ? LoginOutcome.Cancel : mode == "error" ? LoginOutcome.Error : LoginOutcome.Success;
			startLoggedIn = mode == "auto";
			userFile = Environment.GetEnvironmentVariable("HEXA_FB_USER_FILE");
			declined = (Environment.GetEnvironmentVariable("HEXA_FB_DECLINE") ?? string.Empty)
				.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
			requestsCancelled = string.Equals((Environment.GetEnvironmentVariable("HEXA_FB_REQUEST") ?? string.Empty).Trim(), "cancel", StringComparison.OrdinalIgnoreCase);
		}

		internal sealed class Person
		{
			public string Id;
			public string Name;
			public string FirstName;
		}

		internal sealed class Profile
		{
			public Person Me;
			public List<Person> Friends = new List<Person>();
			public List<Person> Invitable = new List<Person>();
		}

		/// <summary>The signed-in user and friends, from the user file or the built-in tester.</summary>
		internal static Profile ReadProfile()
		{
			string path = UserFile;
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
			{
				JObject root = JObject.Parse(File.ReadAllText(path));
				var profile = new Profile { Me = ToPerson(root, "1000", "Tester") };
				profile.Friends = ToPeople(root["friends"] as JArray);
				profile.Invitable = root["invitable_friends"] is JArray invitable ? ToPeople(invitable) : new List<Person>(profile.Friends);
				return profile;
			}
			var builtIn = new Profile { Me = new Person { Id = "1000", Name = "Tester", FirstName = "Tester" } };
			builtIn.Friends.Add(new Person { Id = "1001", Name = "Alice Friend", FirstName = "Alice" });
			builtIn.Friends.Add(new Person { Id = "1002", Name = "Bob Friend", FirstName = "Bob" });
			builtIn.Invitable.AddRange(builtIn.Friends);
			return builtIn;
		}

		private static List<Person> ToPeople(JArray array)
		{
			var people = new List<Person>();
			if (array == null)
			{
				return people;
			}
			int n = 0;
			foreach (JToken item in array)
			{
				if (item is JObject obj)
				{
					people.Add(ToPerson(obj, "2" + (n++).ToString("000"), "Friend"));
				}
			}
			return people;
		}

		private static Person ToPerson(JObject obj, string defaultId, string defaultName)
		{
			string id = (string)obj["id"] ?? defaultId;
			string name = (string)obj["name"] ?? defaultName;
			string first = (string)obj["first_name"] ?? name.Split(' ')[0];
			return new Person { Id = id, Name = name, FirstName = first };
		}

		/// <summary>
		/// The Graph picture service: a blank picture for https://graph.facebook.com/{user id}/picture (any user has one,
		/// the silhouette); null for any other address.
		/// </summary>
		internal static byte[] GraphPicture(Uri address)
		{
			if (address == null || !address.IsAbsoluteUri || !string.Equals(address.Host, "graph.facebook.com", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			string[] parts = address.AbsolutePath.Trim('/').Split('/');
			if (parts.Length != 2 || parts[1] != "picture" || parts[0].Length == 0)
			{
				return null;
			}
			return BlankPng.Make(50, 50);
		}

		/// <summary>file:// address of a blank picture (written on first use).</summary>
		internal static string BlankPictureUrl()
		{
			string path = Path.Combine(Path.GetTempPath(), "hexa-fb-pictures", "blank.png");
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, BlankPng.Make(50, 50));
			}
			return new Uri(path).AbsoluteUri;
		}
	}

	public static class FB
	{
		private static int callbackId;
		private static readonly List<string> requested = new List<string>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		internal static void ResetState()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			requested.Clear();
			callbackId = 0;
		}

		/// <summary>
		/// onHideUnity and authResponse are ignored, and initialization cannot fail. The SDK calls
		/// onHideUnity when its own dialogs cover or uncover the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (FBStandIn.StartLoggedIn && AccessToken.CurrentAccessToken == null)
			{
				GrantToken(new[] { "public_profile", "user_friends", "email" });
			}
			if (onInitComplete != null)
			{
				EngineLoop.Post(() => onInitComplete());
			}
		}

		public static void ActivateApp()
		{
			FBStandIn.AppEvents.Add(new FBLoggedEvent { Name = "fb_mobile_activate_app", Parameters = new Dictionary<string, object>() });
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			FBStandIn.AppEvents.Add(new FBLoggedEvent
			{
				Name = logEvent,
				ValueToSum = valueToSum,
				Parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)
			});
		}

		/// <summary>
		/// No login dialog is shown. The outcome is FBStandIn.Login. On success, every permission
		/// ever asked for is granted (requested keeps those of earlier logins), except those in
		/// DeclinedPermissions, which are reported as declined. The SDK asks the user instead.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string id = NextCallbackId();
			Result result;
			switch (FBStandIn.Login)
			{
				case FBStandIn.LoginOutcome.Cancel:
					result = new Result(null, Json.Serialize(new Dictionary<string, object> { { "cancelled", true }, { "callback_id", id } }));
					break;
				case FBStandIn.LoginOutcome.Error:
					result = new Result("Login failed: the sign-in service answered with an error",
						Json.Serialize(new Dictionary<string, object> { { "error", "Login failed" }, { "callback_id", id } }));
					break;
				default:
				{
					var asked = new List<string> { "public_profile" };
					if (permissions != null)
					{
						asked.AddRange(permissions);
					}
					AccessToken token = GrantToken(asked);
					var granted = token.Permissions.Where(p => !FBStandIn.DeclinedPermissions.Contains(p)).ToList();
					var declined = token.Permissions.Where(p => FBStandIn.DeclinedPermissions.Contains(p)).ToList();
					result = new Result(null, Json.Serialize(new Dictionary<string, object>
					{
						{ "access_token", token.TokenString },
						{ "user_id", token.UserId },
						{ "granted_permissions", granted },
						{ "declined_permissions", declined },
						{ "expiration_timestamp", "4102444800" },
						{ "callback_id", id }
					}));
					break;
				}
			}
			Deliver<ILoginResult>(callback, result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			requested.Clear();
		}

		/// <summary>
		/// No request is sent, and method and formData are ignored. Only me, me/permissions,
		/// me/friends and me/invitable_friends are answered, from the profile, with any query
		/// string dropped. Any other path gets an error. The real FB.API sends the query to the
		/// Graph API.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			FBStandIn.GraphQueries.Add(query);
			Deliver<IGraphResult>(callback, Graph(query));
		}

		/// <summary>
		/// No request dialog is shown, and filters and excludeIds are ignored. With no recipients
		/// given, every friend in the profile counts as picked, cut to maxRecipients when that is
		/// positive. AppRequestsCancelled decides whether the request is cancelled. The SDK lets
		/// the user choose.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			string id = NextCallbackId();
			var sent = new FBSentRequest { Message = message, Title = title, Data = data, To = to == null ? new List<string>() : to.ToList() };
			Result result;
			if (!IsLoggedIn)
			{
				result = new Result("not logged in", Json.Serialize(new Dictionary<string, object> { { "error", "not logged in" }, { "callback_id", id } }));
				sent.Cancelled = true;
			}
			else if (FBStandIn.AppRequestsCancelled)
			{
				result = new Result(null, Json.Serialize(new Dictionary<string, object> { { "cancelled", true }, { "callback_id", id } }));
				sent.Cancelled = true;
			}
			else
			{
				if (sent.To.Count == 0)
				{
					// the user picks everyone the dialog offers
					sent.To = FBStandIn.ReadProfile().Friends.Select(f => f.Id).ToList();
					if (maxRecipients.HasValue && maxRecipients.Value > 0 && sent.To.Count > maxRecipients.Value)
					{
						sent.To = sent.To.Take(maxRecipients.Value).ToList();
					}
				}
				result = new Result(null, Json.Serialize(new Dictionary<string, object>
				{
					{ "request", (FBStandIn.AppRequests.Count + 1).ToString() + "00000000" },
					{ "to", string.Join(",", sent.To) },
					{ "callback_id", id }
				}));
			}
			FBStandIn.AppRequests.Add(sent);
			Deliver<IAppRequestResult>(callback, result);
		}

		private static AccessToken GrantToken(IEnumerable<string> permissions)
		{
			foreach (string p in permissions)
			{
				if (!requested.Contains(p))
				{
					requested.Add(p);
				}
			}
			FBStandIn.Profile profile = FBStandIn.ReadProfile();
			var token = new AccessToken("standin-token-" + profile.Me.Id, profile.Me.Id, requested);
			AccessToken.CurrentAccessToken = token;
			return token;
		}

		private static Result Graph(string query)
		{
			if (!IsLoggedIn)
			{
				return GraphError("An active access token must be used to query information about the current user.", "OAuthException", 2500);
			}
			string path = (query ?? string.Empty).Split('?')[0].Trim('/');
			FBStandIn.Profile profile = FBStandIn.ReadProfile();
			switch (path)
			{
				case "me":
					return new Result(null, Json.Serialize(PersonJson(profile.Me)));
				case "me/permissions":
				{
					var data = AccessToken.CurrentAccessToken.Permissions.Select(p => (object)new Dictionary<string, object>
					{
						{ "permission", p },
						{ "status", FBStandIn.DeclinedPermissions.Contains(p) ? "declined" : "granted" }
					}).ToList();
					return new Result(null, Json.Serialize(new Dictionary<string, object> { { "data", data } }));
				}
				case "me/friends":
					return FriendList(AccessToken.CurrentAccessToken.Permissions.Contains("user_friends") && !FBStandIn.DeclinedPermissions.Contains("user_friends")
						? profile.Friends : new List<FBStandIn.Person>());
				case "me/invitable_friends":
					return FriendList(profile.Invitable);
				default:
					return GraphError("Unsupported get request.", "GraphMethodException", 100);
			}
		}

		private static Result FriendList(List<FBStandIn.Person> people)
		{
			var data = people.Select(p => (object)PersonJson(p)).ToList();
			return new Result(null, Json.Serialize(new Dictionary<string, object>
			{
				{ "data", data },
				{ "summary", new Dictionary<string, object> { { "total_count", data.Count } } }
			}));
		}

		private static Dictionary<string, object> PersonJson(FBStandIn.Person person)
		{
			return new Dictionary<string, object>
			{
				{ "id", person.Id },
				{ "name", person.Name },
				{ "first_name", person.FirstName },
				{ "picture", new Dictionary<string, object>
					{
						{ "data", new Dictionary<string, object>
							{
								{ "height", 50 },
								{ "is_silhouette", true },
								{ "url", FBStandIn.BlankPictureUrl() },
								{ "width", 50 }
							}
						}
					}
				}
			};
		}

		private static Result GraphError(string message, string type, int code)
		{
			return new Result(message, Json.Serialize(new Dictionary<string, object>
			{
				{ "error", new Dictionary<string, object> { { "message", message }, { "type", type }, { "code", code } } }
			}));
		}

		private static string NextCallbackId()
		{
			callbackId++;
			return callbackId.ToString();
		}

		private static void Deliver<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			if (callback == null)
			{
				return;
			}
			EngineLoop.Post(() => callback((T)(IResult)result));
		}

		private sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
		{
			public Result(string error, string raw)
			{
				Error = error;
				RawResult = raw;
			}

			public string Error { get; private set; }

			public string RawResult { get; private set; }
		}
	}
}
