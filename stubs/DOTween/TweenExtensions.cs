// Replacement for DOTween's TweenExtensions (DOTween): controlling and querying a tween (Kill, IsPlaying).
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

        /// <summary>True while the tween is alive and not complete (true from its creation).</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }
    }
}
