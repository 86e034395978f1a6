using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Common helpers of the game: time and number texts, item icons and rewards,
/// UI/FX creation from Resources, scene checks and the values the app events report.
/// The instance (Singleton&lt;GameUtils&gt;) only holds the prefabs that the pools spawn.
/// </summary>
public class GameUtils : Singleton<GameUtils>
{
    // ------------------------------------------------------------------
    #region Prefabs (set on the scene object)
    // ------------------------------------------------------------------
    public Transform PREFAB_DUMMY_BLOCK;            // block copy that flies to a special block (Ingame_Special pool)
    public Transform PREFAB_BLOCK_SPECIAL_GLOW;     // glow that carries the block copy (Ingame_Special pool)
    public Transform PREFAB_ONE_TRY_IN_GAME;        // one try booster FX (PoolManager_GameEffect pool)
    #endregion

    // ------------------------------------------------------------------
    #region Item IDs
    // ------------------------------------------------------------------
    private const int IID_MEDAL = 1;                // league honor points
    private const int IID_COIN = 9;
    private const int IID_UNLIMITED_LIFE = 10;      // count is seconds of unlimited life
    private const int IID_UNLIMITED_LIFE_2 = 11;    // count is seconds of unlimited life
    private const int IID_MEDAL_BUFF = 13;          // count is seconds of medal buff
    private const int IID_MEDAL_POINT = 14;         // league honor points
    private const int IID_SCISSORS = 15;
    private const int IID_TURTLE_BUFF = 17;         // count is seconds of turtle buff

    private const int LEVELS_PER_STAGE = 15;
    #endregion

    /// <summary>
    /// One instance shared by every caller, so text left by one use stays until it is cleared.
    /// </summary>
    public static StringBuilder tempStringBuilder = new StringBuilder();

    /// <summary>
    /// Marked UTC so that the subtraction and AddSeconds below work in UTC.
    /// </summary>
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // ------------------------------------------------------------------
    #region Time
    // ------------------------------------------------------------------
    /// <summary>Seconds since 1970-01-01 UTC.</summary>
    public static int ConvertToTimestamp(DateTime value)
    {
        // Only Local values are converted; Unspecified and Utc values are taken as UTC as they
        // are.
        DateTime utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
        // Fractions of a second are dropped, times before the epoch give negative results, and the
        // result must fit in an int.
        return (int)(utc - UnixEpoch).TotalSeconds;
    }

    /// <summary>UTC time of a unix timestamp (seconds).</summary>
    public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
    {
        // The result has DateTimeKind.Utc; callers that show local time must convert it.
        return UnixEpoch.AddSeconds(unixTimeStamp);
    }

    /// <summary>"1d 02:03:04" when a day or more is left, else "02:03:04".</summary>
    public static string SecToDHMS(int sec)
    {
        // Negative input is clamped, so it shows "00:00:00".
        if (sec < 0)
        {
            sec = 0;
        }

        // Example: 93784 gives day 1, hour 2, minute 3, second 4, which shows as "1d 02:03:04".
        int day = sec / 86400;
        int hour = (sec % 86400) / 3600;
        int minute = (sec % 3600) / 60;
        int second = sec % 60;

        if (day > 0)
        {
            // The day count has no padding; the other fields are always two digits.
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", day, hour, minute, second);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
    }

    /// <summary>"05:09" (minutes:seconds).</summary>
    public static string SecToMinSec(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        // Minutes are not capped at 59: 3725 shows as "62:05".
        return string.Format("{0:00}:{1:00}", sec / 60, sec % 60);
    }

    /// <summary>Whole hours, "24hr".</summary>
    public static string SecToHour(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        // Partial hours are dropped: 5399 shows as "1hr".
        return string.Format("{0}hr", sec / 3600);
    }

    /// <summary>Hours and minutes, "2hr 30min", "2hr" or "30min".</summary>
    public static string SecToHM(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }

        int hour = sec / 3600;
        int minute = (sec % 3600) / 60;

        // Seconds are dropped, so anything under 60 seconds shows as "0min". 9000 shows as "2hr
        // 30min".
        if (hour > 0 && minute > 0)
        {
            return string.Format("{0}hr {1}min", hour, minute);
        }
        if (hour > 0)
        {
            return string.Format("{0}hr", hour);
        }
        return string.Format("{0}min", minute);
    }

