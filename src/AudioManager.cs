/*
 * Static wrappers around AudioController that do nothing while the matching global BGM or effect
 * setting is off. When ignoreAlreadyPlaying is set, a clip that is already playing under the same
 * ID is not started again.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static void StopAll()
    {
        AudioController.StopAll();
    }

    public static void PlayBGM(string audioID, bool ignoreAlreadyPlaying = false)
    {
        if (!GameGlobalData.isBGM)
        {
            return;
        }
        
		if (ignoreAlreadyPlaying)
		{
			if (AudioController.IsPlaying(audioID))
			{
				return;
			}
		}

        AudioController.Play(audioID);
    }

    public static void PlayEffect(string audioID, bool ignoreAlreadyPlaying = false)
    {
        if (!GameGlobalData.isEffect)
        {
            return;
        }

		if (ignoreAlreadyPlaying)
		{
			if (AudioController.IsPlaying(audioID))
			{
				return;
			}
		}

        AudioController.Play(audioID);
    }

    /// <summary>
    /// Stopping is gated on the effect setting as well, so while effects are off this call does
    /// nothing.
    /// </summary>
    public static void StopEffect(string audioID)
    {
        if (!GameGlobalData.isEffect)
        {
            return;
        }

        AudioController.Stop(audioID);
    }
}
