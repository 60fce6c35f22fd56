// Replacement for UniRx's frame-based operators (UniRx): EveryUpdate, EveryApplicationPause, NextFrame, TimerFrame, DelayFrame, ThrottleFrame, ThrottleFirstFrame, BatchFrame, ObserveEveryValueChanged, counted in the stand-in Host's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // A frame operator notes Time.frameCount when a value arrives and acts in the first tick of its phase at which
        // Time.frameCount has reached that frame plus its frame count. Values that arrive between two Host.Frame calls
        // belong to the frame just run, so "1 frame later" is the next Host.Frame.

        static IObservable<long> EveryPhase(FramePhase phase)
        {
            return Rx.Create<long>(observer =>
            {
                int subscribedFrame = Time.frameCount;
                return FrameTicker.Register(phase, () =>
                {
                    // This stub sends Time.frameCount. UniRx's EveryUpdate instead sends a count
                    // that starts at 0 on the first frame after subscribing.
                    if (Time.frameCount > subscribedFrame)
                        observer.OnNext(Time.frameCount);
                });
            });
        }

        /// <summary>Time.frameCount in every frame's Update, from the frame after subscribing.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return EveryPhase(FramePhase.Update);
        }

        /// <summary>True when the application pauses, false when it resumes (sent by the host through MainThreadDispatcher.ApplicationPause).</summary>
        public static IObservable<bool> EveryApplicationPause()
        {
            return Rx.Defer(() => MainThreadDispatcher.OnApplicationPauseAsObservable());
        }

        /// <summary>One Unit in the next frame, then completes.</summary>
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Select(TimerFrame(1, frameCountType), _ => Unit.Default);
        }

        /// <summary>0 once, the given number of frames after subscribing, then completes.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (dueTimeFrameCount < 0) throw new ArgumentOutOfRangeException("dueTimeFrameCount");
            var phase = FrameTicker.ToPhase(frameCountType);
            return Rx.Create<long>(observer =>
            {
                int dueFrame = Time.frameCount + dueTimeFrameCount;
                IDisposable registration = null;
                registration = FrameTicker.Register(phase, () =>
                {
                    if (Time.frameCount < dueFrame) return;
                    registration.Dispose();
                    observer.OnNext(0L);
                    observer.OnCompleted();
                });
                return registration;
            });
        }

        /// <summary>Each notification the given number of frames after it came (errors at once).</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (frameCount < 0) throw new ArgumentOutOfRangeException("frameCount");
            var phase = FrameTicker.ToPhase(frameCountType);
            return Rx.Create<T>(observer =>
            {
                var queue = new Queue<KeyValuePair<int, Action>>();
                IDisposable registration = null;
                bool stopped = false;

                Action tick = () =>
                {
                    while (queue.Count > 0 && !stopped && Time.frameCount >= queue.Peek().Key)
                        queue.Dequeue().Value();
                    if (queue.Count == 0 && registration != null)
                    {
                        registration.Dispose();
                        registration = null;
                    }
                };
                Action<Action> enqueue = action =>
                {
                    queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount + frameCount, action));
                    if (registration == null) registration = FrameTicker.Register(phase, tick);
                };

                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value => enqueue(() => observer.OnNext(value)),
                    error =>
                    {
                        stopped = true;
                        queue.Clear();
                        observer.OnError(error);
                    },
                    () => enqueue(observer.OnCompleted)));

                return Disposable.Create(() =>
                {
                    stopped = true;
                    subscription.Dispose();
                    if (registration != null) registration.Dispose();
                    queue.Clear();
                });
            });
        }

        /// <summary>Gives a value once no other value followed it for the given number of frames (the last value on completion).</summary>
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (frameCount < 0) throw new ArgumentOutOfRangeException("frameCount");
            var phase = FrameTicker.ToPhase(frameCountType);
            return Rx.Create<T>(observer =>
            {
                T latest = default(T);
                bool hasValue = false;
                int dueFrame = 0;
                IDisposable registration = null;

                Action stopTicking = () =>
                {
                    if (registration != null) registration.Dispose();
                    registration = null;
                };
                Action tick = () =>
                {
                    if (!hasValue || Time.frameCount < dueFrame) return;
                    hasValue = false;
                    stopTicking();
                    var value = latest;
                    latest = default(T);
                    observer.OnNext(value);
                };

                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value =>
                    {
                        latest = value;
                        hasValue = true;
                        dueFrame = Time.frameCount + frameCount;
                        if (registration == null) registration = FrameTicker.Register(phase, tick);
                    },
                    error =>
                    {
                        stopTicking();
                        hasValue = false;
                        observer.OnError(error);
                    },
                    () =>
                    {
                        stopTicking();
                        if (hasValue)
                        {
                            hasValue = false;
                            observer.OnNext(latest);
                        }
                        observer.OnCompleted();
                    }));

                return Disposable.Create(() =>
                {
                    stopTicking();
                    subscription.Dispose();
                });
            });
        }

        /// <summary>Gives a value, then drops the values that follow until the given number of frames has passed.</summary>
        public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (frameCount < 0) throw new ArgumentOutOfRangeException("frameCount");
            return Rx.Create<T>(observer =>
            {
                bool gated = false;
                int openFrame = 0;
                return source.Subscribe(new AnonymousObserver<T>(value =>
                {
                    // frameCountType is ignored here. The gate reopens by comparing
                    // Time.frameCount only when a value arrives. UniRx instead reopens the gate
                    // with a frame timer in the chosen phase.
                    if (gated && Time.frameCount < openFrame) return;
                    gated = true;
                    openFrame = Time.frameCount + frameCount;
                    observer.OnNext(value);
                }, observer.OnError, observer.OnCompleted));
            });
        }

        /// <summary>
        /// From the first value of a batch, collects values until the given number of frames has passed, then gives them
        /// as one list (what is left is given on completion).
        /// </summary>
        public static IObservable<IList<T>> BatchFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (frameCount < 0) throw new ArgumentOutOfRangeException("frameCount");
            var phase = FrameTicker.ToPhase(frameCountType);
            return Rx.Create<IList<T>>(observer =>
            {
                List<T> batch = null;
                int dueFrame = 0;
                IDisposable registration = null;

                Action stopTicking = () =>
                {
                    if (registration != null) registration.Dispose();
                    registration = null;
                };
                Action tick = () =>
                {
                    if (batch == null || Time.frameCount < dueFrame) return;
                    var full = batch;
                    batch = null;
                    stopTicking();
                    observer.OnNext(full);
                };

                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value =>
                    {
                        if (batch == null)
                        {
                            batch = new List<T>();
                            dueFrame = Time.frameCount + frameCount;
                            if (registration == null) registration = FrameTicker.Register(phase, tick);
                        }
                        batch.Add(value);
                    },
                    error =>
                    {
                        stopTicking();
                        batch = null;
                        observer.OnError(error);
                    },
                    () =>
                    {
                        stopTicking();
                        if (batch != null)
                        {
                            var full = batch;
                            batch = null;
                            observer.OnNext(full);
                        }
                        observer.OnCompleted();
                    }));

                return Disposable.Create(() =>
                {
                    stopTicking();
                    subscription.Dispose();
                });
            });
        }

        /// <summary>
        /// Gives the selected property of the source at once, then again each frame it changed. Completes when the
        /// source is null or a destroyed UnityEngine.Object.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update, IEqualityComparer<TProperty> comparer = null)
            where TSource : class
        {
            var phase = FrameTicker.ToPhase(frameCountType);
            var equality = comparer ?? EqualityComparer<TProperty>.Default;
            return Rx.Create<TProperty>(observer =>
            {
                if (IsGone(source))
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                TProperty current = propertySelector(source);
                observer.OnNext(current);
                IDisposable registration = null;
                registration = FrameTicker.Register(phase, () =>
                {
                    if (IsGone(source))
                    {
                        registration.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    TProperty next;
                    try
                    {
                        next = propertySelector(source);
                    }
                    catch (Exception e)
                    {
                        registration.Dispose();
                        observer.OnError(e);
                        return;
                    }
                    if (equality.Equals(current, next)) return;
                    current = next;
                    observer.OnNext(next);
                });
                return registration;
            });
        }

        static bool IsGone(object source)
        {
            if (source == null) return true;
            var unityObject = source as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }
}
