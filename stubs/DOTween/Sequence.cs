// Replacement for DOTween's Sequence (DOTween): a timeline of nested tweens, played as one tween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline: nested tweens placed at positions (Append, Join).
    /// The nested tweens are driven only by the sequence; each captures its start value when the timeline first
    /// reaches it. The sequence's own ease (Linear by default) maps its time onto the timeline.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            public double at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        internal readonly List<Item> items = new List<Item>();
        double lastInsertAt;
        double timeline;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        void Recalculate(double end)
        {
            if (end > duration) duration = end;
        }

        bool CanNest(Tween t)
        {
            return t != null && t != this && t.active && t.parent == null && active;
        }

        /// <summary>A nested tween's delay or loops changed after it was added: the sequence grows to hold it.</summary>
        internal void NestedChanged(Tween t)
        {
            foreach (var item in items)
                if (item.tween == t)
                    Recalculate(item.at + t.SequencedDuration);
        }

        internal void InsertTween(double at, Tween t)
        {
            if (!CanNest(t)) return;
            if (at < 0) at = 0;
            if (t.loops < 0) t.loops = 1;
            t.parent = this;
            t.isPlaying = true;
            items.Add(new Item { at = at, tween = t });
            lastInsertAt = at;
            Recalculate(at + t.SequencedDuration);
        }

        internal void AppendTween(Tween t)
        {
            if (!CanNest(t)) return;
            InsertTween(duration, t);
        }

        internal void JoinTween(Tween t)
        {
            if (!CanNest(t)) return;
            InsertTween(lastInsertAt, t);
        }

        internal override void DoStartup()
        {
        }

        double TimelineAt(int loop, double pos)
        {
            double t = loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - pos : pos;
            if (duration > 0 && easeType != Ease.Linear && easeType != Ease.Unset)
                t = duration * EaseManager.Evaluate(easeType, (float)(t / duration));
            return t;
        }

        internal override void ApplyPosition(double from, double to)
        {
            int fromLoop, toLoop;
            double fromPos, toPos;
            Split(from, out fromLoop, out fromPos);
            Split(to, out toLoop, out toPos);
            if (toLoop == fromLoop)
            {
                MoveTimeline(TimelineAt(toLoop, toPos));
                return;
            }
            if (toLoop > fromLoop)
            {
                MoveTimeline(TimelineAt(fromLoop, duration));
                for (int k = fromLoop + 1; k <= toLoop && active; k++)
                {
                    if (loopType != LoopType.Yoyo) MoveTimeline(0);
                    MoveTimeline(TimelineAt(k, k == toLoop ? toPos : duration));
                }
                return;
            }
            // Going back across loops: back to the start, then forward into the target loop.
            MoveTimeline(0);
            MoveTimeline(TimelineAt(toLoop, toPos));
        }

        /// <summary>Moves the timeline to the given position, driving the nested tweens and callbacks in order.</summary>
        void MoveTimeline(double to)
        {
            if (!active) return;
            double from = timeline;
            timeline = to;
            var snapshot = items.ToArray();
            if (to >= from)
            {
                foreach (var item in snapshot)
                {
                    if (!active) return;
                    if (item.callback != null)
                    {
                        if (!item.fired && item.at <= to + Epsilon)
                        {
                            item.fired = true;
                            Invoke(item.callback);
                        }
                        continue;
                    }
                    double local = to - item.at;
                    if (local < 0 && !item.tween.startupDone) continue;
                    item.tween.GotoFromParent(Math.Min(Math.Max(local, 0), item.tween.SequencedDuration));
                }
            }
            else
            {
                for (int i = snapshot.Length - 1; i >= 0; i--)
                {
                    if (!active) return;
                    var item = snapshot[i];
                    if (item.callback != null)
                    {
                        if (item.fired && (item.at > to + Epsilon || to <= 0)) item.fired = false;
                        continue;
                    }
                    if (!item.tween.startupDone) continue;
                    double local = to - item.at;
                    item.tween.GotoFromParent(Math.Min(Math.Max(local, 0), item.tween.SequencedDuration));
                }
            }
        }

        internal override void KillChildren()
        {
            foreach (var item in items.ToArray())
                if (item.tween != null)
                    item.tween.KillInternal();
        }
    }
}
