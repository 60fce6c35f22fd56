// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T...>, UnityAction): runtime listeners invoked in the order added; no persistent (inspector) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Holds the runtime listeners. They are not serialized: an instantiated copy starts with none.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        List<Delegate> listeners;

        List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        protected void AddDelegate(Delegate d)
        {
            if (d != null) Listeners.Add(d);
        }

        protected void RemoveDelegate(Delegate d)
        {
            // Unity removes every registration of the same target and method.
            Listeners.RemoveAll(l => l != null && l.Equals(d));
        }

        /// <summary>A snapshot, so listeners added or removed while invoking take effect next time.</summary>
        protected Delegate[] Snapshot() { return Listeners.ToArray(); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        /// <summary>Calls set up in the inspector: none exist here.</summary>
        public int GetPersistentEventCount() { return 0; }

        /// <summary>Stand-in only: the number of runtime listeners.</summary>
        public int ListenerCount { get { return Listeners.Count; } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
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
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0>)d)?.Invoke(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0, T1>)d)?.Invoke(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0, T1, T2>)d)?.Invoke(arg0, arg1, arg2);
        }
    }
}
