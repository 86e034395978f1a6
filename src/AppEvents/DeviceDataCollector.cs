/*
 * Gathers install and device facts once, in the constructor, for the event modules to read through
 * its properties. It first restores or creates the install identity kept in PlayerPrefs. It then
 * reads the OS version, manufacturer and model from the Android Build classes through JNI, along
 * with the app version, UTC offset, culture name and system language. Screen resolution and
 * orientation are not stored: their getters query Screen on every read, so they report the moment
 * they are read.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace AppEvents
{
    public class DeviceDataCollector
    {
        /// <summary>
        /// PlayerPrefs keys for the install identity. CreateInstallID checks only KEY_INSTALL_ID,
        /// so renaming that key makes every existing install look new.
        /// </summary>
        private const string KEY_INSTALL_ID = "GAE_INSTALL_ID";
        private const string KEY_INSTALL_TIME = "GAE_INSTALL_TIME";
        private const string KEY_INSTALL_DAY_FROM_EPOCH = "GAE_INSTALL_DAY_FROM_EPOCH";

        public string installID { get; private set; }
        public string installTime { get; private set; }
        /// <summary>
        /// Local epoch day of the first launch. PririLiaEvent subtracts it from today's count to
        /// get days_since_install.
        /// </summary>
        public int installDayFromEpoch { get; private set; }
        public string deviceModel { get; private set; }
        public string osVersion { get; private set; }
        public string platformType { get; private set; }
        public string manufacturer { get; private set; }
        public string appVersion { get; private set; }
        /// <summary>
        /// Whole hours only, because .Hours drops the minutes. A +5:30 zone gives 5 and a -3:30
        /// zone gives -3.
        /// </summary>
        public int timeOffset { get; private set; }
        public string localeCode { get; private set; }
        public string language { get; private set; }
        /// <summary>
        /// Built on each read from the current resolution, for example 1080 and 1920 give
        /// "1080x1920".
        /// </summary>
        public string screenResolution {
            get {
                Resolution res = Screen.currentResolution;
                return res.width + "x" + res.height;
            }
            private set {}
        }
        public string screenOrientation {
            get {
                return Screen.orientation.ToString();
            }
            private set {}
        }

        public DeviceDataCollector()
        {
            CreateInstallID();
            CollectDeviceData();
        }

        /// <summary>
        /// When the ID key exists, the time and day are read as stored, and a missing one comes
        /// back as the PlayerPrefs default of empty string or 0. On a first run the ID is the Unix
        /// timestamp, a dash and a new GUID. All three values are then saved so later launches
        /// reuse them.
        /// </summary>
        private void CreateInstallID()
        {
            if (PlayerPrefs.HasKey(KEY_INSTALL_ID)) {
                this.installID = PlayerPrefs.GetString(KEY_INSTALL_ID);
                this.installTime = PlayerPrefs.GetString(KEY_INSTALL_TIME);
                this.installDayFromEpoch = PlayerPrefs.GetInt(KEY_INSTALL_DAY_FROM_EPOCH);
            } else {
                int installTimestamp = AppEventUtility.GetUnixTimestamp();
                int days = AppEventUtility.GetDaysFromEpochLocal();
                this.installID = installTimestamp + "-" + Guid.NewGuid();
                this.installTime = AppEventUtility.GetIsoTimestamp();
                this.installDayFromEpoch = days;
                PlayerPrefs.SetString(KEY_INSTALL_ID, this.installID);
                PlayerPrefs.SetString(KEY_INSTALL_TIME, this.installTime);
                PlayerPrefs.SetInt(KEY_INSTALL_DAY_FROM_EPOCH, days);
            }
        }

        /// <summary>
        /// Reads the static Build.VERSION.RELEASE, Build.MANUFACTURER and Build.MODEL strings
        /// through JNI. The same field-ID variable is reused for all three lookups.
        /// </summary>
        private void CollectDeviceData()
        {
            // Android version and model
            IntPtr VersionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
            IntPtr RelaseFieldID = AndroidJNI.GetStaticFieldID(VersionClass, "RELEASE", "Ljava/lang/String;");
            string osVersion = AndroidJNI.GetStaticStringField(VersionClass, RelaseFieldID);
            IntPtr BuildClass = AndroidJNI.FindClass("android/os/Build");
            RelaseFieldID = AndroidJNI.GetStaticFieldID(BuildClass, "MANUFACTURER", "Ljava/lang/String;");
            string manufacturer = AndroidJNI.GetStaticStringField(BuildClass, RelaseFieldID);
            RelaseFieldID = AndroidJNI.GetStaticFieldID(BuildClass, "MODEL", "Ljava/lang/String;");
            string model = AndroidJNI.GetStaticStringField(BuildClass, RelaseFieldID);
            // The platform label depends only on a substring match against the manufacturer text.
            // Any other manufacturer is labelled Android.
            if (manufacturer.IndexOf("Amazon") > -1) {
                this.platformType = "Amazon";
            } else {
                this.platformType = "Android";
            }
            this.deviceModel = model;
            this.osVersion = osVersion;
            this.manufacturer = manufacturer;

            appVersion = Application.version;

            timeOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;

            localeCode = CultureInfo.CurrentCulture.Name;
            // Language
            language = Application.systemLanguage.ToString();
        }

        internal void OnAppActivated()
        {
        }

        internal void OnAppDeactivated()
        {
        }

        internal void OnAppQuitted()
        {

        }
    }
}
