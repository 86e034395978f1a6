/*
 * Builds analytics app events for free moves, missions, treasure-hunt levels, sharing, tutorials,
 * server calls, quests and the hint popup. Each method fills a fresh string-keyed dictionary and
 * hands it to SendAppEvent with an event name and a money value. Values come from shared state:
 * the LocalDataManager, NetworkManager and LifeManager singletons, static fields on
 * GameGlobalData, and this manager's login and permission flags. The tutorial and quest-info
 * methods also write through LocalDataManager, so calling them changes what later calls report.
 * Every event sends 0 as money except the server-call event, which forwards the caller's value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class FacebookManager : Singleton<FacebookManager>
{
    /// <summary>
    /// Reports a free-move offer. isClick chooses CLICK or IMPRESSION, and isFree chooses FREE_GET
    /// YES or NO. The level number and play type come from the GameGlobalData flags at call time,
    /// not from parameters.
    /// </summary>
    public void SendAppEventFreeMove(bool isClick, bool isFree)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // The treasure flag is checked first, so a treasure level is labelled Treasure and uses
        // the treasure level counter even when isChallenge is also set.
        if(GameGlobalData.isTreauseLevel)
        {
            dic["LEVEL_NUMBER"] = GameGlobalData.NowPlayTreasureLevel;
            dic["LEVEL_PLAY_TYPE"] = "Treasure";
        }
        else
        {
            dic["LEVEL_NUMBER"] = GameGlobalData.NowPlayLevel;
            if(GameGlobalData.isChallenge)
                dic["LEVEL_PLAY_TYPE"] = "Crystal";
            else
                dic["LEVEL_PLAY_TYPE"] = "Normal";
        }

        if(isClick)
            dic["STATE"] = "CLICK";
        else
            dic["STATE"] = "IMPRESSION";

        if(isFree)
            dic["FREE_GET"] = "YES";
        else
            dic["FREE_GET"] = "NO";

        // The coin balance is read from userInfo at call time; no earlier snapshot is kept here.
        dic["PLAYER_COIN_BALANCE_BEFORE"] = Singleton<NetworkManager>.Instance.userInfo.coin;

        float eventMoney = 0f;
        SendAppEvent("FIRST_FAIL_MOVE_M", eventMoney, dic);
    }


    #region Join Mission 2.0

    /// <summary>
    /// Mission start event. The player block built here (pay flag, login type, coins, level, stage,
    /// day and time) is repeated field for field in the two mission-clear methods below.
    /// </summary>
    public void SendAppEventJoyceMissionStart()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // Any pay_count above zero reports YES; zero or a negative count reports NO.
        if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            dic["DID_PLAYER_EVER_PAY"] = "YES";
        else
            dic["DID_PLAYER_EVER_PAY"] = "NO";

        // isFBLogin is this instance's own flag, so Guest is reported whenever it is false,
        // whatever the reason.
        if(isFBLogin)
            dic["PLAYER_LOGGED_IN_AS"] = "Facebook";
        else
            dic["PLAYER_LOGGED_IN_AS"] = "Guest";

        dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
        dic["LEVEL_NUMBER"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        // Groups levels into stages of 15 using integer division. Level 1 gives (0/15)+1 = 1,
        // level 15 gives (14/15)+1 = 1, level 16 gives 2, level 31 gives 3. Level 0 gives
        // (-1/15)+1 = 1, because C# division truncates toward zero.
        dic["STAGE_NUMBER"] = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;

        // DayOfWeek.ToString gives the enum name, such as "Monday", taken from the device's local
        // clock.
        dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();
        dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();

        float eventMoney = 0f;
        SendAppEvent("MISSION_STARTED_M", eventMoney, dic);
    }

    /// <summary>
    /// Reports one cleared mission. Only missionType 1, 2 and 3 are mapped; any other value leaves
    /// MISSION_TYPE and MISSION_TOYEARNED_REWARD_TYPE out of the dictionary, but the event is still
    /// sent.
    /// </summary>
    public void SendAppEventJoyceMissionClearedSingle( int missionType, string toyType = "")
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            dic["DID_PLAYER_EVER_PAY"] = "YES";
        else
            dic["DID_PLAYER_EVER_PAY"] = "NO";

        if(isFBLogin)
            dic["PLAYER_LOGGED_IN_AS"] = "Facebook";
        else
            dic["PLAYER_LOGGED_IN_AS"] = "Guest";

        dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
        dic["LEVEL_NUMBER"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        dic["STAGE_NUMBER"] = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;

        dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();
        dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();

        if(missionType == 1)
        {
            dic["MISSION_TYPE"] = "1 Level Played";
            dic["MISSION_TOYEARNED_REWARD_TYPE"] = "N/A";
        }
        else if(missionType == 2)
        {
            dic["MISSION_TYPE"] = "2 Combo Complete";
            dic["MISSION_TOYEARNED_REWARD_TYPE"] = "N/A";
        }
        else if(missionType == 3)
        {
            // toyType is used only for type 3 and defaults to an empty string when the caller
            // omits it.
            dic["MISSION_TYPE"] = "3 Toy Earned";
            dic["MISSION_TOYEARNED_REWARD_TYPE"] = toyType;
        }
            
        float eventMoney = 0f;
        SendAppEvent("MISSION_CLEARED_SINGLE_M", eventMoney, dic);
    }

    /// <summary>
    /// Reports that all missions were cleared. rewardType is passed through unchanged, and isReward
    /// defaults to true, so callers must pass false explicitly to report no reward.
    /// </summary>
    public void SendAppEventJoyceMissionClearedAll( string rewardType, bool isReward = true)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            dic["DID_PLAYER_EVER_PAY"] = "YES";
        else
            dic["DID_PLAYER_EVER_PAY"] = "NO";

        if(isFBLogin)
            dic["PLAYER_LOGGED_IN_AS"] = "Facebook";
        else
            dic["PLAYER_LOGGED_IN_AS"] = "Guest";

        dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
        dic["LEVEL_NUMBER"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        dic["STAGE_NUMBER"] = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;

        dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();
        dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();

        dic["REWARD_TYPE"] = rewardType;

        if(isReward)
            dic["REWARD_EARNDED"] = "YES";
        else
            dic["REWARD_EARNDED"] = "NO";

        int TimestampDate = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

        float eventMoney = 0f;
        SendAppEvent("MISSION_CLEARED_ALL_M_163", eventMoney, dic);
    }

    #endregion


    #region Treasure Level 20171109

    /// <summary>
    /// Reports a treasure-hunt level start, combining the start items, the life count, per-level
    /// play and fail counts from LocalDataManager, and account age and pay fields.
    /// </summary>
    public void SendAppEventTreasureLevelStart(int level, bool isRestry, bool is3move, bool isUfo, bool isTurtle)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        dic["TREASUREHUNT_LEVEL_NUMBER"] = level;

        // The device text must match "android" exactly; any other value, including a different
        // case, falls to the second platform label.
        if(Singleton<Version_TP>.Instance.Device_Text == "android")
            dic["PLATFORM"] = "Mobile Android";
        else
            dic["PLATFORM"] = "Mobile Amazon";

        // Start items are collected in a fixed order (3 MOVE, UFO, turtle) and joined with " / ".
        // For example, is3move with a turtle while isTurtleBuff is 1 gives "3 MOVE / FREE TURTLE".
        List<string> itemsUsed = new List<string>();

        if(is3move)
            itemsUsed.Add("3 MOVE");

        if(isUfo)
            itemsUsed.Add("UFO");

        if(isTurtle)
        {
            // With a turtle, the free or paid label depends only on LifeManager's isTurtleBuff
            // being exactly 1.
            if(Singleton<LifeManager>.Instance.isTurtleBuff == 1)
                itemsUsed.Add("FREE TURTLE");
            else
                itemsUsed.Add("TURTLE");
        }

        string str = String.Join(" / ", itemsUsed.ToArray());
        bool isUsedItem = itemsUsed.Count > 0;

        // Joining an empty list would give an empty string, so the no-items case is reported as
        // NONE instead.
        if(!isUsedItem)
            str = "NONE";

        dic["START_ITEM_USED_TYPE"] = str;

        // When isFreeLife is 1, the fixed value 9999 is reported instead of the real life count.
        if(Singleton<LifeManager>.Instance.isFreeLife == 1)
            dic["PLAYER_LIFE_REMAINS"] = 9999;
        else
            dic["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;

        // Both counts are only read for this level here; this method does not update them, so
        // whether the current start is included depends on when the caller records it.
        dic["PREVIOUSLY_PLAYED_COUNT"] = Singleton<LocalDataManager>.Instance.GetTreasureLevelPlayCount(level);
        dic["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetTreasureLevelFailCount(level);
        dic["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
        dic["PLAYER_DAYS_SINCE_LAST_LOGIN"] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;

        if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            dic["DID_PLAYER_EVER_PAY"] = "YES";
        else
            dic["DID_PLAYER_EVER_PAY"] = "NO";

        if(isRestry)
            dic["WAS_IT_RETRY"] = "YES";
        else
            dic["WAS_IT_RETRY"] = "NO";

        dic["PLAYER_LEVEL"] = Singleton<NetworkManager>.Instance.userInfo.game_level;

        dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();

        float eventMoney = 0f;
        SendAppEvent("TREASUREHUNT_LEVEL_STARTED_M", eventMoney, dic);
    }

    /// <summary>
    /// Reports a treasure-hunt level clear. The in-game item summary is built by hand from the
    /// GameGlobalData use counters, so those counters must still hold this level's values when this
    /// is called.
    /// </summary>
    public void SendAppEventTreasureLevelClear(int level, int moves)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        dic["TREASUREHUNT_LEVEL_NUMBER"] = level;
        dic["PREVIOUSLY_PLAYED_COUNT"] = Singleton<LocalDataManager>.Instance.GetTreasureLevelPlayCount(level);
        dic["NUMBER_OF_MOVES_LEFT"] = moves;

        bool isUsed = false;
        string usedStr = string.Empty;

        // Each counter above zero appends "Name count", and every entry after the first is
        // preceded by " / ". For example, punch gun 2 and net gun 1 give "Punch_Gun 2 / Net_Gun
        // 1". isUsed tracks whether anything was appended.
        if(GameGlobalData.quest_punchgun_use > 0)
        {
            isUsed = true;
            usedStr = usedStr + "Punch_Gun " + GameGlobalData.quest_punchgun_use.ToString();
        }

        if(GameGlobalData.quest_sandshovel_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Sand_Shovel " + GameGlobalData.quest_sandshovel_use.ToString();
            else
                usedStr = usedStr + "Sand_Shovel " + GameGlobalData.quest_sandshovel_use.ToString();
        }

        if(GameGlobalData.quest_crossdart_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Cross_Dart " + GameGlobalData.quest_crossdart_use.ToString();
            else
                usedStr = usedStr + "Cross_Dart " + GameGlobalData.quest_crossdart_use.ToString();
        }

        if(GameGlobalData.quest_netgun_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Net_Gun " + GameGlobalData.quest_netgun_use.ToString();
            else
                usedStr = usedStr + "Net_Gun " + GameGlobalData.quest_netgun_use.ToString();
        }

        if(GameGlobalData.quest_scissors_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Scissors " + GameGlobalData.quest_scissors_use.ToString();
            else
                usedStr = usedStr + "Scissors " + GameGlobalData.quest_scissors_use.ToString();
        }

        if(GameGlobalData.move5ItemCount > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / +5Moves " + GameGlobalData.move5ItemCount.ToString();
            else
                usedStr = usedStr + "5Moves " + GameGlobalData.move5ItemCount.ToString();
        }

        // When no counter was positive, the string is still empty and is replaced with NONE.
        if(!isUsed)
            usedStr = "NONE";

        dic["INGAME_ITEM_USED_TYPE"] = usedStr;

        // The continue flag uses the same move5ItemCount test as the item summary, so any +5 move
        // use counts as a continue.
        if(GameGlobalData.move5ItemCount > 0)
            dic["DID_PLAYER_CONTINUE"] = "YES";
        else
            dic["DID_PLAYER_CONTINUE"] = "NO";

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        dic["PLAYER_LEVEL"] = Singleton<NetworkManager>.Instance.userInfo.game_level;

        dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();
        dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();

        float eventMoney = 0f;
        SendAppEvent("TREASUREHUNT_LEVEL_CLEARED_M", eventMoney, dic);
    }

    /// <summary>
    /// Reports a treasure-hunt level failure with the remaining objectives, item use, quit reason
    /// and rounded play time.
    /// </summary>
    public void SendAppEventTreasureLevelFail(int level, int moves, int resultReason, bool isQuit)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        dic["TREASUREHUNT_LEVEL_NUMBER"] = level;

        int leftGoalCount = 0;

        // GoalManager may have no instance, for example outside a level; then the remaining
        // objective count stays 0. Otherwise every colCount entry is summed, so {3, 0, 5} gives 8.
        if(Singleton<GoalManager>.Instance != null)
        {
            for(int i = 0; i < Singleton<GoalManager>.Instance.colCount.Length; i++)
                leftGoalCount = leftGoalCount + Singleton<GoalManager>.Instance.colCount[i];
        }

        dic["LEVEL_OBJECTIVE_LEFT"] = leftGoalCount;

        dic["NUMBER_OF_MOVES_LEFT"] = moves;

        bool isUsed = false;
        string usedStr = string.Empty;

        if(GameGlobalData.quest_punchgun_use > 0)
        {
            isUsed = true;
            usedStr = usedStr + "Punch_Gun " + GameGlobalData.quest_punchgun_use.ToString();
        }

        if(GameGlobalData.quest_sandshovel_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Sand_Shovel " + GameGlobalData.quest_sandshovel_use.ToString();
            else
                usedStr = usedStr + "Sand_Shovel " + GameGlobalData.quest_sandshovel_use.ToString();
        }

        if(GameGlobalData.quest_crossdart_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Cross_Dart " + GameGlobalData.quest_crossdart_use.ToString();
            else
                usedStr = usedStr + "Cross_Dart " + GameGlobalData.quest_crossdart_use.ToString();
        }

        if(GameGlobalData.quest_netgun_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Net_Gun " + GameGlobalData.quest_netgun_use.ToString();
            else
                usedStr = usedStr + "Net_Gun " + GameGlobalData.quest_netgun_use.ToString();
        }

        if(GameGlobalData.quest_scissors_use > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / Scissors " + GameGlobalData.quest_scissors_use.ToString();
            else
                usedStr = usedStr + "Scissors " + GameGlobalData.quest_scissors_use.ToString();
        }

        if(GameGlobalData.move5ItemCount > 0)
        {
            isUsed = true;

            if(usedStr != string.Empty)
                usedStr = usedStr + " / +5Moves " + GameGlobalData.move5ItemCount.ToString();
            else
                usedStr = usedStr + "5Moves " + GameGlobalData.move5ItemCount.ToString();
        }

        if(!isUsed)
            usedStr = "NONE";

        dic["INGAME_ITEM_USED_TYPE"] = usedStr;

        if(GameGlobalData.move5ItemCount > 0)
            dic["DID_PLAYER_CONTINUE"] = "YES";
        else
            dic["DID_PLAYER_CONTINUE"] = "NO";

        // Reasons 1 and 2 both report NO. Reason 3 reports YES or YES-Retry depending on isQuit,
        // which is ignored for the other reasons. Any other reason leaves DID_PLAYER_QUIT out.
        if(resultReason == 1)//no move
            dic["DID_PLAYER_QUIT"] = "NO";
        else if(resultReason == 2)//time over
            dic["DID_PLAYER_QUIT"] = "NO";
        else if(resultReason == 3)//player click
        {
            if(isQuit)
                dic["DID_PLAYER_QUIT"] = "YES";
            else
                dic["DID_PLAYER_QUIT"] = "YES-Retry";
        }

        int playTime = 0;
        // Elapsed time is measured from GameGlobalData.GameStartTime on the local clock, and the
        // cast truncates it to whole seconds.
        TimeSpan timeGap = DateTime.Now - GameGlobalData.GameStartTime;

        playTime = (int)timeGap.TotalSeconds;

        int floorPlayTime = 0;

        // Rounds the play time to the nearest 10, with a remainder of 5 going up. 44 gives 40, 45
        // gives 50, 7 gives 10, and 4 gives 0.
        if(playTime % 10 > 4)
            floorPlayTime = ((playTime / 10) + 1) * 10;
        else
            floorPlayTime = (playTime / 10) * 10;

        dic["PLAYTIME_IN_SECONDS"] = floorPlayTime;

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        dic["PLAYER_LEVEL"] = Singleton<NetworkManager>.Instance.userInfo.game_level;

        dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();
        dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();

        float eventMoney = 0f;
        SendAppEvent("TREASUREHUNT_LEVEL_FAILED_M", eventMoney, dic);
    }

    #endregion


    #region Share Event

    /// <summary>
    /// Reports a share button status. The login and publish-permission flags are read through the
    /// singleton instance rather than this object, which is the same object only when this is that
    /// instance.
    /// </summary>
    public void SendAppEventShareStatus(string status)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        dic["SHARE_STATUS"] = status;
        dic["LOCATION_LEVEL"] = GameGlobalData.NowPlayLevel;

        if(Singleton<FacebookManager>.Instance.isFBLogin)
            dic["LOGIN_AS"] = "FaceBook";
        else
            dic["LOGIN_AS"] = "Guest";

        if(Singleton<FacebookManager>.Instance.Permission_Publish_Actions)
            dic["HAS_PERMISSION"] = "YES";
        else
            dic["HAS_PERMISSION"] = "NO";

        float eventMoney = 0f;
        SendAppEvent("SHARE_BUTTON_EVENT_M", eventMoney, dic);
    }

    /// <summary>
    /// Sent when the share flow's login completes; it carries only the player id and the current
    /// normal level.
    /// </summary>
    public void SendAppEventShareLogin()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        dic["LOCATION_LEVEL"] = GameGlobalData.NowPlayLevel;

        float eventMoney = 0f;
        SendAppEvent("SHARE_BUTTON_LOGIN_COMPLETE_M", eventMoney, dic);
    }

    #endregion


    #region Tutorial Event

    /// <summary>
    /// Reports a treasure tutorial view for the current treasure level. tutoInfoStr and isFirst
    /// come from the caller; isFirst is not derived from the stored view count.
    /// </summary>
    public void SendAppeventTreasureTutorial(string tutoInfoStr, int id, bool isFirst)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        dic["PLAYER_LEVEL"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        dic["TREASUREHUNT_LEVEL_NUMBER"] = GameGlobalData.NowPlayTreasureLevel;
        dic["TUTORIAL_INFO"] = tutoInfoStr;
        // VIEW_COUNT is read before SetTreasureTutoInfo runs, so it carries the value stored
        // before this call's update; swapping the two lines would change the reported number.
        dic["VIEW_COUNT"] = Singleton<LocalDataManager>.Instance.GetTreasureTutoInfo(GameGlobalData.NowPlayTreasureLevel);

        Singleton<LocalDataManager>.Instance.SetTreasureTutoInfo(GameGlobalData.NowPlayTreasureLevel);

        if(isFirst)
            dic["IS_FIRST_VIEW"] = "YES";
        else
            dic["IS_FIRST_VIEW"] = "NO";

        float eventMoney = 0f;

        SendAppEvent("TREASYREHUNT_TUTORIAL_INFO_M", eventMoney, dic);
    }

    #endregion


    #region Server Error AppEvent

    /// <summary>
    /// Reports a server call outcome. No player fields are added, and valtoSum is forwarded as the
    /// event's money value, the only method here that sends a nonzero value.
    /// </summary>
    public void SendAppEventSerVerCall(string desString, float valtoSum)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["SERVER_STATE"] = desString;

        var eventMoney = valtoSum;
        SendAppEvent("SERVER_CALL", eventMoney, dic);
    }

    #endregion


    #region Quest Event

    /// <summary>
    /// Reports a quest state change. Non-claim, non-cancel events are deduplicated through a local
    /// log keyed by qid, orderId, progressNum and goalNum joined without separators, so qid "Q1"
    /// with order 2, progress 3 and goal 10 gives the key "Q12310".
    /// </summary>
    public void SendAppEventQuestInfo(string qid, int orderId, int goalType, int progressNum, int goalNum, int reward, int rewardNum, bool claim = false, bool isCancel = false)
    {
        // A claim calls SetClaimedQuestNumber before the claim counts are read below, so they
        // reflect whatever that call stores. Claims skip the duplicate check entirely.
        if(claim)
            Singleton<LocalDataManager>.Instance.SetClaimedQuestNumber();
        else
        {
            // If this step was already logged, non-cancel events return without sending; a cancel
            // passes through even when the key was seen.
            if(Singleton<LocalDataManager>.Instance.GetFBQuestAppEventLog(qid + orderId.ToString() + progressNum.ToString() + goalNum.ToString()) == 1 && !isCancel)
                return;
        }

        // Every event that gets this far is logged under its key, including claims and cancels, so
        // a later identical progress report is suppressed.
        Singleton<LocalDataManager>.Instance.SetFBQuestAppEventLog(qid + orderId.ToString() + progressNum.ToString() + goalNum.ToString());

        Dictionary<string, object> dic = new Dictionary<string, object>();

        if(claim)
        {
            dic["QUEST_STATUS"] = "Claim Reward";
            dic["QUEST_REWARD_TYPE"] = "Claim Reward";
            dic["QUEST_REWARD_INFO"] = reward;

            // rewardNum 1 is reported as Medal and any other value as Coin; the reward value
            // itself goes to QUEST_REWARD_INFO.
            if(rewardNum == 1)
                dic["QUEST_REWARD_TYPE"] = "Medal";
            else
                dic["QUEST_REWARD_TYPE"] = "Coin";

            // questProcessBy 1 to 3 name the screen the claim came from; any other value,
            // including 0, reports etc.
            if(GameGlobalData.questProcessBy == 1)
                dic["ACCESSED_BY"] = "Connect to Lobby";
            else if(GameGlobalData.questProcessBy == 2)
                dic["ACCESSED_BY"] = "After Level Success";
            else if(GameGlobalData.questProcessBy == 3)
                dic["ACCESSED_BY"] = "Quest Icon from Lobby";
            else
                dic["ACCESSED_BY"] = "etc";

            dic["QUEST_CLAIM_COUNT"] = Singleton<LocalDataManager>.Instance.GetClaimQuestOneNumber();
            dic["QUEST_CLAIM_COUNT_ALL"] = Singleton<LocalDataManager>.Instance.GetClaimQuestNumber();
        }
        else
        {
            dic["QUEST_REWARD_TYPE"] = "NULL";
            dic["QUEST_REWARD_INFO"] = "NULL";

            // The status checks run in priority order: cancel first, then progress 0, then
            // progress reaching the goal, then Ongoing. Progress 0 with goal 0 therefore reports
            // Receive Quest, not Ready for Claim.
            if(isCancel)
                dic["QUEST_STATUS"] = "Cancel Quest";
            else if(progressNum == 0)
                dic["QUEST_STATUS"] = "Receive Quest";
            else if(progressNum >= goalNum)
                dic["QUEST_STATUS"] = "Ready for Claim";
            else
                dic["QUEST_STATUS"] = "Ongoing";

            dic["ACCESSED_BY"] = "etc";
            dic["QUEST_CLAIM_COUNT"] = "NULL";
            dic["QUEST_CLAIM_COUNT_ALL"] = "NULL";
        }

        dic["QUEST_GOAL_TYPE"] = goalType;
        dic["QUEST_QID"] = qid;
        dic["QUEST_ORDER"] = orderId;
        dic["QUEST_LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        // UtcNow.ToString uses the current culture's date format, so the text differs across
        // device locales.
        dic["QUEST_TIME"] = DateTime.UtcNow.ToString();

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        // Days since install are sent as text with a "D+" prefix, so 5 becomes "D+5", unlike the
        // treasure start event, which sends the raw number.
        dic["PLAYER_DAYS_SINCE_INSTALL"] = "D+" + Singleton<NetworkManager>.Instance.userInfo.reg_since_ago.ToString();

        if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            dic["DID_PLAYER_EVER_PAY"] = "YES";
        else
            dic["DID_PLAYER_EVER_PAY"] = "NO";

        float eventMoney = 0f;
        SendAppEvent("QUEST_INFO_NEW_M_2", eventMoney, dic);
    }

    /// <summary>
    /// Reports a level success tied to a quest, using the current normal level rather than the
    /// account's game level.
    /// </summary>
    public void SendAppEventQuestClearLevelSuccess(string qid, int order)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["QUEST_QID"] = qid;
        dic["QUEST_ORDER"] = order;
        dic["QUEST_LEVEL_INFO"] = GameGlobalData.NowPlayLevel;

        float eventMoney = 0f;
        SendAppEvent("QUEST_INFO_LEVEL_SUCCESS_M", eventMoney, dic);
    }

    /// <summary>
    /// A qid of "-1" and an order of -1 are both reported as Etc; any other order is sent as a
    /// string rather than a number.
    /// </summary>
    public void SendAppEventQuestCMReward(string stausStr, string qid, int order)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["QUEST_CM_STATUS"] = stausStr;
        if(qid == "-1")
            dic["QUEST_QID"] = "Etc";
        else
            dic["QUEST_QID"] = qid;

        if(order == -1)
            dic["QUEST_ORDER"] = "Etc";
        else
            dic["QUEST_ORDER"] = order.ToString();

        dic["QUEST_LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;

        float eventMoney = 0f;
        SendAppEvent("QUEST_INFO_CM_REWARD_M", eventMoney, dic);
    }

    /// <summary>
    /// Reports a quest ad start. The shared player fields are filled by AppEventParam.SetParam for
    /// the listed parameter types, and then the quest fields are added. The finished event below
    /// builds the same dictionary and differs only in its event name.
    /// </summary>
    public void SendAppEventQuestAdStarted(GameConstant.QuestADType adType, string qid, int qtype, int qgoal)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["AD_TYPE"] = adType.ToString();

        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_UID, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_VIP_TIER, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE, false);

        dic["QUEST_QID"] = qid;
        dic["QUEST_Q_TYPE"] = qtype;
        dic["QUEST_Q_GOAL"] = qgoal;

        SendAppEvent("QUEST_AD_STARTED_M", 0f, dic);
    }

    /// <summary>
    /// Same fields as the ad start event, sent under the finished event name.
    /// </summary>
    public void SendAppEventQuestAdFinished(GameConstant.QuestADType adType, string qid, int qtype, int qgoal)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["AD_TYPE"] = adType.ToString();

        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_UID, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_VIP_TIER, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, false);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE, false);

        dic["QUEST_QID"] = qid;
        dic["QUEST_Q_TYPE"] = qtype;
        dic["QUEST_Q_GOAL"] = qgoal;

        SendAppEvent("QUEST_AD_FINISHED_M", 0f, dic);
    }

    /// <summary>
    /// Reward codes 2 to 8 map to item names; any other code, including 1, is sent as the text
    /// "Null". The level is sent as a string.
    /// </summary>
    public void SendAppEventQuestInucement(string clickStr, int reward)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["QUEST_INDCEMENT_LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level.ToString();
        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        if(reward == 2)
            dic["REWARD_INFO"] = "Punch gun";
        else if(reward == 3)
            dic["REWARD_INFO"] = "Sand shovel";
        else if(reward == 4)
            dic["REWARD_INFO"] = "Cross dart";
        else if(reward == 5)
            dic["REWARD_INFO"] = "Net gun";
        else if(reward == 6)
            dic["REWARD_INFO"] = "Ufo";
        else if(reward == 7)
            dic["REWARD_INFO"] = "Turtle";
        else if(reward == 8)
            dic["REWARD_INFO"] = "+3 Moves";
        else
            dic["REWARD_INFO"] = "Null";

        float eventMoney = 0f;
        SendAppEvent("QUEST_INDUCEMENT_M", eventMoney, dic);
    }

    /// <summary>
    /// Sends the current normal level as text with the caller's click info unchanged.
    /// </summary>
    public void SendAppEventQuestProcessSlide(string clickinfo)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["QUEST_PROCESS_LEVEL_INFO"] = GameGlobalData.NowPlayLevel.ToString();
        dic["CLICK_INFO"] = clickinfo;

        float eventMoney = 0f;
        SendAppEvent("QUEST_PROCESS_SLIDE_B_M", eventMoney, dic);
    }

    /// <summary>
    /// A treasure level is suffixed with "T", so treasure level 12 is sent as "12T", while a normal
    /// level is sent as plain text.
    /// </summary>
    public void SendAppEventFailSkip(string clickinfo)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        if (GameGlobalData.isTreauseLevel)
            dic["FAIL_LEVEL"] = GameGlobalData.NowPlayTreasureLevel + "T";
        else
            dic["FAIL_LEVEL"] = GameGlobalData.NowPlayLevel.ToString();
        dic["CLICK_INFO"] = clickinfo;

        float eventMoney = 0f;
        SendAppEvent("FAIL_ANIMATION_SKIP_M", eventMoney, dic);
    }

    /// <summary>
    /// The click info is sent as the enum member's name via ToString, so renaming a CLICK_INFO
    /// member changes the reported value.
    /// </summary>
    public void SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO clickInfo)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["QUEST_PROCESS_LEVEL_INFO"] = GameGlobalData.NowPlayLevel.ToString();
        dic["CLICK_INFO"] = clickInfo.ToString();

        float eventMoney = 0f;
        SendAppEvent("QUEST_PROCESS_SLIDE_A_M", eventMoney, dic);
    }

    /// <summary>
    /// Reports a quest icon click. The shared fields come from SetParam, called here without the
    /// extra argument the ad events pass, and the two claim counts come from LocalDataManager.
    /// </summary>
    public void SendAppEventQuestIconClick()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(dic, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);

        dic["QUEST_CLAIM_COUNT"] = Singleton<LocalDataManager>.Instance.GetClaimQuestOneNumber();
        dic["QUEST_CLAIM_COUNT_ALL"] = Singleton<LocalDataManager>.Instance.GetClaimQuestNumber();

        float eventMoney = 0f;
        SendAppEvent("QUEST_ICON_CLICK_M", eventMoney, dic);
    }

    #endregion


    #region Hint Event 2018 09 04

    /// <summary>
    /// Reports a hint option choice. WHERE is set only for the lobby and in-game scenes; in any
    /// other scene the key is left out, and the event is still sent.
    /// </summary>
    public void SendAppEventOptionPopup(string idStr)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            dic["WHERE"] = "Lobby";
        else if(GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            dic["WHERE"] = "In-game";

        dic["HINT_OPTION"] = idStr;

        dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;

        float eventMoney = 0f;
        SendAppEvent("OPTION_POPUP_M", eventMoney, dic);
    }

    #endregion
}
