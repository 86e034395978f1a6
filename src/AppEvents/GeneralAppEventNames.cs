/*
 * Event names shared by the modules. PririLiaEvent treats launch, activate, deactivate, quit and
 * time-spent as system events that do not count as user activity for session timing.
 */
namespace AppEvents
{
    public class GeneralAppEventNames
    {
        public const string EVENT_APP_INSTALLED = "ca_app_installed";
        public const string EVENT_APP_LAUNCHED = "ca_app_launched";
        public const string EVENT_APP_ACTIVATED = "ca_app_activated";
        public const string EVENT_APP_DEACTIVATED = "ca_app_deactivated";
        public const string EVENT_APP_QUIT = "ca_app_quit";
        public const string EVENT_TIME_SPENT = "ca_time_spent";
    }
}
