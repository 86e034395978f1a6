/*
 * Plain serializable records that carry data between the game's managers: message entries,
 * key-to-order pairs, hard level entries and item counts. None of them holds logic.
 */
using UnityEngine;

[System.Serializable]
public class MessageInfo
{
    public int mid;
    public int message_type;
    public int message_form;
    public string sender;
    public string fb_uid;
    public string name;
    public string fname;
}

[System.Serializable]
public class OrderKVP
{
    public string key;
    public int order;
}

[System.Serializable]
public class HardLevelInfo
{
    public int gid;
    public int best_iid;
}

[System.Serializable]
public class MyItem
{
    public int iid;
    public int item_cnt;
}
