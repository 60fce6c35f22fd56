// Replacement for UniRx's ReactiveProperty (UniRx): a [Serializable] value (in a [SerializeField] field) whose changes are a stream; subscribing gives the current value first. Also its inspector range attribute.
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

    public static class ReactivePropertyExtensions
    {
        /// <summary>A property that takes each value of the source (it starts at default until the source gives one).</summary>
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source)
        {
            var property = new ReactiveProperty<T>();
            source.Subscribe(new AnonymousObserver<T>(v => property.Value = v, e => { throw e; }, () => { }));
            return property;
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
}
