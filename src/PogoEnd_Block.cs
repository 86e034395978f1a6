/*
 * Shows the end marker's success effect in place of its idle object, then after 2.07 seconds
 * restores idle through a UniRx timer that is disposed if this GameObject is destroyed first.
 */
using UnityEngine;

using UniRx;
using System;

public class PogoEnd_Block : MonoBehaviour
{

    //기본 끝 아이
    public GameObject IdleObject;

    //끝 아이 성공 이펙트 표시용
    public GameObject SuccessEffect;

    private void Awake()
    {
        IdleObject.SetActive(true);
        SuccessEffect.SetActive(false);
    }

    public void SuccessEffectShow()
    {
        IdleObject.SetActive(false);
        SuccessEffect.SetActive(true);
        
        Observable.Timer(TimeSpan.FromSeconds(2.07f)).Subscribe(_ => {
            IdleObject.SetActive(true);
            SuccessEffect.SetActive(false);
        }).AddTo(this.gameObject);
    }

}
