// Replacement for UniRx's ReactiveProperty (UniRx): a [Serializable] value (in a [SerializeField] field) whose changes are a stream; subscribing gives the current value first. Also ReadOnlyReactiveProperty and the inspector attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [SerializeField]
        T value = default(T);

        [NonSerialized]
        ObserverList<T> observers;
        [NonSerialized]
        bool isDisposed;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        protected virtual IEqualityComparer<T> EqualityComparer { get { return EqualityComparer<T>.Default; } }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer.Equals(this.value, value)) return;
                SetValue(value);
                RaiseOnNext(value);
            }
        }

        public bool HasValue { get { return true; } }

        /// <summary>Sets the value and notifies even when it did not change.</summary>
        public void SetValueAndForceNotify(T value)
        {
            SetValue(value);
            RaiseOnNext(value);
        }

        protected virtual void SetValue(T value)
        {
            this.value = value;
        }

        void RaiseOnNext(T v)
        {
            if (isDisposed || observers == null) return;
            observers.OnNext(v);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            if (isDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            if (observers == null) observers = new ObserverList<T>();
            var subscription = observers.Add(observer);
            observer.OnNext(value);
            return subscription;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;
            isDisposed = true;
            if (observers != null) observers.OnCompleted();
        }

        public override string ToString()
        {
            return value == null ? "(null)" : value.ToString();
        }
    }

    /// <summary>A read-only view of a source stream's latest value.</summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        readonly ObserverList<T> observers = new ObserverList<T>();
        readonly IDisposable sourceSubscription;
        readonly bool distinctUntilChanged;
        T latestValue;
        bool hasValue;
        bool isDisposed;
        bool isSourceCompleted;
        Exception lastError;

        public ReadOnlyReactiveProperty(IObservable<T> source) : this(source, true) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged)
        {
            this.distinctUntilChanged = distinctUntilChanged;
            sourceSubscription = source.Subscribe(new SourceObserver(this));
        }
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue) : this(source, initialValue, true) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue, bool distinctUntilChanged)
        {
            this.distinctUntilChanged = distinctUntilChanged;
            latestValue = initialValue;
            hasValue = true;
            sourceSubscription = source.Subscribe(new SourceObserver(this));
        }

        public T Value { get { return latestValue; } }
        public bool HasValue { get { return hasValue; } }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            if (lastError != null)
            {
                observer.OnError(lastError);
                return Disposable.Empty;
            }
            if (isDisposed || isSourceCompleted)
            {
                if (hasValue) observer.OnNext(latestValue);
                observer.OnCompleted();
                return Disposable.Empty;
            }
            var subscription = observers.Add(observer);
            if (hasValue) observer.OnNext(latestValue);
            return subscription;
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            if (sourceSubscription != null) sourceSubscription.Dispose();
            observers.OnCompleted();
        }

        public override string ToString()
        {
            return latestValue == null ? "(null)" : latestValue.ToString();
        }

        sealed class SourceObserver : IObserver<T>
        {
            readonly ReadOnlyReactiveProperty<T> parent;

            public SourceObserver(ReadOnlyReactiveProperty<T> parent) { this.parent = parent; }

            public void OnNext(T value)
            {
                if (parent.isDisposed) return;
                if (parent.distinctUntilChanged && parent.hasValue && EqualityComparer<T>.Default.Equals(parent.latestValue, value)) return;
                parent.latestValue = value;
                parent.hasValue = true;
                parent.observers.OnNext(value);
            }

            public void OnError(Exception error)
            {
                parent.lastError = error;
                parent.observers.OnError(error);
            }

            public void OnCompleted()
            {
                parent.isSourceCompleted = true;
                parent.observers.OnCompleted();
            }
        }
    }

    public static class ReactivePropertyExtensions
    {
        /// <summary>A property that takes each value of the source (it starts at default until the source gives one).</summary>
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source)
        {
            return ToReactiveProperty(source, default(T));
        }

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue)
        {
            var property = new ReactiveProperty<T>(initialValue);
            source.Subscribe(new AnonymousObserver<T>(v => property.Value = v, e => { throw e; }, () => { }));
            return property;
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
        {
            return new ReadOnlyReactiveProperty<T>(source);
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue)
        {
            return new ReadOnlyReactiveProperty<T>(source, initialValue);
        }
    }

    /// <summary>Marks a numeric reactive property field with the inspector range it is shown with.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RangeReactivePropertyAttribute : Attribute
    {
        public float Min { get; private set; }
        public float Max { get; private set; }

        public RangeReactivePropertyAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>Marks a string reactive property field to be edited on several lines in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class MultilineReactivePropertyAttribute : Attribute
    {
        public int Lines { get; private set; }
        public MultilineReactivePropertyAttribute() { Lines = 3; }
        public MultilineReactivePropertyAttribute(int lines) { Lines = lines; }
    }
}
