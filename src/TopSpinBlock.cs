/*
 * Runs a two-stage spin block on the hex board. State 0 is the first idle and state 1 the second
 * idle, and each has its own sprite from ImageManager.SpinBlock. SetTopSpin sets the state from
 * the HexaObject's modeIndex. Each SetState call either moves state 0 to 1 or, in state 1, removes
 * the block, scores 500 and flies a collect effect to TopSpinDestinationPosition. isFlag is a
 * half-second lock, set on each change and cleared by a timer together with HexaObject.isDeleting,
 * so one chain reaction cannot both advance and destroy the block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using PathologicalGames;
using DG.Tweening;
using UniRx;

public class TopSpinBlock : MonoBehaviour
{
    /// <summary>
    /// anim1 eases the flying effect's vertical movement and anim2 eases its shrink to 0.7 scale.
    /// </summary>
    public AnimationCurve anim1;
    public AnimationCurve anim2;
    
    //0이면 아이들 1이면 세컨 아이들
    public int nowState = 0;
    
    public  bool isFlag;
    public GameObject SencondIdle;
    
    public SpriteRenderer idleImage;

    /// <summary>
    /// A modeIndex of 0 shows the first idle and 1 shows the second. Any other value changes no
    /// visuals but still takes the half-second lock.
    /// </summary>
    public void SetTopSpin(){
        isFlag = false;
        if(this.GetComponent<HexaObject>().hexaObjectAttribute.modeIndex == 0)
        {
            nowState = 0;
            //Image 교체
            idleImage.sprite = Singleton<ImageManager>.Instance.SpinBlock[0];
            this.GetComponent<HexaObject>().objImg.sprite = Singleton<ImageManager>.Instance.SpinBlock[0];
            this.GetComponent<HexaObject>().IdleObj.SetActive(true);
            SencondIdle.SetActive(false);
        }
        else if (this.GetComponent<HexaObject>().hexaObjectAttribute.modeIndex == 1){
            nowState = 1;
            SencondIdle.SetActive(true);
            this.GetComponent<HexaObject>().IdleObj.SetActive(false);

            //Image 교체
            idleImage.sprite = Singleton<ImageManager>.Instance.SpinBlock[1];
            this.GetComponent<HexaObject>().objImg.sprite = Singleton<ImageManager>.Instance.SpinBlock[1];
        }

        isFlag =  true;
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
            isFlag = false;
            this.GetComponent<HexaObject>().isDeleting = false;
        }).AddTo(this.gameObject);
    }
    
    //State 리셋
    void resetState()
    {
        // Returns to state 0 and stops tweens without touching sprites or the idle objects.
        nowState = 0;
        transform.DOKill();
        transform.localScale = new Vector3(1,1,1);
    }
    
    //상태 변화(터질ISTOP 바뀔 때)
    public void SetState()
    {
        // Only blocks on the NORMAL obstacle layer react to hits.
        if(this.GetComponent<HexaObject>().hexaObjectAttribute.obstacleLayerType != GameEnum.ObstacleLayerType.NORMAL)
        {
            return;
        }
        //1O) 기본 idle 상태인데 연쇄반응으로 터진 경우 -> 상태 idle 2로 바꿈
        if (nowState == 0) 
        {
            // A hit during the lock is ignored, so the second stage needs a later hit.
            if (!isFlag)
            {
                nowState = nowState + 1;
                isFlag = true;
                this.GetComponent<HexaObject>().IdleObj.SetActive(false);
                SencondIdle.SetActive(true);

                //Image 교체
                idleImage.sprite = Singleton<ImageManager>.Instance.SpinBlock[1];
                this.GetComponent<HexaObject>().objImg.sprite = Singleton<ImageManager>.Instance.SpinBlock[1];

                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
                    isFlag = false;
                    this.GetComponent<HexaObject>().isDeleting = false;
                }).AddTo(this.gameObject);
            }
        }
        //2O) 2인데 연쇄반응으로 터진 경우 -> 회전멈춤
        else if (nowState > 0 && !isFlag)
        {
            // The lock is never released on this path, so further SetState calls do nothing.
            isFlag = true;
            transform.DOKill();
            transform.localScale = new Vector3(1,1,1);
            Singleton<DestroyManager>.Instance.DeleteImmediately(this.GetComponent<HexaObject>());
            Singleton<ScoreManager>.Instance.AddScore(500, this.GetComponent<HexaObject>());
            // Score and quest count are applied even when no destination is set and no effect
            // plays.
            GameGlobalData.quest_topspin_remove++;

            if (GameGlobalData.TopSpinDestinationPosition != null)
            {
                Transform PocketBallAni1 = null;
                Transform PocketBallAni2 = null;
                Transform spawn1 = null;
                PocketBallAni1 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_TopB01");
                PocketBallAni1.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(this.GetComponent<HexaObject>().hexaObjectAttribute.x,this.GetComponent<HexaObject>().hexaObjectAttribute.y, 0);
                
            // After 0.333 seconds, the first effect is swapped for a second one at the collect
            // position, which flies to the destination.
            Observable.Timer(TimeSpan.FromSeconds(0.333f)).Subscribe(_ => {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(PocketBallAni1))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(PocketBallAni1);
                }

                PocketBallAni2 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_TopB02");
                PocketBallAni2.localPosition = Singleton<ObjectUtils>.Instance.GetPosCollectFX(this.GetComponent<HexaObject>().hexaObjectAttribute.x, this.GetComponent<HexaObject>().hexaObjectAttribute.y,0);
                // Flight time grows with distance at 8 units per second, measured when the timer
                // fires. For example, a distance of 4 gives 0.5 seconds.
                float duration = (float)CalculateDistanceDestination()/8;
                PocketBallAni2.localScale = new Vector3(1,1,1);
                PocketBallAni2.DOScale(new Vector3(0.7f,0.7f,0.7f),duration).SetEase(anim2);
                PocketBallAni2.DOMoveX(GameGlobalData.TopSpinDestinationPosition.position.x,duration).SetEase(Ease.InSine);
                PocketBallAni2.DOMoveY(GameGlobalData.TopSpinDestinationPosition.position.y,duration).SetEase(Ease.Linear).SetEase(anim1).OnComplete(() => {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(PocketBallAni2))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(PocketBallAni2);
                }

                // The destination is checked again because it can change during the flight.
                if (GameGlobalData.TopSpinDestinationPosition != null){
                    spawn1 = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_JackInTheBoxCollet");
                    spawn1.position = new Vector3(GameGlobalData.TopSpinDestinationPosition.position.x, GameGlobalData.TopSpinDestinationPosition.position.y, GameGlobalData.TopSpinDestinationPosition.position.z);
                }
                
                Singleton<GoalManager>.Instance.ChangeGoalTextForTopSpin();
                Singleton<GamePlay>.Instance.ShakeTopUI();
            });


            }).AddTo(this.gameObject);

            // The arrival effect is despawned 3 seconds after the hit, counted from the hit and
            // not from its spawn.
            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(_ => {
                    if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn1))
                        {
                            PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn1);
                        }
            }).AddTo(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Planar distance from this block to the destination, ignoring z. For example, (0,0) to (3,4)
    /// gives 5. Requires TopSpinDestinationPosition to be set.
    /// </summary>
    double CalculateDistanceDestination()
     {
         double distance;
         Vector3 pos = this.gameObject.transform.position;
         distance = Math.Sqrt(Math.Pow(pos.x - GameGlobalData.TopSpinDestinationPosition.position.x, 2) + Math.Pow(this.gameObject.transform.position.y - GameGlobalData.TopSpinDestinationPosition.position.y, 2));
         return distance;
     } 

    /// <summary>
    /// Clears the lock after the same half-second delay the timers use.
    /// </summary>
    IEnumerator OnCompleteAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        isFlag = false;
    }

}
