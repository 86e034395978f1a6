using System;
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;

namespace AppEvents
{
    /// <summary>
    /// One logged event with its capture time and its order in the session. parameters is held by
    /// reference, so later changes to the passed dictionary appear in JSONify.
    /// </summary>
    public class AppEventItem
    {

        // constants
        public const string KEY_EVENT_NAME = "event_name";
        public const string KEY_PARAMS = "params";
        public const string KEY_PARAMS_TYPE_HINT = "params_type_hint";
        public const string KEY_EVENT_TIME = "event_time";
        public const string KEY_VALUE_TO_SUM = "value_to_sum";
        public const string KEY_SESSION_EVENTS = "session_step";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index">ordering index of event occurrence event, used to trace order for further data analysis</param>        
        /// <param name="eventName">event name</param>
        /// <param name="valueToSum">value to sum</param>
        /// <param name="parameters">rest of parameters in format of traditional Dictionary</param>
        /// <param name="convertNull">whether null parameter values are written as empty strings</param>
        public AppEventItem(
            int index,
            string eventName,
            float? valueToSum,
            Dictionary<string, System.Object> parameters,
            bool convertNull = false)
        {
            // set-and-forget
            this.eventName = eventName;
            // UtcNow is read twice, so the two timestamps can differ slightly. timestamp is
            // truncated to whole seconds.
            timestamp = AppEventUtility.GetUnixTimestamp();
            isoTimestamp = AppEventUtility.GetIsoTimestamp();
            this.valueToSum = valueToSum;
            this.index = index;
            this.parameters = parameters;
            this.convertNull = convertNull;
        }
        /// <summary>
        /// name of event of current data set
        /// </summary>
        public string eventName { get; private set; }
        /// <summary>
        /// value to sum
        /// </summary>
        public float? valueToSum { get; private set; }
		/// <summary>
		/// event occurrence timestamp
		/// </summary>
		public int timestamp { get; private set; }
		/// <summary>
		/// event occurrence timestamp, ISO format
		/// </summary>
		public string isoTimestamp { get; private set; }
		/// <summary>
		/// index of this event data set in a series of events happened in the current session
		/// </summary>
		public int index { get; private set; }
		/// <summary>
		/// whether null parameter values are written as empty strings
		/// </summary>        
		public bool convertNull { get; private set; }
		/// <summary>
		/// optional parameters in the form of Dictionary
		/// </summary>
		public Dictionary<string, System.Object> parameters { get; private set; }

        /// <summary>
		/// convert event data to a JSON expression
		/// </summary>
		/// <param name="additionalProperties">eventual appended attributes directly attached to the JSON (will not be included in params dict)</param>
		/// <param name="additionalParameters">eventual appended key-value attributes appended to the 'params'</param>
		/// <param name="useLowercaseKey">option that sets whether to use lowercase or keep the original character case in the Key property</param>
		/// <returns>JSON expression of event data</returns>
		public JSONNode JSONify(bool useLowercaseKey = false,
            Dictionary<string, System.Object> additionalProperties = null,
            Dictionary<string, System.Object> additionalParameters = null)
        {            
			// Write order sets precedence. additionalParameters overwrite same-named event
			// parameters. session_step and value_to_sum overwrite any parameter of those names.
			// event_time, event_name, params and params_type_hint overwrite same-named
			// additionalProperties.
			JSONNode _json = new JSONObject();
			JSONNode _params = new JSONObject();

            // load additional properties
            if (additionalProperties != null)
            {
                foreach (KeyValuePair<string, System.Object> _kv in additionalProperties)
                {
                    AddJSONProperty(_json, _kv, useLowercaseKey);
                }
            }

            // load parameters in this event
            if (parameters != null)
            {
                foreach (KeyValuePair<string, System.Object> _kv in parameters)
                {
                    AddJSONProperty(_params, _kv, useLowercaseKey);
                }
            }

            // load additional parameters 
            if (additionalParameters != null)
            {
                foreach (KeyValuePair<string, System.Object> _kv in additionalParameters)
                {
                    AddJSONProperty(_params, _kv, useLowercaseKey);
                }
            }

            // create params_type_hint attribute
            JSONNode _paramsTypeHint = new JSONObject();

            // update params type
            UpdateParamTypeDeclaration(_paramsTypeHint, parameters, useLowercaseKey);
            // Hints are only ever added, never cleared. A key that is float in parameters stays
            // marked "float" even if additionalParameters then writes a non-float value for it.
            UpdateParamTypeDeclaration(_paramsTypeHint, additionalParameters, useLowercaseKey);

            // update appended parameters
            _params[KEY_SESSION_EVENTS] = index;
            // A null valueToSum is sent as 0. A ca_time_spent of 42 is sent as 42.
            _params[KEY_VALUE_TO_SUM] = valueToSum ?? 0;

			// setup json items
			_json[KEY_EVENT_TIME] = isoTimestamp;
			// ToLower uses the current culture.
			_json[KEY_EVENT_NAME] = useLowercaseKey ? eventName.ToLower() : eventName;
			_json[KEY_PARAMS] = _params;
            _json[KEY_PARAMS_TYPE_HINT] = _paramsTypeHint;
            
            return _json;
        }

        /// <summary>
        /// scan type of the values attached in parameter dictionary to add type declaration information into json, 
        /// indicating the value is a float type, a non-convertable type will be considered a string - other types(other than float) can be added in the future if need
        /// this update will ease the burden of subsequence process of this event data, since the direct uploaded data could be a string instead of a number
        /// </summary>
        /// <param name="parameters">parameters of event data</param>
        /// <param name="useLowercaseKey">param key is made to have lowercase or not</param>
        /// <returns>the updated-param-type-declaration baseNode in json if success, or the original baseNode otherwise</returns>
        private JSONNode UpdateParamTypeDeclaration(JSONNode baseNode, Dictionary<string, System.Object> parameters = null, bool useLowercaseKey = false)
        {
            if (parameters != null)
            {
                string _key;
                foreach (KeyValuePair<string, System.Object> _kv in parameters)
                {
                    // Same casing rule as AddJSONProperty, so hint keys match the keys in params.
                    _key = useLowercaseKey ? _kv.Key.ToLower() : _kv.Key;

                    // mark if the value is a float/double
                    if (_kv.Value is float || _kv.Value is double)
                    {
                        // int, long and decimal get no hint, even though they are written as
                        // numbers.
                        baseNode[_key] = "float";
                    }
                }
            }

            return baseNode;
        }

        private void AddJSONProperty(JSONNode json, KeyValuePair<string, System.Object> kv, bool useLowercaseKey = false)
        {
            var _key = useLowercaseKey ? kv.Key.ToLower() : kv.Key;

            // add directly if the value is a string
            if (kv.Value is string)
            {
                json[_key] = new JSONString((string)kv.Value);
            }
            else if(kv.Value == null)
            {
                json[_key] = convertNull ? new JSONString(string.Empty) : null;
            }
            else
            {
                // add if the value can be directly convert to float or double
                try
                {
                    json[_key] = new JSONNumber(Convert.ToDouble(kv.Value));
                }
                catch (Exception)
                {
                    json[_key] = new JSONString(kv.Value.ToString());
                }
            }
        }

        public override string ToString()
        {
            // Uses the defaults: original key case and no extra properties.
            return this.JSONify().ToString();
        }
    }
}
