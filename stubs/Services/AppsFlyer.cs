// Stand-in for the AppsFlyer Unity SDK (legacy static API and its tracker-callbacks object), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>An event that the game sent to AppsFlyer.</summary>
public sealed class AppsFlyerSentEvent
{
	public string Name;
	public Dictionary<string, string> Values;
}

public class AppsFlyer
{
	/// <summary>Every rich event the game tracked, in order.</summary>
	public static readonly List<AppsFlyerSentEvent> StandInEvents = new List<AppsFlyerSentEvent>();

	/// <summary>
	/// The conversion data delivered to AppsFlyerTrackerCallbacks after init (an organic install unless a
	/// test or the start sets other JSON); null delivers nothing.
	/// </summary>
	public static string StandInConversionData = "{\"af_status\":\"Organic\",\"af_message\":\"organic install\",\"is_first_launch\":true}";

	public static string StandInDevKey { get; private set; }

	public static string StandInAppId { get; private set; }

	public static string StandInCustomerUserId { get; private set; }

	public static void init(string devKey, string callbackObject)
	{
		StandInDevKey = devKey;
		string data = StandInConversionData;
		if (data != null)
		{
			EngineLoop.Post(() => AppsFlyerTrackerCallbacks.conversionJSONData = data);
		}
	}

	public static void setAppID(string appleAppId)
	{
		StandInAppId = appleAppId;
	}

	public static void setCustomerUserID(string id)
	{
		StandInCustomerUserId = id;
	}

	public static string getAppsFlyerId()
	{
		return "1000000000000-0000000000000000000";
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		StandInEvents.Add(new AppsFlyerSentEvent
		{
			Name = eventName,
			Values = eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues)
		});
	}

	public static void StandInReset()
	{
		StandInEvents.Clear();
		StandInDevKey = null;
		StandInAppId = null;
		StandInCustomerUserId = null;
		AppsFlyerTrackerCallbacks.conversionJSONData = null;
	}
}

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	/// <summary>The install's conversion data as JSON, once AppsFlyer has delivered it.</summary>
	public static string conversionJSONData;
}
