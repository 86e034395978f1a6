/*
 * Resets the world, adds a frame counter, runs the engine five seconds, then expects 29 to 31
 * frames per second.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void FpsCounterFollowsTheFramesOfTheStart()
    {
        World.Fresh();
        new GameObject("fps").AddComponent<FpsCounter>();

        EngineLoop.RunFor(5f);

        Assert.InRange(FpsCounter.FPS(), 29f, 31f);
    }
}
