/*
 * Drives a multi-hit board block whose remaining hits are held in buttonIndex, read from the
 * attribute's modeIndex. Each SetState call spends one hit and swaps to the sprite for the new
 * count. Once the count drops below zero, it destroys the block with goal, score, quest and sound
 * updates and a GameManager.CheckButton call. DestroyButtonBlock removes the block at once and
 * delays only its effect and despawn. Both paths spawn a pooled FX_Button effect and despawn it
 * after a short timer, while isFlag blocks further hits until its own timer clears it.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections;

public class ButtonBlock : MonoBehaviour{
    [Header ("------------" + "SpriteRenderer" + "------------")]
    public SpriteRenderer spriteRenderer;

    [Header("------------" + "Variable" + "------------")]
    public int buttonIndex;
    /// <summary>
    /// Hit lock set by SetImage and SetState, and cleared by timers after 0.5 or 0.2 seconds.
    /// </summary>
    public bool isFlag;
    public bool isDestory;

    public void SetImage()
    {
        isFlag = true;
        // modeIndex serves as both the starting hit count and the sprite index into ButtonBlock.
        buttonIndex = GetComponent<HexaObjectAttribute>().modeIndex;

        Debug.Log("buttonIndex " + buttonIndex);

        spriteRenderer.sprite = Singleton<ImageManager>.Instance.ButtonBlock[buttonIndex];
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
            isFlag = false;
        }).AddTo(gameObject);
    }

    public void SetState(bool isDuple = false)
    {
        if (isFlag == false)
        {
            // Passing isDuple as true skips this first InitBlock; the destroy branch below still
            // calls it.
            if(isDuple == false)
            {
                this.GetComponent<HexaObject>().InitBlock();
            }
            isFlag = true;

            // A count already below zero means the block has been destroyed, so it returns here
            // with isFlag left set.
            if(buttonIndex < 0)
            {
                return;
            }

            // Worked example: starting at 2, hits leave 1, then 0, then -1, and the third hit
            // destroys the block, so modeIndex n takes n + 1 hits.
            buttonIndex--;

            if (buttonIndex < 0)
            {
                GameGlobalData.quest_legoblock_remove++;

                this.GetComponent<HexaObject>().InitBlock();
                Singleton<GoalManager>.Instance.CollectCheck(this.GetComponent<HexaObject>().hexaObjectAttribute.blockType,
                    this.GetComponent<HexaObject>().hexaObjectAttribute.colorType, this.GetComponent<HexaObject>().hexaObjectAttribute.obstacleType
                    , this.GetComponent<HexaObject>());
                Singleton<DestroyManager>.Instance.ShowDestroyEffectAndDespawnBlock(this.GetComponent<HexaObject>());
                Singleton<ScoreManager>.Instance.AddScore(20, this.GetComponent<HexaObject>());
                isDestory = true;
                Singleton<GameManager>.Instance.CheckButton(this.GetComponent<HexaObject>());
                AudioManager.PlayEffect(SoundCommon.BUTTON_BREAK_ALL);
            }
            else
            {
                spriteRenderer.sprite = Singleton<ImageManager>.Instance.ButtonBlock[buttonIndex];
                AudioManager.PlayEffect(SoundCommon.BUTTON_BREAK);
            }

            Transform spawn = null;
            spawn = PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Button");
            spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(this.GetComponent<HexaObject>().hexaObjectAttribute.x, this.GetComponent<HexaObject>().hexaObjectAttribute.y, 0.0f);
            spawn.localScale = new Vector3(1, 1, 1);
            // The trigger follows the new count: 3 maps to Button5, stepping down to -1, which
            // maps to Button1; counts above 3 fire no trigger.
            if (buttonIndex == 3)
            {
                spawn.GetComponent<Animator>().SetTrigger("Button5");
            }
            else if (buttonIndex == 2)
            {
                spawn.GetComponent<Animator>().SetTrigger("Button4");
            }
            else if (buttonIndex == 1)
            {
                spawn.GetComponent<Animator>().SetTrigger("Button3");
            }
            else if (buttonIndex == 0)
            {
                spawn.GetComponent<Animator>().SetTrigger("Button2");
            }
            else if (buttonIndex < 0)
            {
                spawn.GetComponent<Animator>().SetTrigger("Button1");
            }

            // The lock is released after 0.2 seconds, before the effect is despawned at 0.5
            // seconds.
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
            {
                isFlag = false;
                GetComponent<HexaObject>().isDeleting = false;
            }).AddTo(gameObject);

            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                if (PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
                {
                    PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
                }
            }).AddTo(gameObject);
        }
    }


    public void DestroyButtonBlock(float delay)
    {
        // Blocks already destroyed are ignored; setting -1 below makes later calls here and in
        // SetState return early.
        if(buttonIndex < 0)
        {
            return;
        }
        buttonIndex = -1;
        isDestory = true;

        AudioManager.PlayEffect(SoundCommon.BUTTON_BREAK);

        GameGlobalData.quest_legoblock_remove++;

        this.GetComponent<HexaObject>().InitBlock();
        // isDeleting is set now and is cleared only by the last timer, after delay + 0.7 seconds.
        this.GetComponent<HexaObject>().isDeleting = true;
        Singleton<GoalManager>.Instance.CollectCheck(this.GetComponent<HexaObject>().hexaObjectAttribute.blockType,
            this.GetComponent<HexaObject>().hexaObjectAttribute.colorType, this.GetComponent<HexaObject>().hexaObjectAttribute.obstacleType
            , this.GetComponent<HexaObject>());

        Transform spawn = null;

        // The destroy effect, score and pooled FX wait for delay seconds, while the goal check
        // above runs at once.
        Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(_ =>
        {
            Singleton<DestroyManager>.Instance.ShowDestroyEffectAndDespawnBlock(this.GetComponent<HexaObject>());
            Singleton<ScoreManager>.Instance.AddScore(20, this.GetComponent<HexaObject>());

            spawn = PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Button");
            spawn.GetComponent<Animator>().SetTrigger("Button1");
            spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(this.GetComponent<HexaObject>().hexaObjectAttribute.x, this.GetComponent<HexaObject>().hexaObjectAttribute.y, 0.0f);
            spawn.localScale = new Vector3(1, 1, 1);

        });

        // This runs 0.7 seconds after the spawn timer, so spawn has already been assigned when it
        // is checked.
        Observable.Timer(TimeSpan.FromSeconds(delay+0.7f)).Subscribe(_ => {
            if (PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
            {
                PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
            }
            isFlag = false;
            GetComponent<HexaObject>().isDeleting = false;
        }).AddTo(gameObject);
    }

    /// <summary>
    /// Coroutine that releases the hit lock after 0.3 seconds.
    /// </summary>
    IEnumerator ShowAnimation()
    {
        yield return new WaitForSeconds(0.3f);

        isFlag = false;
    }

}
