// Stand-in for DOTween (the DOTween class and the tween runner), written from the game's calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenRunner.Add(s);
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenRunner.Make<float, FloatOptions>(null, getter, setter, endValue, duration);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenRunner.Make<int, NoOptions>(null, getter, setter, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return TweenRunner.Make<Vector2, VectorOptions>(null, getter, setter, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenRunner.Make<Vector3, VectorOptions>(null, getter, setter, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenRunner.Make<Color, ColorOptions>(null, getter, setter, endValue, duration);
        }

        /// <summary>Kills the tweens whose target or id is `targetOrId`; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            return TweenRunner.KillWhere(t => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId), complete);
        }

        public static int KillAll(bool complete = false)
        {
            return TweenRunner.KillWhere(t => true, complete);
        }

        /// <summary>Completes the tweens whose target or id is `targetOrId`; returns how many.</summary>
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            if (targetOrId == null) return 0;
            // withCallbacks is ignored in this stub. Completion always runs through Goto with
            // callbacks on, so the callbacks placed inside a Sequence fire too, while DOTween
            // fires those nested Sequence callbacks only when withCallbacks is true.
            return TweenRunner.CompleteWhere(t => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId));
        }
    }

    /// <summary>Plays the top-level tweens once a frame from EngineLoop.Ticked.</summary>
    internal static class TweenRunner
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;
        static int s_LastFrame;

        internal static void Add(Tween t)
        {
            CheckReset();
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Ticked += Tick;
            }
            s_Tweens.Add(t);
        }

        internal static TweenerCore<T, T, TOptions> Make<T, TOptions>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
            where TOptions : struct
        {
            var t = new TweenerCore<T, T, TOptions>(getter, setter, endValue, duration);
            t.target = target;
            Add(t);
            return t;
        }

        // A fresh world (EngineLoop.Reset sets the frame count back): the old tweens go without callbacks.
        static void CheckReset()
        {
            int frame = EngineLoop.FrameCount;
            if (frame < s_LastFrame)
            {
                foreach (var t in s_Tweens) t.active = false;
                s_Tweens.Clear();
            }
            s_LastFrame = frame;
        }

        static void Tick()
        {
            CheckReset();
            Tween[] batch = s_Tweens.ToArray();
            foreach (var t in batch)
            {
                if (!t.active || t.sequenceParent != null || !t.isPlaying || t.isComplete) continue;
                if (t.TargetGone)
                {
                    t.active = false;
                    continue;
                }
                try
                {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.active = false;
                }
            }
            s_Tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        internal static int KillWhere(Predicate<Tween> match, bool complete)
        {
            int count = 0;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null || !match(t)) continue;
                t.DoKill(complete);
                count++;
            }
            return count;
        }

        internal static int CompleteWhere(Predicate<Tween> match)
        {
            int count = 0;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null || t.isComplete || t.loops < 0 || !match(t)) continue;
                t.DoComplete();
                count++;
            }
            return count;
        }
    }
}
