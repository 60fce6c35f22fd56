// Replacement for UniRx's time-based operators (UniRx): Timer, Interval, Delay, Throttle, ThrottleFirst, Buffer, Sample, Timeout, on Scheduler.MainThread (the stand-in's frame clock).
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

        public static IObservable<long> Timer(DateTimeOffset dueTime)
        {
            return Rx.Timer(dueTime, TimeScheduler);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Timer(dueTime, scheduler);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler)
        {
            return Rx.Timer(dueTime, period, scheduler);
        }

        /// <summary>Gives 0, 1, 2, ... every period, the first one period after subscribing.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, TimeScheduler);
        }

        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler)
        {
            return Rx.Interval(period, scheduler);
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, TimeScheduler);
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Delay(source, dueTime, scheduler);
        }

        /// <summary>Subscribes to the source after the due time.</summary>
        public static IObservable<T> DelaySubscription<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.DelaySubscription(source, dueTime, TimeScheduler);
        }

        /// <summary>Gives a value once no other value followed it for the due time (the last value on completion).</summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Throttle(source, dueTime, TimeScheduler);
        }

        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Throttle(source, dueTime, scheduler);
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

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan, int count)
        {
            return Rx.Buffer(source, timeSpan, count, TimeScheduler);
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan, TimeSpan timeShift)
        {
            return Rx.Buffer(source, timeSpan, timeShift, TimeScheduler);
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan, IScheduler scheduler)
        {
            return Rx.Buffer(source, timeSpan, scheduler);
        }

        /// <summary>Every interval, the latest value if a new one came.</summary>
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval)
        {
            return Rx.Sample(source, interval, TimeScheduler);
        }

        public static IObservable<T> Sample<T, TSample>(this IObservable<T> source, IObservable<TSample> sampler)
        {
            return Rx.Sample(source, sampler);
        }

        /// <summary>Fails with a TimeoutException when no value comes within the due time.</summary>
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Timeout(source, dueTime, TimeScheduler);
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, TimeSpan duration)
        {
            return Rx.Skip(source, duration, TimeScheduler);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, TimeSpan duration)
        {
            return Rx.Take(source, duration, TimeScheduler);
        }

        public static IObservable<System.Reactive.TimeInterval<T>> TimeInterval<T>(this IObservable<T> source)
        {
            return Rx.TimeInterval(source, TimeScheduler);
        }

        public static IObservable<System.Reactive.Timestamped<T>> Timestamp<T>(this IObservable<T> source)
        {
            return Rx.Timestamp(source, TimeScheduler);
        }
    }
}
