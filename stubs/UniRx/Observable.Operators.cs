// Replacement for UniRx's extension operators (UniRx) that do not depend on time: Where, Select, SelectMany, DistinctUntilChanged, Skip, TakeWhile, StartWith, First, FirstOrDefault, Pairwise, DoOnCancel, AsUnitObservable, ObserveOnMainThread, handed on to System.Reactive where it matches.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Filtering and projection

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
        {
            return Rx.SelectMany(source, other);
        }

        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector)
        {
            return Rx.SelectMany(source, collectionSelector, resultSelector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Select(source, _ => Unit.Default);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        // Skip and take

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.TakeUntil(source, other);
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.SkipWhile(source, predicate);
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Rx.Skip(source, count);
        }

        /// <summary>Passes values while the predicate holds; completes at the first value for which it does not.</summary>
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.TakeWhile(source, predicate);
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, int, bool> predicate)
        {
            return Rx.TakeWhile(source, predicate);
        }

        // Values first

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value)
        {
            return Rx.StartWith(source, System.Reactive.Concurrency.ImmediateScheduler.Instance, value);
        }

        public static IObservable<T> StartWith<T>(this IObservable<T> source, IEnumerable<T> values)
        {
            return Rx.StartWith(source, System.Reactive.Concurrency.ImmediateScheduler.Instance, values);
        }

        /// <summary>Calls the factory at each subscription and gives its value first.</summary>
        public static IObservable<T> StartWith<T>(this IObservable<T> source, Func<T> valueFactory)
        {
            return Rx.Defer(() => Rx.StartWith(source, System.Reactive.Concurrency.ImmediateScheduler.Instance, valueFactory()));
        }

        // Single values: UniRx's First and FirstOrDefault are observables that never block (System.Reactive's ...Async).

        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return Rx.FirstAsync(source);
        }

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.FirstAsync(source, predicate);
        }

        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
        {
            return Rx.FirstOrDefaultAsync(source);
        }

        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.FirstOrDefaultAsync(source, predicate);
        }

        /// <summary>Each value with the one before it (the first value only becomes a Previous).</summary>
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source)
        {
            return Pairwise(source, (previous, current) => new Pair<T>(previous, current));
        }

        public static IObservable<TR> Pairwise<T, TR>(this IObservable<T> source, Func<T, T, TR> selector)
        {
            return Rx.Create<TR>(observer =>
            {
                bool hasPrevious = false;
                T previous = default(T);
                return source.Subscribe(new AnonymousObserver<T>(value =>
                {
                    if (!hasPrevious)
                    {
                        hasPrevious = true;
                        previous = value;
                        return;
                    }
                    TR result;
                    try
                    {
                        result = selector(previous, value);
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return;
                    }
                    previous = value;
                    observer.OnNext(result);
                }, observer.OnError, observer.OnCompleted));
            });
        }

        /// <summary>Runs the action when a subscription is disposed before the source completed or failed.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel)
        {
            return Rx.Create<T>(observer =>
            {
                bool terminated = false;
                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    observer.OnNext,
                    e => { terminated = true; observer.OnError(e); },
                    () => { terminated = true; observer.OnCompleted(); }));
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (!terminated) onCancel();
                });
            });
        }

        // Threads: everything runs on the frame loop's one thread.

        /// <summary>As UniRx queues values to the main thread dispatcher, which runs them on its next Update: each value is passed on at the next frame's Update, in order.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return source.SelectMany(x => NextFrame().Select(_ => x));
        }
    }
}
