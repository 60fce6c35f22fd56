// Stand-in for Unity's Animator: parameters are stored and read back, and each layer walks the states of the controller the host built in code (RuntimeAnimatorController): its normalized time advances every frame, transitions are taken, and the state's StateMachineBehaviours and animation events are called as Unity calls them. Nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Animations;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // ----- runtime (not copied by Instantiate: a copy starts from the controller's defaults, as in Unity) -----

        sealed class Param
        {
            public string Name;
            public int Hash;
            public AnimatorControllerParameterType Type;
            public float F;
            public int I;
            public bool B;
        }

        sealed class LayerRun
        {
            public AnimatorControllerLayer Def;
            public int Index;
            public AnimatorControllerState State;
            public float NormalizedTime;
            public bool Entered;
            public StateMachineBehaviour[] LayerBehaviours;
            public Dictionary<AnimatorControllerState, StateMachineBehaviour[]> StateBehaviours;
        }

        sealed class Runtime
        {
            public RuntimeAnimatorController BoundTo;
            public LayerRun[] Layers = new LayerRun[0];
            public readonly Dictionary<int, Param> Params = new Dictionary<int, Param>();
            public bool Registered;
            public bool NeedsReset;
        }

        static readonly List<Animator> live = new List<Animator>();
        static bool hooked;

        RuntimeAnimatorController controller;
        /// <summary>
        /// Nothing in this stub ever assigns this value, so every step and every state info uses a
        /// multiplier of 1. In Unity, Animator.speed can scale playback.
        /// </summary>
        float speedValue = 1f;
        readonly Runtime rt = new Runtime();

        public static int StringToHash(string name) { return NameHashing.Hash(name); }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; }
        }

        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;

        // ----- binding -----

        Runtime BoundRuntime
        {
            get
            {
                if (!ReferenceEquals(rt.BoundTo, controller) || (controller == null && rt.Layers.Length > 0)) Bind();
                return rt;
            }
        }

        /// <summary>Builds the layers and parameters from the controller: default states (not yet entered), default values, this animator's own copies of the behaviours.</summary>
        void Bind()
        {
            rt.BoundTo = controller;
            rt.Params.Clear();
            rt.NeedsReset = false;
            if (controller == null) { rt.Layers = new LayerRun[0]; return; }
            foreach (var p in controller.parameters)
            {
                rt.Params[p.nameHash] = new Param
                {
                    Name = p.name, Hash = p.nameHash, Type = p.type,
                    F = p.defaultFloat, I = p.defaultInt, B = p.defaultBool,
                };
            }
            var layers = new List<LayerRun>();
            for (int i = 0; i < controller.layers.Count; i++)
            {
                var def = controller.layers[i];
                foreach (var s in def.states) s.Layer = def;
                var run = new LayerRun
                {
                    Def = def,
                    Index = i,
                    State = def.DefaultState,
                    LayerBehaviours = def.behaviours.Where(b => b != null).Select(CopyBehaviour).ToArray(),
                    StateBehaviours = new Dictionary<AnimatorControllerState, StateMachineBehaviour[]>(),
                };
                foreach (var s in def.states)
                    run.StateBehaviours[s] = s.behaviours.Where(b => b != null).Select(CopyBehaviour).ToArray();
                layers.Add(run);
            }
            rt.Layers = layers.ToArray();
        }

        static StateMachineBehaviour CopyBehaviour(StateMachineBehaviour template)
        {
            var copy = Instantiate(template);
            copy.name = template.name;
            return copy;
        }

        /// <summary>Back to the controller's defaults: default states (entered again at the next update) and default parameter values.</summary>
        public void Rebind() { rt.BoundTo = null; Bind(); }

        // ----- lifecycle -----

        internal override void CallEnable()
        {
            base.CallEnable();
            if (rt.NeedsReset && !keepAnimatorControllerStateOnDisable) Rebind();
            rt.NeedsReset = false;
            if (!rt.Registered)
            {
                rt.Registered = true;
                live.Add(this);
            }
            if (!hooked)
            {
                hooked = true;
                Host.UpdateHooks += () => UpdateAll(AnimatorUpdateMode.Normal);
                Host.FixedUpdateHooks += () => UpdateAll(AnimatorUpdateMode.AnimatePhysics);
                Host.Resetting += () => live.Clear();
            }
        }

        /// <summary>A disabled animator (or one on an inactive object) starts again from its defaults when re-enabled, unless keepAnimatorControllerStateOnDisable.</summary>
        internal override void CallDisable()
        {
            base.CallDisable();
            live.Remove(this);
            rt.Registered = false;
            if (!keepAnimatorControllerStateOnDisable) rt.NeedsReset = true;
        }

        internal override void CallDestroy()
        {
            live.Remove(this);
            rt.Registered = false;
        }

        static void UpdateAll(AnimatorUpdateMode phase)
        {
            foreach (var a in live.ToArray())
            {
                if (a.destroyed || !a.isActiveAndEnabled || a.controller == null) continue;
                var mode = a.updateMode == AnimatorUpdateMode.AnimatePhysics ? AnimatorUpdateMode.AnimatePhysics : AnimatorUpdateMode.Normal;
                if (mode != phase) continue;
                float dt = a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime
                    : a.updateMode == AnimatorUpdateMode.AnimatePhysics ? Time.fixedDeltaTime : Time.deltaTime;
                a.Update(dt);
            }
        }

        // ----- stepping -----

        /// <summary>Advances every layer by deltaTime (times speed): enters the current state if not yet entered, moves the normalized time on,
        /// fires the animation events passed, takes at most one transition per layer, and calls OnStateUpdate when it stays.</summary>
        public void Update(float deltaTime)
        {
            var r = BoundRuntime;
            foreach (var layer in r.Layers)
            {
                if (destroyed) return;
                if (layer.State == null) continue;
                if (!layer.Entered) { layer.Entered = true; CallEnter(layer); }
                if (layer.State == null) continue;

                var state = layer.State;
                float length = Mathf.Max(1e-4f, state.length);
                float before = layer.NormalizedTime;
                layer.NormalizedTime += deltaTime * speedValue * state.speed / length;
                FireEvents(layer, state, before, layer.NormalizedTime);
                if (!ReferenceEquals(layer.State, state)) continue;

                if (!TryTransition(layer)) CallUpdate(layer);
            }
        }

        bool TryTransition(LayerRun layer)
        {
            var state = layer.State;
            foreach (var t in layer.Def.anyStateTransitions)
            {
                if (t.destination == state.name) continue;
                if (Holds(t, layer.NormalizedTime)) return Take(layer, t);
            }
            foreach (var t in state.transitions)
                if (Holds(t, layer.NormalizedTime)) return Take(layer, t);
            return false;
        }

        bool Holds(AnimatorControllerTransition t, float normalizedTime)
        {
            if (t.hasExitTime && normalizedTime < t.exitTime) return false;
            if (!t.hasExitTime && t.conditions.Count == 0) return false;
            foreach (var c in t.conditions)
            {
                Param p;
                if (!rt.Params.TryGetValue(StringToHash(c.parameter), out p)) return false;
                float v = p.Type == AnimatorControllerParameterType.Float ? p.F : p.Type == AnimatorControllerParameterType.Int ? p.I : (p.B ? 1f : 0f);
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = p.B; break;
                    case AnimatorConditionMode.IfNot: ok = !p.B; break;
                    case AnimatorConditionMode.Greater: ok = v > c.threshold; break;
                    case AnimatorConditionMode.Less: ok = v < c.threshold; break;
                    case AnimatorConditionMode.Equals: ok = v == c.threshold; break;
                    default: ok = v != c.threshold; break;
                }
                if (!ok) return false;
            }
            return true;
        }

        bool Take(LayerRun layer, AnimatorControllerTransition t)
        {
            var dest = layer.Def.FindState(t.destination);
            if (dest == null)
            {
                Debug.LogWarning("Animator: state '" + t.destination + "' not found in layer '" + layer.Def.name + "'");
                return false;
            }
            foreach (var c in t.conditions)
            {
                Param p;
                if (rt.Params.TryGetValue(StringToHash(c.parameter), out p) && p.Type == AnimatorControllerParameterType.Trigger) p.B = false;
            }
            float overshoot = t.hasExitTime ? Mathf.Max(0f, layer.NormalizedTime - t.exitTime) * Mathf.Max(1e-4f, layer.State.length) : 0f;
            // The layer jumps straight into the destination state, with no blend. In Unity, a
            // transition with a duration plays both states over that time, and OnStateExit for the
            // source runs only when the transition ends.
            GoTo(layer, dest, overshoot / Mathf.Max(1e-4f, dest.length), true);
            return true;
        }

        /// <summary>Leaves the current state (OnStateExit) and enters the new one (OnStateEnter) at once, or at the next update while the animator is not running.</summary>
        void GoTo(LayerRun layer, AnimatorControllerState dest, float normalizedTime, bool running)
        {
            if (layer.Entered && layer.State != null) CallExit(layer);
            layer.State = dest;
            layer.NormalizedTime = normalizedTime;
            layer.Entered = false;
            if (running)
            {
                layer.Entered = true;
                CallEnter(layer);
            }
        }

        IEnumerable<StateMachineBehaviour> BehavioursOf(LayerRun layer)
        {
            StateMachineBehaviour[] own;
            var list = new List<StateMachineBehaviour>(layer.LayerBehaviours);
            if (layer.State != null && layer.StateBehaviours.TryGetValue(layer.State, out own)) list.AddRange(own);
            return list;
        }

        void CallEnter(LayerRun layer)
        {
            var info = Info(layer);
            foreach (var b in BehavioursOf(layer))
            {
                b.OnStateEnter(this, info, layer.Index);
                b.OnStateEnter(this, info, layer.Index, AnimatorControllerPlayable.Null);
            }
        }

        void CallUpdate(LayerRun layer)
        {
            var info = Info(layer);
            foreach (var b in BehavioursOf(layer))
            {
                b.OnStateUpdate(this, info, layer.Index);
                b.OnStateUpdate(this, info, layer.Index, AnimatorControllerPlayable.Null);
            }
        }

        void CallExit(LayerRun layer)
        {
            var info = Info(layer);
            foreach (var b in BehavioursOf(layer))
            {
                b.OnStateExit(this, info, layer.Index);
                b.OnStateExit(this, info, layer.Index, AnimatorControllerPlayable.Null);
            }
        }

        void FireEvents(LayerRun layer, AnimatorControllerState state, float before, float after)
        {
            if (!fireEvents || state.events.Count == 0 || after <= before || gameObject == null) return;
            float length = Mathf.Max(1e-4f, state.length);
            int firstCycle = state.loop ? Mathf.FloorToInt(before) : 0;
            int lastCycle = state.loop ? Mathf.FloorToInt(after) : 0;
            var fired = new List<KeyValuePair<float, AnimationEvent>>();
            for (int k = firstCycle; k <= lastCycle; k++)
                foreach (var e in state.events)
                {
                    float at = k + e.time / length;
                    if (at >= before && at < after) fired.Add(new KeyValuePair<float, AnimationEvent>(at, e));
                }
            if (fired.Count == 0) return;
            var info = Info(layer);
            var clipInfo = new AnimatorClipInfo { m_Clip = state.Clip, m_Weight = 1f };
            foreach (var pair in fired.OrderBy(p => p.Key))
            {
                var evt = pair.Value.CopyFired(info, clipInfo);
                foreach (var b in gameObject.GetComponents<MonoBehaviour>())
                    InvokeEvent(b, evt);
            }
        }

        /// <summary>Calls the event's method with the argument it takes: nothing, the AnimationEvent, a string, float, int or object parameter.</summary>
        static void InvokeEvent(MonoBehaviour target, AnimationEvent evt)
        {
            var m = MonoBehaviour.FindMessage(target.GetType(), evt.functionName);
            // A component without a matching method is skipped without any message. Unity logs an
            // error when no component on the object has a receiver for the event.
            if (m == null) return;
            var ps = m.GetParameters();
            object arg = null;
            if (ps.Length == 1)
            {
                var t = ps[0].ParameterType;
                if (t == typeof(AnimationEvent)) arg = evt;
                else if (t == typeof(string)) arg = evt.stringParameter;
                else if (t == typeof(float)) arg = evt.floatParameter;
                else if (t == typeof(int)) arg = evt.intParameter;
                else if (t.IsEnum) arg = Enum.ToObject(t, evt.intParameter);
                else if (typeof(Object).IsAssignableFrom(t)) arg = t.IsInstanceOfType(evt.objectReferenceParameter) ? evt.objectReferenceParameter : null;
                else return;
            }
            try { m.Invoke(target, ps.Length == 0 ? null : new[] { arg }); }
            catch (System.Reflection.TargetInvocationException tie) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(tie.InnerException).Throw(); }
        }

        AnimatorStateInfo Info(LayerRun layer)
        {
            var s = layer.State;
            if (s == null) return default(AnimatorStateInfo);
            return new AnimatorStateInfo
            {
                m_FullPath = s.fullPathHash,
                m_ShortName = s.shortNameHash,
                m_Tag = StringToHash(s.tag ?? string.Empty),
                m_NormalizedTime = layer.NormalizedTime,
                m_Length = s.length / Mathf.Max(1e-4f, Mathf.Abs(s.speed)),
                m_Speed = s.speed,
                m_SpeedMultiplier = speedValue,
                m_Loop = s.loop,
            };
        }

        LayerRun Layer(int layerIndex)
        {
            var r = BoundRuntime;
            if (layerIndex < 0 || layerIndex >= r.Layers.Length) return null;
            return r.Layers[layerIndex];
        }

        // ----- states -----

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var layer = Layer(layerIndex);
            return layer == null ? default(AnimatorStateInfo) : Info(layer);
        }

        public bool HasState(int layerIndex, int stateID)
        {
            var layer = Layer(layerIndex);
            return layer != null && layer.Def.FindState(stateID) != null;
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        /// <summary>Goes to the state (full path or short name hash; layer -1: the first layer that has it) at once, calling OnStateExit and OnStateEnter.
        /// A normalized time of -infinity keeps a state that is already playing as it is, and starts another at 0.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var r = BoundRuntime;
            LayerRun target = null;
            AnimatorControllerState state = null;
            foreach (var l in r.Layers)
            {
                if (layer >= 0 && l.Index != layer) continue;
                state = l.Def.FindState(stateNameHash);
                if (state != null) { target = l; break; }
            }
            if (target == null)
            {
                if (logWarnings)
                    Debug.LogWarning("Animator.GotoState: State could not be found (" + (NameHashing.NameOfHash(stateNameHash) ?? stateNameHash.ToString()) + ") on " + name);
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (ReferenceEquals(target.State, state)) return;
                normalizedTime = 0f;
            }
            // The state change, with its OnStateExit and OnStateEnter calls, happens during this
            // call. In Unity, Play takes effect at the animator's next update, so
            // GetCurrentAnimatorStateInfo read right after Play still reports the old state.
            GoTo(target, state, normalizedTime, isActiveAndEnabled);
        }

        public int GetLayerIndex(string layerName)
        {
            foreach (var l in BoundRuntime.Layers)
                if (l.Def.name == layerName) return l.Index;
            return -1;
        }

        /// <summary>The stored parameter of that hash. One the controller does not declare is kept all the same (typed by the first setter), so values always read back.</summary>
        Param Find(int id, AnimatorControllerParameterType setterType, bool create)
        {
            var r = BoundRuntime;
            Param p;
            if (r.Params.TryGetValue(id, out p)) return p;
            if (!create) return null;
            p = new Param { Hash = id, Name = NameHashing.NameOfHash(id), Type = setterType };
            r.Params[id] = p;
            return p;
        }

        static bool IsBoolLike(AnimatorControllerParameterType t) { return t == AnimatorControllerParameterType.Bool || t == AnimatorControllerParameterType.Trigger; }

        bool Mismatch(Param p, AnimatorControllerParameterType wanted)
        {
            bool ok = p.Type == wanted || (IsBoolLike(p.Type) && IsBoolLike(wanted));
            if (!ok && logWarnings) Debug.LogWarning("Animator: parameter type mismatch for '" + (p.Name ?? p.Hash.ToString()) + "' (" + p.Type + ", used as " + wanted + ")");
            return !ok;
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value)
        {
            var p = Find(id, AnimatorControllerParameterType.Float, true);
            if (!Mismatch(p, AnimatorControllerParameterType.Float)) p.F = value;
        }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id)
        {
            var p = Find(id, AnimatorControllerParameterType.Float, false);
            return p == null || Mismatch(p, AnimatorControllerParameterType.Float) ? 0f : p.F;
        }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value)
        {
            var p = Find(id, AnimatorControllerParameterType.Int, true);
            if (!Mismatch(p, AnimatorControllerParameterType.Int)) p.I = value;
        }

        public int GetInteger(int id)
        {
            var p = Find(id, AnimatorControllerParameterType.Int, false);
            return p == null || Mismatch(p, AnimatorControllerParameterType.Int) ? 0 : p.I;
        }
        /// <summary>The parameters the controller declares.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get { return controller == null ? new AnimatorControllerParameter[0] : controller.parameters.ToArray(); }
        }


        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value)
        {
            var p = Find(id, AnimatorControllerParameterType.Bool, true);
            if (!Mismatch(p, AnimatorControllerParameterType.Bool)) p.B = value;
        }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id)
        {
            var p = Find(id, AnimatorControllerParameterType.Bool, false);
            return p != null && !Mismatch(p, AnimatorControllerParameterType.Bool) && p.B;
        }
    }
}
