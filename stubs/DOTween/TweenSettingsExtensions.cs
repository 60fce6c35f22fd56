// Replacement for DOTween's TweenSettingsExtensions (DOTween): chained settings, callbacks and the Sequence building calls.
namespace DG.Tweening
{
    /// <summary>Settings and callbacks, chained on a tween; each does nothing on a null or killed tween.</summary>
    public static class TweenSettingsExtensions
    {
        static bool Usable(Tween t)
        {
            return t != null && t.active;
        }

        /// <summary>The easing curve (Unset means the default).</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (Usable(t)) t.easeType = ease;
            return t;
        }

        /// <summary>Seconds to wait before the tween starts (and captures its start value).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Usable(t) && !t.startupDone)
            {
                t.delay = delay < 0 ? 0 : delay;
                t.delayComplete = t.delay <= 0;
                if (t.parent != null) t.parent.NestedChanged(t);
            }
            return t;
        }

        /// <summary>How many times it plays (-1 is infinite) and how it repeats.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (Usable(t) && !t.startupDone)
            {
                t.loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
                t.loopType = loopType;
                if (t.parent != null) t.parent.NestedChanged(t);
            }
            return t;
        }

        /// <summary>With false, the tween stays alive after completing (it can be restarted or rewound).</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (Usable(t)) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>An id that DOTween.Kill accepts.</summary>
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (Usable(t)) t.id = id;
            return t;
        }

        /// <summary>A target that DOTween.Kill accepts.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (Usable(t)) t.target = target;
            return t;
        }

        /// <summary>Runs once, when the tween first plays (after its delay).</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onStart = action;
            return t;
        }

        /// <summary>Runs every time the tween updates, after the value is set.</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onUpdate = action;
            return t;
        }

        /// <summary>Runs at the end of every loop.</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onStepComplete = action;
            return t;
        }

        /// <summary>Runs when the tween reaches its end (not when killed without completing).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onComplete = action;
            return t;
        }

        /// <summary>Runs when the tween is killed (by Kill, or by autoKill after completing).</summary>
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onKill = action;
            return t;
        }

        /// <summary>Adds t at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Usable(s)) s.AppendTween(t);
            return s;
        }

        /// <summary>Adds t at the start of the sequence, pushing everything else later.</summary>
        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (Usable(s)) s.PrependTween(t);
            return s;
        }

        /// <summary>Adds t at the position of the last tween added (Append, Insert, Join or Prepend).</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Usable(s)) s.JoinTween(t);
            return s;
        }

        /// <summary>Adds t at the given time of the sequence.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Usable(s)) s.InsertTween(atPosition, t);
            return s;
        }

        /// <summary>Adds an empty interval at the end.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Usable(s)) s.AddInterval(interval);
            return s;
        }

        /// <summary>Adds an empty interval at the start.</summary>
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (Usable(s)) s.AddPrependInterval(interval);
            return s;
        }

        /// <summary>Adds a callback at the end.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Usable(s)) s.AddCallback(s.duration, callback);
            return s;
        }

        /// <summary>Adds a callback at the given time.</summary>
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (Usable(s)) s.AddCallback(atPosition, callback);
            return s;
        }
    }
}
