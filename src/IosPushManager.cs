/*
 * Holds the iOS push settings parsed from JSON and tracks whether the system permission prompt was
 * shown. That is tracked both for this session (bAsked) and persistently through LocalDataManager.
 * The level-clear and no-more-hearts checks return false as written.
 */
using UnityEngine;

public class IosPushManager : Singleton<IosPushManager>
{
    /// <summary>
    /// Event data fields; location defaults to "ETC".
    /// </summary>
    public class AppEvtInfo
    {
        public int nid;
        public int levelNumber;
        public string location = "ETC";
        public int viewCount;
        public int allowed;
    }

    bool bAsked = false;
    public IosPushSettings settings = new IosPushSettings();
    public AppEvtInfo appevt = new AppEvtInfo();

    protected IosPushManager()
        : base()
    {
    }

    public void Initialize()
    {
    }

    bool IsEnabledNotification()
    {
        return false;
    }

    // ios 로컬푸시 On/Off 기능 추가를 위해 아이폰설정값을 받는 부분
    public void UpdateValue(string rawData)
    {
        settings = JsonUtility.FromJson<IosPushSettings>(rawData);
        // If parsing yields null, default settings replace it and LoadAll and CheckStartPushAsking
        // are skipped.
        if (settings == null) {
            settings = new IosPushSettings();
        } else {
            settings.LoadAll();
            CheckStartPushAsking();
        }
    }

    public void ShowSystemAskingPopup()
    {
        // Sets up local push, persists the asked flag, then sends the push-system app event.
        Singleton<LocalPushManager>.Instance.Initialize ();
        Singleton<LocalDataManager>.Instance.SetIosPushAsked(); // 강제종료 및 재설치시 팝업노출이 되지 않음
        Singleton<FacebookManager>.Instance.SendAppEventIosPushSystem();
    }

    public bool IsAsked()
    {
        // True if the persisted flag equals 1 or the prompt was recorded this session through
        // OnAsk.
        return ((Singleton<LocalDataManager>.Instance.GetIosPushAsked() == 1) || (bAsked == true));
    }

    void CheckStartPushAsking()
    {
    }

    /// <summary>
    /// Marks the session as asked and counts one more showing. With repeat_con 0, showCount jumps
    /// to end_con; for example, end_con 3 gives showCount 3 after the first ask. The result is
    /// saved.
    /// </summary>
    void OnAsk(IosPushSettingInfo info)
    {
        bAsked = true;
        info.showCount++;
        if (info.repeat_con == 0)
        {
            info.showCount = info.end_con;
        }
        info.Save();
    }

    public bool CheckEarlyLevelClearPushAsking(int level)
    {
        return false;
    }

    public bool CheckLastLevelClearPushAsking(int level)
    {
        return false;
    }

    public bool CheckLevelClearPushAsking(int level)
    {
        return false;
    }

    public bool CheckNoMoreHeartPushAsking()
    {
        return false;
    }
}
