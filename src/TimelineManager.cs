/*
 * Publishes the current game phase through a reactive property that other code can subscribe to,
 * and optionally logs every phase change.
 */
using System;
using UniRx;
using UnityEngine;

public class TimelineManager : Singleton<TimelineManager>
{
    public enum EventType
    {
        None,
        GameStart,

        /// <summary>
        /// 게임 성공
        /// </summary>
        GameSuccessEnd,
        /// <summary>
        /// 게임 실패
        /// </summary>
        GameFailEnd,
        StartSlide,

        ReadyToStart,

        ReadyInput,
        Swap_Start,
        Swap_End,


        Making_End,


        RainBow_SwapEnd,
        Special_SwapEnd,


        CheckMatch_Start,
        CheckMatch_End,




        Sap_Start,
        Sap_End,


        MatchMiss_Start,
        MatchMiss_End,

        Destroy_Start,
        Destroy_End,


        MakingSpecialBlock_Start,
        MakingSpecialBlock_End,


        Drop_Start,
        Drop_End,


        MakingBlock_Start,
        MakingBlock_End,


        SpecialBlockEffect_Start,
        SpecialBlockEffect_End,


        IsBlockSwapAble_Start,
        IsBlockSwapAble_End,


        Shuffle_Start,
        Shuffle_Fail,
        Shuffle_End,


        Item_Use,


        EndSlide,
    }

    public ReactiveProperty<EventType> currentEventTypeRxProp = new ReactiveProperty<EventType>();

    private void Awake()
    {
        // 이벤트 변경 관찰자 지정
        currentEventTypeRxProp.ObserveEveryValueChanged(x => x.Value).Subscribe(x =>
        {
            if (Singleton<PublishSetting>.Instance.IsLog)
                print("Change Event : " + x);
        });
    }

    /// <summary>
    /// Every call is logged when IsLog is on, even if the phase is unchanged.
    /// </summary>
    public void SetEventType(EventType eType)
    {
        if (Singleton<PublishSetting>.Instance.IsLog)
            Debug.LogError("SetEventType = " + eType);

        // Force-notify makes subscribers receive the event even when eType equals the current
        // value, for example two Swap_Start calls in a row.
        currentEventTypeRxProp.SetValueAndForceNotify(eType);
    }
}
