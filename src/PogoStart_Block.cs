/*
 * Drives the start marker's visuals by switching among an idle object, a start pose and three move
 * poses. Awake and InitPogo show only idle. StartPogo shows the start pose, plays its sound, and
 * one second later restores idle and calls GameManager.ShowPogoLoad.
 */
using UnityEngine;

using DG.Tweening;
using UniRx;
using System;

public class PogoStart_Block : MonoBehaviour
{
    //시작하기 전에 시작 표시하는 용도
    public GameObject StartObject;

    //기본 아이들 용도
    public GameObject IdleObject;

    //이동 중일 때 아이용
    public GameObject MoveObject1;

    //이동 중일 때 아이용
    public GameObject MoveObject2;

    //이동 중일 때 아이용
    public GameObject MoveObject3;



    private void Awake()
    {
        IdleObject.SetActive(true);

        StartObject.SetActive(false);
        MoveObject1.SetActive(false);
        MoveObject2.SetActive(false);
        MoveObject3.SetActive(false);
    }

    public void StartPogo()
    {
        IdleObject.SetActive(false);

        StartObject.SetActive(true);
        MoveObject1.SetActive(false);
        MoveObject2.SetActive(false);
        MoveObject3.SetActive(false);
        AudioManager.PlayEffect(SoundCommon.POGO_START);

        // AddTo ties the timer to this GameObject, so if it is destroyed within the second,
        // neither InitPogo nor ShowPogoLoad runs.
        Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe(_ => {            
          InitPogo();
            Singleton<GameManager>.Instance.ShowPogoLoad();
        }).AddTo(this.gameObject);
    }

    /// <summary>
    /// An idx of 1 to 3 shows only the matching move object. Any other value hides idle and start
    /// but leaves the move objects as they were, which can leave nothing visible.
    /// </summary>
    public void MovePogo(int idx)
    {
        IdleObject.SetActive(false);

        StartObject.SetActive(false);

        if (idx == 1)
        {
            MoveObject1.SetActive(true);
            MoveObject2.SetActive(false);
            MoveObject3.SetActive(false);
        }
        else if (idx == 2)
        {
            MoveObject1.SetActive(false);
            MoveObject2.SetActive(true);
            MoveObject3.SetActive(false);
        }
        else if (idx == 3)
        {
            MoveObject1.SetActive(false);
            MoveObject2.SetActive(false);
            MoveObject3.SetActive(true);
        }
    }

    public void InitPogo()
    {
        IdleObject.SetActive(true);

        StartObject.SetActive(false);
        MoveObject1.SetActive(false);
        MoveObject2.SetActive(false);
        MoveObject3.SetActive(false);
    }

}
