/*
 * Key names for event parameters and properties. PririLiaEvent writes the same keys as string
 * literals rather than through these constants, so renaming a constant here does not change what
 * it sends.
 */
namespace AppEvents
{
    public class GeneralAppEventParams
    {
        public const string PARAM_DEVICE_MODEL = "device_model";
        /// <summary>
        /// The install ID from DeviceDataCollector goes out under the key device_id.
        /// </summary>
        public const string PARAM_INSTALL_ID = "device_id";
        public const string PARAM_INSTALL_TIME = "install_time";
        public const string PARAM_PLATFORM = "platform";
        public const string PARAM_DEVICE_MANUFACTURER = "device_manufacturer";
        public const string PARAM_DEVICE_OS_VERSION = "os_version";
        public const string PARAM_APP_VERSION = "app_version";
        public const string PARAM_TIMEZONE_OFFSET = "timezone_offset";
        public const string PARAM_IS_FIRST_SESSION = "is_first_session";
        public const string PARAM_SCREEN_RESOLUTION = "screen_resolution";
        public const string PARAM_SCREEN_ORIENTATION = "screen_orientation";
        public const string PARAM_DAYS_SINCE_INSTALL = "days_since_install";
        public const string PARAM_LOCALE_CODE = "locale_code";
        public const string PARAM_LANGUAGE = "language";
        public const string PROP_USER_ID  = "user_id";
        public const string PROP_SESSION_ID  = "session_id";
    }
}
