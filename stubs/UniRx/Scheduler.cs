// Replacement for UniRx's Scheduler (UniRx): Scheduler.MainThread, an Rx IScheduler on the stand-in's frame clock (Time.time), whose due work runs in the frame's Update hooks.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        static readonly FrameScheduler mainThread = new FrameScheduler(false);
        static readonly FrameScheduler mainThreadIgnoreTimeScale = new FrameScheduler(true);

        /// <summary>Game time (Time.time, scaled): what the time operators (Timer, Interval, Delay, Throttle, Buffer...) run on.</summary>
        public static FrameScheduler MainThread { get { return mainThread; } }

        /// <summary>Unscaled time (Time.unscaledTime).</summary>
        public static FrameScheduler MainThreadIgnoreTimeScale { get { return mainThreadIgnoreTimeScale; } }
    }

    /// <summary>
    /// An Rx scheduler whose clock is the stand-in's frame clock. Work due at or before the current time runs in the
    /// next Update hooks of Host.Frame, earliest due first, then in the order it was scheduled.
    /// </summary>
    public sealed class FrameScheduler : IScheduler, IServiceProvider, IStopwatchProvider
    {
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        const double Tolerance = 1e-4;

        readonly bool ignoreTimeScale;
        readonly List<Item> queue = new List<Item>();
        long nextSequence;

        internal FrameScheduler(bool ignoreTimeScale)
        {
            this.ignoreTimeScale = ignoreTimeScale;
        }

        double NowSeconds { get { return ignoreTimeScale ? Time.unscaledTime : Time.time; } }

        /// <summary>
        /// In this stub, Now is a fixed start point plus game time or unscaled time. UniRx's
        /// main-thread scheduler reports the wall clock instead.
        /// </summary>
        public DateTimeOffset Now { get { return Epoch + TimeSpan.FromSeconds(NowSeconds); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Enqueue(NowSeconds, state, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            double delay = dueTime.TotalSeconds;
            if (delay < 0) delay = 0;
            return Enqueue(NowSeconds + delay, state, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Enqueue((dueTime - Epoch).TotalSeconds, state, action);
        }

        public IStopwatch StartStopwatch()
        {
            return new FrameStopwatch(this);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IStopwatchProvider)) return this;
            return null;
        }

        IDisposable Enqueue<TState>(double due, TState state, Func<IScheduler, TState, IDisposable> action)
        {
            FrameTicker.EnsureHooked();
            var item = new Item(this, due, nextSequence++, () => action(this, state));
            queue.Add(item);
            return item;
        }

        /// <summary>Runs every action that is due now, including ones they schedule that are due too.</summary>
        internal void RunDue()
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                double now = NowSeconds + Tolerance;
                Item next = null;
                foreach (var item in queue)
                {
                    if (item.Due > now) continue;
                    if (next == null || item.Due < next.Due || (item.Due == next.Due && item.Sequence < next.Sequence))
                        next = item;
                }
                if (next == null) return;
                queue.Remove(next);
                next.Run();
            }
        }

        internal void Clear()
        {
            foreach (var item in queue) item.Cancel();
            queue.Clear();
        }

        sealed class Item : IDisposable
        {
            readonly FrameScheduler owner;
            public readonly double Due;
            public readonly long Sequence;
            Func<IDisposable> work;
            IDisposable result;
            bool disposed;

            public Item(FrameScheduler owner, double due, long sequence, Func<IDisposable> work)
            {
                this.owner = owner;
                Due = due;
                Sequence = sequence;
                this.work = work;
            }

            public void Run()
            {
                var w = work;
                work = null;
                if (disposed || w == null) return;
                result = w();
                if (disposed && result != null) result.Dispose();
            }

            public void Cancel() { disposed = true; work = null; }

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                if (work != null) owner.queue.Remove(this);
                work = null;
                if (result != null) result.Dispose();
            }
        }

        sealed class FrameStopwatch : IStopwatch
        {
            readonly FrameScheduler scheduler;
            readonly double start;

            public FrameStopwatch(FrameScheduler scheduler)
            {
                this.scheduler = scheduler;
                start = scheduler.NowSeconds;
            }

            public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(Math.Max(0, scheduler.NowSeconds - start)); } }
        }
    }
}
