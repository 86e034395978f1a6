/*
 * Removes a shield block from the board when hit; SetCushion starts a short cooldown during which
 * hits are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using PathologicalGames;

public class Cushion_Block : MonoBehaviour
{
    /// <summary>
    /// True during the 0.5 second window after SetCushion; while it is set, SetState does nothing.
    /// </summary>
    public bool isFlag;

    public void SetCushion()
    {
        isFlag = true;

        Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe((_) =>
        {
            isFlag = false;
        }).AddTo(this.gameObject);
    }

    IEnumerator OnCompleteAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        isFlag = false;
    }

    public void SetState()
    {
        // Hits are also ignored while any obstacle layer covers the cell.
        if (isFlag == true || GetComponent<HexaObject>().hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
            return;

        // Deletes the block immediately, then scores 30, counts a shield removal and plays the
        // shield effect and sound. The effect goes back to the pool after 0.75 seconds.
        DestroyManager.Instance.DeleteImmediately(GetComponent<HexaObject>());

        ScoreManager.Instance.AddScore(30, GetComponent<HexaObject>(), true);
        GameGlobalData.quest_shiled_remove++;
        Transform spawn1 = null;

        spawn1 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Shield");
        spawn1.localPosition = ObjectUtils.Instance.GetPosCollectFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);

        AudioManager.PlayEffect(SoundCommon.CUSHION_BLOCK);

        Observable.Timer(System.TimeSpan.FromSeconds(0.75)).Subscribe((_) =>
        {
            if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn1))
                PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn1);

        }).AddTo(this.gameObject);
    }

}
