// Replacement for UniRx's disposables (UniRx): CompositeDisposable, Disposable.Create/Empty and the AddTo extensions (to a collection, or to a GameObject's lifetime).
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    /// <summary>A group of disposables disposed together. Adding to a disposed group disposes the item at once.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> disposables;
        bool isDisposed;

        public CompositeDisposable() { disposables = new List<IDisposable>(); }

        public int Count { get { return disposables.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (isDisposed)
            {
                item.Dispose();
                return;
            }
            disposables.Add(item);
        }

        /// <summary>Removes the item and disposes it; false if it was not in the group.</summary>
        public bool Remove(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (isDisposed || !disposables.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        /// <summary>Disposes every item and empties the group, which stays usable.</summary>
        public void Clear()
        {
            var items = disposables.ToArray();
            disposables.Clear();
            foreach (var d in items) d.Dispose();
        }

        /// <summary>Disposes every item; later additions are disposed at once.</summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) { return disposables.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { disposables.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { return new List<IDisposable>(disposables).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new EmptyDisposable();

        /// <summary>A disposable that runs the action on its first Dispose.</summary>
        public static IDisposable Create(Action disposeAction)
        {
            return new AnonymousDisposable(disposeAction);
        }

        sealed class EmptyDisposable : IDisposable
        {
            public void Dispose() { }
        }

        sealed class AnonymousDisposable : IDisposable
        {
            Action action;

            public AnonymousDisposable(Action action) { this.action = action; }

            public void Dispose()
            {
                var a = action;
                action = null;
                if (a != null) a();
            }
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Adds the disposable to the container and returns it, for chaining.</summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (container == null) throw new ArgumentNullException("container");
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes the disposable when the GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        /// <summary>Disposes the disposable when the component's GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                if (disposable == null) throw new ArgumentNullException("disposable");
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }

        /// <summary>Adds to the container and to the GameObject's lifetime.</summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container, GameObject gameObject) where T : IDisposable
        {
            return AddTo(AddTo(disposable, container), gameObject);
        }
    }
}
