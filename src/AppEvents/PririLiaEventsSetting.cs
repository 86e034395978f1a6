/*
 * Immutable settings for PririLiaEvent, created only through Build, which requires an endpoint and
 * API key and defaults every tuning value. PackAsDict turns them into the dictionary that
 * PririLiaEvent.ReadSettings reads back by the SETTING_ constants. Ints and floats are boxed as
 * exactly the types ReadSettings casts to, so its unboxing casts succeed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AppEvents
{
    public class PririLiaEventsSetting
    {
        /// <summary>
        /// Keys shared with ReadSettings, so changing a value here changes it on both sides.
        /// </summary>
        public const string SETTING_ENDPOINT = "SETTING_ENDPOINT";
        public const string SETTING_API_KEY = "SETTING_API_KEY";
        public const string SETTING_CONTEXTUAL_SESSION_TOLERANCE = "SETTING_CONTEXTUAL_SESSION_TOLERANCE";
        public const string SETTING_FLUSH_SIZE = "SETTING_FLUSH_SIZE";
        public const string SETTING_INIT_FLUSH_INTERVAL = "SETTING_INIT_FLUSH_INTERVAL";
        public const string SETTING_FLUSH_INTERVAL_INCREMENT = "SETTING_FLUSH_INTERVAL_INCREMENT";
        public const string SETTING_MIN_FLUSH_INTERVAL = "SETTING_MIN_FLUSH_INTERVAL";
        public const string SETTING_MAX_FLUSH_INTERVAL = "SETTING_MAX_FLUSH_INTERVAL";

        /// <summary>
        /// Private so that instances come only from Build. These defaults match Build's parameter
        /// defaults and PririLiaEvent's field defaults.
        /// </summary>
        private PririLiaEventsSetting(string endpoint, string apiKey) {
            this.endpoint = endpoint;
            this.apiKey = apiKey;
            contextualSessionTolerance = 1800;
            flushSize = 30;
            initialFlushInterval = 0f;
            flushIntervalIncrement = 60f;
            minFlushInterval = 10f;
            maxFlushInterval = 300f;
        }

        public string endpoint { get; private set; }
        public string apiKey { get; private set; }
        public int contextualSessionTolerance { get; private set; }
        public int flushSize { get; private set; }
        public float initialFlushInterval { get; private set; }
        public float flushIntervalIncrement { get; private set; }
        public float minFlushInterval { get; private set; }
        public float maxFlushInterval { get; private set; }

        /// <summary>
        /// Values are stored as given. A null endpoint is still packed under its key, so the
        /// presence check in ReadSettings passes.
        /// </summary>
        public static PririLiaEventsSetting Build(
            string endpoint,
            string apiKey,
            int contextualSessionTolerance = 1800,
            int flushSize = 30,
            float initialFlushInterval = 0f,
            float flushIntervalIncrement = 60f,
            float minFlushInterval = 10f,
            float maxFlushInterval = 300f) {

            PririLiaEventsSetting setting = new PririLiaEventsSetting(endpoint, apiKey);
            setting.contextualSessionTolerance = contextualSessionTolerance;
            setting.flushSize = flushSize;
            setting.initialFlushInterval = initialFlushInterval;
            setting.flushIntervalIncrement = flushIntervalIncrement;
            setting.minFlushInterval = minFlushInterval;
            setting.maxFlushInterval = maxFlushInterval;
            return setting;
        }

        /// <summary>
        /// Builds a fresh dictionary on each call with all eight keys, each added once.
        /// </summary>
        public Dictionary<string,object> PackAsDict() {
            Dictionary<string,object> dict = new Dictionary<string, object>();
            dict.Add(SETTING_ENDPOINT, endpoint);
            dict.Add(SETTING_API_KEY, apiKey);
            dict.Add(SETTING_CONTEXTUAL_SESSION_TOLERANCE, contextualSessionTolerance);
            dict.Add(SETTING_FLUSH_SIZE, flushSize);
            dict.Add(SETTING_INIT_FLUSH_INTERVAL, initialFlushInterval);
            dict.Add(SETTING_FLUSH_INTERVAL_INCREMENT, flushIntervalIncrement);
            dict.Add(SETTING_MIN_FLUSH_INTERVAL, minFlushInterval);
            dict.Add(SETTING_MAX_FLUSH_INTERVAL, maxFlushInterval);
            return dict;
        }
    }
}
