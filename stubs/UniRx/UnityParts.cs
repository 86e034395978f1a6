// Stand-in for UniRx (UnityUIComponentExtensions, ObservableWWW, WWWErrorException), written from the game's calls.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        /// <summary>Gives Unit each time the button's onClick is raised.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(handler);
                return Disposable.Create(() => button.onClick.RemoveListener(handler));
            });
        }

        /// <summary>Gives the toggle's current isOn at once, then each value of onValueChanged.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return new AnonymousObservable<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                UnityAction<bool> handler = observer.OnNext;
                toggle.onValueChanged.AddListener(handler);
                return Disposable.Create(() => toggle.onValueChanged.RemoveListener(handler));
            });
        }
    }

    /// <summary>WWW requests as observables: each subscription sends one request; the result comes on a later frame.</summary>
    public static class ObservableWWW
    {
        /// <summary>
        /// Unlike UniRx's GetWWW and PostWWW, which also take optional request headers and a
        /// progress reporter, these two take only the URL (and, for a post, the form), so no
        /// headers can be added and no progress is reported.
        /// </summary>
        public static IObservable<WWW> GetWWW(string url)
        {
            return Fetch(() => new WWW(url));
        }

        public static IObservable<WWW> PostWWW(string url, WWWForm content)
        {
            return Fetch(() => new WWW(url, content));
        }

        // Gives the finished WWW then completes, or a WWWErrorException when it has an error.
        static IObservable<WWW> Fetch(Func<WWW> send)
        {
            return new AnonymousObservable<WWW>(observer =>
            {
                WWW www = send();
                bool finished = false;
                IDisposable poll = FrameClock.Schedule(() =>
                {
                    if (!www.isDone) return true;
                    finished = true;
                    try
                    {
                        if (!string.IsNullOrEmpty(www.error))
                        {
                            observer.OnError(new WWWErrorException(www, www.text));
                        }
                        else
                        {
                            observer.OnNext(www);
                            observer.OnCompleted();
                        }
                    }
                    finally
                    {
                        www.Dispose();
                    }
                    return false;
                });
                return Disposable.Create(() =>
                {
                    poll.Dispose();
                    if (!finished) www.Dispose();
                });
            });
        }
    }

    /// <summary>
    /// Unlike the UniRx class, which also parses the HTTP status code and exposes the response
    /// headers, this stub keeps only the raw error message, the body text and the WWW itself.
    /// </summary>
    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public string Text { get; private set; }
        public WWW WWW { get; private set; }

        public WWWErrorException(WWW www, string text)
            : base(www == null ? "WWW error" : www.error)
        {
            WWW = www;
            RawErrorMessage = www == null ? null : www.error;
            Text = text;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Text) ? RawErrorMessage : RawErrorMessage + " " + Text;
        }
    }
}
