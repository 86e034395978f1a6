// Stand-in for UniRx (its IObservable/IObserver interfaces, Unit, Disposable), written from the game's calls.
using System;

/// <summary>
/// UniRx's IObservable as game files name it without a namespace: they import both System and UniRx,
/// which both hold an IObservable, and a type of the global namespace is found before either.
/// Every UniRx observable is one; UniRx operators take it.
/// </summary>
public interface IObservable<out T> : System.IObservable<T>
{
}

namespace UniRx
{
    public interface IObservable<out T> : global::IObservable<T>
    {
    }

    public interface IObserver<in T> : System.IObserver<T>
    {
    }

    public interface IConnectableObservable<out T> : IObservable<T>
    {
        IDisposable Connect();
    }

    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default { get { return default(Unit); } }

        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }

        public static bool operator ==(Unit a, Unit b) { return true; }
        public static bool operator !=(Unit a, Unit b) { return false; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new AnonymousDisposable(null);

        /// <summary>A disposable that runs `dispose` once.</summary>
        public static IDisposable Create(Action dispose)
        {
            return new AnonymousDisposable(dispose);
        }

        sealed class AnonymousDisposable : IDisposable
        {
            Action m_Dispose;

            public AnonymousDisposable(Action dispose) { m_Dispose = dispose; }

            public void Dispose()
            {
                Action a = m_Dispose;
                m_Dispose = null;
                a?.Invoke();
            }
        }
    }

    /// <summary>Holds one disposable, set once; disposing before it is set disposes it when it comes.</summary>
    internal sealed class SingleAssignmentDisposable : IDisposable
    {
        IDisposable m_Current;
        bool m_Disposed;

        public bool IsDisposed { get { return m_Disposed; } }

        public IDisposable Disposable
        {
            set
            {
                if (m_Disposed) value?.Dispose();
                else m_Current = value;
            }
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            IDisposable d = m_Current;
            m_Current = null;
            d?.Dispose();
        }
    }

    /// <summary>Holds the current disposable; setting a new one disposes the old.</summary>
    internal sealed class SerialDisposable : IDisposable
    {
        IDisposable m_Current;
        bool m_Disposed;

        public IDisposable Disposable
        {
            set
            {
                if (m_Disposed)
                {
                    value?.Dispose();
                    return;
                }
                IDisposable old = m_Current;
                m_Current = value;
                old?.Dispose();
            }
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            IDisposable d = m_Current;
            m_Current = null;
            d?.Dispose();
        }
    }
}
