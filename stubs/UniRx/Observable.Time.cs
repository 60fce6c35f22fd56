// Replacement for UniRx's time-based operators (UniRx): Timer, Interval, Delay, Throttle, ThrottleFirst, Buffer, on Scheduler.MainThread (the stand-in's frame clock).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        static IScheduler TimeScheduler { get { return Scheduler.MainThread; } }

        /// <summary>Gives 0 once after the due time, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, TimeScheduler);
        }

        /// <summary>Gives 0 after the due time, then 1, 2, ... every period.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return Rx.Timer(dueTime, period, TimeScheduler);
        }

        /// <summary>Gives 0, 1, 2, ... every period, the first one period after subscribing.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, TimeScheduler);
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, TimeScheduler);
        }

        /// <summary>Gives a value once no other value followed it for the due time (the last value on completion).</summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Throttle(source, dueTime, TimeScheduler);
        }

        /// <summary>Gives a value, then drops the values that follow within the due time.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return ThrottleFirst(source, dueTime, TimeScheduler);
        }

        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Create<T>(observer =>
            {
                bool gated = false;
                DateTimeOffset openAt = DateTimeOffset.MinValue;
                return source.Subscribe(new AnonymousObserver<T>(value =>
                {
                    var now = scheduler.Now;
                    if (gated && now < openAt) return;
                    gated = true;
                    openAt = now + dueTime;
                    observer.OnNext(value);
                }, observer.OnError, observer.OnCompleted));
            });
        }

        /// <summary>The values of each time span as one list, every time span (empty lists too).</summary>
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan)
        {
            return Rx.Buffer(source, timeSpan, TimeScheduler);
        }
    }
}
