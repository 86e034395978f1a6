/*
 * Reports loading-step timings as app events, with the app version and a below-10-FPS flag.
 * Initialize sets these parameters and starts the clocks. Each SendAppEvent measures the time
 * since the previous call, sends LOADING_M, and also sends FIRST_LOADING_M while isFirstAppEvent
 * is set. Unlike the launch funnel, steps are never deduplicated.
 */
using UnityEngine;
using System.Collections.Generic;
using AppEventParam;

public class PerformanceChecker
{
    static float s_StartupTime = 0f;
    static float s_Timelap = 0f;

    public static Dictionary<string, object> dicParams = new Dictionary<string, object>();

    public enum LobbyEnterBy
    {
        PREVIOUS_HISTORY,
        GUEST_BUTTON,
        LOGIN_BUTTON,
    }
    static LobbyEnterBy enterBy = LobbyEnterBy.PREVIOUS_HISTORY;

    public static void SetEnterBy(LobbyEnterBy reason)
    {
        enterBy = reason;
    }

    /// <summary>
    /// GUEST_BUTTON has no case of its own and falls through to the guest label.
    /// </summary>
    public static string EnterBy
    {
        get
        {
            switch (enterBy)
            {
                case LobbyEnterBy.PREVIOUS_HISTORY:
                    return "21. Player Entered Lobby by default";
                case LobbyEnterBy.LOGIN_BUTTON:
                    return "13-1. Player Entered Lobby as FB User";
            }
            return "13-2. Player Entered Lobby as Guest";
        }
    }

    public static void Initialize()
    {
        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLAYER_APP_VERSION);
        s_StartupTime = Time.realtimeSinceStartup;
        s_Timelap = s_StartupTime;
    }
    public static float SinceCheckStart()
    {
        return Time.realtimeSinceStartup - s_StartupTime;
    }
    /// <summary>
    /// Lap semantics match InitialLaunchFunnelManager, but this class keeps its own clock.
    /// </summary>
    public static float SinceTimeLap()
    {
        float now = Time.realtimeSinceStartup;
        float ret = now - s_Timelap;
        s_Timelap = now;
        return ret;
    }
    public static void SendAppEvent(string stepName)
    {
        dicParams["STEP"] = stepName;

        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.IS_FPS_BELOW_10);

        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS);

        // Every call advances the lap, so the interval measured is the time since the previous
        // SendAppEvent or since Initialize.
        float time = SinceTimeLap();
        dicParams[AppEventParam.ParamType.TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS.ToString()] = Mathf.FloorToInt(time);

        FacebookManager.Instance.SendAppEvent(AppEventParam.AF_ACTION_ID.LOADING_M, new float?(time), dicParams: dicParams);

        // The second event reuses the same dictionary and time.
        if (FacebookManager.Instance.isFirstAppEvent)
        {
            FacebookManager.Instance.SendAppEvent(AF_ACTION_ID.FIRST_LOADING_M, time, dicParams: dicParams);
        }
    }
}
