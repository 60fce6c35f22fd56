// Replacement for UniRx's subjects (UniRx): Subject<T> and the observer list the reactive types share (one thread, no locking).
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult>
    {
    }

    public interface ISubject<T> : ISubject<T, T>
    {
    }

    /// <summary>The observers of one source; notifications go to a snapshot so observers may unsubscribe meanwhile.</summary>
    internal sealed class ObserverList<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public IDisposable Add(IObserver<T> observer)
        {
            var entry = new Entry(this, observer);
            observers.Add(entry);
            return entry;
        }

        public void Clear() { observers.Clear(); }

        public void OnNext(T value)
        {
            if (observers.Count == 0) return;
            foreach (var o in observers.ToArray())
                o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            var all = observers.ToArray();
            observers.Clear();
            foreach (var o in all) o.OnError(error);
        }

        public void OnCompleted()
        {
            var all = observers.ToArray();
            observers.Clear();
            foreach (var o in all) o.OnCompleted();
        }

        sealed class Entry : IObserver<T>, IDisposable
        {
            ObserverList<T> owner;
            readonly IObserver<T> observer;

            public Entry(ObserverList<T> owner, IObserver<T> observer)
            {
                this.owner = owner;
                this.observer = observer;
            }

            public void OnNext(T value) { if (owner != null) observer.OnNext(value); }
            public void OnError(Exception error) { if (owner != null) { owner = null; observer.OnError(error); } }
            public void OnCompleted() { if (owner != null) { owner = null; observer.OnCompleted(); } }

            public void Dispose()
            {
                var o = owner;
                owner = null;
                if (o != null) o.observers.Remove(this);
            }
        }
    }

    /// <summary>Passes every notification on to its current observers.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly ObserverList<T> observers = new ObserverList<T>();
        bool isStopped;
        Exception lastError;
        bool isDisposed;

        public void OnNext(T value)
        {
            if (isStopped) return;
            observers.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (error == null) throw new ArgumentNullException("error");
            if (isStopped) return;
            isStopped = true;
            lastError = error;
            observers.OnError(error);
        }

        public void OnCompleted()
        {
            if (isStopped) return;
            isStopped = true;
            observers.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            if (isDisposed) throw new ObjectDisposedException("Subject");
            if (isStopped)
            {
                if (lastError != null) observer.OnError(lastError);
                else observer.OnCompleted();
                return Disposable.Empty;
            }
            return observers.Add(observer);
        }

        public void Dispose()
        {
            isDisposed = true;
            // In this stub, setting isStopped makes any later OnNext, OnError or OnCompleted do
            // nothing. In UniRx, those calls throw ObjectDisposedException once the subject is
            // disposed.
            isStopped = true;
            observers.Clear();
        }
    }
}
