/*
 * Singleton holding anti-cheat-obscured log and test flags plus tuning speeds for deleting,
 * swapping and dropping.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;


public class PublishSetting : Singleton<PublishSetting>
{
    public ObscuredBool IsLog = false;
    public ObscuredBool IsTestLogic = false;

    public float deleteSpeed = 0.1f;
    public float swapSpeed = 0.17f;
    public float dropSpeed = 12f;

    protected PublishSetting()
    {
    }
}
