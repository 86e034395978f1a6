// Stand-in for UniRx (Observable factories and operators, ObservableExtensions.Subscribe), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        const double TimeEpsilon = 1e-5;

        // ---- factories ----

        /// <summary>Each subscription runs `subscribe`; its observer ignores calls after OnError/OnCompleted.</summary>
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            if (subscribe == null) throw new ArgumentNullException(nameof(subscribe));
            return new AnonymousObservable<T>(observer =>
            {
                var subscription = new SingleAssignmentDisposable();
                subscription.Disposable = subscribe(new AutoDetachObserver<T>(observer, subscription));
                return subscription;
            });
        }

        /// <summary>Gives `value` and completes, at once on subscription.</summary>
        public static IObservable<T> Return<T>(T value)
        {
            return new AnonymousObservable<T>(observer =>
            {
                observer.OnNext(value);
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        /// <summary>Gives 0 and completes once `dueTime` of game time (Time.deltaTime) has passed.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new AnonymousObservable<long>(observer =>
            {
                double due = Math.Max(0, dueTime.TotalSeconds), elapsed = 0;
                return FrameClock.Schedule(() =>
                {
                    elapsed += Time.deltaTime;
                    if (elapsed + TimeEpsilon < due) return true;
                    observer.OnNext(0L);
                    observer.OnCompleted();
                    return false;
                });
            });
        }

        /// <summary>Gives Unit on the next frame and completes.</summary>
        public static IObservable<Unit> NextFrame()
        {
            return new AnonymousObservable<Unit>(observer => FrameClock.Schedule(() =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return false;
            }));
        }

        /// <summary>Gives a count (0, 1, 2...) each frame, from the next frame on.</summary>
        public static IObservable<long> EveryFixedUpdate()
        {
            return new AnonymousObservable<long>(observer =>
            {
                long count = 0;
                // The count advances on each FrameClock tick, whereas UniRx emits on FixedUpdate,
                // so here it does not follow the physics step.
                return FrameClock.Schedule(() =>
                {
                    observer.OnNext(count++);
                    return true;
                });
            });
        }

        /// <summary>When every source has completed: the last value of each, in order, then completion.</summary>
        public static IObservable<T[]> WhenAll<T>(params global::IObservable<T>[] sources)
        {
            return new AnonymousObservable<T[]>(observer =>
            {
                int n = sources == null ? 0 : sources.Length;
                if (n == 0)
                {
                    observer.OnNext(new T[0]);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var values = new T[n];
                var subscriptions = new SingleAssignmentDisposable[n];
                int completed = 0;
                bool stopped = false;
                Action disposeAll = () =>
                {
                    foreach (var s in subscriptions) s?.Dispose();
                };
                for (int i = 0; i < n; i++) subscriptions[i] = new SingleAssignmentDisposable();
                for (int i = 0; i < n && !stopped; i++)
                {
                    int index = i;
                    subscriptions[index].Disposable = sources[index].Subscribe(new AnonymousObserver<T>(
                        x => values[index] = x,
                        e =>
                        {
                            if (stopped) return;
                            stopped = true;
                            disposeAll();
                            observer.OnError(e);
                        },
                        () =>
                        {
                            if (stopped || ++completed < n) return;
                            stopped = true;
                            observer.OnNext(values);
                            observer.OnCompleted();
                        }));
                }
                return Disposable.Create(() =>
                {
                    stopped = true;
                    disposeAll();
                });
            });
        }

        // ---- operators ----

        public static IObservable<T> Where<T>(this global::IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                bool pass;
                try { pass = predicate(x); }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }
                if (pass) observer.OnNext(x);
            }, observer.OnError, observer.OnCompleted)));
        }

        public static IObservable<TR> Select<T, TR>(this global::IObservable<T> source, Func<T, TR> selector)
        {
            return new AnonymousObservable<TR>(observer => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                TR value;
                try { value = selector(x); }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }
                observer.OnNext(value);
            }, observer.OnError, observer.OnCompleted)));
        }

        /// <summary>Runs `onNext` for each value, then passes it on.</summary>
        public static IObservable<T> Do<T>(this global::IObservable<T> source, Action<T> onNext)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                try { onNext(x); }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }
                observer.OnNext(x);
            }, observer.OnError, observer.OnCompleted)));
        }

        /// <summary>The first value, then completion (an error if the source completes empty).</summary>
        public static IObservable<T> First<T>(this global::IObservable<T> source)
        {
            return new AnonymousObservable<T>(observer =>
            {
                var subscription = new SingleAssignmentDisposable();
                bool done = false;
                subscription.Disposable = source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (done) return;
                    done = true;
                    subscription.Dispose();
                    observer.OnNext(x);
                    observer.OnCompleted();
                }, e =>
                {
                    if (done) return;
                    done = true;
                    observer.OnError(e);
                }, () =>
                {
                    if (done) return;
                    done = true;
                    observer.OnError(new InvalidOperationException("sequence is empty"));
                }));
                return subscription;
            });
        }

        public static IObservable<T> AsObservable<T>(this global::IObservable<T> source)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(observer));
        }

        /// <summary>On an error of type TException, goes on with the observable that `errorHandler` gives.</summary>
        public static IObservable<T> Catch<T, TException>(this global::IObservable<T> source, Func<TException, global::IObservable<T>> errorHandler)
            where TException : Exception
        {
            return new AnonymousObservable<T>(observer =>
            {
                var first = new SingleAssignmentDisposable();
                var serial = new SerialDisposable();
                serial.Disposable = first;
                first.Disposable = source.Subscribe(new AnonymousObserver<T>(observer.OnNext, e =>
                {
                    if (!(e is TException error))
                    {
                        observer.OnError(e);
                        return;
                    }
                    global::IObservable<T> next;
                    try { next = errorHandler(error); }
                    catch (Exception e2)
                    {
                        observer.OnError(e2);
                        return;
                    }
                    var second = new SingleAssignmentDisposable();
                    serial.Disposable = second;
                    second.Disposable = next.Subscribe(observer);
                }, observer.OnCompleted));
                return serial;
            });
        }

        /// <summary>An error (TimeoutException) when no value comes within `dueTime` of game time since the last one.</summary>
        public static IObservable<T> Timeout<T>(this global::IObservable<T> source, TimeSpan dueTime)
        {
            return new AnonymousObservable<T>(observer =>
            {
                double due = Math.Max(0, dueTime.TotalSeconds), elapsed = 0;
                bool done = false;
                var subscription = new SingleAssignmentDisposable();
                IDisposable timer = FrameClock.Schedule(() =>
                {
                    if (done) return false;
                    elapsed += Time.deltaTime;
                    if (elapsed + TimeEpsilon < due) return true;
                    done = true;
                    subscription.Dispose();
                    observer.OnError(new TimeoutException());
                    return false;
                });
                subscription.Disposable = source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (done) return;
                    elapsed = 0;
                    observer.OnNext(x);
                }, e =>
                {
                    if (done) return;
                    done = true;
                    timer.Dispose();
                    observer.OnError(e);
                }, () =>
                {
                    if (done) return;
                    done = true;
                    timer.Dispose();
                    observer.OnCompleted();
                }));
                return Disposable.Create(() =>
                {
                    done = true;
                    timer.Dispose();
                    subscription.Dispose();
                });
            });
        }

        /// <summary>Subscribes up to `retryCount` times in all while the source ends in error (0: completes empty).</summary>
        public static IObservable<T> Retry<T>(this global::IObservable<T> source, int retryCount)
        {
            return new AnonymousObservable<T>(observer =>
            {
                if (retryCount <= 0)
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var serial = new SerialDisposable();
                int attempts = 0;
                bool disposed = false;
                Action subscribe = null;
                subscribe = () =>
                {
                    attempts++;
                    var current = new SingleAssignmentDisposable();
                    serial.Disposable = current;
                    current.Disposable = source.Subscribe(new AnonymousObserver<T>(observer.OnNext, e =>
                    {
                        if (attempts < retryCount && !disposed) subscribe();
                        else observer.OnError(e);
                    }, observer.OnCompleted));
                };
                subscribe();
                return Disposable.Create(() =>
                {
                    disposed = true;
                    serial.Dispose();
                });
            });
        }

        /// <summary>One subscription to the source shared by all subscribers while any is subscribed.</summary>
        public static IObservable<T> Share<T>(this global::IObservable<T> source)
        {
            return new ConnectableObservable<T>(source, new Subject<T>()).RefCount();
        }

        /// <summary>Connectable: on Connect subscribes the source once and gives every subscriber its last value.</summary>
        public static IConnectableObservable<T> PublishLast<T>(this global::IObservable<T> source)
        {
            return new ConnectableObservable<T>(source, new AsyncSubject<T>());
        }

        /// <summary>Connects on the first subscriber and disconnects when the last one leaves.</summary>
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            int count = 0;
            IDisposable connection = null;
            return new AnonymousObservable<T>(observer =>
            {
                IDisposable subscription = source.Subscribe(observer);
                if (++count == 1) connection = source.Connect();
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (--count == 0)
                    {
                        IDisposable c = connection;
                        connection = null;
                        c?.Dispose();
                    }
                });
            });
        }

        sealed class ConnectableObservable<T> : IConnectableObservable<T>
        {
            readonly global::IObservable<T> m_Source;
            readonly IObservable<T> m_Subject;
            readonly System.IObserver<T> m_Input;
            IDisposable m_Connection;

            public ConnectableObservable(global::IObservable<T> source, Subject<T> subject)
            {
                m_Source = source;
                m_Subject = subject;
                m_Input = subject;
            }

            public ConnectableObservable(global::IObservable<T> source, AsyncSubject<T> subject)
            {
                m_Source = source;
                m_Subject = subject;
                m_Input = subject;
            }

            public IDisposable Subscribe(System.IObserver<T> observer)
            {
                return m_Subject.Subscribe(observer);
            }

            public IDisposable Connect()
            {
                if (m_Connection == null)
                {
                    var connection = new SingleAssignmentDisposable();
                    m_Connection = connection;
                    connection.Disposable = m_Source.Subscribe(m_Input);
                }
                IDisposable current = m_Connection;
                return Disposable.Create(() =>
                {
                    if (m_Connection != current) return;
                    m_Connection = null;
                    current.Dispose();
                });
            }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this global::IObservable<T> source)
        {
            return source.Subscribe(new AnonymousObserver<T>(null, Rethrow, null));
        }

        public static IDisposable Subscribe<T>(this global::IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, Rethrow, null));
        }

        public static IDisposable Subscribe<T>(this global::IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, null));
        }

        public static IDisposable Subscribe<T>(this global::IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
        }

        // An error nobody handles is thrown where it was raised (as UniRx does).
        static void Rethrow(Exception e)
        {
            ExceptionDispatchInfo.Capture(e).Throw();
        }
    }
}
