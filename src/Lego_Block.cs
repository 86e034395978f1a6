/*
 * Runs a layered block that loses one layer per hit and is removed once its layers run out.
 * SetImage picks the starting sprite from the block's mode index. Each SetState call after that
 * peels one layer, plays a wood-break effect and, on the last layer, scores and despawns the
 * block. A shared isFlag makes hits that arrive while a hit is still settling do nothing, and
 * timers clear it afterwards.
 */
using PathologicalGames;
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class Lego_Block : MonoBehaviour
{
    /// <summary>
    /// Shows the current layer's sprite, taken from ImageManager.LegoBlock by legoIndex.
    /// </summary>
    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// Counts the layers left. Zero is the last intact layer, and below zero means the block is
    /// destroyed.
    /// </summary>
    public int legoIndex = 0;
    /// <summary>
    /// Busy flag. While it is true, SetState ignores calls, so one hit cannot be counted twice.
    /// </summary>
    public bool isFlag = false;

    public void SetImage()
    {
        isFlag = true;
        // The mode index doubles as the starting layer, so it must be a valid index into
        // LegoBlock.
        legoIndex = GetComponent<HexaObjectAttribute>().modeIndex;
        spriteRenderer.sprite = Singleton<ImageManager>.Instance.LegoBlock[legoIndex];
        // Keeps the block locked for 0.5s after setup. AddTo ties the timer to this object, so the
        // timer is dropped if the object is destroyed.
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
        {
            isFlag = false;
        }).AddTo(gameObject);
    }

    public void SetState(bool isDuple = false)
    {
        if (!isFlag)
        {
            if (isDuple == false)
            {
                // A duplicate hit skips the InitBlock reset. Every other hit resets the block
                // state first.
                GetComponent<HexaObject>().InitBlock();
            }

            isFlag = true;

            // If the block is already past its last layer, nothing more happens. isFlag stays set,
            // so later calls also do nothing.
            if (legoIndex < 0)
            {
                return;
            }
            legoIndex -= 1;
            AudioManager.PlayEffect(SoundCommon.LEGO_BLOCK);

            // Example: legoIndex 0 drops to -1, so the block counts toward the quest and goals, is
            // despawned, and gives 150 points.
            if (legoIndex < 0)
            {
                GameGlobalData.quest_legoblock_remove += 1;
                GetComponent<HexaObject>().InitBlock();
                Singleton<GoalManager>.Instance.CollectCheck(GetComponent<HexaObject>().hexaObjectAttribute.blockType, GetComponent<HexaObject>().hexaObjectAttribute.colorType, GetComponent<HexaObject>().hexaObjectAttribute.obstacleType, GetComponent<HexaObject>());
                Singleton<DestroyManager>.Instance.ShowDestroyEffectAndDespawnBlock(GetComponent<HexaObject>());
                Singleton<ScoreManager>.Instance.AddScore(150, GetComponent<HexaObject>());
            }
            else
            {
                spriteRenderer.sprite = Singleton<ImageManager>.Instance.LegoBlock[legoIndex];
            }

            Transform cloneEffectObj = null;
            cloneEffectObj = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_WoodBlock");
            cloneEffectObj.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);
            cloneEffectObj.localScale = new Vector3(1f, 1f, 1f);
            // The trigger follows the value after the decrement. For example, 2 drops to 1 and
            // plays WoodBlock3. Values above 3 set no trigger.
            if (legoIndex == 3)
            {
                cloneEffectObj.GetComponent<Animator>().SetTrigger("WoodBlock5");
            }
            else if (legoIndex == 2)
            {
                cloneEffectObj.GetComponent<Animator>().SetTrigger("WoodBlock4");
            }
            else if (legoIndex == 1)
            {
                cloneEffectObj.GetComponent<Animator>().SetTrigger("WoodBlock3");
            }
            else if (legoIndex == 0)
            {
                cloneEffectObj.GetComponent<Animator>().SetTrigger("WoodBlock2");
            }
            else if (legoIndex < 0)
            {
                cloneEffectObj.GetComponent<Animator>().SetTrigger("WoodBlock1");
            }

            // Unlocks the block 0.2s after the hit. This timer has no AddTo.
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
            {
                isFlag = false;
                GetComponent<HexaObject>().isDeleting = false;
            });

            // Returns the effect to its pool after 0.8s, unless something else has already
            // despawned it.
            Observable.Timer(TimeSpan.FromSeconds(0.8f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(cloneEffectObj) == true)
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(cloneEffectObj);
                }
            }).AddTo(gameObject);
        }
    }

    IEnumerator ShowAnimation()
    {
        if (legoIndex < 0)
        {
        }

        yield return new WaitForSeconds(0.5f);
        isFlag = false;
    }
}
