// Stand-in for UniRx's ObservableWWW and Subscribe(onNext): a one-shot observable over the
// engine's WWW, driven by an engine coroutine.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url)
        {
            return new WWWObservable(url);
        }

        private class WWWObservable : IObservable<string>
        {
            private readonly string url;

            public WWWObservable(string url)
            {
                this.url = url;
            }

            public IDisposable Subscribe(IObserver<string> observer)
            {
                Subscription subscription = new Subscription();
                EngineHost.Run(Fetch(new WWW(url), observer, subscription));
                return subscription;
            }

            private IEnumerator Fetch(WWW www, IObserver<string> observer, Subscription subscription)
            {
                yield return www;
                if (subscription.disposed)
                {
                    yield break;
                }
                if (www.error != null)
                {
                    // UniRx reports a failed request as a WWWErrorException; this stub raises a
                    // plain Exception that holds the URL and the error text.
                    observer.OnError(new Exception("WWW " + url + ": " + www.error));
                }
                else
                {
                    observer.OnNext(www.text);
                    observer.OnCompleted();
                }
            }
        }

        private class Subscription : IDisposable
        {
            public bool disposed;

            public void Dispose()
            {
                disposed = true;
            }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        private class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> onNext;

            public ActionObserver(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void OnNext(T value)
            {
                onNext(value);
            }

            /// <summary>
            /// UniRx's Subscribe with only onNext rethrows an error; this stub logs the message as
            /// a warning and carries on.
            /// </summary>
            public void OnError(Exception error)
            {
                Debug.LogWarning(error.Message);
            }

            public void OnCompleted()
            {
            }
        }
    }
}
