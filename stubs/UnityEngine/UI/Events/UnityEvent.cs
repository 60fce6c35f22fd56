// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): Invoke calls the runtime listeners, and nothing here adds any; no persistent (inspector) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Holds the runtime listeners. They are not serialized: an instantiated copy starts with none.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        List<Delegate> listeners;

        List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        /// <summary>A snapshot, so listeners added or removed while invoking take effect next time.</summary>
        protected Delegate[] Snapshot() { return Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void Invoke()
        {
            foreach (var d in Snapshot())
                ((UnityAction)d)?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0>)d)?.Invoke(arg0);
        }
    }
}
