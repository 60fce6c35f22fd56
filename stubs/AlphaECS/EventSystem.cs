// Replacement for AlphaECS's event system (AlphaECS): Publish / OnEvent, synchronous, subscribers called in the order they subscribed.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace AlphaECS
{
    public interface IEventSystem
    {
        /// <summary>Hands the message at once to every OnEvent&lt;T&gt;() subscriber, in subscription order.</summary>
        void Publish<T>(T message);

        /// <summary>The messages published as T (the static type at the Publish call) from now on.</summary>
        IObservable<T> OnEvent<T>();
    }

    public class EventSystem : IEventSystem
    {
        readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            object subject;
            if (subjects.TryGetValue(typeof(T), out subject))
                ((Subject<T>)subject).OnNext(message);
        }

        public IObservable<T> OnEvent<T>()
        {
            object subject;
            if (!subjects.TryGetValue(typeof(T), out subject))
            {
                subject = new Subject<T>();
                subjects.Add(typeof(T), subject);
            }
            return (Subject<T>)subject;
        }
    }
}
