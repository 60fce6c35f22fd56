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

        /// <summary>Runs every time the tween updates, after the value is set.</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onUpdate = action;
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

        /// <summary>Adds t at the position of the last tween added (Append or Join).</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Usable(s)) s.JoinTween(t);
            return s;
        }
    }
}
