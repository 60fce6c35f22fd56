// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lifecycle messages as Unity calls them, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject { get { return gameObject_; } }
        public Transform transform { get { return gameObject_ == null ? null : gameObject_.transform; } }
        public override string name { get { return gameObject_ == null ? base.name : gameObject_.name; } set { gameObject_.name = value; } }
        public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

        public bool CompareTag(string tag) { return gameObject_.CompareTag(tag); }
        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject_.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return gameObject_.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>The GameObject became active in the hierarchy, or this component was added to an active one.</summary>
        internal virtual void Activate() { }
        /// <summary>The GameObject stopped being active in the hierarchy.</summary>
        internal virtual void Deactivate() { }
        /// <summary>The GameObject is being destroyed.</summary>
        internal virtual void DestroyWithObject(bool wasActive) { }

        internal override void DestroyNow()
        {
            if (destroyed || gameObject_ == null) return;
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform component, logs an error and leaves the object in
            // place.
            if (this is Transform) { gameObject_.DestroyNow(); return; }
            DestroyWithObject(gameObject_.activeInHierarchy);
            destroyed = true;
            gameObject_.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject_ == null || !gameObject_.activeInHierarchy) return;
                if (value) { CallEnable(); }
                else CallDisable();
            }
        }

        internal void CopyEnabled(Behaviour source) { enabledValue = source.enabledValue; }

        public bool isActiveAndEnabled { get { return enabledValue && gameObject_ != null && gameObject_.activeInHierarchy && !destroyed; } }

        internal virtual void CallAwake() { awoken = true; }
        internal virtual void CallEnable() { enabledCalled = true; }
        internal virtual void CallDisable() { enabledCalled = false; }
        internal virtual void CallDestroy() { }

        internal override void Activate()
        {
            if (!awoken) CallAwake();
            if (enabledValue && !enabledCalled && !destroyed && gameObject_.activeInHierarchy) CallEnable();
        }

        internal override void Deactivate()
        {
            if (enabledCalled) CallDisable();
        }

        internal override void DestroyWithObject(bool wasActive)
        {
            if (enabledCalled) CallDisable();
            if (awoken) CallDestroy();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool started;
        internal bool startQueued;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract);
                if (found != null) break;
            }
            messageCache[key] = found;
            return found;
        }

        /// <summary>Calls a Unity message (Awake, Update, OnTriggerEnter, ...) if this behaviour has one.</summary>
        internal void InvokeMessage(string name, object arg = null)
        {
            var m = FindMessage(GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object result;
            try { result = m.Invoke(this, ps.Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException tie) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(tie.InnerException).Throw(); throw; }
            if (result is IEnumerator e) StartCoroutine(e);
        }

        internal override void CallAwake() { base.CallAwake(); InvokeMessage("Awake"); }
        internal override void CallEnable()
        {
            base.CallEnable();
            InvokeMessage("OnEnable");
            if (!started && !startQueued) { startQueued = true; Host.PendingStart.Add(this); }
        }
        internal override void CallDisable()
        {
            base.CallDisable();
            // In this stub, setting enabled to false also stops every coroutine of the behaviour.
            // Unity keeps a disabled behaviour's coroutines running and stops them only when the
            // GameObject is deactivated or the behaviour is destroyed.
            StopAllCoroutines();
            InvokeMessage("OnDisable");
        }
        internal override void CallDestroy() { InvokeMessage("OnDestroy"); CancelInvoke(); }

        internal void RunStart()
        {
            started = true;
            startQueued = false;
            InvokeMessage("Start");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step(CoroutinePhase.Update, true);
            if (c.done) coroutines.Remove(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = FindMessage(GetType(), methodName);
            // A name that matches no method leaves m null, so this throws a
            // NullReferenceException. Unity instead logs that the coroutine couldn't be started.
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.done = true; coroutines.Clear(); }

        internal void RunCoroutines(CoroutinePhase phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done) c.Step(phase, false);
                if (c.done) coroutines.Remove(c);
            }
        }

        /// <summary>Nothing is ever scheduled with Invoke, so there is nothing to cancel.</summary>
        public void CancelInvoke() { }
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of enumerators stepped once a frame in the phase its last yield asked for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingOn;
        float resumeAt;
        CoroutinePhase phase = CoroutinePhase.Update;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal void Step(CoroutinePhase current, bool first)
        {
            if (done) return;
            if (!first)
            {
                if (current != phase) return;
                if (waitingOn is WaitForSeconds && Time.time + 1e-5f < resumeAt) return;
                if (waitingOn is Coroutine co && !co.done) return;
                if (waitingOn is AsyncOperation op && !op.isDone) return;
            }
            waitingOn = null;
            phase = CoroutinePhase.Update;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is WaitForSeconds w) { waitingOn = w; resumeAt = Time.time + w.Seconds; return; }
                if (y is WaitForEndOfFrame) { phase = CoroutinePhase.EndOfFrame; return; }
                if (y is Coroutine c) { waitingOn = c; return; }
                if (y is AsyncOperation ao) { waitingOn = ao; return; }
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                return;
            }
            done = true;
        }
    }
}
