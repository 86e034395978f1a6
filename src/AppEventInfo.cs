/*
 * Measures how long the player stays in each part of the game and reports each span as an
 * analytics event, and keeps the last finished league result in PlayerPrefs. AppEventInfo exposes
 * one shared instance of each class. TimeSpent.SetWhere closes the current span, sends it, then
 * records the new location with its level, stage and play-type labels. LeagueFinished persists
 * tier, rank and medal plus an icon click counter.
 */
using UnityEngine;

public class TimeSpent
{
    public enum WHERE
    {
        Etc = -1,
        Lobby = 0,
        Ingame_Level = 1,
        Ingame_TreasureHunt = 2,
        Ingame_ChampsLeague = 3
    }
    public WHERE where = WHERE.Etc;
    /// <summary>
    /// A value of -1 means the flag has not been read yet; SetWhere fills it from LifeManager
    /// before the first send and refreshes it on every location change.
    /// </summary>
    public int isUnlimitLife = -1;
    private System.DateTime dtPrevious = System.DateTime.Now;
    string level = "-1";
    string stage = "-1";
    string playType = "N/A";

    public void SetWhere(WHERE newWhere)
    {
        // Reading the elapsed time also resets the clock, so each span runs from the previous
        // SetWhere call. Spans of 0 seconds, or of 600 seconds and more, are dropped rather than
        // sent.
        int elapsedSec = GetElapsedSec();
        if (elapsedSec > 0 && elapsedSec < 600)
        {
            if (isUnlimitLife == -1)
            {
                isUnlimitLife = Singleton<LifeManager>.Instance.isFreeLife;
            }
            Singleton<FacebookManager>.Instance.SendAppEventTimeSpent(where, elapsedSec, level, stage, playType, isUnlimitLife);
        }

        where = newWhere;
        isUnlimitLife = Singleton<LifeManager>.Instance.isFreeLife;

        if (where == WHERE.Lobby || where == WHERE.Etc)
        {
            level = "-1";
            stage = "-1";
            playType = "N/A";

            return;
        }

        if (GameGlobalData.isTreauseLevel)
        {
            level = "Treasurehunt " + Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;
            stage = "Treasurehunt";
            playType = "Treasure Level";
            return;
        }

        level = GameGlobalData.NowPlayLevel.ToString();
        // Stages are blocks of 15 levels: level 15 gives 14/15+1 = 1, level 16 gives 2, and level
        // 31 gives 3.
        stage = string.Format("{0}", ((GameGlobalData.NowPlayLevel - 1) / 15 + 1));

        // Setting the shared builder's length to 0 clears text left by other users before building
        // labels such as "Hard Crystal Level" or "Normal Level".
        GameUtils.tempStringBuilder.Length = 0;

        if (Singleton<HardLevelManager>.Instance.IsHardLevel(GameGlobalData.NowPlayLevel))
        {
            GameUtils.tempStringBuilder.Append("Hard ");
        }
        else
        {
            GameUtils.tempStringBuilder.Append("Normal ");
        }

        if (GameGlobalData.isChallenge)
        {
            GameUtils.tempStringBuilder.Append("Crystal ");
        }

        GameUtils.tempStringBuilder.Append("Level");

        playType = GameUtils.tempStringBuilder.ToString();
    }

    public int GetElapsedSec()
    {
        System.DateTime now = System.DateTime.Now;

        // Fractional seconds are truncated, so a 0.9-second span yields 0 and SetWhere does not
        // report it.
        int sec = (int)(now - dtPrevious).TotalSeconds;
        dtPrevious = now;

        return sec;
    }
}

public class LeagueFinished
{      
    public void IncreaseIconClickCount()
    {
        int count = PlayerPrefs.GetInt("LEAGUE_ICON_CLICK", 0);
        count += 1;
        PlayerPrefs.SetInt("LEAGUE_ICON_CLICK", count);
    }

    public int IconClickCount()
    {
        return PlayerPrefs.GetInt("LEAGUE_ICON_CLICK", 0);
    }

    public void SaveToDevice(int tier, int rank, int medal)
    {
        PlayerPrefs.SetInt("LEAGUEFINISHED_TIER", tier);
        PlayerPrefs.SetInt("LEAGUEFINISHED_RANK", rank);
        PlayerPrefs.SetInt("LEAGUEFINISHED_MEDAL", medal);
    }

    public string FinishedLeague
    {
        get
        {
            // -1 is also the default for a missing key, so a never-saved result and a stored -1
            // both read as "N/A"; rank and medal work the same way.
            int myLeagueTier = PlayerPrefs.GetInt("LEAGUEFINISHED_TIER", -1);
            if(myLeagueTier == -1)
            {
                return "N/A";
            }
            return myLeagueTier.ToString();
        }
    }

    public string LeagueRank
    {
        get
        {
            int myLeagueRank = PlayerPrefs.GetInt("LEAGUEFINISHED_RANK", -1);
            if (myLeagueRank == -1)
            {
                return "N/A";
            }
            return myLeagueRank.ToString();
        }        
    }

    public string Medal
    {
        get
        {
            int myLeagueMedal = PlayerPrefs.GetInt("LEAGUEFINISHED_MEDAL", -1);
            if (myLeagueMedal == -1)
            {
                return "N/A";
            }

            if(myLeagueMedal > 0)
            {
                // Mathf.Round rounds halves to the even integer: 1249 gives 2.498 and so 1000,
                // 1250 gives 2.5 and also 1000, and 1750 gives 3.5 and so 2000. Zero and negative
                // values are returned without rounding.
                myLeagueMedal = (int)(Mathf.Round(myLeagueMedal / 500f) * 500f);    //500 단위로 반올림
            }
            
            return myLeagueMedal.ToString();
        }        
    }

    public void Reset()
    {
        // Once the keys are deleted, every getter returns its default again: 0 clicks, and "N/A"
        // for the league fields.
        PlayerPrefs.DeleteKey("LEAGUE_ICON_CLICK");
        PlayerPrefs.DeleteKey("LEAGUEFINISHED_TIER");
        PlayerPrefs.DeleteKey("LEAGUEFINISHED_RANK");
        PlayerPrefs.DeleteKey("LEAGUEFINISHED_MEDAL");
    }

}

public class AppEventInfo
{
    public static LeagueFinished leagueFinished = new LeagueFinished();
    public static TimeSpent timeSpent = new TimeSpent();
}
