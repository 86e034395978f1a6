/*
 * Handles a jack-in-the-box block. It plays an idle animation and, when the block is collected,
 * sends an effect flying to a goal position. SetState starts a chain of timers: it unlocks the
 * block and checks goals at 0.2s, scores and starts the flight at 0.617s, and cleans up the
 * arrival effect at 3s. The flight length depends on the distance from
 * CalculateDistanceDestination. The isFlag field guards against collecting the block twice while
 * the sequence runs. ShowEffect runs a similar coroutine sequence, staggered by the GameManager's
 * jack delete count.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class PierotBlock : MonoBehaviour
{
    HexaObjectAttribute hexaObjectAttribute;
    public AnimationCurve anim1;
    public AnimationCurve anim2;
    /// <summary>
    /// Busy flag that stops SetState from running again until the 0.2s timer clears it.
    /// </summary>
    public bool isFlag = false;

    HexaObjectDefine.ColorType nowColor;

    private void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
    }

    /// <summary>
    /// Swaps the idle image for the FX object and plays the idle trigger for one second.
    /// </summary>
    public void ShowIDleAni()
    {
        GetComponent<HexaObject>().IdleObj.SetActive(false);
        GetComponent<HexaObject>().BlockFXObject.SetActive(true);
        GetComponent<HexaObject>().BlockFXObject.GetComponent<Animator>().SetTrigger("JackInTheBoxIdle");
        AudioManager.PlayEffect(SoundCommon.JACK_IDLE);

        Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            // The idle image is restored only if the FX object is still showing. resetJackIdle is
            // called either way.
            if (GetComponent<HexaObject>().BlockFXObject.activeSelf)
            {
                GetComponent<HexaObject>().IdleObj.SetActive(true);
                GetComponent<HexaObject>().BlockFXObject.SetActive(false);
            }

            Singleton<GameManager>.Instance.resetJackIdle();
        }).AddTo(gameObject);
    }

    public void SetState()
    {
        if (!isFlag)
        {
            isFlag = true;
            AudioManager.PlayEffect(SoundCommon.JACK_INTHE_BOX);
            GameGlobalData.quest_jack_remove += 1;
            Transform cloneEffectObj = null;
            Transform cloneEffectObj2 = null;
            // The effect comes from the Ingame_Special pool. Every later despawn of it must use
            // that same pool.
            cloneEffectObj = PoolManager.Pools["Ingame_Special"].Spawn("FX_JackInTheBox");
            cloneEffectObj.localPosition = Singleton<ObjectUtils>.Instance.GetPosCollectFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);
            cloneEffectObj.localScale = new Vector3(1f, 1f, 1f);
            cloneEffectObj.GetComponent<Animator>().SetTrigger("JackInTheBoxA");

            if (Singleton<NetworkManager>.Instance.userInfo.game_level == 1)
                Singleton<GamePlay>.Instance.vibratePhone();

            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
            {
                isFlag = false;
                GetComponent<HexaObject>().isDeleting = false;
                // The goal check runs 0.2s after the hit, at the same moment the block is
                // unlocked.
                Singleton<GoalManager>.Instance.CollectCheck(GetComponent<HexaObject>().hexaObjectAttribute.blockType, GetComponent<HexaObject>().hexaObjectAttribute.colorType, GetComponent<HexaObject>().hexaObjectAttribute.obstacleType, GetComponent<HexaObject>());
            }).AddTo(gameObject);

            Observable.Timer(TimeSpan.FromSeconds(0.617f)).Subscribe(_ =>
            {
                isFlag = false;
                Singleton<ScoreManager>.Instance.AddScore(50, GetComponent<HexaObject>());

                // Without a destination the effect is returned to its pool and nothing flies.
                if (GameGlobalData.PierrotDestinationPosition != null)
                {
                    cloneEffectObj.GetComponent<Animator>().SetTrigger("JackInTheBoxB");
                    cloneEffectObj.localPosition = Singleton<ObjectUtils>.Instance.GetPosCollectFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);
                    
                    // Flight time is the world distance divided by 8. For example, a distance of 4
                    // units gives a 0.5s flight.
                    float duration = (float)CalculateDistanceDestination() / 8;
                    cloneEffectObj.localScale = new Vector3(1f, 1f, 1f);
                    // The effect shrinks to 0.7 scale while X and Y tween separately with
                    // different eases, which curves its path.
                    cloneEffectObj.DOScale(new Vector3(0.7f, 0.7f, 0.7f), duration).SetEase(anim2);
                    cloneEffectObj.DOMoveX(GameGlobalData.PierrotDestinationPosition.position.x, duration).SetEase(Ease.InSine);
                    // The flight aims 1 unit below the destination. The completion callback spawns
                    // the arrival effect, updates the goal text and shakes the top UI.
                    cloneEffectObj.DOMoveY(GameGlobalData.PierrotDestinationPosition.position.y - 1f, duration).SetEase(Ease.Linear).SetEase(anim1).OnComplete(() =>
                    {
                        if (PoolManager.Pools["Ingame_Special"].IsSpawned(cloneEffectObj) == true)
                        {
                            PoolManager.Pools["Ingame_Special"].Despawn(cloneEffectObj);
                        }

                        if (GameGlobalData.PierrotDestinationPosition != null)
                        {
                            cloneEffectObj2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
                            cloneEffectObj2.position = new Vector3(GameGlobalData.PierrotDestinationPosition.position.x, GameGlobalData.PierrotDestinationPosition.position.y, GameGlobalData.PierrotDestinationPosition.position.z);
                        }

                        Singleton<GoalManager>.Instance.ChangeGoalTextForJack();
                        Singleton<GamePlay>.Instance.ShakeTopUI();
                    });
                }
                else
                {
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(cloneEffectObj) == true)
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(cloneEffectObj);
                    }
                }
            }).AddTo(gameObject);

            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {

            }).AddTo(gameObject);

            // cloneEffectObj2 is a captured local, so this 3s timer sees the arrival effect that
            // the completion callback assigned, if it ran by then.
            Observable.Timer(TimeSpan.FromSeconds(3f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(cloneEffectObj2) == true)
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(cloneEffectObj2);
                }
            }).AddTo(gameObject);

        }
    }

    /// <summary>
    /// Returns the straight-line distance in the XY plane between this block and the destination,
    /// ignoring Z. For example, dx 3 and dy 4 give 5, which is a 0.625s flight.
    /// </summary>
    double CalculateDistanceDestination()
    {
        double distance;
        Vector3 currentPosition = transform.position;
        distance = Math.Sqrt(Math.Pow(currentPosition.x - GameGlobalData.PierrotDestinationPosition.position.x, 2) + Math.Pow(transform.position.y - GameGlobalData.PierrotDestinationPosition.position.y, 2));
        return distance;
    }

    IEnumerator ShowEffect()
    {
        // Staggers each jack by a tenth of a second per block already deleted. For example, a
        // count of 3 waits 0.3s.
        yield return new WaitForSeconds(Singleton<GameManager>.Instance.jackBlockDeleteCount / 10f);
        GetComponent<HexaObject>().IdleObj.SetActive(false);
        GetComponent<HexaObject>().BlockFXObject.SetActive(true);
        Transform cloneEffectObj = null;
        Transform cloneEffectObj2 = null;

        AudioManager.PlayEffect(SoundCommon.JACK_INTHE_BOX);

        yield return new WaitForSeconds(0.5f);
        isFlag = false;
        GetComponent<HexaObject>().isDeleting = false;

        // After 1.267s in total, the block scores 50, shows its idle image again and is reset with
        // InitBlock.
        yield return new WaitForSeconds(0.767f);
        Singleton<ScoreManager>.Instance.AddScore(50, GetComponent<HexaObject>());
        GetComponent<HexaObject>().IdleObj.SetActive(true);
        GetComponent<HexaObject>().BlockFXObject.SetActive(false);
        GetComponent<HexaObject>().InitBlock();

        if (GameGlobalData.PierrotDestinationPosition != null)
        {
            cloneEffectObj = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxB");
            cloneEffectObj.localPosition = Singleton<ObjectUtils>.Instance.GetPosCollectFX(GetComponent<HexaObject>().hexaObjectAttribute.x, GetComponent<HexaObject>().hexaObjectAttribute.y);
            cloneEffectObj.DOMoveX(GameGlobalData.PierrotDestinationPosition.position.x, 0.817f).SetEase(Ease.InOutBack);
            // This effect flies 0.817s toward a point 1 unit above the destination. The delete
            // count then goes up and the goal is checked.
            cloneEffectObj.DOMoveY(GameGlobalData.PierrotDestinationPosition.position.y + 1f, 0.817f).SetEase(Ease.InBack);
            Singleton<GameManager>.Instance.jackBlockDeleteCount += 1;
            Singleton<GoalManager>.Instance.CollectCheck(GetComponent<HexaObject>().hexaObjectAttribute.blockType, GetComponent<HexaObject>().hexaObjectAttribute.colorType, GetComponent<HexaObject>().hexaObjectAttribute.obstacleType, GetComponent<HexaObject>());
            // The game restarts its round with initGames, and the stagger count returns to zero,
            // only when the timeline is waiting for input during play.
            if (Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
            {
                Singleton<GameManager>.Instance.initGames();
                Singleton<GameManager>.Instance.jackBlockDeleteCount = 0;
            }
        }

        // This waits out the flight before despawning, then spawns the arrival effect and removes
        // it one second later.
        yield return new WaitForSeconds(0.817f);
        if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(cloneEffectObj) == true)
        {
            PoolManager.Pools["PoolManager_CollectEffect"].Despawn(cloneEffectObj);
        }

        if (GameGlobalData.PierrotDestinationPosition != null)
        {
            cloneEffectObj2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
            cloneEffectObj2.position = new Vector3(GameGlobalData.PierrotDestinationPosition.position.x, GameGlobalData.PierrotDestinationPosition.position.y, GameGlobalData.PierrotDestinationPosition.position.z);
        }

        Singleton<GamePlay>.Instance.ShakeTopUI();
        yield return new WaitForSeconds(1f);
        if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(cloneEffectObj2) == true)
        {
            PoolManager.Pools["PoolManager_CollectEffect"].Despawn(cloneEffectObj2);
        }
    }
}
