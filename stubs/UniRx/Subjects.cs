// Stand-in for UniRx (Subject, ReactiveProperty and the observers behind the operators), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>An observable made from a subscribe function.</summary>
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<System.IObserver<T>, IDisposable> m_Subscribe;

        public AnonymousObservable(Func<System.IObserver<T>, IDisposable> subscribe) { m_Subscribe = subscribe; }

        public IDisposable Subscribe(System.IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            return m_Subscribe(observer) ?? Disposable.Empty;
        }
    }

    /// <summary>An observer made from three actions; nothing passes after OnError or OnCompleted.</summary>
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> m_OnNext;
        readonly Action<Exception> m_OnError;
        readonly Action m_OnCompleted;
        bool m_Stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            m_OnNext = onNext;
            m_OnError = onError;
            m_OnCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!m_Stopped) m_OnNext?.Invoke(value);
        }

        public void OnError(Exception error)
        {
            if (m_Stopped) return;
            m_Stopped = true;
            m_OnError?.Invoke(error);
        }

        public void OnCompleted()
        {
            if (m_Stopped) return;
            m_Stopped = true;
            m_OnCompleted?.Invoke();
        }
    }

    /// <summary>The observer handed to Observable.Create: after OnError/OnCompleted it ignores calls and unsubscribes.</summary>
    internal sealed class AutoDetachObserver<T> : IObserver<T>
    {
        readonly System.IObserver<T> m_Observer;
        readonly SingleAssignmentDisposable m_Subscription;
        bool m_Stopped;

        public AutoDetachObserver(System.IObserver<T> observer, SingleAssignmentDisposable subscription)
        {
            m_Observer = observer;
            m_Subscription = subscription;
        }

        public void OnNext(T value)
        {
            if (m_Stopped) return;
            try { m_Observer.OnNext(value); }
            catch
            {
                m_Stopped = true;
                m_Subscription.Dispose();
                throw;
            }
        }

        public void OnError(Exception error)
        {
            if (m_Stopped) return;
            m_Stopped = true;
            try { m_Observer.OnError(error); }
            finally { m_Subscription.Dispose(); }
        }

        public void OnCompleted()
        {
            if (m_Stopped) return;
            m_Stopped = true;
            try { m_Observer.OnCompleted(); }
            finally { m_Subscription.Dispose(); }
        }
    }

    /// <summary>Observers subscribed in a list; unsubscribing removes one.</summary>
    internal sealed class ObserverList<T>
    {
        readonly List<System.IObserver<T>> m_Observers = new List<System.IObserver<T>>();

        public bool Any { get { return m_Observers.Count > 0; } }

        public IDisposable Add(System.IObserver<T> observer)
        {
            m_Observers.Add(observer);
            return Disposable.Create(() => m_Observers.Remove(observer));
        }

        // Copies, so observers added or removed while notifying take effect next time.
        public System.IObserver<T>[] Snapshot() { return m_Observers.ToArray(); }

        public System.IObserver<T>[] TakeAll()
        {
            var all = m_Observers.ToArray();
            m_Observers.Clear();
            return all;
        }
    }

    public sealed class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        readonly ObserverList<T> m_Observers = new ObserverList<T>();
        bool m_Stopped;
        Exception m_Error;

        public bool HasObservers { get { return m_Observers.Any; } }

        public void OnNext(T value)
        {
            if (m_Stopped) return;
            foreach (var o in m_Observers.Snapshot()) o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (m_Stopped) return;
            m_Stopped = true;
            m_Error = error;
            foreach (var o in m_Observers.TakeAll()) o.OnError(error);
        }

        public void OnCompleted()
        {
            if (m_Stopped) return;
            m_Stopped = true;
            foreach (var o in m_Observers.TakeAll()) o.OnCompleted();
        }

        public IDisposable Subscribe(System.IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            if (m_Stopped)
            {
                if (m_Error != null) observer.OnError(m_Error);
                else observer.OnCompleted();
                return Disposable.Empty;
            }
            return m_Observers.Add(observer);
        }

        /// <summary>
        /// After Dispose this stub silently drops OnNext, OnError and OnCompleted and completes any
        /// new subscriber at once, whereas UniRx's Subject throws ObjectDisposedException from
        /// Subscribe and from those methods.
        /// </summary>
        public void Dispose()
        {
            m_Stopped = true;
            m_Observers.TakeAll();
        }
    }

    /// <summary>Keeps the last value and gives it, then completion, when the source completes (PublishLast).</summary>
    internal sealed class AsyncSubject<T> : IObservable<T>, IObserver<T>
    {
        readonly ObserverList<T> m_Observers = new ObserverList<T>();
        bool m_Stopped, m_HasValue;
        T m_Value;
        Exception m_Error;

        public void OnNext(T value)
        {
            if (m_Stopped) return;
            m_HasValue = true;
            m_Value = value;
        }

        public void OnError(Exception error)
        {
            if (m_Stopped) return;
            m_Stopped = true;
            m_Error = error;
            foreach (var o in m_Observers.TakeAll()) o.OnError(error);
        }

        public void OnCompleted()
        {
            if (m_Stopped) return;
            m_Stopped = true;
            foreach (var o in m_Observers.TakeAll()) Finish(o);
        }

        void Finish(System.IObserver<T> o)
        {
            if (m_HasValue) o.OnNext(m_Value);
            o.OnCompleted();
        }

        /// <summary>
        /// A null observer is not checked here, so it fails with NullReferenceException only when
        /// notified, unlike UniRx, whose AsyncSubject.Subscribe throws ArgumentNullException.
        /// </summary>
        public IDisposable Subscribe(System.IObserver<T> observer)
        {
            if (!m_Stopped) return m_Observers.Add(observer);
            if (m_Error != null) observer.OnError(m_Error);
            else Finish(observer);
            return Disposable.Empty;
        }
    }

    /// <summary>A value that tells its subscribers when it changes; a new subscriber gets the current value first.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T m_Value;
        [NonSerialized] ObserverList<T> m_ObserverList;
        [NonSerialized] bool m_Disposed;

        ObserverList<T> Observers { get { return m_ObserverList ?? (m_ObserverList = new ObserverList<T>()); } }

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            m_Value = initialValue;
        }

        public T Value
        {
            get { return m_Value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value)) return;
                m_Value = value;
                Notify(value);
            }
        }

        /// <summary>Sets the value and tells the subscribers even when it did not change.</summary>
        public void SetValueAndForceNotify(T value)
        {
            m_Value = value;
            Notify(value);
        }

        void Notify(T value)
        {
            if (m_Disposed) return;
            foreach (var o in Observers.Snapshot()) o.OnNext(value);
        }

        public IDisposable Subscribe(System.IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            if (m_Disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            observer.OnNext(m_Value);
            return Observers.Add(observer);
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            foreach (var o in Observers.TakeAll()) o.OnCompleted();
        }

        public override string ToString()
        {
            return m_Value == null ? "(null)" : m_Value.ToString();
        }
    }
}
