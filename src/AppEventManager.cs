/*
 * Singleton that sends game analytics events to Facebook, AppsFlyer and an internal
 * GenericAppEvents pipeline, and keeps user attributes on that pipeline up to date. Start
 * registers the internal module, starts polling for AppsFlyer conversion data, pushes stored user
 * properties and logs a session start. The log methods call each other with mirror flags, so an
 * event reaches LogInternalEvent at most once. Facebook and ad-tracker logging pass false when
 * they mirror to the Firebase overloads, and those overloads otherwise forward to
 * LogInternalEvent. Two fields hold the tracker ID and the internal user ID, which are filled by
 * SetUserProperty and SetUserPaymentProperty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using AppEvents;
using SimpleJSON;

public class AppEventManager : Singleton<AppEventManager>
{
    
    private const string KEY_AD_TRACKER_ID = "AD_TRACKER_ID";
    private const string KEY_INTERNAL_USER_ID = "CA_UID";

    /// <summary>
    /// UpdateInternalUserAttributes compares internalUserID against this exact placeholder and
    /// sends an empty user ID while it is still set.
    /// </summary>
    protected string adTrackerID = "--undefined--";
    protected string internalUserID = "--undefined--";
    
    // constructor
    protected AppEventManager()
    {
    }

    void Start()
    {      		
        // Because ?? binds looser than +, a set HEXA_ANALYTICS_URL is used exactly as given.
        // Otherwise HEXA_SERVER_URL is cut after its last '/' (or the default base is used) and
        // "stream/api/v1/events" is appended. For example, "a/b/c" becomes
        // "a/b/stream/api/v1/events". A server URL with no '/' gives LastIndexOf -1, so
        // Substring(0, 0) leaves only the suffix.
        GenericAppEvents.AddModule(new PririLiaEvent(
			PririLiaEventsSetting.Build(
				(Environment.GetEnvironmentVariable("HEXA_ANALYTICS_URL") ?? (Environment.GetEnvironmentVariable("HEXA_SERVER_URL") is string url ? url.Substring(0, url.LastIndexOf('/') + 1) : "https://analytics.insights.example/") + "stream/api/v1/events"),
				"YOUR_ANALYTICS_API_KEY",
				1800,
				30)));
        // StartCoroutine runs the coroutine up to its first yield right away, so cached ad
        // attributes are applied before SetUserProperty runs.
        StartCoroutine(SearchForAppsFlyerConversionData());
        SetUserProperty();
        LogFirebaseEvent("SessionStart");
    }


    IEnumerator SearchForAppsFlyerConversionData()
    {
        // Ad source values saved by an earlier session are applied at once, so the attributes
        // exist before AppsFlyer reports this session's data.
        Dictionary<string, string> _cachedAdSourceData = LocalDataManager.Instance.GetAdSourceData();

        // if there is cached ad source -> apply it first
        foreach (KeyValuePair<string, string> _pair in _cachedAdSourceData)
        {
            GenericAppEvents.SetUserAttribute(_pair.Key, _pair.Value);
        }

        // This loop polls every 2 real-time seconds, unaffected by Time.timeScale, and only ends
        // once conversion data is non-null.
        while (true)
        {
            yield return new WaitForSecondsRealtime(2.0f);

            if (AppsFlyerTrackerCallbacks.conversionJSONData != null)
            {
                JSONNode conversionJSON = JSON.Parse(AppsFlyerTrackerCallbacks.conversionJSONData);

                // load Predefined set of AppsFlyer Ad data
                GenericAppEvents.SetUserAttribute("ad_media_source", conversionJSON["media_source"].Value);
                GenericAppEvents.SetUserAttribute("ad_is_organic", conversionJSON["af_status"].Value);
                GenericAppEvents.SetUserAttribute("ad_campaign", conversionJSON["campaign"].Value);

                // update local source data cache
                LocalDataManager.Instance.SetAdSourceData(conversionJSON["media_source"].Value,
                    conversionJSON["af_status"].Value,
                    conversionJSON["campaign"].Value);

                // After the first successful read the coroutine ends, and the values saved just
                // above are the ones the cached pass applies on the next launch.
                break;
            }
        }
    }

    public void SetUserProperty()
    {
        // The tracker ID is re-read from AppsFlyer on every call.
        adTrackerID = AppsFlyer.getAppsFlyerId();

        // The stored CAUID replaces internalUserID only when it differs from the empty-ID
        // constant. Otherwise the field keeps its previous value, which starts as "--undefined--".
        if (LocalDataManager.Instance.GetCAUID() != GameConstant.EMPTY_CA_UID)
        {
            internalUserID = LocalDataManager.Instance.GetCAUID();
        }

        GenericAppEvents.SetUserAttribute("ad_tracker_id", adTrackerID);
        // The user ID here is taken from GameGlobalData.ca_uid, not from the internalUserID field
        // set just above.
        GenericAppEvents.SetUserID((GameGlobalData.ca_uid != GameConstant.EMPTY_CA_UID) ? GameGlobalData.ca_uid : string.Empty);

        // These attributes come from LocalDataManager, so they are whatever SetUserPaymentProperty
        // persisted in an earlier call or session.
        GenericAppEvents.SetUserAttribute("is_payer", LocalDataManager.Instance.GetIsPayer());
        GenericAppEvents.SetUserAttribute("total_payments_count", LocalDataManager.Instance.GetTotalPaymentCount());
        GenericAppEvents.SetUserAttribute("total_revenue_generated", LocalDataManager.Instance.GetTotalPaymentAmount());
        GenericAppEvents.SetUserAttribute("game_level", LocalDataManager.Instance.GetLastSessionGameLevel());
        GenericAppEvents.SetUserAttribute("user_group", LocalDataManager.Instance.GetUserGroup());
        GenericAppEvents.SetUserAttribute("country", LocalDataManager.Instance.GetCountryCode());
    }

    public void SetUserPaymentProperty()
    {
        // Unlike SetUserProperty, this assigns the stored CAUID with no check against the empty-ID
        // constant.
        internalUserID = LocalDataManager.Instance.GetCAUID();
        LocalDataManager.Instance.SetTotalPaymentCount(NetworkManager.Instance.userInfo.pay_count);
        LocalDataManager.Instance.SetTotalPaymentAmount(NetworkManager.Instance.userInfo.pay_price);
        LocalDataManager.Instance.SetLastSessionGameLevel(NetworkManager.Instance.userInfo.game_level);
        LocalDataManager.Instance.SetUserGroup(NetworkManager.Instance.user_group_1);
        // Payer status is derived from the count: pay_count 0 gives false, and 3 gives true.
        LocalDataManager.Instance.SetIsPayer(NetworkManager.Instance.userInfo.pay_count > 0);
        // The values are persisted above for later sessions, and this call pushes the same server
        // values to the pipeline now.
        UpdateInternalUserAttributes();
    }

    public void SetUserCountryProperty(string country)
    {
        GenericAppEvents.SetUserAttribute("country", country);

    }

    /// <summary>
    /// An existing key is overwritten and a new key is added, so duplicates never throw.
    /// </summary>
    private void AddToDictionary(Dictionary<string, object> dic, string key, object value)
    {
        if (dic.ContainsKey(key))
        {
            dic[key] = value;
        }
        else
        {
            dic.Add(key, value);
        }
    }

    private void AddToDictionary(Dictionary<string, string> dic, string key, string value)
    {
        if (dic.ContainsKey(key))
        {
            dic[key] = value;
        }
        else
        {
            dic.Add(key, value);
        }
    }

    /// <summary>
    /// A non-null dictionary is changed in place and returned, and null ID fields are skipped. A
    /// null argument yields a new dictionary that holds both keys even when their values are null.
    /// </summary>
    private Dictionary<string, object> AddUserPropertyToEvent(Dictionary<string, object> param)
    {
        if (param != null)
        {
            if (adTrackerID != null)
            { 
                AddToDictionary(param, KEY_AD_TRACKER_ID, adTrackerID);
            }

            if (internalUserID != null)
            { 
                AddToDictionary(param, KEY_INTERNAL_USER_ID, internalUserID);
            }

            return param;
        }
        else
        {
            return new Dictionary<string, object>() {
                {KEY_AD_TRACKER_ID, adTrackerID},
                {KEY_INTERNAL_USER_ID, internalUserID}};
        }
    } 

    private Dictionary<string, string> AddUserPropertyToEvent(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (adTrackerID != null)
            {
                AddToDictionary(param, KEY_AD_TRACKER_ID, adTrackerID);
            }

            if (internalUserID != null)
            { 
                AddToDictionary(param, KEY_INTERNAL_USER_ID, internalUserID);
            }

            return param;
        }
        else
        {
            return new Dictionary<string, string>() {
                {KEY_AD_TRACKER_ID, adTrackerID},
                {KEY_INTERNAL_USER_ID, internalUserID}};
        }
    }

    /// <summary>
    /// This works like AddUserPropertyToEvent but attaches only the internal user ID.
    /// </summary>
    private Dictionary<string, string> AddUserPropertyToAdTrackerEvent(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (internalUserID != null) { 
                AddToDictionary(param, KEY_INTERNAL_USER_ID, internalUserID);
            }

            return param;
        }
        else
        {
            return new Dictionary<string, string>()
            {
                { KEY_INTERNAL_USER_ID, internalUserID }
            };
        }
    }

    #region logLogic

    public void LogFacebookEvent(string eventName, float? valueToSum = null, Dictionary<string, object> param = null, bool mirrorToFirebase = true)
    {
        // When Facebook is not initialized, the early return also means nothing reaches the
        // Firebase or internal logging.
        if (!FB.IsInitialized)
            return;

        FB.LogAppEvent(eventName, valueToSum, param);
        if (mirrorToFirebase)
        {
            // Passing false stops the Firebase overload from forwarding internally, because the
            // next step logs internally regardless.
            LogFirebaseEvent(eventName, param, false);
        }
        LogInternalEvent(eventName, valueToSum, param);
    }

    public void LogFirebaseEvent(string eventName, Dictionary<string, object> param, bool mirrorToInternal = true)
    {
        // This removes STAGE_NUMBER from the caller's own dictionary, and only for
        // LEVEL_CLEARED_M. param must be non-null whenever eventName matches.
        if (eventName == "LEVEL_CLEARED_M" && param.ContainsKey("STAGE_NUMBER"))
        {
            param.Remove("STAGE_NUMBER");
        }

        if (mirrorToInternal)
        {
            LogInternalEvent(eventName, null, param);
        }
    }

    public void LogFirebaseEvent(string eventName, Dictionary<string, string> param, bool mirrorToInternal = true)
    {
        if (eventName == "LEVEL_CLEARED_M" && param.ContainsKey("STAGE_NUMBER"))
        {
            param.Remove("STAGE_NUMBER");
        }

        if (mirrorToInternal)
        {
            LogInternalEvent(eventName, null, param);
        }
    }

    /// <summary>
    /// Only the event name is forwarded, so the internal event carries no parameters.
    /// </summary>
    public void LogFirebaseEvent(string eventName, bool mirrorToInternal = true)
    {
        var param = AddUserPropertyToEvent(new Dictionary<string, string>());

        if (mirrorToInternal)
        {
            LogInternalEvent(eventName);
        }
    }

    public void LogAdTrackerEvent(string eventName, Dictionary<string, object> param, bool mirrorToFirebase = true)
    {
        var _param = new Dictionary<string, string>();

        foreach (var _kv in param)
        {
            // Every value is turned into a string with ToString, so all values must be non-null.
            _param[_kv.Key] = _kv.Value.ToString();
        }

        // The string copy goes to AppsFlyer and Firebase with internal mirroring off. The internal
        // log below receives the original dictionary, so the value types are kept.
        LogAdTrackerEvent(eventName, _param, mirrorToFirebase, false);
        LogInternalEvent(eventName, null, param);       
    }

    public void LogAdTrackerEvent(string eventName, Dictionary<string, string> param = null, bool mirrorToFirebase = true, bool mirrorToInternal = true)
    {
        // The internal ID is added before tracking, and into the caller's dictionary when one is
        // given, so AppsFlyer, the Firebase mirror and the internal log all see CA_UID.
        param = AddUserPropertyToAdTrackerEvent(param);

        AppsFlyer.trackRichEvent(eventName, param);
        if (mirrorToFirebase)
        {
            LogFirebaseEvent(eventName, param, false);
        }

        if (mirrorToInternal)
        {
            LogInternalEvent(eventName, null, param);
        }
    }
    private void UpdateInternalUserAttributes()
    {
        // The user ID is set before the null check, so it is updated even when the server user
        // info is missing.
        GenericAppEvents.SetUserID((internalUserID != "--undefined--") ? internalUserID : string.Empty);
        if (NetworkManager.Instance.userInfo == null)
        {
            return;
        }

        GenericAppEvents.SetUserAttribute("is_payer", NetworkManager.Instance.userInfo.pay_count > 0);
        GenericAppEvents.SetUserAttribute("total_payments_count", NetworkManager.Instance.userInfo.pay_count);
        GenericAppEvents.SetUserAttribute("total_revenue_generated", NetworkManager.Instance.userInfo.pay_price);
        GenericAppEvents.SetUserAttribute("game_level", NetworkManager.Instance.userInfo.game_level);
        GenericAppEvents.SetUserAttribute("user_group", NetworkManager.Instance.user_group_1);
    }

    public void LogInternalEvent(string eventName, float? valueToSum = null, Dictionary<string, object> param = null)
    {
        // Each internal log refreshes user attributes from current server data before the event is
        // sent.
        UpdateInternalUserAttributes();
        GenericAppEvents.Log(eventName, valueToSum, param);
    }


    public void LogInternalEvent(string eventName, float? valueToSum, Dictionary<string, string> param)
    {
        // The strings are copied into an object dictionary so the object overload can be reused,
        // which means param must be non-null.
        Dictionary<string, System.Object> _param = new Dictionary<string, object>();

        foreach (KeyValuePair<string, string> _kv in param)
        {
            _param[_kv.Key] = _kv.Value as object;
        }

        LogInternalEvent(eventName, valueToSum, _param);
    }

    #endregion logLogic
    
    public static void SendAppEventToJandi(string eventName, float? valueToSum = null, Dictionary<string, object> dicParam = null)
    {
        // -- dummy
    }

    #region External Events
    public void LogPurchaseToBraze(string _productID, string _currencyCode, decimal _localPrice, Dictionary<string, object> _additionalData = null)
    {
    }
    #endregion
}
