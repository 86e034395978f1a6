// Stand-in for UniRx (the main-thread frame loop behind its timers, AddTo and ObserveEveryValueChanged), written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>Runs scheduled steps once a frame from EngineLoop.Ticked (virtual time: runs repeat exactly).</summary>
    internal static class FrameClock
    {
        sealed class Entry
        {
            public Func<bool> Step;
            public int Frame;
            public bool Removed;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();
        static readonly List<KeyValuePair<UnityEngine.Object, IDisposable>> s_Watches = new List<KeyValuePair<UnityEngine.Object, IDisposable>>();
        static bool s_Hooked;
        static int s_LastFrame;

        /// <summary>
        /// Runs `step` once a frame, from the frame after this one, until it returns false or the result is
        /// disposed. An exception ends it and is logged (as UniRx's frame loop does).
        /// </summary>
        public static IDisposable Schedule(Func<bool> step)
        {
            Prepare();
            var entry = new Entry { Step = step, Frame = EngineLoop.FrameCount };
            s_Entries.Add(entry);
            return Disposable.Create(() => entry.Removed = true);
        }

        /// <summary>Disposes `disposable` when `owner` is destroyed (checked at the start of each frame's steps).</summary>
        public static void Watch(UnityEngine.Object owner, IDisposable disposable)
        {
            Prepare();
            s_Watches.Add(new KeyValuePair<UnityEngine.Object, IDisposable>(owner, disposable));
        }

        static void Prepare()
        {
            CheckReset();
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.Ticked += Tick;
        }

        // A fresh world (EngineLoop.Reset sets the frame count back): the old steps are dropped.
        static void CheckReset()
        {
            int frame = EngineLoop.FrameCount;
            if (frame < s_LastFrame)
            {
                foreach (var e in s_Entries) e.Removed = true;
                s_Entries.Clear();
                s_Watches.Clear();
            }
            s_LastFrame = frame;
        }

        static void Tick()
        {
            CheckReset();
            if (s_Watches.Count > 0)
            {
                var gone = s_Watches.FindAll(w => w.Key == null);
                if (gone.Count > 0)
                {
                    s_Watches.RemoveAll(w => w.Key == null);
                    foreach (var w in gone)
                    {
                        try { w.Value.Dispose(); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
            }
            int frame = EngineLoop.FrameCount;
            foreach (var e in s_Entries.ToArray())
            {
                if (e.Removed || e.Frame == frame) continue;
                bool keep;
                try { keep = e.Step(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    keep = false;
                }
                if (!keep) e.Removed = true;
            }
            s_Entries.RemoveAll(e => e.Removed);
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes `disposable` when `gameObject` is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) return disposable;
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            FrameClock.Watch(gameObject, disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            return disposable.AddTo(gameObjectComponent == null ? null : gameObjectComponent.gameObject);
        }
    }

    public static class ObserveExtensions
    {
        /// <summary>
        /// Gives the selected value at once, then each frame when it changed. Completes when the source is a
        /// UnityEngine.Object that was destroyed.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            return new AnonymousObservable<TProperty>(observer =>
            {
                if (source == null || Gone(source))
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var comparer = EqualityComparer<TProperty>.Default;
                TProperty current = propertySelector(source);
                observer.OnNext(current);
                return FrameClock.Schedule(() =>
                {
                    if (Gone(source))
                    {
                        observer.OnCompleted();
                        return false;
                    }
                    TProperty next = propertySelector(source);
                    if (!comparer.Equals(current, next))
                    {
                        current = next;
                        observer.OnNext(next);
                    }
                    return true;
                });
            });
        }

        static bool Gone(object source)
        {
            return source is UnityEngine.Object o && o == null;
        }
    }
}
