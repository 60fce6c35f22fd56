// Replacement for UniRx's static Observable factories (UniRx): Return, Empty, Never, Throw, Range, Create, Defer, FromEvent, Merge, CombineLatest, Zip, Concat, handed on to System.Reactive.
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

        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory)
        {
            return Rx.Defer(observableFactory);
        }

        /// <summary>Gives the value at once when subscribed, then completes.</summary>
        public static IObservable<T> Return<T>(T value)
        {
            return Rx.Return(value, System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        public static IObservable<Unit> ReturnUnit()
        {
            return Return(Unit.Default);
        }

        public static IObservable<T> Empty<T>()
        {
            return Rx.Empty<T>(System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        public static IObservable<T> Never<T>()
        {
            return Rx.Never<T>();
        }

        public static IObservable<T> Throw<T>(Exception error)
        {
            return Rx.Throw<T>(error, System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        public static IObservable<int> Range(int start, int count)
        {
            return Rx.Range(start, count, System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        public static IObservable<T> Repeat<T>(T value, int repeatCount)
        {
            return Rx.Repeat(value, repeatCount, System.Reactive.Concurrency.ImmediateScheduler.Instance);
        }

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return Rx.ToObservable(source, System.Reactive.Concurrency.ImmediateScheduler.Instance);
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

        // Concat

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources)
        {
            return Rx.Concat(sources);
        }

        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            Array.Copy(seconds, 0, all, 1, seconds.Length);
            return Rx.Concat(all);
        }

        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Rx.Concat(sources);
        }

        public static IObservable<T> Concat<T>(this IObservable<IObservable<T>> sources)
        {
            return Rx.Concat(sources);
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

        // Zip

        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources)
        {
            return Rx.Zip(sources);
        }

        public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Rx.Zip(sources);
        }

        public static IObservable<TR> Zip<T1, T2, TR>(this IObservable<T1> source1, IObservable<T2> source2, Func<T1, T2, TR> selector)
        {
            return Rx.Zip(source1, source2, selector);
        }

        public static IObservable<TR> Zip<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> selector)
        {
            return Rx.Zip(source1, source2, source3, selector);
        }

        public static IObservable<TR> Zip<T1, T2, T3, T4, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TR> selector)
        {
            return Rx.Zip(source1, source2, source3, source4, selector);
        }

        // WithLatestFrom, Amb, WhenAll

        public static IObservable<TR> WithLatestFrom<TLeft, TRight, TR>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TR> selector)
        {
            return Rx.WithLatestFrom(left, right, selector);
        }

        public static IObservable<T> Amb<T>(params IObservable<T>[] sources)
        {
            return Rx.Amb(sources);
        }

        public static IObservable<T> Amb<T>(this IObservable<T> first, IObservable<T> second)
        {
            return Rx.Amb(first, second);
        }

        /// <summary>The last values of all sources as one array, once all completed.</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Return(new T[0]);
            var lasts = new IObservable<T>[sources.Length];
            for (int i = 0; i < sources.Length; i++) lasts[i] = Rx.LastAsync(sources[i]);
            return Rx.Select(Rx.Zip(lasts), list => { var a = new T[list.Count]; list.CopyTo(a, 0); return a; });
        }

        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return Rx.Select(WhenAll<Unit>(sources), _ => Unit.Default);
        }
    }
}
