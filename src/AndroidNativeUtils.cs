/*
 * Static bridge to Java helper classes; each method calls one static Java method through
 * AndroidJavaClass, but only when running on Android, and does nothing elsewhere.
 */
using UnityEngine;

public class AndroidNativeUtils
{

    private const string CLASS_NAME = "com.dorteria.androidutils.AndroidNativeUtils";

    public static string SENDER_ID = "FCM_SENDER_ID_PLACEHOLDER";

    static GameObject _receiver = null;

    public static void Initialize()
    {
    }

    public static void CheckFBPushOpen()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The using block releases the Java class reference after the single call.
            using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
            {
                jc.CallStatic("ResumeEvent");
            }
        }

    }

    public static void SendToFacebookPushToken(string token)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
            {
                jc.CallStatic("SendToFacebookPushToken", token);
            }
        }
    }

    public static void ShowToast(string message)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.dorteria.androidutils.Util"))
            {
                jc.CallStatic("showToast", message);
            }
        }
    }

    public static int GetMediaVolume()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
            {
                return jc.CallStatic<int>("getMediaVolume");
            }
        }

        // Other platforms get 0, which callers cannot tell apart from a muted volume.
        return 0;
    }
}
