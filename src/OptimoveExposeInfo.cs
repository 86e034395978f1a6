using UnityEngine;

/// <summary>
/// How the Optimove targeted package is shown (ev_optimove_expose_info).
/// </summary>
[System.Serializable]
public class OptimoveExposeInfo
{
    public int pack_remain_time;    // seconds left of the offer
    public int is_view;             // 1: the popup was already shown
    public int show_playcount;      // show after this many plays, 0: not by play count
    public int is_once;             // 1: show only once
    public int is_before_coinshop;  // 1: show before the coin shop opens

    /// <summary>
    /// Writes all five fields on one console line. The flags are ints where 1 means set, as the
    /// field notes say.
    /// </summary>
    public void Log()
    {
        Debug.LogFormat("[OptiMove] Expose remain:{0} view:{1} playcount:{2} once:{3} beforeCoinshop:{4}", pack_remain_time, is_view, show_playcount, is_once, is_before_coinshop);
    }
}
