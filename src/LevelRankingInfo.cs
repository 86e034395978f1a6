/*
 * Keeps per-level ranking data in a list where index i holds level i + 1. The constructor resets
 * the caller's list and fills one empty entry for each level up to nCurrentLevel. Lookups pick the
 * local player's entry by ca_uid, and CheckAndAddRankData appends one for the player when it is
 * missing. SetFriendList asks the server for a level's ranking when nothing is cached and the game
 * is online. Lists shorter than three get five generated entries, then scores are parsed and
 * sorted descending before a one-shot callback receives the list.
 */
using System;
using System.Collections.Generic;


public class LevelRankingInfo
{
    /// <summary>
    /// Same list object the constructor was given, so entries added here are visible to whoever
    /// owns that list.
    /// </summary>
    private List<GameRankList> rankingList;


    /// <summary>
    /// Read when a server response arrives, not when the request is sent; it is cleared after it
    /// fires.
    /// </summary>
    private Action<List<GameRank_Json>> onCompleteEvent;

    /// <summary>
    /// Because list.Clear() runs first, the loop always starts at 0 and creates exactly
    /// nCurrentLevel entries. For example, nCurrentLevel 3 yields gids 1, 2 and 3, each with an
    /// empty ranking list of capacity 8.
    /// </summary>
    public LevelRankingInfo(List<GameRankList> list, int nCurrentLevel)
    {
        list.Clear();

        for(int i = list.Count; i < nCurrentLevel; i++)
        {
            var newData = new GameRankList();
            newData.gid = i + 1;
            newData.ranking = new List<GameRank_Json>(8);
            list.Add(newData);
        }


        if (list == null)
        {
            UnityEngine.Debug.LogError("LevelRankingInfo init list is null");
            return;
        }

        rankingList = list;
    }

    /// <summary>
    /// nIdx is zero-based. Returns null when the index is past the end, the level's ranking is
    /// null, or no entry has the local player's ca_uid.
    /// </summary>
    public GameRank_Json GetLevelRankingData(int nIdx)
    {
        if (rankingList.Count <= nIdx || rankingList[nIdx].ranking == null)
            return null;

        return rankingList[nIdx].ranking.Find(item => item.ca_uid.Equals(GameDataManager.MyCAUID));
    }

    /// <summary>
    /// Only levels with gid up to the player's game_level count; a star value other than 1, 2 or 3
    /// goes in no bucket.
    /// </summary>
    public void GetStarCount(out int bronzeCount, out int silverCount, out int goldCount)
    {
        bronzeCount = 0;
        silverCount = 0;
        goldCount = 0;

        foreach(var info in rankingList)
        {
            if (info.gid > GameDataManager.GameData.userInfo.game_level)
                continue;


            int nStar = Singleton<GameDataManager>.Instance.GetStarPoint(info.gid);
            if (nStar == 1) ++bronzeCount;
            if (nStar == 2) ++silverCount;
            if (nStar == 3) ++goldCount;
        }
    }
    

    /// <summary>
    /// An existing entry is returned unchanged, even when nScore is higher. When it is missing and
    /// nIdx equals the list count, a new level is appended first. The new entry takes the player's
    /// ids, stores the score as both text and number, and its star point is also passed to
    /// GameDataManager.
    /// </summary>
    public GameRank_Json CheckAndAddRankData(int nIdx, int nScore, int nStarPoint)
    {
        GameRank_Json newData = GetLevelRankingData(nIdx); 

        if (newData == null)
        {
            if (rankingList.Count == nIdx)
            {
                AddLevelRanking(nIdx);
            }

            var userInfo = GameDataManager.GameData.userInfo;
            newData = new GameRank_Json();

            newData.ca_uid = userInfo.ca_uid;
            newData.best_score = nScore.ToString();
            newData.nBestScore = nScore;
            newData.fb_uid = userInfo.fb_uid;
            newData.star_point = nStarPoint;

            // Covers a level whose ranking was set to null, for example by a server response.
            rankingList[nIdx].ranking = rankingList[nIdx].ranking ?? new List<GameRank_Json>();
            rankingList[nIdx].ranking.Add(newData);

            Singleton<GameDataManager>.Instance.ADdStarPointToList(nIdx, nStarPoint);
        }

        return newData;
    }

    /// <summary>
    /// NowPlayLevel is one-based, hence the - 1.
    /// </summary>
    public GameRank_Json GetCurrentLevelRankingList()
    {
        return GetLevelRankingData(GameGlobalData.NowPlayLevel - 1);
    }

