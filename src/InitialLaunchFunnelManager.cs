/*
 * Sends first-launch funnel steps as app events through FacebookManager, sharing one static
 * parameter dictionary across calls. Initialize sets the platform and starts the clocks. Each
 * SendAppEvent records the step, consumes the one-shot parameter and measures the time since the
 * previous step. Apart from level cleared and level failed, each step name is sent at most once
 * per process.
 */
using UnityEngine;
using System.Collections.Generic;
using AppEventParam;

public class InitialLaunchFunnelManager
{
    static float s_StartupTime = 0f;
    static float s_Timelap = 0f;

    public static bool isFirstLobby = false;

    public static Dictionary<string, object> dicParams = new Dictionary<string, object>()
    {
    };

    /// <summary>
    /// The last sent step, which SetLastStepAsParamater can copy into the next event's parameter.
    /// </summary>
    static string sLastStep = "N/A";

    /// <summary>
    /// Hash codes of the step names already sent, held only in memory, so the list starts empty on
    /// each launch.
    /// </summary>
    static List<int> listSentAppEventHash = new List<int>();

    /// <summary>
    /// A one-shot value: SendAppEvent sends it, then resets it to "N/A".
    /// </summary>
    static string sParameter = "N/A";
    public static void SetParameter(string value)
    {
        sParameter = value;
    }

    public static void SetLastStepAsParamater()
    {
        sParameter = sLastStep;
    }

    public static string GetSLastStep()
    {
        return sLastStep;
    }

    public static void Initialize()
    {
        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLATFORM);
        dicParams["PLAYER_LOGGED_IN_AS"] = "N/A";

        s_StartupTime = Time.realtimeSinceStartup;
        s_Timelap = s_StartupTime;
    }
    public static float SinceCheckStart()
    {
        return Time.realtimeSinceStartup - s_StartupTime;
    }

    public static void UpdateLoggedIn()
    {
        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLAYER_LOGGED_IN_AS);
    }
    /// <summary>
    /// Returns the seconds since the previous lap and moves the lap mark to now. For example, a lap
    /// at 10.0 and now 12.5 return 2.5, and the mark becomes 12.5.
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
        // Nothing is sent unless FacebookManager's isFirstAppEvent is set.
        if (FacebookManager.Instance.isFirstAppEvent == false)
            return;

        if (stepName != "90. Level Cleared" && stepName != "91. Level Failed")
        {
            int hashValue = stepName.GetHashCode();
            if (listSentAppEventHash.Contains(hashValue))
                return;
            else
                listSentAppEventHash.Add(hashValue);
        }

        dicParams["STEP"] = stepName;
        sLastStep = stepName;
        dicParams["PARAMETER"] = sParameter;
        sParameter = "N/A";

        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(dicParams, ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS);

        float time = 0f;

        // These steps report 0 and skip SinceTimeLap, so the lap mark stays put and the next timed
        // step's interval includes their time.
        if (stepName == "81. No More Lives" || stepName == "90. Level Cleared" || stepName == "91. Level Failed")
        {
            time = 0f;
        }
        else
        {
            time = SinceTimeLap();
        }
        // The dictionary gets whole seconds (2.9 becomes 2), while the float time is passed to
        // SendAppEvent separately.
        dicParams[AppEventParam.ParamType.TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS.ToString()] = Mathf.FloorToInt(time);

        FacebookManager.Instance.SendAppEvent(AppEventParam.AF_ACTION_ID.INITIAL_LAUNCH_FUNNEL_M_1, new float?(time), dicParams: dicParams);
    }
}
