// Stand-in for DOTween (Tween, Tweener, TweenerCore, Sequence), written from the game's calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween on the engine's frame clock. After its delay it plays `duration` seconds per loop
    /// (loops -1: forever) and fires OnStart, OnUpdate, OnStepComplete, OnComplete, OnKill in that order.
    /// </summary>
    public abstract class Tween
    {
        const double Epsilon = 1e-5;

        public object target;
        public object id;

        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate, isRelative, autoKill = true;
        internal Sequence sequenceParent;

        internal bool active = true, isPlaying = true, started, isComplete, delayDone;
        internal double delayElapsed, elapsed;
        internal int completedLoops;

        /// <summary>Delay plus all loops (an endless tween counts one loop), as a Sequence places it.</summary>
        internal double FullDuration
        {
            get { return delay + (double)duration * (loops < 0 ? 1 : Math.Max(1, loops)); }
        }

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal float EaseAt(double t)
        {
            if (easeCurve != null && easeCurve.length > 0)
                return easeCurve.Evaluate((float)t * easeCurve[easeCurve.length - 1].time);
            return EaseMath.Evaluate(easeType, (float)t);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal abstract void Startup();

        /// <summary>Puts the target where loop `loop` is at `fraction` (0..1) of it.</summary>
        internal abstract void ApplyLoop(int loop, double fraction, bool callbacks);

        /// <summary>Puts the target back to its start values (no callbacks).</summary>
        internal abstract void ResetToStart();

        /// <summary>Called when a new loop begins after a finished one.</summary>
        internal virtual void BeginLoop(int loop) { }

        /// <summary>One frame of play: `dt` seconds.</summary>
        internal void Advance(double dt)
        {
            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed + Epsilon < delay) return;
                dt = Math.Max(0, delayElapsed - delay);
                delayDone = true;
            }
            elapsed += dt;
            Goto(elapsed, true);
            if (active && isComplete && autoKill && sequenceParent == null) DoKill(false);
        }

        /// <summary>Moves to `time` seconds after the delay (inside a Sequence: the delay included).</summary>
        internal void GotoLocal(double time, bool callbacks)
        {
            if (time < delay)
            {
                if (started)
                {
                    elapsed = 0;
                    Goto(0, false);
                }
                return;
            }
            elapsed = time - delay;
            Goto(elapsed, callbacks);
        }

        /// <summary>Moves to `time` seconds of play after the delay, loops included.</summary>
        internal void Goto(double time, bool callbacks)
        {
            if (!active) return;
            if (!started)
            {
                started = true;
                Startup();
                if (callbacks)
                {
                    Fire(onStart);
                    if (!active) return;
                }
            }
            int total = loops < 0 ? -1 : Math.Max(1, loops);
            int newLoops;
            double fraction;
            bool complete;
            if (duration <= 0f)
            {
                complete = true;
                newLoops = total < 0 ? 1 : total;
                fraction = 1;
            }
            else
            {
                double n = time / duration;
                newLoops = (int)Math.Floor(n + Epsilon);
                if (total >= 0 && newLoops >= total)
                {
                    complete = true;
                    newLoops = total;
                    fraction = 1;
                }
                else
                {
                    complete = false;
                    fraction = Math.Max(0, n - newLoops);
                    if (fraction < Epsilon) fraction = 0;
                }
            }

            // Loops that ended on the way (the last one, if the tween completes, is handled below).
            int lastToClose = complete ? newLoops - 1 : newLoops;
            for (int k = completedLoops; k < lastToClose; k++)
            {
                ApplyLoop(k, 1, callbacks);
                if (!active) return;
                completedLoops = k + 1;
                if (callbacks)
                {
                    Fire(onStepComplete);
                    if (!active) return;
                }
                BeginLoop(k + 1);
            }
            completedLoops = newLoops;

            bool wasComplete = isComplete;
            ApplyLoop(complete ? newLoops - 1 : newLoops, fraction, callbacks);
            if (!active) return;
            isComplete = complete;
            if (!callbacks) return;
            Fire(onUpdate);
            if (!active) return;
            if (complete && !wasComplete)
            {
                Fire(onStepComplete);
                if (!active) return;
                Fire(onComplete);
            }
        }

        /// <summary>Back to the start values, as before the first play (the delay is played again).</summary>
        internal void Rewind()
        {
            if (started) ResetToStart();
            elapsed = 0;
            completedLoops = 0;
            isComplete = false;
            delayDone = false;
            delayElapsed = 0;
        }

        internal void DoComplete()
        {
            if (!active || loops < 0 || isComplete) return;
            delayDone = true;
            elapsed = (double)duration * Math.Max(1, loops);
            Goto(elapsed, true);
            if (active && autoKill && sequenceParent == null) DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete)
            {
                DoComplete();
                if (!active) return;
            }
            active = false;
            OnKilled();
            Fire(onKill);
        }

        internal virtual void OnKilled() { }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!active) return;
            Rewind();
            if (changeDelayTo >= 0f) delay = changeDelayTo;
            if (!includeDelay) delayDone = true;
            isPlaying = true;
        }
    }

    /// <summary>
    /// This class is empty in this stub, while DOTween's Tweener also carries ChangeStartValue,
    /// ChangeEndValue and ChangeValues.
    /// </summary>
    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tween of one value read through `getter` and written through `setter`.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public T2 startValue, endValue;
        public TPlugOptions plugOptions;

        internal bool snapping;
        // Optional shape (start, end, eased time) → value, for shakes and jumps.
        internal Func<T2, T2, float, T2> shape;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
        }

        internal override void Startup()
        {
            startValue = (T2)(object)getter();
            if (isRelative) endValue = TweenMath<T2>.Add(startValue, endValue);
        }

        internal override void ApplyLoop(int loop, double fraction, bool callbacks)
        {
            double t = loopType == LoopType.Yoyo && (loop & 1) == 1 ? 1 - fraction : fraction;
            float eased = EaseAt(t);
            T2 from = startValue, to = endValue;
            if (loopType == LoopType.Incremental && loop > 0)
            {
                from = TweenMath<T2>.Lerp(startValue, endValue, loop);
                to = TweenMath<T2>.Lerp(startValue, endValue, loop + 1);
            }
            T2 value = shape != null ? shape(from, to, eased) : TweenMath<T2>.Lerp(from, to, eased);
            if (snapping) value = TweenMath<T2>.Round(value);
            setter((T1)(object)value);
        }

        internal override void ResetToStart()
        {
            ApplyLoop(0, 0, false);
        }
    }

    /// <summary>Tweens and callbacks placed on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastInsert;
        double m_Position;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal float Duration { get { return duration; } }

        internal void InsertTween(float at, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return;
            t.sequenceParent = this;
            t.isPlaying = true;
            if (t.loops < 0) t.loops = 1;
            Place(new Item { time = Math.Max(0f, at), tween = t });
            m_LastInsert = at;
            duration = Math.Max(duration, at + (float)t.FullDuration);
        }

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            if (callback == null) return;
            Place(new Item { time = Math.Max(0f, at), callback = callback });
            duration = Math.Max(duration, at);
        }

        internal void DoAppend(Tween t) { InsertTween(duration, t); }

        internal void DoJoin(Tween t) { InsertTween(m_LastInsert, t); }

        internal void DoAppendInterval(float interval) { duration += Math.Max(0f, interval); }

        internal void DoPrepend(Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            Shift((float)t.FullDuration);
            InsertTween(0f, t);
        }

        internal void DoPrependInterval(float interval) { Shift(Math.Max(0f, interval)); }

        void Shift(float by)
        {
            foreach (var item in m_Items) item.time += by;
            duration += by;
            m_LastInsert += by;
        }

        // Keeps the items ordered by time, in insertion order for equal times.
        void Place(Item item)
        {
            int i = m_Items.Count;
            while (i > 0 && m_Items[i - 1].time > item.time) i--;
            m_Items.Insert(i, item);
        }

        internal override void Startup() { }

        internal override void ApplyLoop(int loop, double fraction, bool callbacks)
        {
            bool backward = loopType == LoopType.Yoyo && (loop & 1) == 1;
            double to = duration * EaseAt(backward ? 1 - fraction : fraction);
            MoveTo(to, callbacks);
        }

        internal override void BeginLoop(int loop)
        {
            if (loopType != LoopType.Yoyo) RewindItems();
        }

        internal override void ResetToStart()
        {
            RewindItems();
        }

        void RewindItems()
        {
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                Item item = m_Items[i];
                item.fired = false;
                if (item.tween != null && item.tween.active && item.tween.started) item.tween.Rewind();
            }
            m_Position = 0;
        }

        void MoveTo(double to, bool callbacks)
        {
            double from = m_Position;
            m_Position = to;
            if (to >= from)
            {
                for (int i = 0; i < m_Items.Count && active; i++)
                {
                    Item item = m_Items[i];
                    if (item.callback != null)
                    {
                        if (!item.fired && to + 1e-5 >= item.time)
                        {
                            item.fired = true;
                            if (callbacks) Fire(item.callback);
                        }
                        continue;
                    }
                    Tween t = item.tween;
                    if (!Playable(t)) continue;
                    double local = Math.Min(to - item.time, t.FullDuration);
                    // Not reached yet in this loop: left alone (a rewind already put it back).
                    if (local < 0) continue;
                    if (t.isComplete && local >= t.FullDuration) continue;
                    t.GotoLocal(local, callbacks);
                }
            }
            else
            {
                for (int i = m_Items.Count - 1; i >= 0 && active; i--)
                {
                    Item item = m_Items[i];
                    if (item.callback != null)
                    {
                        if (item.fired && to < item.time)
                        {
                            item.fired = false;
                            if (callbacks) Fire(item.callback);
                        }
                        continue;
                    }
                    Tween t = item.tween;
                    if (!Playable(t) || !t.started) continue;
                    double local = Math.Max(0, Math.Min(to - item.time, t.FullDuration));
                    if (local <= 0 && t.elapsed <= 0 && !t.isComplete) continue;
                    t.GotoLocal(local, callbacks);
                }
            }
        }

        // A nested tween whose target was destroyed is dropped silently.
        static bool Playable(Tween t)
        {
            if (!t.active) return false;
            if (!t.TargetGone) return true;
            t.active = false;
            return false;
        }

        internal override void OnKilled()
        {
            foreach (var item in m_Items)
                if (item.tween != null) item.tween.active = false;
        }
    }

    /// <summary>Interpolation for the value types that tweens move.</summary>
    internal static class TweenMath<T>
    {
        public static readonly Func<T, T, float, T> Lerp;
        public static readonly Func<T, T, T> Add;
        public static readonly Func<T, T> Round;

        static TweenMath()
        {
            object lerp, add, round;
            Type type = typeof(T);
            if (type == typeof(float))
            {
                lerp = (Func<float, float, float, float>)((a, b, t) => a + (b - a) * t);
                add = (Func<float, float, float>)((a, b) => a + b);
                round = (Func<float, float>)(a => (float)Math.Round(a));
            }
            else if (type == typeof(int))
            {
                lerp = (Func<int, int, float, int>)((a, b, t) => (int)Math.Round(a + (b - a) * (double)t));
                add = (Func<int, int, int>)((a, b) => a + b);
                round = (Func<int, int>)(a => a);
            }
            else if (type == typeof(Vector2))
            {
                lerp = (Func<Vector2, Vector2, float, Vector2>)((a, b, t) =>
                    new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t));
                add = (Func<Vector2, Vector2, Vector2>)((a, b) => new Vector2(a.x + b.x, a.y + b.y));
                round = (Func<Vector2, Vector2>)(a => new Vector2((float)Math.Round(a.x), (float)Math.Round(a.y)));
            }
            else if (type == typeof(Vector3))
            {
                lerp = (Func<Vector3, Vector3, float, Vector3>)((a, b, t) =>
                    new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t));
                add = (Func<Vector3, Vector3, Vector3>)((a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
                round = (Func<Vector3, Vector3>)(a =>
                    new Vector3((float)Math.Round(a.x), (float)Math.Round(a.y), (float)Math.Round(a.z)));
            }
            else if (type == typeof(Color))
            {
                lerp = (Func<Color, Color, float, Color>)((a, b, t) => new Color(
                    a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
                add = (Func<Color, Color, Color>)((a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
                round = (Func<Color, Color>)(a => a);
            }
            else
            {
                // Only float, int, Vector2, Vector3 and Color can be tweened in this stub, and any
                // other type fails on the first use of TweenMath for it. DOTween also tweens types
                // such as Quaternion, Rect, long and string.
                throw new NotSupportedException("No tween interpolation for " + type.FullName);
            }
            Lerp = (Func<T, T, float, T>)lerp;
            Add = (Func<T, T, T>)add;
            Round = (Func<T, T>)round;
        }
    }
}
