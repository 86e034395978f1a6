using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The "earn" effect: coins, hearts, medals or items fly from where they were won to their counter.
/// Each piece is a Goods spawned from the goods pool; the pieces leave one after another over the emission time.
/// </summary>
public class GoodsEarnManager : Singleton<GoodsEarnManager>
{
    // time between two pieces, and the longest emission however many pieces there are
    private const float EMISSION_INTERVAL = 0.05f;
    private const float MAX_EMISSION_TIME = 1.0f;

    private const string PREFAB_GOODS = "Goods";

    private readonly List<Goods> listFlying = new List<Goods>();

    protected GoodsEarnManager()
    {
    }

    /// <summary>
    /// Time needed to send count pieces one after another.
    /// </summary>
    public float GetTotalEmmisionTime(int count)
    {
        if (count <= 1)
        {
            return 0f;
        }

        return Mathf.Min((count - 1) * EMISSION_INTERVAL, MAX_EMISSION_TIME);
    }

    /// <summary>
    /// Sends count pieces of the goods type from 'from' to 'to' (world positions), under parent, spread over emissionTime.
    /// aroundTime / moveToTime: time of the scatter around the start and of the flight; the game variables when left out.
    /// </summary>
    public void ShowEarnEffect(Transform parent, Goods.Type type, int count, float scale, Vector3 from, Vector3 to, float emissionTime,
        float aroundTime = -1f, float moveToTime = -1f)
    {
        Sprite sprite = null;
        ImageManager images = Singleton<ImageManager>.Instance;
        if (images != null && images.earnItemImage != null && (int)type >= 0 && (int)type < images.earnItemImage.Length)
        {
            sprite = images.earnItemImage[(int)type];
        }

        StartEmission(parent, sprite, GetAcquireSound(type), count, scale, from, to, emissionTime, aroundTime, moveToTime);
    }

    /// <summary>
    /// Same as above with a given sprite (quest rewards).
    /// </summary>
    public void ShowEarnEffect(Transform parent, Sprite sprite, int count, float scale, Vector3 from, Vector3 to, float emissionTime)
    {
        StartEmission(parent, sprite, SoundCommon.QUEST_GET_REWARD, count, scale, from, to, emissionTime, -1f, -1f);
    }

    /// <summary>
    /// Stops sending pieces and lands the ones in flight at once.
    /// </summary>
    public void CancelEarnEffect()
    {
        // the only coroutines of this manager are the emissions
        StopAllCoroutines();

        List<Goods> flying = new List<Goods>(listFlying);
        listFlying.Clear();

        for (int i = 0; i < flying.Count; i++)
        {
            if (flying[i] != null)
            {
                flying[i].Cancel();
            }
        }
    }

    void StartEmission(Transform parent, Sprite sprite, string acquireSound, int count, float scale, Vector3 from, Vector3 to,
        float emissionTime, float aroundTime, float moveToTime)
    {
        if (count <= 0)
        {
            return;
        }

        GameVariables variables = Singleton<LocalDataManager>.Instance.var;
        if (aroundTime < 0f)
        {
            aroundTime = variables != null ? variables.EarnAroundTime : GameConstant.EARN_GOODS_MOVE_AROUND_SPEED;
        }
        if (moveToTime < 0f)
        {
            moveToTime = variables != null ? variables.EarnMoveToTime : 0.5f;
        }
        float radius = variables != null ? variables.EarnAroundRadius : 30f;

        StartCoroutine(Emit(parent, sprite, acquireSound, count, scale, from, to, emissionTime, aroundTime, moveToTime, radius));
    }

    IEnumerator Emit(Transform parent, Sprite sprite, string acquireSound, int count, float scale, Vector3 from, Vector3 to,
        float emissionTime, float aroundTime, float moveToTime, float radius)
    {
        float interval = count > 1 ? emissionTime / (count - 1) : 0f;

        for (int i = 0; i < count; i++)
        {
            SpawnGoods(parent, sprite, acquireSound, scale, from, to, aroundTime, moveToTime, radius);

            if (i < count - 1 && interval > 0f)
            {
                yield return new WaitForSeconds(interval);
            }
        }
    }

    void SpawnGoods(Transform parent, Sprite sprite, string acquireSound, float scale, Vector3 from, Vector3 to,
        float aroundTime, float moveToTime, float radius)
    {
        Transform spawned = PoolManager.Pools[GameConstant.POOL_GOODS].Spawn(PREFAB_GOODS);
        if (spawned == null)
        {
            return;
        }

        if (parent != null)
        {
            spawned.SetParent(parent, false);
        }
        spawned.localScale = new Vector3(scale, scale, scale);
        spawned.SetAsLastSibling();

        Goods goods = spawned.GetComponent<Goods>();
        if (goods == null)
        {
            return;
        }

        if (sprite != null && goods.renderer != null)
        {
            goods.renderer.sprite = sprite;
        }

        listFlying.Add(goods);
        goods.ShowEarnEffect(from, to, aroundTime, moveToTime, radius, () =>
        {
            listFlying.Remove(goods);
            AudioManager.PlayEffect(acquireSound, true);
        });
    }

    static string GetAcquireSound(Goods.Type type)
    {
        switch (type)
        {
            case Goods.Type.HEART:
                return SoundCommon.GET_LIFE_UI;
            case Goods.Type.COIN:
                return SoundCommon.GET_COIN_UI;
            case Goods.Type.MEDAL:
                return SoundCommon.GET_MEDAL_UI;
            default:
                return SoundCommon.NEW_ITEM;
        }
    }
}
