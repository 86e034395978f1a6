/*
 * Abstract base for analytics back ends. Subclasses must implement Log and may override Init, the
 * user attribute and ID setters, and the app life-cycle hooks, all of which do nothing by default.
 * The constructor runs Init with the given parameters, and OnAdded stores the device data and then
 * fires OnAppLaunched followed by OnAppActivated. Two helpers prepare parameter dictionaries
 * before sending: one drops null-valued entries, the other caps the entry count.
 */
using System; 
using System.Collections.Generic;

using UnityEngine;

namespace AppEvents
{
    public abstract class AppEventModule
    {
        protected DeviceDataCollector deviceData;

                

        // constructor
        public AppEventModule(Dictionary<string, System.Object> initParameters)
        {
            // Init is a virtual call made from the base constructor, so an override runs before
            // the subclass constructor's own body.
            Init(initParameters);
        }

        // interface functions
        internal virtual void Init(Dictionary<string, System.Object> initParameters = null) { }
        internal abstract void Log(string eventName, float? valueToSum, Dictionary<string, object> parameters);
        internal virtual void SetUserAttribute(string attribute, object value) { }
        internal virtual void SetUserID(object value) { }

        // life-cycle functions that customizable by the inherited modules
        internal virtual void OnAppLaunched() { }
        
        internal virtual void OnAppActivated() { }
        internal virtual void OnAppDeactivated() { }
        internal virtual void OnAppQuitted() { }

        /// <summary>
        /// do something when this app event module is loaded, (OnAppLaunched will also get called after added)
        /// </summary>
        internal virtual void OnAdded(DeviceDataCollector deviceData)
        {
            this.deviceData = deviceData;

            OnAppLaunched();
            OnAppActivated();
        }        

        /// <summary>
        /// remove null value entries
        /// </summary>
        protected virtual Dictionary<string, System.Object> SanitizeParameters(Dictionary<string, System.Object> parameters = null)
        {
            // The input is never modified. A copy without null-valued entries is returned only
            // when such entries exist; otherwise the same instance, or null, is returned.
            if (parameters != null)
            {
                var _nullKeyCollect = new List<string>();
                foreach (KeyValuePair<string, System.Object> _kv in parameters)
                {
                    if (_kv.Value == null)
                    {
                        _nullKeyCollect.Add(_kv.Key);
                    }
                }

                // clean dic if there are entries to be removed
                if(_nullKeyCollect.Count > 0)
                {
                    var _cleanDic = new Dictionary<string, System.Object>(parameters);
                    foreach (string _key in _nullKeyCollect)
                    {
                        _cleanDic.Remove(_key);
                    }

                    return _cleanDic;
                }
            }

            return parameters;
        }

        /// <summary>
        /// force a dictionary into a cap
        /// </summary>
        protected virtual Dictionary<string, System.Object> CapParameters(Dictionary<string, object> parameters = null, int parameterCount = 25)
        {
            // Over the cap, keys are kept in SortedDictionary order using the default string
            // comparer. For example, 30 entries with the default cap of 25 keep the first 25
            // sorted keys and drop 5. At or under the cap, the same instance is returned.
            if (parameters != null && parameters.Count > parameterCount)
            {
                // reorder dic to fit amount
                var _sortedDic = new SortedDictionary<string, System.Object>(parameters);
                var _dic = new Dictionary<string, System.Object>();

                foreach (KeyValuePair<string, System.Object> _kv in _sortedDic)
                {
                    if (_dic.Count >= parameterCount)
                    {
                        break;
                    }

                    _dic.Add(_kv.Key, _kv.Value);
                }

                return _dic;
            }

            return parameters;
        }
    }
}
