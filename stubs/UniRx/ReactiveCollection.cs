// Replacement for UniRx's ReactiveCollection (UniRx): a Collection<T> whose adds, removes and count changes are streams.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public struct CollectionAddEvent<T> : IEquatable<CollectionAddEvent<T>>
    {
        public int Index { get; private set; }
        public T Value { get; private set; }

        public CollectionAddEvent(int index, T value) : this()
        {
            Index = index;
            Value = value;
        }

        public bool Equals(CollectionAddEvent<T> other) { return Index == other.Index && EqualityComparer<T>.Default.Equals(Value, other.Value); }
        public override bool Equals(object obj) { return obj is CollectionAddEvent<T> && Equals((CollectionAddEvent<T>)obj); }
        public override int GetHashCode() { return Index.GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(Value); }
        public override string ToString() { return "Index:" + Index + " Value:" + Value; }
    }

    public struct CollectionRemoveEvent<T> : IEquatable<CollectionRemoveEvent<T>>
    {
        public int Index { get; private set; }
        public T Value { get; private set; }

        public CollectionRemoveEvent(int index, T value) : this()
        {
            Index = index;
            Value = value;
        }

        public bool Equals(CollectionRemoveEvent<T> other) { return Index == other.Index && EqualityComparer<T>.Default.Equals(Value, other.Value); }
        public override bool Equals(object obj) { return obj is CollectionRemoveEvent<T> && Equals((CollectionRemoveEvent<T>)obj); }
        public override int GetHashCode() { return Index.GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(Value); }
        public override string ToString() { return "Index:" + Index + " Value:" + Value; }
    }

    /// <summary>
    /// This stub has no constructor, so OldIndex, NewIndex and Value always keep their default
    /// values. UniRx builds this event from the old index, the new index and the value.
    /// </summary>
    public struct CollectionMoveEvent<T> : IEquatable<CollectionMoveEvent<T>>
    {
        public int OldIndex { get; private set; }
        public int NewIndex { get; private set; }
        public T Value { get; private set; }

        public bool Equals(CollectionMoveEvent<T> other) { return OldIndex == other.OldIndex && NewIndex == other.NewIndex && EqualityComparer<T>.Default.Equals(Value, other.Value); }
        public override bool Equals(object obj) { return obj is CollectionMoveEvent<T> && Equals((CollectionMoveEvent<T>)obj); }
        public override int GetHashCode() { return OldIndex.GetHashCode() ^ NewIndex.GetHashCode() << 2 ^ EqualityComparer<T>.Default.GetHashCode(Value) >> 2; }
        public override string ToString() { return "OldIndex:" + OldIndex + " NewIndex:" + NewIndex + " Value:" + Value; }
    }

    public struct CollectionReplaceEvent<T> : IEquatable<CollectionReplaceEvent<T>>
    {
        public int Index { get; private set; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }

        public CollectionReplaceEvent(int index, T oldValue, T newValue) : this()
        {
            Index = index;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public bool Equals(CollectionReplaceEvent<T> other)
        {
            return Index == other.Index && EqualityComparer<T>.Default.Equals(OldValue, other.OldValue) && EqualityComparer<T>.Default.Equals(NewValue, other.NewValue);
        }
        public override bool Equals(object obj) { return obj is CollectionReplaceEvent<T> && Equals((CollectionReplaceEvent<T>)obj); }
        public override int GetHashCode() { return Index.GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(OldValue) << 2 ^ EqualityComparer<T>.Default.GetHashCode(NewValue) >> 2; }
        public override string ToString() { return "Index:" + Index + " OldValue:" + OldValue + " NewValue:" + NewValue; }
    }

    /// <summary>
    /// This stub declares no members. UniRx's interface exposes the collection's count, its indexer
    /// and its change streams.
    /// </summary>
    public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
    {
    }

    /// <summary>
    /// This stub adds nothing beyond IList&lt;T&gt; and IEnumerable&lt;T&gt;. UniRx's interface
    /// also declares move and the change streams.
    /// </summary>
    public interface IReactiveCollection<T> : IList<T>, IReadOnlyReactiveCollection<T>
    {
    }

    /// <summary>A list that reports each change as it happens; no event is sent while nobody observes.</summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IReactiveCollection<T>, IDisposable
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> collectionAdd;
        [NonSerialized] Subject<int> countChanged;
        [NonSerialized] Subject<CollectionRemoveEvent<T>> collectionRemove;
        /// <summary>
        /// Nothing in this class creates collectionReplace or collectionReset, so they stay null.
        /// SetItem and ClearItems therefore never send replace or reset events here. UniRx offers
        /// ObserveReplace, ObserveReset, Move and ObserveMove, which this stub lacks.
        /// </summary>
        [NonSerialized] Subject<CollectionReplaceEvent<T>> collectionReplace;
        [NonSerialized] Subject<Unit> collectionReset;
        [NonSerialized] bool isDisposed;

        public ReactiveCollection() { }

        public ReactiveCollection(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            foreach (var item in collection) Items.Add(item);
        }

        protected override void ClearItems()
        {
            var beforeCount = Count;
            base.ClearItems();
            if (collectionReset != null) collectionReset.OnNext(Unit.Default);
            if (beforeCount > 0 && countChanged != null) countChanged.OnNext(Count);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (collectionAdd != null) collectionAdd.OnNext(new CollectionAddEvent<T>(index, item));
            if (countChanged != null) countChanged.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            if (collectionRemove != null) collectionRemove.OnNext(new CollectionRemoveEvent<T>(index, item));
            if (countChanged != null) countChanged.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            if (collectionReplace != null) collectionReplace.OnNext(new CollectionReplaceEvent<T>(index, oldItem, item));
        }

        /// <summary>The count after each add, remove or non-empty clear; with notifyCurrentCount, the current count first.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (isDisposed) return Observable.Empty<int>();
            var subject = countChanged ?? (countChanged = new Subject<int>());
            if (notifyCurrentCount) return Observable.StartWith(subject, () => Count);
            return subject;
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd()
        {
            if (isDisposed) return Observable.Empty<CollectionAddEvent<T>>();
            return collectionAdd ?? (collectionAdd = new Subject<CollectionAddEvent<T>>());
        }

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove()
        {
            if (isDisposed) return Observable.Empty<CollectionRemoveEvent<T>>();
            return collectionRemove ?? (collectionRemove = new Subject<CollectionRemoveEvent<T>>());
        }

        /// <summary>Completes every stream of the collection.</summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            Complete(collectionAdd);
            Complete(countChanged);
            Complete(collectionRemove);
            Complete(collectionReplace);
            Complete(collectionReset);
        }

        static void Complete<TEvent>(Subject<TEvent> subject)
        {
            if (subject == null) return;
            subject.OnCompleted();
            subject.Dispose();
        }
    }

    public static class ReactiveCollectionExtensions
    {
        public static ReactiveCollection<T> ToReactiveCollection<T>(this IEnumerable<T> source)
        {
            return new ReactiveCollection<T>(source);
        }
    }
}
