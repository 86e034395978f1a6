// Stand-in for UnityEngine (the player loop, Time and scene loading), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Drives the stand-in engine: one call of RunFrame is one frame of virtual time.</summary>
    public static class EngineLoop
    {
        /// <summary>Virtual seconds per frame.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Raised once a frame after Update and coroutines (tweens and Rx timers run from it).</summary>
        public static event Action Ticked;

        static readonly object s_PostLock = new object();
        static List<Action> s_Posted = new List<Action>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static bool s_InFrame;
        internal static string s_PendingScene;

        public static int FrameCount { get { return Time.s_FrameCount; } }

        /// <summary>Thread-safe: runs the action on the frame loop (next drain).</summary>
        public static void Post(Action action)
        {
            if (action == null) return;
            lock (s_PostLock) s_Posted.Add(action);
        }

        internal static void ScheduleDestroy(Object obj) { s_PendingDestroy.Add(obj); }

        static int s_Outstanding;

        /// <summary>Real seconds a frame waits at most for outstanding background work.</summary>
        public static float MaxWaitSeconds = 20f;

        /// <summary>
        /// Background work (a network request) has begun that will Post its result. While any is outstanding, the next
        /// frame waits for it in real time, so the virtual clock never runs ahead of the network.
        /// </summary>
        public static void BeginWork() { System.Threading.Interlocked.Increment(ref s_Outstanding); }

        /// <summary>The work begun by BeginWork has posted its result.</summary>
        public static void EndWork()
        {
            lock (s_PostLock)
            {
                s_Outstanding--;
                System.Threading.Monitor.PulseAll(s_PostLock);
            }
        }

        static void WaitForWork()
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            lock (s_PostLock)
                while (s_Outstanding > 0 && waited.Elapsed.TotalSeconds < MaxWaitSeconds)
                    System.Threading.Monitor.Wait(s_PostLock, 20);
        }

        public static void RunFrame()
        {
            WaitForWork();
            s_InFrame = true;
            try
            {
                Time.Advance(FrameStep);
                Input.BeginFrame();
                World.StartPending();
                World.SendAll("FixedUpdate");
                World.SendAll("Update");
                Coroutines.Resume(false);
                Invocations.Run();
                Safe(Ticked);
                World.SendAll("LateUpdate");
                Coroutines.Resume(true);
                DrainPosted();
                DestroyPending();
            }
            finally { s_InFrame = false; }
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                SceneManagement.SceneManager.LoadNow(scene);
            }
        }

        /// <summary>Runs frames until that much virtual (unscaled) time has passed.</summary>
        public static void RunFor(float seconds)
        {
            double end = Time.s_UnscaledTime + seconds - 1e-6;
            do RunFrame(); while (Time.s_UnscaledTime < end);
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationFocus/OnApplicationPause.
        /// Coming back after awaySeconds in the background: Time.realtimeSinceStartup has gone on meanwhile.</summary>
        public static void SetPaused(bool paused, float awaySeconds = 0f)
        {
            if (paused)
            {
                World.Broadcast("OnApplicationFocus", false);
                World.Broadcast("OnApplicationPause", true);
            }
            else
            {
                Time.s_Realtime += Math.Max(0f, awaySeconds);
                World.Broadcast("OnApplicationPause", false);
                World.Broadcast("OnApplicationFocus", true);
            }
        }

        /// <summary>Destroys every object, clears the queues and sets the time to 0: a fresh world.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 5 && World.s_Objects.Count > 0; pass++)   // OnDestroy may make new objects
                foreach (var go in World.s_Objects.ToArray())
                    if (go.m_Transform.m_Parent == null) World.DestroyNow(go);
            World.s_Objects.Clear();
            World.s_Behaviours.Clear();
            Coroutines.Clear();
            Invocations.Clear();
            Resources.ClearCache();
            lock (s_PostLock) s_Posted.Clear();
            s_PendingDestroy.Clear();
            s_PendingScene = null;
            Time.ResetClock();
            Input.ResetState();
            Random.Reseed();
            Application.QuitRequested = false;
            Application.LastOpenedURL = null;
            SceneManagement.SceneManager.ActiveSceneName = null;
        }

        static void Safe(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
            {
                try { h(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void DrainPosted()
        {
            List<Action> batch;
            lock (s_PostLock)
            {
                batch = s_Posted;
                s_Posted = new List<Action>();
            }
            foreach (var a in batch)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void DestroyPending()
        {
            for (int pass = 0; pass < 10 && s_PendingDestroy.Count > 0; pass++)   // OnDestroy may destroy more
            {
                var batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in batch) World.DestroyNow(o);
            }
        }
    }

    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_Realtime;
        internal static int s_FrameCount;
        static float s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Math.Max(0f, value); }
        }

        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = step * s_TimeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += step;
            s_Realtime += step;
        }

        internal static void ResetClock()
        {
            s_Time = s_UnscaledTime = s_Realtime = 0;
            s_FrameCount = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Creates the root objects of the named scene (set by the start).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>The last scene loaded.</summary>
        public static string ActiveSceneName { get; internal set; }

        /// <summary>Inside a frame the load happens at the end of the frame (as Unity); outside, at once.</summary>
        public static void LoadScene(string sceneName)
        {
            if (EngineLoop.s_InFrame) EngineLoop.s_PendingScene = sceneName;
            else LoadNow(sceneName);
        }

        internal static void LoadNow(string sceneName)
        {
            foreach (var go in World.s_Objects.ToArray())
                if (go.m_Transform.m_Parent == null && !go.m_DontDestroy && !go.m_OutOfScene) World.DestroyNow(go);
            ActiveSceneName = sceneName;
            try { SceneBuilder?.Invoke(sceneName); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
