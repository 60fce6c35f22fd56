// Replacement for UniRx's extension operators (UniRx) that do not depend on time: Where, Select, SelectMany, DistinctUntilChanged, Skip, Take, StartWith, First..., Pairwise, Do, Publish..., handed on to System.Reactive where it matches.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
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

        public static IObservable<TR> OfType<T, TR>(this IObservable<T> source)
        {
            return Rx.Select(Rx.Where(source, x => x is TR), x => (TR)(object)x);
        }

        public static IObservable<TR> Cast<T, TR>(this IObservable<T> source)
        {
            return Rx.Select(source, x => (TR)(object)x);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Select(source, _ => Unit.Default);
        }

        /// <summary>One Unit when the source completes (its values are dropped).</summary>
        public static IObservable<Unit> AsSingleUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Concat(Rx.IgnoreElements(Rx.Select(source, _ => Unit.Default)), Return(Unit.Default));
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Rx.AsObservable(source);
        }

        public static IObservable<T> IgnoreElements<T>(this IObservable<T> source)
        {
            return Rx.IgnoreElements(source);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source, IEqualityComparer<T> comparer)
        {
            return Rx.DistinctUntilChanged(source, comparer);
        }

        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector)
        {
            return Rx.DistinctUntilChanged(source, keySelector);
        }

        public static IObservable<T> Distinct<T>(this IObservable<T> source)
        {
            return Rx.Distinct(source);
        }

        public static IObservable<T> Distinct<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector)
        {
            return Rx.Distinct(source, keySelector);
        }

        // Skip and take

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Rx.Skip(source, count);
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.SkipWhile(source, predicate);
        }

        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.SkipUntil(source, other);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Rx.Take(source, count);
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

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.TakeUntil(source, other);
        }

        public static IObservable<T> TakeLast<T>(this IObservable<T> source, int count)
        {
            return Rx.TakeLast(source, count, System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        // Values first

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value)
        {
            return Rx.StartWith(source, System.Reactive.Concurrency.ImmediateScheduler.Instance, value);
        }

        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values)
        {
            return Rx.StartWith(source, System.Reactive.Concurrency.ImmediateScheduler.Instance, values);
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

        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source)
        {
            return Rx.DefaultIfEmpty(source);
        }

        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source, T defaultValue)
        {
            return Rx.DefaultIfEmpty(source, defaultValue);
        }

        // Single values: UniRx's First, Last and Single are observables that never block (System.Reactive's ...Async).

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

        public static IObservable<T> Last<T>(this IObservable<T> source)
        {
            return Rx.LastAsync(source);
        }

        public static IObservable<T> Last<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.LastAsync(source, predicate);
        }

        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source)
        {
            return Rx.LastOrDefaultAsync(source);
        }

        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.LastOrDefaultAsync(source, predicate);
        }

        public static IObservable<T> Single<T>(this IObservable<T> source)
        {
            return Rx.SingleAsync(source);
        }

        public static IObservable<T> Single<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.SingleAsync(source, predicate);
        }

        public static IObservable<T> SingleOrDefault<T>(this IObservable<T> source)
        {
            return Rx.SingleOrDefaultAsync(source);
        }

        public static IObservable<T> SingleOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.SingleOrDefaultAsync(source, predicate);
        }

        // Whole sequences

        public static IObservable<T[]> ToArray<T>(this IObservable<T> source)
        {
            return Rx.ToArray(source);
        }

        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source)
        {
            return Rx.ToList(source);
        }

        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator)
        {
            return Rx.Scan(source, accumulator);
        }

        public static IObservable<TAcc> Scan<T, TAcc>(this IObservable<T> source, TAcc seed, Func<TAcc, T, TAcc> accumulator)
        {
            return Rx.Scan(source, seed, accumulator);
        }

        public static IObservable<T> Aggregate<T>(this IObservable<T> source, Func<T, T, T> accumulator)
        {
            return Rx.Aggregate(source, accumulator);
        }

        public static IObservable<TAcc> Aggregate<T, TAcc>(this IObservable<T> source, TAcc seed, Func<TAcc, T, TAcc> accumulator)
        {
            return Rx.Aggregate(source, seed, accumulator);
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

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count)
        {
            return Rx.Buffer(source, count);
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count, int skip)
        {
            return Rx.Buffer(source, count, skip);
        }

        public static IObservable<IList<T>> Buffer<T, TBoundary>(this IObservable<T> source, IObservable<TBoundary> windowBoundaries)
        {
            return Rx.Buffer(source, windowBoundaries);
        }

        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources)
        {
            return Rx.Switch(sources);
        }

        // Side effects

        public static IObservable<T> Do<T>(this IObservable<T> source, IObserver<T> observer)
        {
            return Rx.Do(source, observer);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return Rx.Do(source, onNext, onError);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return Rx.Do(source, onNext, onCompleted);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return Rx.Do(source, onNext, onError, onCompleted);
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return Rx.Do(source, _ => { }, onError);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Rx.Do(source, _ => { }, onCompleted);
        }

        /// <summary>Runs the action when the source ends, by completion or error.</summary>
        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate)
        {
            return Rx.Do(source, _ => { }, _ => onTerminate(), onTerminate);
        }

        /// <summary>Runs the action when a subscription starts.</summary>
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe)
        {
            return Rx.Defer(() =>
            {
                onSubscribe();
                return source;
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

        /// <summary>Runs the action after the subscription ends (completion, error or disposal).</summary>
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return Rx.Finally(source, finallyAction);
        }

        // Errors and repetition

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception
        {
            return Rx.Catch(source, errorHandler);
        }

        public static IObservable<T> Catch<T>(this IObservable<T> source, IObservable<T> second)
        {
            return Rx.Catch(source, second);
        }

        /// <summary>Ends quietly on an error.</summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source)
        {
            return Rx.Catch(source, Empty<T>());
        }

        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
        {
            return Rx.Catch<T, TException>(source, e =>
            {
                errorAction(e);
                return Empty<T>();
            });
        }

        public static IObservable<T> Retry<T>(this IObservable<T> source)
        {
            return Rx.Retry(source);
        }

        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount)
        {
            return Rx.Retry(source, retryCount);
        }

        public static IObservable<T> Repeat<T>(this IObservable<T> source)
        {
            return Rx.Repeat(source);
        }

        // Sharing

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
        {
            return Rx.Publish(source);
        }

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source, T initialValue)
        {
            return Rx.Publish(source, initialValue);
        }

        public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source)
        {
            return Rx.PublishLast(source);
        }

        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source)
        {
            return Rx.Replay(source);
        }

        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source, int bufferSize)
        {
            return Rx.Replay(source, bufferSize);
        }

        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            return Rx.RefCount(source);
        }

        /// <summary>Publish().RefCount(): one subscription to the source shared by all observers.</summary>
        public static IObservable<T> Share<T>(this IObservable<T> source)
        {
            return Rx.RefCount(Rx.Publish(source));
        }

        // Threads: everything runs on the frame loop's one thread, so these pass the values straight on.

        /// <summary>As UniRx queues values to the main thread dispatcher, which runs them on its next Update: each value is passed on at the next frame's Update, in order.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return source.SelectMany(x => NextFrame().Select(_ => x));
        }

        /// <summary>Subscriptions are already on the main thread: subscribes straight away.</summary>
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source)
        {
            return source;
        }

        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, System.Reactive.Concurrency.IScheduler scheduler)
        {
            return Rx.ObserveOn(source, scheduler);
        }

        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, System.Reactive.Concurrency.IScheduler scheduler)
        {
            return Rx.SubscribeOn(source, scheduler);
        }
    }
}
