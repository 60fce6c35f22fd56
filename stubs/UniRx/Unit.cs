// Replacement for UniRx's small value types (UniRx): Unit, Pair<T> (what Pairwise emits) and FrameCountType.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>The value of a stream that only tells that something happened.</summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
    }

    /// <summary>Two consecutive values of a stream.</summary>
    [Serializable]
    public struct Pair<T> : IEquatable<Pair<T>>
    {
        readonly T previous;
        readonly T current;

        public T Previous { get { return previous; } }
        public T Current { get { return current; } }

        public Pair(T previous, T current)
        {
            this.previous = previous;
            this.current = current;
        }

        public bool Equals(Pair<T> other)
        {
            var comparer = EqualityComparer<T>.Default;
            return comparer.Equals(previous, other.previous) && comparer.Equals(current, other.current);
        }
        public override bool Equals(object obj) { return obj is Pair<T> && Equals((Pair<T>)obj); }
        public override int GetHashCode()
        {
            var comparer = EqualityComparer<T>.Default;
            return comparer.GetHashCode(previous) * 31 + comparer.GetHashCode(current);
        }
        public override string ToString() { return "(" + previous + ", " + current + ")"; }
    }

    /// <summary>Which part of the frame a frame-counting operator ticks in.</summary>
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame,
    }
}
