// Replacement for UniRx's main-thread loop (UniRx): the frame ticker behind the frame operators, run from the stand-in Host's per-frame hooks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>The parts of a frame a callback can tick in, in the order Host.Frame runs them.</summary>
    internal enum FramePhase
    {
        FixedUpdate = 0,
        Update = 1,
        LateUpdate = 2,
        EndOfFrame = 3,
    }

    /// <summary>
    /// Runs registered callbacks once per frame in one phase, until their registration is disposed. A callback
    /// registered while its phase is running starts with the next frame. Static state is dropped on Host.Reset.
    /// </summary>
    internal static class FrameTicker
    {
        static readonly List<Entry>[] entries = { new List<Entry>(), new List<Entry>(), new List<Entry>(), new List<Entry>() };
        static bool hooked;

        internal static FramePhase ToPhase(FrameCountType type)
        {
            switch (type)
            {
                case FrameCountType.FixedUpdate: return FramePhase.FixedUpdate;
                case FrameCountType.EndOfFrame: return FramePhase.EndOfFrame;
                default: return FramePhase.Update;
            }
        }

        /// <summary>Calls tick in every frame's given phase until the returned registration is disposed.</summary>
        public static IDisposable Register(FramePhase phase, Action tick)
        {
            EnsureHooked();
            var entry = new Entry(tick);
            entries[(int)phase].Add(entry);
            return entry;
        }

        internal static void EnsureHooked()
        {
            if (hooked) return;
            hooked = true;
            Host.FixedUpdateHooks += () => Run(FramePhase.FixedUpdate);
            Host.UpdateHooks += () =>
            {
                Scheduler.MainThread.RunDue();
                Scheduler.MainThreadIgnoreTimeScale.RunDue();
                Run(FramePhase.Update);
            };
            Host.LateUpdateHooks += () => Run(FramePhase.LateUpdate);
            Host.EndOfFrameHooks += () => Run(FramePhase.EndOfFrame);
            Host.Resetting += Reset;
        }

        static void Run(FramePhase phase)
        {
            var list = entries[(int)phase];
            if (list.Count == 0) return;
            var snapshot = list.ToArray();
            try
            {
                foreach (var e in snapshot)
                    if (!e.Disposed) e.Tick();
            }
            finally
            {
                list.RemoveAll(e => e.Disposed);
            }
        }

        static void Reset()
        {
            foreach (var list in entries)
            {
                foreach (var e in list) e.Disposed = true;
                list.Clear();
            }
            Scheduler.MainThread.Clear();
            Scheduler.MainThreadIgnoreTimeScale.Clear();
            MainThreadDispatcher.Reset();
        }

        sealed class Entry : IDisposable
        {
            readonly Action tick;
            public bool Disposed;

            public Entry(Action tick) { this.tick = tick; }

            public void Tick() { tick(); }
            public void Dispose() { Disposed = true; }
        }
    }

    /// <summary>UniRx's dispatcher, reduced to the application pause notifications the host sends through ApplicationPause.</summary>
    public static class MainThreadDispatcher
    {
        static Subject<bool> onApplicationPause = new Subject<bool>();

        /// <summary>Stand-in entry: the application was paused (true) or resumed (false).</summary>
        public static void ApplicationPause(bool pause)
        {
            onApplicationPause.OnNext(pause);
        }

        public static IObservable<bool> OnApplicationPauseAsObservable()
        {
            FrameTicker.EnsureHooked();
            return onApplicationPause;
        }

        internal static void Reset()
        {
            onApplicationPause = new Subject<bool>();
        }
    }
}
