using UnityEngine;

/// <summary>
/// Build settings of this app build: the store it ships to, live or dev server, and its version.
/// This is the production Google Play (Android) build.
/// </summary>
public class Version_TP : Singleton<Version_TP>
{
    public bool isDevVersion = false;       // true: dev server and cheat menus
    public bool isAmazon = false;           // true: Amazon Appstore build

    public int versionAndroid = 100;        // version code, sent to the server and compared with its version
    public string versionString = "1.0.0";  // version name shown in the options

    /// <summary>Platform name sent to the server and the app events: "android", "aws" (Amazon) or "iOS".</summary>
    public string Device_Text
    {
        get
        {
#if UNITY_IOS
            return "iOS";
#else
            return isAmazon ? "aws" : "android";
#endif
        }
    }
}
