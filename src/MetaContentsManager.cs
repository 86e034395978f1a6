/*
 * Holds the targeting, share-condition and in-game booster ad sub-managers. It also maps a price
 * to an exclusive bundle ID and offers a coroutine-based delayed callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using OptimoveTargeting;


public class MetaContentsManager : Singleton<MetaContentsManager>
{
    public Manager optimoveManager = new Manager();
    public HWShareConditionManager hwShareManager = new HWShareConditionManager();
    public InGameBoosterAdManager ingameAdBoosterManager = new InGameBoosterAdManager();

    /// <summary>
    /// Each key is the numeric suffix of its ID; for example, 199 maps to "tp_exclusive_199".
    /// </summary>
    static readonly Dictionary<int, string> dicExclusiveBundleID = new Dictionary<int, string>()
    {
        { 199,  "tp_exclusive_199"  },
        { 299,  "tp_exclusive_299"  },
        { 399,  "tp_exclusive_399"  },
        { 499,  "tp_exclusive_499"  },
        { 599,  "tp_exclusive_599"  },
        { 699,  "tp_exclusive_699"  },
        { 899,  "tp_exclusive_899"  },
        { 999,  "tp_exclusive_999"  },
        { 1499, "tp_exclusive_1499" },
        { 1999, "tp_exclusive_1999" },
        { 2999, "tp_exclusive_2999" },
        { 3999, "tp_exclusive_3999" },
    };

    public static string GetExclusiveBundleIDByPrice(int price)
    {
        string bundleID = string.Empty;

        // An unlisted price logs an error and falls back to the 3999 entry. For example, price 150
        // returns "tp_exclusive_3999".
        if (dicExclusiveBundleID.TryGetValue(price, out bundleID) == false)
        {
            Debug.LogError("[Fatal Error] Can't find bundle id for price:" + price);
            return dicExclusiveBundleID[3999];
        }

        return bundleID;
    }

    protected MetaContentsManager()
        : base()
    {

    }

    /// <summary>
    /// Runs OnTime once, after sec seconds of scaled time. The coroutine belongs to this component,
    /// so it stops if the component's object is disabled or destroyed.
    /// </summary>
    public void Timer(float sec, System.Action OnTime)
    {
        StartCoroutine(timer(sec, OnTime));
    }

    IEnumerator timer(float sec, System.Action OnTime)
    {
        yield return new WaitForSeconds(sec);
        OnTime();
    }
}
