/*
 * A static facade that fans events and user data out to every registered AppEventModule. The first
 * static call lazily creates a persistent GameObject that hosts the single component. Awake on
 * that component builds the DeviceDataCollector, and AddModule hands it to each module through
 * OnAdded. Unity's pause and quit callbacks are forwarded first to the device data and then to
 * each module in registration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppEvents
{
    public class GenericAppEvents : MonoBehaviour
    {
        private static GenericAppEvents _instance;

        private List<AppEventModule> eventModules = new List<AppEventModule>();
        public DeviceDataCollector deviceData { get; private set; }

        /// <summary>
        /// Refuses construction once getInstance has stored an instance.
        /// </summary>
        private GenericAppEvents()
        {
            if (_instance != null) {
                throw new Exception("You cannot have more than one instance of GeneralAppEvents.");
            }
        }

        private void Awake()
        {
            deviceData = new DeviceDataCollector();
        }

        private static GenericAppEvents getInstance()
        {
            if (_instance != null)
            {
                return _instance;
            }
            GameObject container = new GameObject();
            DontDestroyOnLoad(container);
            container.name = "Generic App Events";
            // AddComponent runs Awake immediately on this active object, so deviceData exists
            // before the instance is returned to AddModule or GetDeviceInfo.
            _instance = container.AddComponent<GenericAppEvents>();
            return _instance;
        }

        public static DeviceDataCollector GetDeviceInfo()
        {
            return getInstance().deviceData;
        }

        /// <summary>
        /// Modules are not deduplicated, so a module added twice receives every call twice. OnAdded
        /// gets the shared device data right after the module is listed.
        /// </summary>
        public static void AddModule(AppEventModule module)
        {
            getInstance().eventModules.Add(module);
            module.OnAdded(getInstance().deviceData);
        }

        public static void Log(string eventName, Dictionary<string,object> parameters)
        {
            Log(eventName, null, parameters);
        }

        /// <summary>
        /// valueToSum is passed through unchanged. With no modules added, the only effect is
        /// creating the host object.
        /// </summary>
        public static void Log(string eventName, float? valueToSum, Dictionary<string,object> parameters) {
            getInstance().eventModules.ForEach((module) => {
                module.Log(eventName, valueToSum, parameters);
            });
        }

        public static void SetUserAttribute(string attribute, object value)
        {
            getInstance().eventModules.ForEach((module) => {
                module.SetUserAttribute(attribute, value);
            });
        }

         public static void SetUserID(object value)
        {
            getInstance().eventModules.ForEach((module) => {
                module.SetUserID(value);
            });
        }

        /// <summary>
        /// A pauseStatus of true means the app went to the background, and false means it came
        /// back.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                deviceData.OnAppDeactivated();
            }
            else
            {
                deviceData.OnAppActivated();
            }

            eventModules.ForEach((module) =>
            {
                if (pauseStatus)
                {
                    module.OnAppDeactivated();
                }
                else
                {
                    module.OnAppActivated();
                }
            });
        }

        private void OnApplicationQuit()
        {
            deviceData.OnAppQuitted();
            eventModules.ForEach(module => module.OnAppQuitted());
        }
    }
}
