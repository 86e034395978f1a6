/*
 * Keeps the hard level entries passed to Initialize and answers lookups by level number, matched
 * against each entry's gid. Until Initialize gets a non-null list, the list is empty and every
 * lookup misses.
 */
using System.Collections.Generic;
using UnityEngine;

public class HardLevelManager : Singleton<HardLevelManager>
{
    private List<HardLevelInfo> listInfos = new List<HardLevelInfo>();

    // private 생성자
    protected HardLevelManager() { }

    public void Initialize(List<HardLevelInfo> rawData)
    {
        // A null argument is ignored, so any previously stored list stays in place.
        if (rawData == null)
            return;

        listInfos = rawData;
    }

    public bool IsHardLevel(int level)
    {
        HardLevelInfo found = listInfos.Find(info => info.gid == level);

        return found != null;
    }

    public HardLevelInfo GetHardLevelInfo(int level)
    {
        // Returns null when no entry has this gid. With duplicate gids, the first entry in the
        // list wins.
        HardLevelInfo found = listInfos.Find(info => info.gid == level);

        return found;
    }

    private void PrintHardLevel()
    {
        if (!Version_TP.Instance.isDevVersion)
            return;

        Debug.Log("--- Hard Level List ---");
        foreach (var li in listInfos)
        {
            Debug.LogFormat("Level {0} - item {1}", li.gid, li.best_iid);
        }
        Debug.Log("--- End ---");
    }
}
