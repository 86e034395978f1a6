/*
 * An AppEventModule that pools logged events, stamps them with session, user, device and custom
 * parameters, and posts them as a JSON array to a configured endpoint. Init reads the settings,
 * restores or starts a session from PlayerPrefs, and seeds the flush countdown. It then starts two
 * coroutines on a hidden persistent host: one ticks the countdown every real-time second, and the
 * other retries cached uploads. A flush happens when the pool reaches flushSize, when the
 * countdown runs out, and on deactivate or quit. Each flush adds a time-spent event, sends the
 * batch, clears the pool and lengthens the next interval within the min/max bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

namespace AppEvents
{
public class PririLiaEvent : AppEventModule
{
    /// <summary>
    /// These keys carry the session across launches. Flush saves the last non-system event time
    /// under KEY_LAST_EVENT_TIME, and that value decides whether a relaunch continues the session.
    /// </summary>
    private const string KEY_LAST_SESSION_ID = "GAE_RE_LAST_SESSION_ID";
    private const string KEY_LAST_SESSION_TIME = "GAE_RE_LAST_SESSION_TIME";
    private const string KEY_LAST_EVENT_TIME = "GAE_RE_LAST_FLUSH_TIME";

    /// <summary>
    /// The header name under which the API key goes with every upload, both fresh and retried.
    /// </summary>
    private const string HEADER_API_KEY = "x-api-key";

    private Dictionary<string,object> setupParams;

    /**
     * Connection settings
     * ========================================================
     */
    // The URL where to send the events through
    private string endpoint;

    // The API key for the events
    private string apiKey;

    /**
     * Coroutine settings
     * ========================================================
     */
    private GameObject monoDelegateContainer;
    /// <summary>
    /// Host for all of this module's coroutines, created in Init. It must exist before Flush
    /// reaches SendToServer.
    /// </summary>
    private MonoBehaviour monoDelegate;
    /**
     * User data
     * ========================================================
     */
    private object userID = string.Empty;
    private string sessionID;
    private int sessionStartTime;
    /// <summary>
    /// Seconds of inactivity after which a session ends, 1800 by default. It is used both at
    /// startup in CheckForOldSession and per event in CheckForNewSessionOnEvent.
    /// </summary>
    private int contextualSessionTolerance = 1800;
    /// <summary>
    /// True only when some session key was missing at startup. It sets is_first_session and makes
    /// OnAppLaunched log the install event.
    /// </summary>
    private bool isFirstSession;

    /**
     * Flushing settings
     * ========================================================
     */

    // Minimum number of events pooled up to flush
    private int flushSize = 30;

    // The starting flush interval that is set upon the SDK's initialization.
    private float initialFlushInterval = 0f;

    // How much the flush interval should increment after each flush
    private float flushIntervalIncrement = 60f;

    // Minimum value of the flush interval
    private float minFlushInterval = 10f;

    // Maximum value of the flush interval
    private float maxFlushInterval = 300f;
    // Interval to send failed flushes
    private float cacheFlushInterval = 300f;

    /// <summary>
    /// Start of the span the next time-spent event covers. Each flush moves it forward, and
    /// activation resets it so that background time is not counted.
    /// </summary>
    private int lastTimeSpentChecked;
    /// <summary>
    /// Timestamp of the last non-system event, compared against the tolerance to split sessions.
    /// </summary>
    private int lastTimeEventOccured;
    // Seconds until the next event flush
    private float nextFlushIn;
    /// <summary>
    /// The unclamped interval, which grows by flushIntervalIncrement per incremental flush.
    /// nextFlushIn receives the clamped value.
    /// </summary>
    private float currentFlushInterval;

    /// <summary>
    /// Running sequence number given to each AppEventItem, starting at 0 in each run.
    /// </summary>
    private int loggedEvents;
    /// <summary>
    /// Device facts and user attributes added to every event at send time. SetUserAttribute with an
    /// existing key overwrites it, device keys included.
    /// </summary>
    private Dictionary<string,object> fixedParams = new Dictionary<string, object>();
    private Dictionary<string,string> requestHeaders = new Dictionary<string, string>();
    private List<AppEventItem> pooledEvents = new List<AppEventItem>();

    private PririLiaEvent(Dictionary<string,object> initParameters) : base(initParameters)
    {

    }

    /// <summary>
    /// Converts the settings with PackAsDict so that ReadSettings can read them back by the
    /// SETTING_ keys.
    /// </summary>
    public PririLiaEvent(PririLiaEventsSetting settings) : base(settings.PackAsDict())
    {

    }

    /// <summary>
    /// The order matters: settings must be read before CheckForOldSession uses the tolerance.
    /// SetNextFlushTime(false) seeds the countdown from initialFlushInterval without adding the
    /// increment, so with the defaults (0, min 10) the first timed flush comes after 10 seconds.
    /// </summary>
    internal override void Init(Dictionary<string, object> initParameters = null)
    {
        setupParams = initParameters;
        ReadSettings();
        bool newSessionCreated = CheckForOldSession();
        SetNextFlushTime(false);

        base.Init(initParameters);

        monoDelegateContainer = new GameObject("PririLiaEvents");
        UnityEngine.Object.DontDestroyOnLoad(monoDelegateContainer);
        monoDelegate = monoDelegateContainer.AddComponent<MonoDelegate>();

        monoDelegate.StartCoroutine(CheckForFlush());
        monoDelegate.StartCoroutine(FlushEventDataCache());

        if (newSessionCreated)
        {
            // The new-session event is logged at the end of the frame rather than inside Init.
            monoDelegate.StartCoroutine(LogContextualSession());
        }
    }

    private IEnumerator LogContextualSession()
    {
        yield return new WaitForEndOfFrame();
        Log("new_contextual_session", null, null);
    }

    /**
     * Check old session
     * If the previous session did not die in less than {{contextualSessionTolerance}} seconds, use the record.
     * Otherwise, create a new session ID.
     * Returns true if new session is created, false if old session is restored
     * The value is used by Log("new_contextual_session")
    */
    private bool CheckForOldSession() {
        // Worked case with tolerance 1800 and last event at 1000: at now 2500 the gap of 1500 is
        // below 1800, so the stored session is kept. At now 2800 the gap equals 1800 and a new
        // session is created. If any key is missing, the run counts as a first session.
        bool createNew = true;

        if (PlayerPrefs.HasKey(KEY_LAST_SESSION_ID) && PlayerPrefs.HasKey(KEY_LAST_SESSION_TIME) && PlayerPrefs.HasKey(KEY_LAST_EVENT_TIME)) {
            int lastEventTime = PlayerPrefs.GetInt(KEY_LAST_EVENT_TIME);
            int currentTime = AppEventUtility.GetUnixTimestamp();
            if ((currentTime - lastEventTime) < this.contextualSessionTolerance) {
                createNew = false;
                this.sessionID = PlayerPrefs.GetString(KEY_LAST_SESSION_ID);
                this.sessionStartTime = PlayerPrefs.GetInt(KEY_LAST_SESSION_TIME);
                this.lastTimeEventOccured = lastEventTime;
            }
        } else {
            this.isFirstSession = true;
        }

        if (createNew) {
            this.CreateSessionID();
        }

        return createNew;
    }

    /// <summary>
    /// The ID is "S-", the current Unix timestamp, a dash and a new GUID. The start, time-spent
    /// mark and last-event mark are all set to now and saved, so a relaunch within the tolerance
    /// resumes this session.
    /// </summary>
    private void CreateSessionID() {
        this.sessionID = "S-" + AppEventUtility.GetUnixTimestamp () + "-" + System.Guid.NewGuid().ToString();
        this.sessionStartTime = AppEventUtility.GetUnixTimestamp();
        this.lastTimeSpentChecked = this.sessionStartTime;
        this.lastTimeEventOccured = this.sessionStartTime;
        PlayerPrefs.SetString(KEY_LAST_SESSION_ID, this.sessionID);
        PlayerPrefs.SetInt(KEY_LAST_SESSION_TIME, this.sessionStartTime);
        PlayerPrefs.SetInt(KEY_LAST_EVENT_TIME, this.sessionStartTime);
    }

    /// <summary>
    /// Endpoint and API key are required, and a missing one throws ArgumentException naming the
    /// key. The other values keep their defaults when absent. The casts unbox, so a value must be
    /// stored as exactly int or float; an int under SETTING_INIT_FLUSH_INTERVAL throws
    /// InvalidCastException.
    /// </summary>
    private void ReadSettings()
    {
        if (setupParams != null)
        {
            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_ENDPOINT))
            {
                this.endpoint = (string)setupParams[PririLiaEventsSetting.SETTING_ENDPOINT];
            }
            else
            {
                throw new System.ArgumentException("Required setting value is not provided.", PririLiaEventsSetting.SETTING_ENDPOINT);
            }

            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_API_KEY))
            {
                this.apiKey = (string)setupParams[PririLiaEventsSetting.SETTING_API_KEY];
                this.requestHeaders[PririLiaEvent.HEADER_API_KEY] = this.apiKey;
            }
            else
            {
                throw new System.ArgumentException("Required setting value is not provided.", PririLiaEventsSetting.SETTING_API_KEY);
            }

            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_FLUSH_SIZE))
            {
                this.flushSize = (int)setupParams[PririLiaEventsSetting.SETTING_FLUSH_SIZE];
            }

            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_INIT_FLUSH_INTERVAL))
            {
                this.initialFlushInterval = (float)setupParams[PririLiaEventsSetting.SETTING_INIT_FLUSH_INTERVAL];
            }

            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_FLUSH_INTERVAL_INCREMENT))
            {
                this.flushIntervalIncrement = (float)setupParams[PririLiaEventsSetting.SETTING_FLUSH_INTERVAL_INCREMENT];
            }

            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_MIN_FLUSH_INTERVAL))
            {
                this.minFlushInterval = (float)setupParams[PririLiaEventsSetting.SETTING_MIN_FLUSH_INTERVAL];
            }

            if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_MAX_FLUSH_INTERVAL))
            {
                this.maxFlushInterval = (float)setupParams[PririLiaEventsSetting.SETTING_MAX_FLUSH_INTERVAL];
            }

             if (setupParams.ContainsKey(PririLiaEventsSetting.SETTING_CONTEXTUAL_SESSION_TOLERANCE))
            {
                this.contextualSessionTolerance = (int)setupParams[PririLiaEventsSetting.SETTING_CONTEXTUAL_SESSION_TOLERANCE];
            }

            // PackAsDict never writes user_id, so only a dictionary passed in directly can set it
            // here.
            if (setupParams.ContainsKey("user_id")) {
                this.SetUserID(setupParams["user_id"]);
            }
        }
        else
        {
            throw new System.ArgumentException("Required setting object is not provided.");
        }

        // The interval starts at the initial value, and later incremental flushes add to it.
        this.currentFlushInterval = this.initialFlushInterval;
    }

    /// <summary>
    /// Events are pooled first, and reaching flushSize triggers an immediate flush. With flushSize
    /// 30, the 30th pooled event causes the send, together with the time-spent event that Flush
    /// adds.
    /// </summary>
    internal override void Log(string eventName, float? valueToSum, Dictionary<string,object> parameters)
    {
        PoolEvent(eventName, valueToSum, parameters);

        if(pooledEvents.Count >= flushSize)
        {
            Flush();
        }
    }

    /// <summary>
    /// Copies the caller's dictionary so that later changes by the caller do not reach the pooled
    /// event. It then adds days_since_install as today's local epoch day minus the install day, for
    /// example 19010 − 19000 = 10.
    /// </summary>
    private void PoolEvent(string eventName,  float? valueToSum, Dictionary<string,object> parameters)
    {
        Dictionary<string, object> _parameters;
        if (parameters != null) {
            _parameters = new Dictionary<string, object>(parameters);
        } else {
            _parameters = new Dictionary<string, object>();
        }

        // Add global parameters
        int daysSinceInstall = AppEventUtility.GetDaysFromEpochLocal() - deviceData.installDayFromEpoch;
        _parameters["days_since_install"] = daysSinceInstall;

        // loggedEvents++ gives each item the next sequence number.
        AppEventItem item = new AppEventItem(loggedEvents++, eventName, valueToSum, _parameters, true);
        // Check New Session
        CheckForNewSessionOnEvent(item);
        pooledEvents.Add(item);
    }

    /// <summary>
    /// Only non-system events count as activity. With the last event at 1000 and tolerance 1800, an
    /// event at 2800 or later starts a new session, and that event then becomes the last activity.
    /// </summary>
    private void CheckForNewSessionOnEvent(AppEventItem ev) {
        if (ev.eventName != GeneralAppEventNames.EVENT_APP_LAUNCHED &&
            ev.eventName != GeneralAppEventNames.EVENT_APP_ACTIVATED &&
            ev.eventName != GeneralAppEventNames.EVENT_APP_DEACTIVATED &&
            ev.eventName != GeneralAppEventNames.EVENT_APP_QUIT &&
            ev.eventName != GeneralAppEventNames.EVENT_TIME_SPENT) {
            if (ev.timestamp >= (lastTimeEventOccured + this.contextualSessionTolerance)) {
                CreateSessionID();
            }
            lastTimeEventOccured = ev.timestamp;
        }
    }

    /// <summary>
    /// Stored in fixedParams, so the attribute applies to every event sent afterwards, including
    /// events already pooled.
    /// </summary>
    internal override void SetUserAttribute(string attribute, object value)
    {
        fixedParams[attribute] = value;
    }

    /// <summary>
    /// Read at send time into user_id. The default is an empty string.
    /// </summary>
    internal override void SetUserID(object value)
    {
        userID = value;
    }

    /// <summary>
    /// Copies the device facts once, so resolution and orientation are captured now and not per
    /// event. is_first_session reflects isFirstSession at the moment this runs.
    /// </summary>
    internal override void OnAdded(DeviceDataCollector deviceData)
    {
        base.OnAdded(deviceData);
        fixedParams["device_model"] = this.deviceData.deviceModel;
        fixedParams["device_id"] = this.deviceData.installID;
        fixedParams["install_time"] = this.deviceData.installTime;
        fixedParams["device_manufacturer"] = this.deviceData.manufacturer;
        fixedParams["os_version"] = this.deviceData.osVersion;
        fixedParams["platform"] = this.deviceData.platformType;
        fixedParams["app_version"] = this.deviceData.appVersion;
        fixedParams["timezone_offset"] = this.deviceData.timeOffset;
        fixedParams["screen_resolution"] = this.deviceData.screenResolution;
        fixedParams["screen_orientation"] = this.deviceData.screenOrientation;

        fixedParams["is_first_session"] = isFirstSession ? "YES" : "NO";
    }

    /// <summary>
    /// On a first session, the install event is pooled before the launch event.
    /// </summary>
    internal override void OnAppLaunched()
    {
        base.OnAppLaunched();

        if (this.isFirstSession)
        {
            Log("ca_app_installed", null, null);
        }

        Log(GeneralAppEventNames.EVENT_APP_LAUNCHED, null, null);
    }

    /// <summary>
    /// The time-spent mark is reset after logging, so the next time-spent event excludes the time
    /// spent in the background.
    /// </summary>
    internal override void OnAppActivated()
    {
        base.OnAppActivated();
        Log(GeneralAppEventNames.EVENT_APP_ACTIVATED, null, null);

        // Reset time spent timestamp
        lastTimeSpentChecked = AppEventUtility.GetUnixTimestamp();
    }

    /// <summary>
    /// Flushes right away. This SetNextFlushTime(true) runs after the one inside Flush, so the
    /// interval grows twice here: from 0 with increment 60, it ends at 120.
    /// </summary>
    internal override void OnAppDeactivated()
    {
        base.OnAppDeactivated();
        Log(GeneralAppEventNames.EVENT_APP_DEACTIVATED, null, null);
        Flush();
        SetNextFlushTime(true);
    }

    /// <summary>
    /// The flush runs inside the quit callback, and the upload itself is a coroutine started on the
    /// host.
    /// </summary>
    internal override void OnAppQuitted()
    {
        base.OnAppQuitted();
        Log(GeneralAppEventNames.EVENT_APP_QUIT, null, null);
        Flush();
    }

    /// <summary>
    /// Counts down in real-time seconds, unaffected by Time.timeScale. At zero, Flush runs even
    /// with an empty pool, which still resets the countdown and grows the interval.
    /// </summary>
    private IEnumerator CheckForFlush()
    {
        while(true)
        {
            yield return new WaitForSecondsRealtime(1f);
            nextFlushIn = nextFlushIn - 1;
            if(nextFlushIn <= 0)
                Flush();
        }
    }

    /// <summary>
    /// Clamps to [min, max]. With the defaults, successive incremental intervals are 60, 120, 180,
    /// 240, 300, then 300 onwards, while currentFlushInterval itself keeps growing.
    /// </summary>
    private void SetNextFlushTime(bool incremental = true)
    {
        if (incremental)
        {
            currentFlushInterval += flushIntervalIncrement;
        }

        if(currentFlushInterval < minFlushInterval)
        {
            nextFlushIn = minFlushInterval;
        }
        else if(currentFlushInterval > maxFlushInterval)
        {
            nextFlushIn = maxFlushInterval;
        }
        else
        {
            nextFlushIn = currentFlushInterval;
        }
    }

    /// <summary>
    /// Only a non-empty pool is sent. The time-spent event covers the span from
    /// lastTimeSpentChecked to the last non-system event, for example 1200 − 1000 = 200 seconds,
    /// and is pooled before sending so it goes out in the same batch. The pool is cleared without
    /// waiting for the upload.
    /// </summary>
    public void Flush(bool incremental = true)
    {
        if (pooledEvents.Count > 0) {
            // Add the time spent since the last check
            int lastEventTime = FindLastEventTime();
            // A value of -1 means the pool holds only system events, so no time is saved and no
            // time-spent event is added.
            if (lastEventTime > 0) {
                int timeSpent = lastEventTime - this.lastTimeSpentChecked;
                this.lastTimeSpentChecked = lastEventTime;
                PlayerPrefs.SetInt(KEY_LAST_EVENT_TIME, lastEventTime);

                if (timeSpent > 0) {
                    PoolEvent("ca_time_spent", (float)timeSpent, null);
                }
            }

            SendToServer();
        }

        pooledEvents.Clear();
        SetNextFlushTime(incremental);
    }

    /// <summary>
    /// session_id and user_id are attached at send time, so every event in a batch carries the
    /// values current at the flush, not at logging.
    /// </summary>
    private void SendToServer()
    {
        if (pooledEvents.Count > 0) {
            // Send session id and user id with each event
            Dictionary<string,object> actionParams = new Dictionary<string, object>{
                { "session_id", sessionID },
                { "user_id", userID }
            };
            JSONNode array = new JSONArray();
            foreach(AppEventItem ev in pooledEvents)
            {
                array.Add(ev.JSONify(true, actionParams, fixedParams));
            }
            // The upload runs as a coroutine, so Flush returns and clears the pool before the
            // upload completes.
            monoDelegate.StartCoroutine(AppEventUtility.UploadJSON(endpoint, array, this.requestHeaders, OnJSONUploadFail));
        }
    }

    /// <summary>
    /// Scans backwards and returns the timestamp of the newest event that is not a launch,
    /// activate, deactivate or quit event.
    /// </summary>
    private int FindLastEventTime() {
        int lastEventTime = -1;

        if (pooledEvents.Count > 0) {
            // Find the timestamp of the last event except the essential system event
            for (int i = pooledEvents.Count - 1; i >=0; --i) {
                AppEventItem ev = pooledEvents[i];
                if (ev.eventName != GeneralAppEventNames.EVENT_APP_LAUNCHED &&
                    ev.eventName != GeneralAppEventNames.EVENT_APP_ACTIVATED &&
                    ev.eventName != GeneralAppEventNames.EVENT_APP_DEACTIVATED &&
                    ev.eventName != GeneralAppEventNames.EVENT_APP_QUIT) {
                    lastEventTime = ev.timestamp;
                    break;
                }
            }
        }

        return lastEventTime;
    }

    /// <summary>
    /// Stores the serialized payload in the shared cache for FlushEventDataCache to resend.
    /// </summary>
    private void OnJSONUploadFail(UnityWebRequest req, string data)
    {
        AppEventDataCache cache = AppEventDataCache.GetInstance();
        cache.Cache(data);
    }
    /// <summary>
    /// Waits 30 real-time seconds, then retrieves one cached entry every cacheFlushInterval (300)
    /// seconds and re-uploads it. It passes the same callback, so an entry that fails again is
    /// cached again.
    /// </summary>
    private IEnumerator FlushEventDataCache()
    {
        yield return new WaitForSecondsRealtime(30f);
        while(true)
        {
            CachedEventData _data = AppEventDataCache.GetInstance().Retrieve(false);
            if (_data != null) {
                monoDelegate.StartCoroutine(AppEventUtility.UploadJSON(endpoint, _data.data, requestHeaders, OnJSONUploadFail));
            }
            yield return new WaitForSecondsRealtime(cacheFlushInterval);
        }
    }
}
}
