/*
 * Schedules the game's local push notifications whenever the app loses focus or quits, and reports
 * taps on them as app events. OnApplicationFocus(false) and OnApplicationQuit first clear pending
 * notifications with AllCancelNoti and then call SetLocalNoti, which reads lives, quests, league
 * end time and free draw timers from the LifeManager, NetworkManager and LocalDataManager
 * singletons and from GameGlobalData flags to decide what to queue. Each request goes through
 * ShowLocalNotification, which picks localized or fallback text and hands the type number to
 * UTNotifications as the notification id. When a notification is tapped, OnNotificationClicked
 * gets that id back and SendLocalPushAppEvent maps it to a name for the event payload. Nothing is
 * scheduled or cancelled until Initialize has set isInitialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Facebook.Unity;
using AppEventParam;

public class LocalPushManager : Singleton<LocalPushManager> {

    #region NotificationID
    
    /// <summary>
    /// Each ID is passed to UTNotifications as the notification id, so it is both the value
    /// ShowLocalNotification switches on and the value SendLocalPushAppEvent receives back on a
    /// tap. The first seven cases of that switch are written as the literals 1 to 7 rather than
    /// these names, so renumbering a constant leaves those cases on the old number.
    /// </summary>
    private const int FullLife = 1;
    private const int AppExitAfter24H = 2;
    private const int AppExitAfter48H = 3;
    private const int AppExitAfter96H = 4;
    private const int OneLife = 5;
    private const int Test = 6;
    private const int FirstLaunchAfter4H = 7;
    private const int MissGetQuestReward = 8;
    private const int StartLeague = 9;
    private const int EndLeagueBefore2Hours = 10;
    private const int EndLeague = 11;
    private const int VIP_AppExitAfter48H = 12;
    private const int FreeGachaForget = 13; //무료 가챠 뽑기 리마인드. 
    private const int FreeGachaRechargeComplete = 14; //무료 가챠 충전 완료.
    #endregion

    float startedTime;
    float pausedTime;
    float resumedTime;

    /// <summary>
    /// Set only by Initialize. While it is false, ShowLocalNotification and AllCancelNoti return
    /// without touching UTNotifications, so focus or quit events that arrive earlier schedule
    /// nothing.
    /// </summary>
    public bool isInitialized = false;

    bool isVip= false;

    protected LocalPushManager()
    {

    }
    
    /// <summary>
    /// Unity calls Start once before the object's first frame, so the notification manager is set
    /// up as soon as this singleton is active in the scene.
    /// </summary>
    void Start()
    {

        Initialize();

    }
    /// <summary>
    /// Public, so it can also be run outside Start; it registers the tap handler and initializes
    /// UTNotifications through InitAOS, then marks the manager ready.
    /// </summary>
    public void Initialize()
    {
            InitAOS();

            // Set only after InitAOS, so no schedule or cancel request reaches UTNotifications
            // before its Initialize call has been made.
            isInitialized = true;

    }
    
    #region Android_LocalPush Function

    void InitAOS()
    {
            // Subscribes the tap handler; every tapped notification is forwarded through
            // OnNotificationClicked to SendLocalPushAppEvent.
            UTNotifications.Manager.Instance.OnNotificationClicked += OnNotificationClicked;
            UTNotifications.Manager.Instance.Initialize(true);
        
    }

    /// <summary>
    /// Receives a tapped notification. Its id is the pushType that ShowLocalNotification scheduled
    /// it with, which is what lets SendLocalPushAppEvent tell the kinds apart; title, text and
    /// userData are only logged.
    /// </summary>
    void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
    {
        Debug.LogFormat("[TP PUSH] LocalClick Title {0}  Text {1}  id {2}  userData{3}",
                        notification.title,
                        notification.text,
                        notification.id,
                        notification.userData);

        SendLocalPushAppEvent(notification.id, notification.text);
    }

    /// <summary>
    /// Builds and sends the PUSH_NOTI_LOCAL_OPENED_M event with a value of 0 through
    /// FacebookManager. The payload carries the push name, the shown text, and player and time
    /// context fields.
    /// </summary>
    void SendLocalPushAppEvent(int id, string msg)
    {
        // No event is sent before user data has loaded, since the payload reads pay_price from
        // userInfo further down.
        if (Singleton<NetworkManager>.Instance.userInfo == null)
            return;

        Dictionary<string, object> payload = new Dictionary<string, object>();

        string pushID = string.Empty;

        // Maps the notification id to the name reported as PUSH_ID. Test (6) has no case here, so
        // it and any unlisted id fall to the default and are reported as Unknown.
        switch(id)
        {
            case FullLife:
                pushID = "LIFE_LEFT_FULL";
                break;

            case AppExitAfter24H:
                pushID = "RETENTION_24HOUR";
                break;

            case AppExitAfter48H:
                pushID = "RETENTION_48HOUR";
                break;

            case AppExitAfter96H:
                pushID = "RETENTION_72HOUR";
                break;

            case OneLife:
                pushID = "LIFE_LEFT_1";
                break;

            case FirstLaunchAfter4H:
                pushID = "FirstLaunchAfter4H";
                break;

            case MissGetQuestReward:
                pushID = "QUEST_BEFORE_REWARD";
                break;

            case StartLeague:
                pushID = "LEAGUE_START";
                break;

            case EndLeagueBefore2Hours:
                pushID = "LEAGUE_BEFORE_END";
                break;

            case EndLeague:
                pushID = "LEAGUE_END";
                break;

            case VIP_AppExitAfter48H:
                pushID = "VIP_48HOUR";
                break;

            case FreeGachaForget:
                pushID = "FORGET_GACHA";
                break;

            case FreeGachaRechargeComplete:
                pushID = "CHARGE_GACHA";
                break;

            default:
                pushID = "Unknown";
                break;
        }
        payload["PUSH_ID"] = pushID;
        // The message is the notification text as shown, so a localized text is reported in the
        // player's language.
        payload["PUSH_MESSAGE"] = msg;

        // Each SetParam call adds one player or time field from AppEventParameters to the same
        // payload dictionary; the false argument is passed the same way for every field.
        AppEventParameters.SetParam(payload, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, false);
        AppEventParameters.SetParam(payload, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE, false);
        AppEventParameters.SetParam(payload, ParamType.DID_PLAYER_EVER_PAY, false);
        AppEventParameters.SetParam(payload, ParamType.PLAYER_DAYS_SINCE_INSTALL, false);
        AppEventParameters.SetParam(payload, ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE, false);

        // Total spend is copied straight from userInfo.pay_price rather than added through
        // AppEventParameters.
        payload["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = Singleton<NetworkManager>.Instance.userInfo.pay_price;


        AppEventParameters.SetParam(payload, ParamType.PLAYER_TOTAL_PURCHASE_COUNT, false);
        AppEventParameters.SetParam(payload, ParamType.TIME_STAMP_DAY, false);
        AppEventParameters.SetParam(payload, ParamType.TIME_STAMP_TIME_IN_A_DAY, false);
        AppEventParameters.SetParam(payload, ParamType.PLAYER_UID, false);
        AppEventParameters.SetParam(payload, ParamType.PLAYER_LOGGED_IN_AS, false);
        AppEventParameters.SetParam(payload, ParamType.PLATFORM, false);
        Singleton<FacebookManager>.Instance.SendAppEvent("PUSH_NOTI_LOCAL_OPENED_M", 0f, payload);
    }
    #endregion

    #region ApllicationFunction
    /// <summary>
    /// Unity passes false when the app goes to the background and true when it comes back.
    /// Notifications are rebuilt on leaving and cleared on return, so they are pending only while
    /// the player is away.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus == false)
        {
            Debug.Log("OnApplicationFocus " + focusStatus);

            // Stored for the resume branch, which measures how long the app was away.
            pausedTime = Time.realtimeSinceStartup;

            // Clears everything pending before SetLocalNoti queues a fresh set built from the
            // current lives, quests, league and draw state.
            AllCancelNoti();
            SetLocalNoti();

            // When leaving mid-play in the game scene with no popup open and no item in use, the
            // in-game options popup is opened at once, so it is already up when the player
            // returns.
            if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE && POPUP_DEFINE.GetNowPopupState() == 0 && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY && !GameGlobalData.isUseInGameItem && PopupSingleton<InGameOptionPopup>.Instance != null)
            {
                PopupSingleton<InGameOptionPopup>.Instance.ShowPopupImmediate();
            }
        }

        else
        {
            resumedTime = Time.realtimeSinceStartup;

            // 60 * 360 is 21600 seconds, six hours. After a longer absence in the lobby or game
            // scene, isShowCoinSaleInfo is cleared and sale data is requested again. For example,
            // paused at 1000 and resumed at 23000 gives 22000, which passes. pausedTime starts at
            // 0, so a return with no earlier focus loss compares against the whole time since
            // startup.
            if(resumedTime - pausedTime > 60 * 360)
            {
                if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE || GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    GameGlobalData.isShowCoinSaleInfo = false;
                    Singleton<NetworkManager>.Instance.CheckSaleData();
                }
            }

            // Pending notifications are dropped while the player is back in the app; the next
            // focus loss or quit schedules them again.
            AllCancelNoti();
        }
    }

    /// <summary>
    /// Quitting gets the same cancel-then-schedule pass as losing focus, after the base singleton's
    /// own quit handling has run.
    /// </summary>
    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

        AllCancelNoti();
        SetLocalNoti();
    }

    /// <summary>
    /// Queues every notification the current state calls for. Each block checks its own singleton
    /// for null and a GameGlobalData switch (localpush_life, localpush_exit or localpush_league)
    /// before scheduling, and every delay passed on is in seconds from now.
    /// </summary>
    void SetLocalNoti()
    {
        #region In Ingame Scene
        if(Singleton<LifeManager>.Instance != null)
        {
            // Below 5 lives a full-life reminder is set in the lobby or game scene. The delay is
            // LifeManager.restTime for the next life plus 1200 seconds for each further missing
            // life: with 2 lives and restTime 300 it is (4-2)*1200+300 = 2700 seconds; with 4
            // lives it is just restTime.
            if(Singleton<LifeManager>.Instance.life < 5)
            {
                if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE || GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    //게임 플레이 VC에 의해 자연히 풀라이프가 될때
                    int restTime = (4-Singleton<LifeManager>.Instance.life)*1200 + Singleton<LifeManager>.Instance.restTime;

                    if(GameGlobalData.localpush_life == 1)
                    {
                        ShowLocalNotification(FullLife, restTime);
                    }
                    
                }
            }

            // With no lives left, a second notification is set for when the next life arrives,
            // after restTime seconds. The full-life reminder above is also queued in this case,
            // since 0 is below 5.
            if(Singleton<LifeManager>.Instance.life == 0)
            {
                if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE || GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    if(GameGlobalData.localpush_life == 1)
                    {
                        ShowLocalNotification(OneLife, Singleton<LifeManager>.Instance.restTime);
                    }
                    
                }
            }
        }
        #endregion

        #region Out Ingame Scene , but visit try in 24,48 72
        

        // Retention reminders at 86400, 172800 and 259200 seconds, that is one, two and three days
        // after leaving, all behind the localpush_exit switch.
        if(GameGlobalData.localpush_exit == 1)
        {
            ShowLocalNotification(AppExitAfter24H, 86400);                                // 마지막 플레이 시간 + 24

            // VIP players get the two-day slot as a repeating notification, first after 172800
            // seconds and then every 172800 seconds; everyone else gets a one-off. The null checks
            // matter because ShowLocalNotification reads userInfo.fname for the VIP type.
            if(Singleton<NetworkManager>.Instance != null && Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.IsVIP())
            {
                ShowLocalNotification(VIP_AppExitAfter48H, 172800, true);
            }
            else
            {
                ShowLocalNotification(AppExitAfter48H, 172800);
            }

            ShowLocalNotification(AppExitAfter96H, 259200);
        }

        
        
        #endregion

        #region For First Log in 4 hour after
        //4시간 이후 푸쉬 세팅
       if(GameGlobalData.localpush4HourFlag && Singleton<LocalDataManager>.Instance != null && Singleton<LocalDataManager>.Instance.GetFirst4Hours() == 0)
       {
           // Runs only while GetFirst4Hours is 0, meaning the four-hour moment has not yet been
           // marked as passed. That moment, AppLaunchTime plus four hours, is saved as
           // DateTime.ToBinary text the first time it is needed, so later passes reuse it instead
           // of counting from a newer launch.
           string strLaunchTime = Singleton<LocalDataManager>.Instance.GetDT4HourAfterInstall();
           if(string.IsNullOrEmpty(strLaunchTime))
           {
               var offsetTime = GameGlobalData.AppLaunchTime.AddSeconds(GameConstant.ONE_HOUR * 4);
               long lTemp = offsetTime.ToBinary();

               strLaunchTime = lTemp.ToString();

               Singleton<LocalDataManager>.Instance.SetDT4HourAfterInstall(strLaunchTime);
           }

           // long.Parse expects the decimal text written by SetDT4HourAfterInstall above;
           // FromBinary turns it back into the saved DateTime.
           long launchBinary = long.Parse(strLaunchTime);
           System.DateTime launchTime = System.DateTime.FromBinary(launchBinary);

           // Once the moment has passed, SetFirst4Hours records that, so later passes skip this
           // block and no four-hour notification is queued again.
           if(System.DateTime.Now > launchTime)
           {
               //시간이 지났으므로 앞으로 체크하지 않습니다.
               Singleton<LocalDataManager>.Instance.SetFirst4Hours();
           }
           else
           {
               //아직 시간이 안지났으므로 계속 체크합니다.

               int restTime = Math.Max(0, (int)(launchTime - System.DateTime.Now).TotalSeconds);

               // restTime was clamped at 0 above; for a target 90 minutes away it is 5400 seconds.
               // This notification shares the localpush_exit switch with the retention reminders
               // rather than having its own.
               if(GameGlobalData.localpush_exit == 1)
               {
                   ShowLocalNotification(FirstLaunchAfter4H, restTime);
               }
           }
       }
        #endregion

        //퀘스트 리워드를 안받았을때 3분 이후 푸쉬
        if(Singleton<NetworkManager>.Instance != null)
        {
            if(Singleton<NetworkManager>.Instance.questInfoList != null)
            {
                // Set when any quest's process_value divided by q_goal_num reaches 1, meaning its
                // progress has met its goal; one hit is enough, and the loop keeps going without
                // changing the outcome.
                bool isRewardMissQuest = false;
                for(int i=0;i<Singleton<NetworkManager>.Instance.questInfoList.Count;i++)
                {
                    if(Singleton<NetworkManager>.Instance.questInfoList[i].process_value/Singleton<NetworkManager>.Instance.questInfoList[i].q_goal_num >= 1) 
                    {
                        isRewardMissQuest = true;
                    }
                }

                //확장퀘스트를 체크합니다.
                if(Singleton<NetworkManager>.Instance.questExtraInfo != null && Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3)
                {
                    isRewardMissQuest = true;
                }

                // The quest reminder is gated by localpush_league, the same switch that controls
                // the league notifications below.
                if(isRewardMissQuest && GameGlobalData.localpush_league == 1)
                {
                    ShowLocalNotification(MissGetQuestReward, 180);
                }
            }

            //리그 참여
            if(Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.league_type >= 1)
            {
                // Runs only for a positive leagueEndTime. It is compared with
                // GameUtils.ConvertToTimestamp of the current UTC time, so the difference is the
                // seconds left. With 10000 seconds left, EndLeague fires after 10000 and
                // EndLeagueBefore2Hours after 10000 - 7200 = 2800.
                if(Singleton<NetworkManager>.Instance.leagueEndTime > 0)
                {
                    if (GameGlobalData.localpush_league == 1)
                    {
                        ShowLocalNotification(EndLeague, Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow));
                    }

                    //2시간 보다 클 경우에만 푸쉬
                    if(Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow) - 7200 > 0 )
                    {
                        if (GameGlobalData.localpush_league == 1)
                        {
                            ShowLocalNotification(EndLeagueBefore2Hours, Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow) - 7200);
                        }
                    }
                }
            }
            
            //무료 뽑기 관련 푸쉬알림
            if (GameGlobalData.isSuccessGachaNetwork)
            {
                // Free draw notifications need isSuccessGachaNetwork to be set. A remaining time
                // of 0 or less is treated as already recharged, so a reminder is set for 60
                // seconds out; otherwise the recharge notice fires when freeGachaRemaintime runs
                // out, which is passed on as seconds.
                if(Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                {
                    ShowLocalNotification(FreeGachaForget, 60);  //1분 이후 체크
                }
                else
                {
                    ShowLocalNotification(FreeGachaRechargeComplete, Singleton<NetworkManager>.Instance.freeGachaRemaintime);
                }
            }

        }
    }

    /// <summary>
    /// Picks a title and body for pushType and schedules them second seconds from now, with
    /// pushType as the notification id; with isRepeat the notification recurs, using second as the
    /// interval too. Does nothing before Initialize.
    /// </summary>
    public void ShowLocalNotification(int pushType, int second,bool isRepeat = false)
    {
        if (isInitialized == false)
        {
            return;
        }

        System.TimeSpan givenTime = new System.TimeSpan(0, 0, second);
        string title = "Magic Cat Match";

        string pushString = string.Empty;
        // Most cases first ask GetStringLocalPush for the key. An empty result selects the
        // hard-coded English fallback; otherwise GetStr fetches the text, and for ids 1 to 8
        // string.Format fills its heart placeholders. With no LocaleManager the fallback is used.
        switch (pushType)
        {
            case 1:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_Life_Full") == string.Empty)
                    {
                        pushString = "You've got a full life! It's time to start the Magic Cat Match!\uFE0F";
                    }
                    else
                    {
                        // The full-life text gets five hearts as one format argument, while the
                        // exit, one-life and four-hour texts get two separate single-heart
                        // arguments and the quest text gets one.
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_Life_Full"), "❤❤❤❤❤");
                    }
                }
                else
                {
                    pushString = "You've got a full life! It's time to start the Magic Cat Match!\uFE0F";
                }
                break;
            case 2:
                if (Singleton<LocaleManager>.Instance != null)
                {

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_End_24Hour") == string.Empty)
                    {
                        pushString = "Milo and Bunny are waiting for you! Hurry back and play with them!\uFE0F";
                    }
                    else
                    {
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_24Hour"), "❤", "❤");
                    }
                }
                else
                {
                    pushString = "Milo and Bunny are waiting for you! Hurry back and play with them!\uFE0F";
                }
                break;
            case 3:
                if (Singleton<LocaleManager>.Instance != null)
                {

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_End_48Hour") == string.Empty)
                    {
                        pushString = "Bunny can't remember the last time he saw you! Hurry back and play with him!";
                    }
                    else
                    {
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_48Hour"), "❤", "❤");
                    }
                }
                else
                {
                    pushString = "Bunny can't remember the last time he saw you! Hurry back and play with him!";
                }
                break;
            case 4:
                if (Singleton<LocaleManager>.Instance != null)
                {

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_End_72Hour") == string.Empty)
                    {
                        pushString = "Milo misses you! Hurry back and play with him!";
                    }
                    else
                    {
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_72Hour"), "❤", "❤");
                    }
                }
                else
                {
                    pushString = "Milo misses you! Hurry back and play with him!";
                }
                break;
            case 5:
                if (Singleton<LocaleManager>.Instance != null)
                {

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_Life_One") == string.Empty)
                    {
                        pushString = "You just got one life! Let's hurry back and play!";
                    }
                    else
                    {
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_Life_One"), "❤", "❤");
                    }
                }
                else
                {
                    pushString = "You just got one life! Let's hurry back and play!";
                }
                break;
            case 6:
                // Test id: fixed title and body, with no locale lookup and no fallback.
                title = "홍길동 !!!!❤❤❤✨";
                pushString = "오레오 제가 안먹었어!!❤❤✨";
                break;
            case 7:
                if (Singleton<LocaleManager>.Instance != null)
                {

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_End_4Hour") == string.Empty)
                    {
                        pushString = "Need some fun? :D Let's go Magic Cat Match!";
                    }
                    else
                    {
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_4Hour"), "❤", "❤");
                    }
                }
                else
                {
                    pushString = "Need some fun? :D Let's go Magic Cat Match!";
                }
                break;
            case MissGetQuestReward:

                if (Singleton<LocaleManager>.Instance != null)
                {

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Local_Quest_Reward") == string.Empty)
                    {
                        pushString = "You forgot to get your Quest Reward! Come claim it now!";
                    }
                    else
                    {
                        pushString = string.Format(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_Quest_Reward"), "❤");
                    }
                }
                else
                {
                    pushString = "You forgot to get your Quest Reward! Come claim it now!";
                }
                break;

            // League types use the localized text as is, without string.Format.
            case StartLeague:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_League_Started") == string.Empty)
                    {
                        pushString = "Contest started! Participate in the Medal Collection Contest!";
                    }
                    else
                    {
                        pushString = Singleton<LocaleManager>.Instance.GetStr("Push_Description_League_Started");
                    }
                }
                else
                {
                    pushString = "Contest started! Participate in the Medal Collection Contest!";
                }
                break;
            case EndLeagueBefore2Hours:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_League_Inducement") == string.Empty)
                    {
                        pushString = "Contest ends soon! Come collect more medals!";
                    }
                    else
                    {
                        pushString = Singleton<LocaleManager>.Instance.GetStr("Push_Description_League_Inducement");
                    }
                }
                else
                {
                    pushString = "Contest ends soon! Come collect more medals!";
                }
                break;
            case EndLeague:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_League_Ended") == string.Empty)
                    {
                        pushString = "Contest ended! Check your rankings and rewards!";
                    }
                    else
                    {
                        pushString = Singleton<LocaleManager>.Instance.GetStr("Push_Description_League_Ended");
                    }
                }
                else
                {
                    pushString = "Contest ended! Check your rankings and rewards!";
                }
                break;
            case VIP_AppExitAfter48H:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    // Random.Range on ints excludes the upper bound, so pushId is 1 to 5 and picks
                    // one of five keys, such as Push_Description_VIP_Local_Guest_3.
                    int pushId = UnityEngine.Random.Range(1, 6);       //5개의 푸싱 메시지 중 하나를 랜덤으로 선정함.
                    string strKey = string.Empty;
                    string strLocaleValue = string.Empty;

                    // A non-empty fname selects the Facebook key set, whose text takes the name as
                    // its {0} argument; otherwise the guest set is used without formatting. Both
                    // sets fall back to the same English text when their key is missing.
                    if (!string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.userInfo.fname))       //AMFB가 연동되어있을 때.
                    {
                        strKey = string.Format("Push_Description_VIP_Local_Facebook_{0}", pushId);
                        strLocaleValue = Singleton<LocaleManager>.Instance.GetStringLocalPush(strKey);

                        if (string.IsNullOrEmpty(strLocaleValue))
                        {
                            pushString = "Joyce is throwing a tantrum because she misses you! Could you come play?";
                        }
                        else
                        {
                            strLocaleValue = Singleton<LocaleManager>.Instance.GetStr(strKey);
                            pushString = string.Format(strLocaleValue, Singleton<NetworkManager>.Instance.userInfo.fname);
                        }
                    }
                    else        //AMFB가 연동되어있지 않을 때.
                    {
                        strKey = string.Format("Push_Description_VIP_Local_Guest_{0}", pushId);
                        strLocaleValue = Singleton<LocaleManager>.Instance.GetStringLocalPush(strKey);

                        if (string.IsNullOrEmpty(strLocaleValue))
                        {
                            pushString = "Joyce is throwing a tantrum because she misses you! Could you come play?";
                        }
                        else
                        {
                            pushString = Singleton<LocaleManager>.Instance.GetStr(strKey);
                        }
                    }
                }
                else
                {
                    pushString = "Joyce is throwing a tantrum because she misses you! Could you come play?";
                }
                break;
            // The free draw types also replace the default title, looking up the title key
            // separately from the body key, so either one can fall back on its own.
            case FreeGachaForget:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Free_Gacha_Forget") == string.Empty)
                    {
                        pushString = "Contest ended! Check your rankings and rewards!";
                    }
                    else
                    {
                        pushString = Singleton<LocaleManager>.Instance.GetStr("Push_Description_Free_Gacha_Forget");
                    }

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Title_Free_Gacha_Forget") == string.Empty)
                    {
                        title = "Contest ended! Check your rankings and rewards!";
                    }
                    else
                    {
                        title = Singleton<LocaleManager>.Instance.GetStr("Push_Title_Free_Gacha_Forget");
                    }
                }
                else
                {
                    pushString = "Contest ended! Check your rankings and rewards!";
                    title = "Contest ended! Check your rankings and rewards!";
                }
                break;
            case FreeGachaRechargeComplete:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Description_Free_Gacha_Recharge_Complete") == string.Empty)
                    {
                        pushString = "Contest ended! Check your rankings and rewards!";
                    }
                    else
                    {
                        pushString = Singleton<LocaleManager>.Instance.GetStr("Push_Description_Free_Gacha_Recharge_Complete");
                    }

                    if (Singleton<LocaleManager>.Instance.GetStringLocalPush("Push_Title_Free_Gacha_Recharge_Complete") == string.Empty)
                    {
                        title = "Contest ended! Check your rankings and rewards!";
                    }
                    else
                    {
                        title = Singleton<LocaleManager>.Instance.GetStr("Push_Title_Free_Gacha_Recharge_Complete");
                    }
                }
                else
                {
                    pushString = "Contest ended! Check your rankings and rewards!";
                    title = "Contest ended! Check your rankings and rewards!";
                }
                break;
        }

        // A pushType with no case leaves pushString empty, so nothing is scheduled for it.
        if(string.IsNullOrEmpty(pushString))
            return;

        if(isRepeat)
        {
            // Both the first trigger and the repeat interval are second seconds.
            UTNotifications.Manager.Instance.ScheduleNotificationRepeating(second, second, title, pushString, pushType);
        }else
        {
            UTNotifications.Manager.Instance.ScheduleNotification(second, title, pushString, pushType);
        }

    }

    /// <summary>
    /// Removes every pending notification through UTNotifications in one call rather than by id, so
    /// it clears all kinds queued by SetLocalNoti, including the repeating VIP one.
    /// </summary>
    void AllCancelNoti()
    {
        if (isInitialized == false)
        {
            Debug.Log("AllCancelNoti in not initialized");
            return;
        }
        UTNotifications.Manager.Instance.CancelAllNotifications();
    }

    #endregion
}
