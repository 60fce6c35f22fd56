// Replacement for UniRx.Diagnostics (UniRx): the Debug() operator, which logs every notification and subscription of a stream through UnityEngine.Debug.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Diagnostics
{
    public static class ObservableDebugExtensions
    {
        /// <summary>Logs OnNext, OnError, OnCompleted, subscription and disposal with the label, passing everything on.</summary>
        public static IObservable<T> Debug<T>(this IObservable<T> source, string label = null)
        {
            string prefix = label == null ? "" : "[" + label + "]";
            return Rx.Create<T>(observer =>
            {
                UnityEngine.Debug.Log(prefix + "OnSubscribe");
                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value =>
                    {
                        UnityEngine.Debug.Log(prefix + "OnNext(" + value + ")");
                        observer.OnNext(value);
                    },
                    error =>
                    {
                        UnityEngine.Debug.Log(prefix + "OnError(" + error + ")");
                        observer.OnError(error);
                    },
                    () =>
                    {
                        UnityEngine.Debug.Log(prefix + "OnCompleted()");
                        observer.OnCompleted();
                    }));
                return Disposable.Create(() =>
                {
                    UnityEngine.Debug.Log(prefix + "OnCancel");
                    subscription.Dispose();
                });
            });
        }
    }
}
