// Replacement for DOTween's TweenExtensions (DOTween): controlling and querying a tween (Kill, Complete, Pause, Play, Restart, Rewind, Goto, IsActive, IsPlaying, Duration, Elapsed).
namespace DG.Tweening
{
    /// <summary>
    /// Control and query calls. They do nothing on a null or killed tween, nor on a tween nested in a sequence
    /// (the sequence controls it).
    /// </summary>
    public static class TweenExtensions
    {
        static bool Controllable(Tween t)
        {
            return t != null && t.active && t.parent == null;
        }

        /// <summary>Kills the tween; with complete, it first goes to its end (firing OnComplete). OnKill runs.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Controllable(t)) return;
            if (complete) t.CompleteInternal();
            t.KillInternal();
        }

        /// <summary>Goes to the end at once, firing OnUpdate and OnComplete; autoKill tweens are then killed.</summary>
        public static void Complete(this Tween t)
        {
            if (!Controllable(t)) return;
            t.CompleteInternal();
        }

        /// <summary>Stops advancing the tween where it is.</summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            if (Controllable(t)) t.isPlaying = false;
            return t;
        }

        /// <summary>Resumes a paused tween (a completed one stays complete).</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (Controllable(t) && !t.isComplete) t.isPlaying = true;
            return t;
        }

        /// <summary>Pauses if playing, plays if paused.</summary>
        public static void TogglePause(this Tween t)
        {
            if (!Controllable(t)) return;
            if (t.isPlaying) t.Pause();
            else t.Play();
        }

        /// <summary>Goes back to the start and plays again (the delay too unless includeDelay is false).</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!Controllable(t)) return;
            t.RewindInternal(includeDelay);
            if (t.active) t.isPlaying = true;
        }

        /// <summary>Goes back to the start (values at their start) and pauses.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!Controllable(t)) return;
            t.RewindInternal(includeDelay);
            t.isPlaying = false;
        }

        /// <summary>Goes to the given time (loops included, delay excluded); plays from there if andPlay, else pauses.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (!Controllable(t)) return;
            t.delayComplete = true;
            t.elapsedDelay = t.delay;
            t.MoveTo(to);
            if (!t.active) return;
            t.isPlaying = andPlay && !t.isComplete;
            if (t.isComplete && t.autoKill) t.KillInternal();
        }

        /// <summary>True until the tween is killed.</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        /// <summary>True while the tween is alive, not paused and not complete (true from its creation).</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        /// <summary>True once the tween has reached its end (and stays alive only if autoKill is off).</summary>
        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.isComplete;
        }

        /// <summary>Seconds of one loop, or of all loops (infinite for -1), without the delay.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            if (!includeLoops) return (float)t.duration;
            return t.loops < 0 ? float.PositiveInfinity : (float)(t.duration * t.loops);
        }

        /// <summary>Seconds played (of all loops, or of the current loop), without the delay.</summary>
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            if (includeLoops) return (float)t.fullPosition;
            int loop;
            double pos;
            t.Split(t.fullPosition, out loop, out pos);
            return (float)pos;
        }

        /// <summary>Loops completed so far.</summary>
        public static int CompletedLoops(this Tween t)
        {
            return t == null ? 0 : t.completedLoops;
        }
    }
}
