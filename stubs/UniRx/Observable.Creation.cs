// Replacement for UniRx's static Observable factories (UniRx): Return, Empty, Create, FromEvent, Merge, CombineLatest, handed on to System.Reactive.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return Rx.Create<T>(o => subscribe(o) ?? Disposable.Empty);
        }

        /// <summary>A Unit each time the event is raised, while subscribed.</summary>
        public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler)
        {
            return Create<Unit>(o =>
            {
                Action handler = () => o.OnNext(Unit.Default);
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });
        }

        /// <summary>Gives the value at once when subscribed, then completes.</summary>
        public static IObservable<T> Return<T>(T value)
        {
            return Rx.Return(value, System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        public static IObservable<T> Empty<T>()
        {
            return Rx.Empty<T>(System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        // Merge

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return Rx.Merge(sources);
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            Array.Copy(seconds, 0, all, 1, seconds.Length);
            return Rx.Merge(all);
        }

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Rx.Merge(sources);
        }

        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources)
        {
            return Rx.Merge(sources);
        }

        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources, int maxConcurrent)
        {
            return Rx.Merge(sources, maxConcurrent);
        }

        // CombineLatest

        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources)
        {
            return Rx.CombineLatest(sources);
        }

        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Rx.CombineLatest(sources);
        }

        public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> source1, IObservable<T2> source2, Func<T1, T2, TR> selector)
        {
            return Rx.CombineLatest(source1, source2, selector);
        }

        public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> selector)
        {
            return Rx.CombineLatest(source1, source2, source3, selector);
        }

        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TR> selector)
        {
            return Rx.CombineLatest(source1, source2, source3, source4, selector);
        }

        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, T5, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, IObservable<T5> source5, Func<T1, T2, T3, T4, T5, TR> selector)
        {
            return Rx.CombineLatest(source1, source2, source3, source4, source5, selector);
        }

        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, T5, T6, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, IObservable<T5> source5, IObservable<T6> source6, Func<T1, T2, T3, T4, T5, T6, TR> selector)
        {
            return Rx.CombineLatest(source1, source2, source3, source4, source5, source6, selector);
        }

        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, T5, T6, T7, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, IObservable<T5> source5, IObservable<T6> source6, IObservable<T7> source7, Func<T1, T2, T3, T4, T5, T6, T7, TR> selector)
        {
            return Rx.CombineLatest(source1, source2, source3, source4, source5, source6, source7, selector);
        }
    }
}
