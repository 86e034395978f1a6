/*
 * Builds a weighted reward list from a JSON row of three parallel comma-separated strings (rid,
 * rate, count) and draws one reward id from it at random, in proportion to each entry's rate.
 * Initialize must run first; until then, or if no entry survives parsing, the draw returns -1.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdRewardTable
{
    public class RewardInfo
    {
        public int rid;
        public int count;
        public int rate;
    }

    int type;
    
    List<RewardInfo> listInfos = new List<RewardInfo>();



    public int RewardTableCount()
    {
        return listInfos.Count;
    }

    public void Initialize(AdRewardTable_Json json)
    {
        type = json.type;
        // Entry i is kept only when rid[i] and rate[i] parse and count[i] exists. For example, rid
        // "1,2,3" with rate "10,x" keeps only rid 1.
        string[] ridList = json.rid.Split(',');
        string[] countList = json.count.Split(',');
        string[] rateList = json.rate.Split(',');
        listInfos.Clear();

        for (int i = 0; i < ridList.Length; ++i)
        {
            RewardInfo info = new RewardInfo();
            if (!int.TryParse(ridList[i], out info.rid))
            {
                continue;
            }

            if (i < rateList.Length && int.TryParse(rateList[i], out info.rate))
            {
                if (i < countList.Length)
                {
                    if (!int.TryParse(countList[i], out info.count))
                    {
                        Debug.LogErrorFormat("[AdRewardTAble] type {0} : rid {1}'s count parsing error ", type, ridList[i]);
                        // A count that is present but cannot be parsed falls back to 1, so the
                        // entry is still kept.
                        info.count = 1;
                    }
                    listInfos.Add(info);
                }
            }    
        }
    }

    // rate가 0이면 뽑을 수가 없다.
    public int GetRandomBooster()
    {
        if (listInfos.Count == 0)
            return -1;

        int defaultRid = listInfos[0].rid;

        int totalRate = 0;
        for (int i = 0; i < listInfos.Count; ++i)
        {
            totalRate += listInfos[i].rate;
        }

        // Cumulative pick: rates 10 and 30 give a total of 40, and a roll of 25 is not below 10,
        // so it drops to 15, which is below 30, and the second rid wins. With a total of 0 the
        // roll is 0, no entry matches, and the first rid is returned.
        int rateRandom = Random.Range(0, totalRate);
        for (int i = 0; i < listInfos.Count; ++i)
        {
            if (rateRandom < listInfos[i].rate)
            {
                defaultRid = listInfos[i].rid;
                break;
            }
            else
                rateRandom -= listInfos[i].rate;
        }

        return defaultRid;
    }
}
