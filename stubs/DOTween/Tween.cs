// Replacement for DOTween's Tween and Tweener (DOTween): the time model shared by tweens and sequences (delay, loops, ease, callbacks, completion).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A callback with no arguments, run by a tween (OnUpdate, OnComplete, ...).</summary>
    public delegate void TweenCallback();

    /// <summary>How a tween repeats: from the start each time, back and forth, or adding its change every loop.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    /// <summary>How DORotate turns toward its end value.</summary>
    public enum RotateMode
    {
        /// <summary>The shortest way, never beyond 360 degrees.</summary>
        Fast,
        /// <summary>Through the euler angles as given, even beyond 360 degrees.</summary>
        FastBeyond360,
        /// <summary>The end value is added around the world axes.</summary>
        WorldAxisAdd,
        /// <summary>The end value is added around the object's own axes.</summary>
        LocalAxisAdd
    }

    /// <summary>
    /// Base of every tween and sequence. Time runs in seconds: an optional delay, then duration per loop for
    /// the given number of loops (-1 is infinite). A running tween is advanced by TweenManager on every
    /// frame after the one it was created in; a tween placed in a Sequence is advanced by it only.
    /// </summary>
    public abstract class Tween
    {
        internal const double Epsilon = 1e-6;

        /// <summary>The target given by a shortcut (a destroyed Unity target kills the tween).</summary>
        public object target;

        internal Ease easeType;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true;
        internal double duration;

        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool startupDone;
        internal bool isComplete;
        internal bool delayComplete;
        internal double elapsedDelay;
        internal double fullPosition;
        internal int completedLoops;
        internal int creationFrame;
        internal Sequence parent;

        internal Tween()
        {
            creationFrame = Time.frameCount;
        }

        /// <summary>Length of all loops, without the delay (infinite for -1 loops).</summary>
        internal double TotalDuration
        {
            get { return loops < 0 ? double.PositiveInfinity : duration * loops; }
        }

        /// <summary>Length this tween takes inside a sequence: its delay plus all its loops.</summary>
        internal double SequencedDuration
        {
            get { return delay + duration * Math.Max(1, loops); }
        }

        /// <summary>Captures start values (tweeners) the first time the tween plays.</summary>
        internal abstract void DoStartup();

        /// <summary>Moves the tween's content from its old full position to the new one.</summary>
        internal abstract void ApplyPosition(double from, double to);

        /// <summary>Kills nested tweens (sequences).</summary>
        internal virtual void KillChildren() { }

        /// <summary>Splits a full position into the loop index and the position in that loop.</summary>
        internal void Split(double full, out int loop, out double pos)
        {
            double total = TotalDuration;
            if (duration <= 0 || full >= total)
            {
                loop = loops < 0 ? 0 : Math.Max(0, loops - 1);
                pos = duration;
                return;
            }
            loop = (int)Math.Floor(full / duration);
            pos = full - loop * duration;
            if (pos < 0) pos = 0;
        }

        /// <summary>Advances a running top-level tween by dt seconds (delay first).</summary>
        internal void Step(double dt)
        {
            if (!active || !isPlaying) return;
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon) return;
                dt = Math.Max(0, elapsedDelay - delay);
                elapsedDelay = delay;
                delayComplete = true;
            }
            MoveTo(fullPosition + dt);
        }

        /// <summary>Moves the tween inside its parent sequence: local is the time since its insert point, delay included.</summary>
        internal void GotoFromParent(double local)
        {
            if (!active) return;
            double inner = local - delay;
            if (inner < 0)
            {
                if (!startupDone) return;
                inner = 0;
            }
            double total = TotalDuration;
            if (inner >= total - Epsilon) inner = total;
            if (startupDone && inner == fullPosition && (isComplete || inner < total)) return;
            MoveTo(inner);
        }

        /// <summary>Goes to a full position (0..TotalDuration), firing OnUpdate and OnComplete as crossed.</summary>
        internal void MoveTo(double to)
        {
            if (!active) return;
            if (!startupDone)
            {
                startupDone = true;
                if (!SafeStartup()) return;
                Invoke(onStart);
                if (!active) return;
            }
            double total = TotalDuration;
            if (to < 0) to = 0;
            if (to >= total - Epsilon) to = total;
            double from = fullPosition;
            int prevLoops = completedLoops;
            fullPosition = to;
            if (to >= total)
            {
                completedLoops = loops;
            }
            else
            {
                completedLoops = duration > 0 ? (int)Math.Floor(to / duration) : 0;
                isComplete = false;
            }
            ApplyPosition(from, to);
            if (!active) return;
            Invoke(onUpdate);
            if (to > from || (to >= total && !isComplete))
            {
                for (int i = prevLoops; i < completedLoops && active; i++)
                    Invoke(onStepComplete);
            }
            if (to >= total && !isComplete && active)
            {
                isComplete = true;
                if (parent == null) isPlaying = false;
                Invoke(onComplete);
            }
        }

        bool SafeStartup()
        {
            try
            {
                DoStartup();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                KillInternal();
                return false;
            }
        }

        /// <summary>Runs a callback; an exception is logged and the tween goes on, as DOTween's safe mode does.</summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Kills the tween (and its nested tweens), firing OnKill once.</summary>
        internal void KillInternal()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            KillChildren();
            Invoke(onKill);
        }

        /// <summary>Goes to the end, firing the callbacks on the way; kills it afterwards if autoKill.</summary>
        internal void CompleteInternal()
        {
            if (!active || parent != null || loops < 0) return;
            delayComplete = true;
            elapsedDelay = delay;
            if (!isComplete) MoveTo(TotalDuration);
            if (active && autoKill) KillInternal();
        }
    }

    /// <summary>A tween that changes one value from a start to an end.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            easeType = Ease.OutQuad;
        }

        /// <summary>Sets the value for the eased time (eased), the plain time (raw) and the loops already added (Incremental).</summary>
        internal abstract void ApplyValue(float eased, float raw, int incrementalLoops);

        internal override void ApplyPosition(double from, double to)
        {
            int loop;
            double pos;
            Split(to, out loop, out pos);
            float raw = duration > 0 ? (float)(pos / duration) : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) raw = 1f - raw;
            int inc = loopType == LoopType.Incremental ? loop : 0;
            float eased = EaseManager.Evaluate(easeType, raw);
            try
            {
                ApplyValue(eased, raw, inc);
            }
            catch (Exception e)
            {
                // A setter on a destroyed or broken target: the exception is logged and the tween dies, as in DOTween's safe mode.
                Debug.LogException(e);
                KillInternal();
            }
        }
    }
}
