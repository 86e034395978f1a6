/*
 * Smooths the unscaled frame time with an exponential moving average and reports its inverse as
 * frames per second.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
    static float s_deltaTime;

    void Update()
    {
        // Each frame moves the average 10% toward the latest delta. For example, an average of
        // 0.02 and a frame of 0.03 give 0.021.
        s_deltaTime += (Time.unscaledDeltaTime - s_deltaTime) * 0.1f;
    }

    public static float FPS()
    {
        return 1f / s_deltaTime;
    }
}