    public GameRank_Json GetLevelRankingList(int nIdx)
    {
        return GetLevelRankingData(nIdx);
    }
    

    /// <summary>
    /// Assumes nIdx equals the current count, so the new entry lands at nIdx; both callers check
    /// this first.
    /// </summary>
    void AddLevelRanking(int nIdx)
    {
        rankingList.Add(new GameRankList());
        rankingList[nIdx].gid = nIdx + 1;
        rankingList[nIdx].ranking = new List<GameRank_Json>();

        UnityEngine.Debug.Log("새로운 레벨 랭킹 추가");
    }

    public void ClearOnCompleteEvent()
    {
        onCompleteEvent = null;
    }


    /// <summary>
    /// Converts the one-based level to an index and may grow the list by one entry. With no cached
    /// data and online, the callback fires later from the server response; otherwise it fires
    /// before this method returns.
    /// </summary>
    public void SetFriendList(int level, Action<List<GameRank_Json>> onComplete)
    {
        onCompleteEvent = onComplete;

        int nIdx = level - 1;

        if (rankingList.Count == nIdx)
        {
            AddLevelRanking(nIdx);
        }
        
        if (rankingList[nIdx].IsRankingDataExist() == false && !NetworkManager.IsOffLine)
        {
            Singleton<NetworkManager>.Instance.proxy.RequestLevelRankingData(level, (result, listFromServer) =>
            {
                // The server list replaces whatever was cached for this level.
                rankingList[nIdx].ranking = listFromServer;

                MakeUpFriendList(ref rankingList[nIdx].ranking, level);

                if (onCompleteEvent != null)
                {
                    onCompleteEvent.Invoke(rankingList[nIdx].ranking);
                    ClearOnCompleteEvent();
                }
            });

            return;
        }

        MakeUpFriendList(ref rankingList[nIdx].ranking, level);

        if (onCompleteEvent != null)
        {
            onCompleteEvent.Invoke(rankingList[nIdx].ranking);
            ClearOnCompleteEvent();
        }
    }

    
    /// <summary>
    /// ref lets a null list be replaced in place. A list with fewer than three entries gets five
    /// more, so two entries become seven before the descending sort by nBestScore.
    /// </summary>
    private void MakeUpFriendList(ref List<GameRank_Json> friendList, int level)
    {
        if (friendList == null)
        {
            friendList = new List<GameRank_Json>();
        }

        if(friendList.Count < 3)
        {
            AddDummyRankers(ref friendList, level);
        }

        for (int i = 0; i < friendList.Count; ++i)
        {
            // A failed parse makes TryParse set nBestScore to 0; an empty or null best_score
            // leaves the number as it was.
            if (string.IsNullOrEmpty(friendList[i].best_score) == false)
                int.TryParse(friendList[i].best_score, out friendList[i].nBestScore);
        }

        friendList.Sort(new Comparison<GameRank_Json>((x, y) =>
        {
            return -x.nBestScore.CompareTo(y.nBestScore);
        }));
    }

    private void AddDummyRankers(ref List<GameRank_Json> friendList, int level)
    {
        // 0 1 2 3 4
        for (int i = 0; i < 5; ++i)
        {
            friendList.Add(createDummy(i, level));
        }
    }

    /// <summary>
    /// Score comes from the level's star thresholds: idx 0 to 2 use star_point_1 to star_point_3,
    /// idx 3 averages thresholds 3 and 2, and idx 4 averages 2 and 1 with integer division. For
    /// example, thresholds 1000, 2000 and 3000 give 2500 and 1500.
    /// </summary>
    private GameRank_Json createDummy(int idx, int level)
    {
        GameRank_Json data = new GameRank_Json();

        if(idx == 0)  
        {
            data.fb_uid = "Oris";
            data.nBestScore = Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_1;
        }

        if(idx == 1)
        {
            data.fb_uid = "Pete";
            data.nBestScore = Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_2;
        }

        if(idx == 2)
        {
            data.fb_uid = "Gretel";
            data.nBestScore = Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_3;
        }

        if(idx == 3)
        {
            data.fb_uid = "Coco";
            data.nBestScore = (Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_3 + Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_2) / 2;
        }

        if(idx == 4)
        {
            data.fb_uid = "Andrew";
            data.nBestScore = (Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_2 + Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_1) / 2;
        }

        data.ca_uid = string.Empty;
        data.best_score = data.nBestScore.ToString();

        return data;
    }
}