    /// <summary>"HH:MM:SS" with the total hours (may pass 24).</summary>
    public static string MakeHourTimeString(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        // Hours run past 24: 90061 shows as "25:01:01".
        return string.Format("{0:00}:{1:00}:{2:00}", sec / 3600, (sec % 3600) / 60, sec % 60);
    }

    /// <summary>Waits until the condition holds, checking it every interval seconds.</summary>
    public static IEnumerator WaitFor(Func<bool> condition, float interval)
    {
        // One wait object is reused for every check.
        WaitForSeconds wait = new WaitForSeconds(interval);
        // The condition is checked before the first wait, so a condition that already holds ends
        // the wait at once. A null condition also ends it.
        while (condition != null && !condition())
        {
            yield return wait;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Text
    // ------------------------------------------------------------------
    /// <summary>"1,234,567".</summary>
    public static string SetCommaText(int value)
    {
        // Invariant culture, so the separator is always a comma on any device.
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>The number with the player's group separator.</summary>
    public static string GetCurrencyNumberString(int value)
    {
        // The separator follows the device culture, so some cultures show "1.234" instead of
        // "1,234".
        return value.ToString("N0", CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Reward count as the reward slots show it: a count ("x5"),
    /// or a time in seconds for buffs and unlimited life ("30min", "2hr").
    /// </summary>
    public static string RewardCountToString(int count)
    {
        // Any value under 1800 counts as an item count. From 1800 up it is read as seconds, so an
        // item count of 1800 or more would show as a time.
        if (count < 1800)
        {
            return "x" + count.ToString();
        }
        if (count < 3600)
        {
            // 1800 to 3599 shows as whole minutes: 2700 shows as "45min".
            return (count / 60).ToString() + "min";
        }
        // Whole hours, truncated: 5400 shows as "1hr".
        return (count / 60 / 60).ToString() + "hr";
    }
    #endregion

    // ------------------------------------------------------------------
    #region Items
    // ------------------------------------------------------------------
    /// <summary>Icon of a package / reward item.</summary>
    public static Sprite GetItemIcon(int iid)
    {
        int index;
        // IDs 1 to 9 map to icons 0 to 8 in order. ID 12 has no branch and gets no icon.
        if (iid >= 1 && iid <= 9)
        {
            index = iid - 1;
        }
        else if (iid == IID_UNLIMITED_LIFE || iid == IID_UNLIMITED_LIFE_2)
        {
            index = 10;
        }
        else if (iid == IID_SCISSORS)
        {
            index = 11;
        }
        else if (iid == IID_MEDAL_BUFF)
        {
            index = 12;
        }
        else if (iid == IID_MEDAL_POINT)
        {
            // Medal points reuse the medal icon at index 0.
            index = IID_MEDAL - 1;
        }
        else
        {
            return null;
        }

        var icons = Singleton<ImageManager>.Instance.TreasureRewardIconImage;
        // Every index set above is 0 or more, so only the upper bound needs checking.
        if (icons == null || index >= icons.Length)
        {
            return null;
        }
        return icons[index];
    }

    /// <summary>The item's unlock level is above the player's level.</summary>
    public static bool IsItemLocked(int iid)
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        // When user or item data is missing, the item is treated as unlocked. The same holds for
        // an unknown iid.
        if (network.itemList == null || network.userInfo == null)
        {
            return false;
        }

        ItemList_Json item = network.itemList.Find(info => info.iid == iid);
        if (item == null)
        {
            return false;
        }
        return network.userInfo.game_level < item.unlock_level;
    }

    /// <summary>Gives the player count of the item: coins, unlimited life / buff seconds, medals or items.</summary>
    public static void EarnItemByIID(int iid, int count)
    {
        // Zero or negative counts and iid 0 grant nothing.
        if (iid == 0 || count <= 0)
        {
            return;
        }

        NetworkManager network = Singleton<NetworkManager>.Instance;
        LifeManager lifeManager = Singleton<LifeManager>.Instance;

        switch (iid)
        {
            case IID_COIN:
                network.userInfo.coin += count;
                break;

            case IID_UNLIMITED_LIFE:
            case IID_UNLIMITED_LIFE_2:
                // The tick is restarted only when unlimited life was off. A running one keeps its
                // tick and gains time.
                if (lifeManager.isFreeLife != 1)
                {
                    lifeManager.InitLifeTick();
                    lifeManager.isFreeLife = 1;
                }
                // Seconds add up: 1800 then 3600 gives 5400.
                lifeManager.freeFeedTime += count;
                lifeManager.SaveLifeData();
                break;

            case IID_MEDAL_BUFF:
                // A running buff is extended. A new one starts with exactly count seconds.
                if (lifeManager.isMedalBuff == 1)
                {
                    lifeManager.medalBuffTime += count;
                }
                else
                {
                    lifeManager.InitMedalTick();
                    lifeManager.isMedalBuff = 1;
                    lifeManager.medalBuffTime = count;
                }
                lifeManager.SavemedalData();
                break;

            case IID_TURTLE_BUFF:
                if (lifeManager.isTurtleBuff == 1)
                {
                    lifeManager.TurtleBuffTime += count;
                }
                else
                {
                    lifeManager.InitTurtleTick();
                    lifeManager.isTurtleBuff = 1;
                    lifeManager.TurtleBuffTime = count;
                }
                lifeManager.SaveTurtleData();
                break;

            // Both medal IDs add to the league honor points.
            case IID_MEDAL:
            case IID_MEDAL_POINT:
                network.userInfo.league_honor_point += count;
                break;

            // Any other iid, even one unknown here, becomes an inventory entry. The entry is
            // created at 0 the first time it is granted.
            default:
                if (network.userInfo.myItemList == null)
                {
                    network.userInfo.myItemList = new List<MyItem_Json>();
                }

                MyItem_Json myItem = network.userInfo.myItemList.Find(item => item.iid == iid);
                if (myItem == null)
                {
                    myItem = new MyItem_Json();
                    myItem.iid = iid;
                    myItem.item_cnt = 0;
                    network.userInfo.myItemList.Add(myItem);
                }
                myItem.item_cnt += count;
                break;
        }
    }

    /// <summary>The starter pack is not offered: the player has paid, it is missing, or an event sale runs.</summary>
    public static bool IgnoreStartPack()
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        // A missing userInfo does not count as a paying player.
        if (network.userInfo != null && network.userInfo.pay_count > 0)
        {
            return true;
        }
        if (network.GetStarterPackageInfo() == null)
        {
            return true;
        }
        return Singleton<EventSaleManager>.Instance.IsEventOn();
    }

    /// <summary>The worn costume's effect ran out (its wear item was reset).</summary>
    public static void lastCostumeIIDResetNotification()
    {
        Debug.Log("[Costume] wear item reset, costume effect finished");
    }
    #endregion

    // ------------------------------------------------------------------
    #region UI
    // ------------------------------------------------------------------
    /// <summary>Instantiates the UI prefab of that name (Resources/Prefabs/UI) and returns its T component.</summary>
    public static T CreateUI<T>(string prefabName) where T : Component
    {
        GameObject prefab = AssetManager.LoadUI(prefabName);
        if (prefab == null)
        {
            Debug.LogError("[GameUtils] CreateUI failed - " + prefabName);
            return null;
        }

        GameObject obj = UnityEngine.Object.Instantiate<GameObject>(prefab);
        T component = obj.GetComponent<T>();
        if (component == null)
        {
            Debug.LogError("[GameUtils] CreateUI no " + typeof(T).Name + " on " + prefabName);
        }
        return component;
    }

    /// <summary>Instantiates the FX prefab of that name (Resources/Prefabs/FX).</summary>
    public static GameObject CreateFX(string prefabName)
    {
        GameObject prefab = AssetManager.LoadFX(prefabName);
        if (prefab == null)
        {
            Debug.LogError("[GameUtils] CreateFX failed - " + prefabName);
            return null;
        }
        return UnityEngine.Object.Instantiate<GameObject>(prefab);
    }

    /// <summary>Shows or hides the popup blocker of the lobby, or of the game scene.</summary>
    public static void ShowPopupBlocker(bool isShow)
    {
        // Each call searches the scene. The lobby is checked first; when a Lobby exists, the game
        // blocker is never touched, even if the lobby has no blocker.
        Lobby lobby = UnityEngine.Object.FindObjectOfType(typeof(Lobby)) as Lobby;
        if (lobby != null)
        {
            if (lobby.PopupBlocker != null)
            {
                lobby.PopupBlocker.SetActive(isShow);
            }
            return;
        }

        GameManager gameManager = UnityEngine.Object.FindObjectOfType(typeof(GameManager)) as GameManager;
        if (gameManager != null && gameManager.popUpBlocker != null)
        {
            gameManager.popUpBlocker.SetActive(isShow);
        }
    }

    public static bool IsLobbyScene()
    {
        // Both the scene flag and a Lobby object in the scene are required.
        return GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
            && UnityEngine.Object.FindObjectOfType(typeof(Lobby)) != null;
    }

    public static void Shuffle<T>(List<T> list)
    {
        if (list == null)
        {
            return;
        }

        // Fisher–Yates shuffle. Range's int max is exclusive, so i + 1 lets an element stay in
        // place.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Level
    // ------------------------------------------------------------------
    /// <summary>Stage (from 1) of a level, 15 levels a stage.</summary>
    public static int LevelToStage(int level)
    {
        // Levels 1–15 give stage 1 and level 16 gives stage 2. Integer division truncates toward
        // zero, so level 0 also gives 1.
        return (level - 1) / LEVELS_PER_STAGE + 1;
    }

    /// <summary>The player has cleared the last level of the game.</summary>
    public static bool IsUserReachedMaxLevel()
    {
        UserInfo_Jons userInfo = Singleton<NetworkManager>.Instance.userInfo;
        // With no max level set, this always returns false.
        if (userInfo == null || GameGlobalData.GameMaxLevel <= 0)
        {
            return false;
        }
        // Strictly greater, so game_level equal to the max returns false.
        return userInfo.game_level > GameGlobalData.GameMaxLevel;
    }
    #endregion

    // ------------------------------------------------------------------
    #region App event values
    // ------------------------------------------------------------------
    public static string GetAppEventNowDayOfWeek()
    {
        // Local day as the enum name, for example "Monday".
        return DateTime.Now.DayOfWeek.ToString();
    }

    /// <summary>Local time of day, "HH:mm".</summary>
    public static string GetAppEventNowLocalTime()
    {
        // Invariant culture keeps the ':' separator and the 24-hour clock.
        return DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture);
    }

    public static string GetAppEventNowTime()
    {
        return GetAppEventNowLocalTime();
    }

    /// <summary>Hours since the last session ended, -1 when none was recorded.</summary>
    public static int GetPlayerHoursSinceLastSession()
    {
        TimeSpan span;
        if (!TryGetTimeSinceLastSession(out span))
        {
            return -1;
        }
        // Truncated: 47.9 hours reports 47.
        return (int)span.TotalHours;
    }

    /// <summary>Days since the last session ended, -1 when none was recorded.</summary>
    public static int GetPlayerDaysSinceLastSession()
    {
        TimeSpan span;
        if (!TryGetTimeSinceLastSession(out span))
        {
            return -1;
        }
        return (int)span.TotalDays;
    }

    public static string GetAppEventPayCount()
    {
        return Singleton<NetworkManager>.Instance.userInfo.pay_count > 0 ? "YES" : "NO";
    }

    /// <summary>Lives left, 100 while unlimited life is on.</summary>
    public static int GetAppEventCurrentLife()
    {
        LifeManager lifeManager = Singleton<LifeManager>.Instance;
        // A fixed 100 stands for unlimited life in the reports.
        return lifeManager.isFreeLife != 0 ? 100 : lifeManager.life;
    }

    public static int GetAppEventHighestLevel()
    {
        return Singleton<NetworkManager>.Instance.userInfo.game_level;
    }

    public static int GetAppEventHighestStage()
    {
        return LevelToStage(Singleton<NetworkManager>.Instance.userInfo.game_level);
    }

    private static bool TryGetTimeSinceLastSession(out TimeSpan span)
    {
        span = TimeSpan.Zero;

        // Read as the text of a DateTime.ToBinary value. Empty or non-numeric text counts as no
        // session.
        string saved = Singleton<LocalDataManager>.Instance.GetLastSessionTime();
        long binary;
        if (string.IsNullOrEmpty(saved) || !long.TryParse(saved, out binary))
        {
            return false;
        }

        span = DateTime.UtcNow - DateTime.FromBinary(binary);
        // A device clock set back would give a negative span, so it is clamped to zero.
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }
        return true;
    }
    #endregion
}
