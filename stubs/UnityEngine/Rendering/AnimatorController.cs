// Stand-in for Unity's animator controller assets (RuntimeAnimatorController, AnimatorControllerParameter) and the state types the Animator reports (AnimatorStateInfo, AnimationEvent, AnimationClip, AvatarMask). There are no controller assets here: the host describes a controller in code (layers, states with a length, an optional next state, transitions, StateMachineBehaviours and animation events; declared parameters).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    /// <summary>A parameter a controller declares, with its default value.</summary>
    public class AnimatorControllerParameter
    {
        public string name = string.Empty;
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        public int nameHash { get { return Animator.StringToHash(name); } }

        public override bool Equals(object o)
        {
            var p = o as AnimatorControllerParameter;
            return p != null && p.name == name && p.type == type && p.defaultFloat == defaultFloat && p.defaultInt == defaultInt && p.defaultBool == defaultBool;
        }
        public override int GetHashCode() { return (name ?? string.Empty).GetHashCode(); }
    }

    /// <summary>How a transition condition compares a parameter (as Unity's editor names them).</summary>
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    /// <summary>Stand-in only: one condition of a transition.</summary>
    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;

        public AnimatorCondition(string parameter, AnimatorConditionMode mode, float threshold = 0f)
        {
            this.parameter = parameter;
            this.mode = mode;
            this.threshold = threshold;
        }
    }

    /// <summary>Stand-in only: a transition to another state of the same layer. It is taken when all conditions hold and,
    /// with hasExitTime, once the state's normalized time reaches exitTime. Triggers it tests are consumed.</summary>
    public class AnimatorControllerTransition
    {
        public string destination;
        public readonly List<AnimatorCondition> conditions = new List<AnimatorCondition>();
        public bool hasExitTime;
        public float exitTime = 1f;
    }

    /// <summary>Stand-in only: a state of a layer: its name, its length in seconds, the StateMachineBehaviours attached to it,
    /// its animation events and its transitions (next: the state it moves on to when its normalized time reaches 1).</summary>
    public class AnimatorControllerState
    {
        public string name;
        public float length = 1f;
        public float speed = 1f;
        public bool loop;
        public string tag = string.Empty;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public readonly List<AnimatorControllerTransition> transitions = new List<AnimatorControllerTransition>();
        internal AnimatorControllerLayer Layer;
        AnimationClip clip;

        /// <summary>The state taken when the normalized time reaches 1 (an exit-time transition without conditions); null for none.</summary>
        public string next
        {
            get
            {
                var t = transitions.FirstOrDefault(x => x.hasExitTime && x.conditions.Count == 0 && x.exitTime == 1f);
                return t == null ? null : t.destination;
            }
            set
            {
                transitions.RemoveAll(x => x.hasExitTime && x.conditions.Count == 0 && x.exitTime == 1f);
                if (value != null) transitions.Add(new AnimatorControllerTransition { destination = value, hasExitTime = true, exitTime = 1f });
            }
        }

        public string fullPath { get { return (Layer != null ? Layer.name : "Base Layer") + "." + name; } }
        public int fullPathHash { get { return Animator.StringToHash(fullPath); } }
        public int shortNameHash { get { return Animator.StringToHash(name); } }

        internal AnimationClip Clip
        {
            get
            {
                if (clip == null) clip = new AnimationClip { name = name, length = length, isLooping = loop };
                clip.length = length;
                return clip;
            }
        }

        public AnimatorControllerState AddBehaviour(StateMachineBehaviour behaviour) { behaviours.Add(behaviour); return this; }
        public T AddBehaviour<T>() where T : StateMachineBehaviour
        {
            var b = ScriptableObject.CreateInstance<T>();
            behaviours.Add(b);
            return b;
        }

        /// <summary>A transition taken as soon as all conditions hold (no exit time).</summary>
        public AnimatorControllerTransition AddTransition(string destination, params AnimatorCondition[] conditions)
        {
            var t = new AnimatorControllerTransition { destination = destination };
            t.conditions.AddRange(conditions);
            transitions.Add(t);
            return t;
        }

        /// <summary>A transition taken once the normalized time reaches exitTime and all conditions hold.</summary>
        public AnimatorControllerTransition AddExitTimeTransition(string destination, float exitTime, params AnimatorCondition[] conditions)
        {
            var t = AddTransition(destination, conditions);
            t.hasExitTime = true;
            t.exitTime = exitTime;
            return t;
        }

        /// <summary>An animation event at a time in seconds into the state: the animator calls the method of that name on its object's behaviours.</summary>
        public AnimationEvent AddEvent(float time, string functionName, string stringParameter = null)
        {
            var e = new AnimationEvent { time = time, functionName = functionName, stringParameter = stringParameter ?? string.Empty };
            events.Add(e);
            return e;
        }
    }

    /// <summary>Stand-in only: a layer of a controller. The first state added is the default one unless defaultState names another.
    /// Behaviours added to the layer itself get the callbacks of every state of the layer, as behaviours on a state machine do.</summary>
    public class AnimatorControllerLayer
    {
        public string name;
        public float defaultWeight = 1f;
        public string defaultState;
        public readonly List<AnimatorControllerState> states = new List<AnimatorControllerState>();
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public readonly List<AnimatorControllerTransition> anyStateTransitions = new List<AnimatorControllerTransition>();

        public AnimatorControllerState AddState(string stateName, float length = 1f, string next = null)
        {
            var s = new AnimatorControllerState { name = stateName, length = length, Layer = this };
            if (next != null) s.next = next;
            states.Add(s);
            return s;
        }

        public AnimatorControllerState FindState(string stateName) { return states.FirstOrDefault(s => s.name == stateName); }

        internal AnimatorControllerState FindState(int hash)
        {
            return states.FirstOrDefault(s => s.fullPathHash == hash) ?? states.FirstOrDefault(s => s.shortNameHash == hash);
        }

        internal AnimatorControllerState DefaultState
        {
            get { return (defaultState != null ? FindState(defaultState) : null) ?? states.FirstOrDefault(); }
        }

        public AnimatorControllerLayer AddBehaviour(StateMachineBehaviour behaviour) { behaviours.Add(behaviour); return this; }

        /// <summary>A transition from any state (other than the destination itself) taken as soon as all conditions hold.</summary>
        public AnimatorControllerTransition AddAnyStateTransition(string destination, params AnimatorCondition[] conditions)
        {
            var t = new AnimatorControllerTransition { destination = destination };
            t.conditions.AddRange(conditions);
            anyStateTransitions.Add(t);
            return t;
        }
    }

    /// <summary>A controller as the host builds it in code: layers of states and declared parameters.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerLayer> layers = new List<AnimatorControllerLayer>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { this.name = name; }

        public AnimatorControllerLayer AddLayer(string layerName, float defaultWeight = 1f)
        {
            var l = new AnimatorControllerLayer { name = layerName, defaultWeight = defaultWeight };
            layers.Add(l);
            return l;
        }

        /// <summary>The layer named "Base Layer", made on first use.</summary>
        public AnimatorControllerLayer BaseLayer
        {
            get { return layers.FirstOrDefault() ?? AddLayer("Base Layer"); }
        }

        public AnimatorControllerParameter AddParameter(string parameterName, AnimatorControllerParameterType type)
        {
            var p = new AnimatorControllerParameter { name = parameterName, type = type };
            parameters.RemoveAll(x => x.name == parameterName);
            parameters.Add(p);
            return p;
        }
        public AnimatorControllerParameter AddParameter(string parameterName, bool defaultValue)
        {
            var p = AddParameter(parameterName, AnimatorControllerParameterType.Bool);
            p.defaultBool = defaultValue;
            return p;
        }
        public AnimatorControllerParameter AddParameter(string parameterName, float defaultValue)
        {
            var p = AddParameter(parameterName, AnimatorControllerParameterType.Float);
            p.defaultFloat = defaultValue;
            return p;
        }
        public AnimatorControllerParameter AddParameter(string parameterName, int defaultValue)
        {
            var p = AddParameter(parameterName, AnimatorControllerParameterType.Int);
            p.defaultInt = defaultValue;
            return p;
        }
        public AnimatorControllerParameter AddTrigger(string parameterName) { return AddParameter(parameterName, AnimatorControllerParameterType.Trigger); }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;

        public bool isLooping { get; set; }
    }

    public sealed class AvatarMask : Object
    {
    }

    /// <summary>An event in a clip: the animator calls functionName on its object's behaviours, passing the parameter the method takes.</summary>
    public sealed class AnimationEvent
    {
        public string stringParameter = string.Empty;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public string functionName = string.Empty;
        public float time;
        public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;

        public bool isFiredByAnimator { get; internal set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }

        internal AnimationEvent CopyFired(AnimatorStateInfo state, AnimatorClipInfo clip)
        {
            return new AnimationEvent
            {
                stringParameter = stringParameter,
                floatParameter = floatParameter,
                intParameter = intParameter,
                objectReferenceParameter = objectReferenceParameter,
                functionName = functionName,
                time = time,
                messageOptions = messageOptions,
                isFiredByAnimator = true,
                animatorStateInfo = state,
                animatorClipInfo = clip,
            };
        }
    }

    /// <summary>What the animator reports of the state a layer is in.</summary>
    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_ShortName;
        internal int m_Tag;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal float m_SpeedMultiplier;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        /// <summary>Whole part: completed loops; fraction: progress in the current loop. It keeps growing past 1.</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return m_FullPath != 0 && (h == m_FullPath || h == m_ShortName);
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
    }
}

namespace UnityEngine.Animations
{
    /// <summary>Stand-in for the playable handed to the playable overloads of StateMachineBehaviour; there is no playable graph here.</summary>
    public struct AnimatorControllerPlayable
    {
        public static AnimatorControllerPlayable Null { get { return default(AnimatorControllerPlayable); } }
    }
}
