// Replacement for UniRx's Subscribe overloads (UniRx), for game files that import UniRx without System; where System is imported, System.Reactive's own overloads win (see OverloadTag).
using System;

namespace UniRx
{
    /// <summary>
    /// Never passed by callers. The optional parameter of this type makes System.ObservableExtensions' identical
    /// Subscribe overloads the better match wherever both namespaces are imported, so the calls are not ambiguous.
    /// </summary>
    public sealed class OverloadTag
    {
        OverloadTag() { }
    }

    /// <summary>An observer made of delegates.</summary>
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        bool isStopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!isStopped) onNext(value);
        }

        public void OnError(Exception error)
        {
            if (isStopped) return;
            isStopped = true;
            onError(error);
        }

        public void OnCompleted()
        {
            if (isStopped) return;
            isStopped = true;
            onCompleted();
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, OverloadTag unused = null)
        {
            return System.ObservableExtensions.Subscribe(source);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, OverloadTag unused = null)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }
    }
}
