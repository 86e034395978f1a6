/*
 * Serializable settings for board shakes: one shared frequency plus per-target entries giving
 * delay, duration and 2D shake strength.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShakeInfo
{
    public ShakeType target;
    public float delay;
    public float duration;
    public Vector2 shakeFactor;
}

public class ShakeBoardData : ScriptableObject
{
    [Header("흔들리는 간격")]
    public float shakeFrequency;
    public List<ShakeInfo> shakeInfos = new List<ShakeInfo>();
}
