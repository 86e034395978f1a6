/*
 * Receives animation events by method name and forwards each to its assigned delegate, ignoring
 * the event when none is set.
 */
using System;
using UnityEngine;

public class AnimEvtHandler : MonoBehaviour
{
    public Action<string> OnPlaySoundEvent;
    public Action<int> OnAnimEvtInt;
    public Animator animator;

    public void PlaySound(string param)
    {
        if(OnPlaySoundEvent != null)
        {
            OnPlaySoundEvent(param);
        }
    }

    public void AnimEvtInt(int param)
    {
        if(OnAnimEvtInt != null)
        {
            OnAnimEvtInt(param);
        }
    }
}
