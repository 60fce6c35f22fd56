// Stand-in for Unity's ParticleSystem: settings live on the system and the module structs write through to them; the system keeps a simple particle list (emitted by rate and bursts, aged each frame) so isPlaying behaves as in Unity. Nothing is drawn. ParticleSystem.SendCollision is the host's call for delivering a particle collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, RandomColor = 4 }
    /// <summary>
    /// Unity also has TwoCurves (2), which is missing here; a MinMaxCurve holding that value would
    /// fall to the default branch of Evaluate, which blends the min and max curves.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    /// <summary>
    /// Unity also has None (0), which is missing here; a new system's stopAction is 0, which
    /// matches no case in FinishIfDead, so nothing happens when it dies, as with Unity's None.
    /// </summary>
    public enum ParticleSystemStopAction { Disable = 1, Destroy = 2, Callback = 3 }
    /// <summary>
    /// Unity defines many more shapes; here the type is only stored, and EmitOne never reads it.
    /// </summary>
    public enum ParticleSystemShapeType { Cone = 4, Box = 5, BoxEdge = 16 }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        // ----- value types -----

        [Serializable]
        public struct MinMaxCurve
        {
            ParticleSystemCurveMode m_Mode;
            float m_CurveMultiplier;
            AnimationCurve m_CurveMin;
            AnimationCurve m_CurveMax;
            float m_ConstantMin;
            float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_CurveMultiplier = 0f;
                m_CurveMin = null;
                m_CurveMax = null;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            /// <summary>The value at a normalized time; the random modes take the midpoint.</summary>
            public float Evaluate(float time) { return Evaluate(time, 0.5f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f) * m_CurveMultiplier;
                    default:
                        float a = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f;
                        float b = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            ParticleSystemGradientMode m_Mode;
            Gradient m_GradientMin;
            Gradient m_GradientMax;
            Color m_ColorMin;
            Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_GradientMin = null;
                m_GradientMax = null;
                m_ColorMin = Color.black;
                m_ColorMax = color;
            }
            public MinMaxGradient(Gradient gradient)
            {
                m_Mode = ParticleSystemGradientMode.Gradient;
                m_GradientMin = null;
                m_GradientMax = gradient;
                m_ColorMin = Color.black;
                m_ColorMax = Color.black;
            }

            /// <summary>The stored single color (colorMax); a gradient set through the Gradient constructor leaves it black, as in Unity.</summary>
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Color: return m_ColorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                    case ParticleSystemGradientMode.RandomColor:
                        return m_GradientMax != null ? m_GradientMax.Evaluate(m_Mode == ParticleSystemGradientMode.RandomColor ? lerpFactor : time) : Color.white;
                    default:
                        var a = m_GradientMin != null ? m_GradientMin.Evaluate(time) : Color.white;
                        var b = m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
                        return Color.Lerp(a, b, lerpFactor);
                }
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        [Serializable]
        public struct Burst
        {
            float m_Time;
            MinMaxCurve m_Count;
            int m_RepeatCount;
            float m_RepeatInterval;
            float m_Probability;

            public Burst(float _time, short _count) : this(_time, new MinMaxCurve(_count), 1, 0.01f) { }

            public Burst(float _time, MinMaxCurve _count, int _cycleCount, float _repeatInterval)
            {
                m_Time = _time;
                m_Count = _count;
                m_RepeatCount = _cycleCount - 1;
                m_RepeatInterval = _repeatInterval;
                m_Probability = 1f;
            }

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }

            /// <summary>How many times the burst fires in one cycle of the system (0: until the end of the duration).</summary>
            public int cycleCount { get { return m_RepeatCount + 1; } set { m_RepeatCount = value - 1; } }
            public float repeatInterval { get { return m_RepeatInterval; } set { m_RepeatInterval = value; } }
            public float probability { get { return m_Probability; } set { m_Probability = value; } }
        }

        [Serializable]
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }

            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }

            public float rotation { get; set; }

            public float angularVelocity { get; set; }

            public uint randomSeed { get; set; }
        }

        /// <summary>Overrides for the particles made by Emit(EmitParams, count); only the values that were set apply.</summary>
        public struct EmitParams
        {
            internal bool hasPosition, hasVelocity, hasLifetime, hasSize, hasColor, hasRotation, hasAngularVelocity, hasSeed;
            Vector3 m_Position, m_Velocity;
            float m_Lifetime, m_Size, m_Rotation, m_AngularVelocity;
            Color32 m_Color;
            uint m_Seed;

            public Vector3 position { get { return m_Position; } set { m_Position = value; hasPosition = true; } }
            public bool applyShapeToPosition { get; set; }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; hasVelocity = true; } }
            public float startLifetime { get { return m_Lifetime; } set { m_Lifetime = value; hasLifetime = true; } }
            public float startSize { get { return m_Size; } set { m_Size = value; hasSize = true; } }

            public float rotation { get { return m_Rotation; } set { m_Rotation = value; hasRotation = true; } }

            public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; hasAngularVelocity = true; } }

            public Color32 startColor { get { return m_Color; } set { m_Color = value; hasColor = true; } }
            public uint randomSeed { get { return m_Seed; } set { m_Seed = value; hasSeed = true; } }
        }

        // ----- stored settings (copied by Instantiate) -----

        internal sealed class MainData
        {
            public float duration = 5f;
            public bool loop = true;

            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;

            public MinMaxCurve startSize = 1f;

            public MinMaxCurve startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve gravityModifier = 0f;

            public float simulationSpeed = 1f;
            public bool useUnscaledTime;

            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public ParticleSystemStopAction stopAction;
        }

        internal sealed class EmissionData
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;

            public Burst[] bursts = new Burst[0];
        }

        internal sealed class ShapeData
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;

            public Vector3 position;

            public Vector3 scale = Vector3.one;
        }

        internal sealed class ColorData
        {
            public MinMaxGradient color = Color.white;
        }

        internal sealed class VelocityData
        {
            public bool enabled;
            public MinMaxCurve x = 0f, y = 0f, z = 0f;
        }

        internal sealed class CollisionData
        {
            public bool enabled;

            public LayerMask collidesWith = -1;
            public bool sendCollisionMessages;

            public Transform[] planes = new Transform[0];
        }

        internal MainData mainData = new MainData();
        internal EmissionData emissionData = new EmissionData();
        internal ShapeData shapeData = new ShapeData();
        internal ColorData colorOverLifetimeData = new ColorData();
        internal ColorData colorBySpeedData = new ColorData();
        internal VelocityData velocityOverLifetimeData = new VelocityData();

        internal CollisionData collisionData = new CollisionData();

        uint randomSeedValue;
        bool useAutoRandomSeedValue = true;

        // ----- modules: views that write through to the stored settings -----

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            MainData D { get { return ps.mainData; } }

            public float duration { get { return D.duration; } set { D.duration = Mathf.Max(0.05f, value); } }

            public MinMaxGradient startColor { get { return D.startColor; } set { D.startColor = value; } }

            public bool playOnAwake { get { return D.playOnAwake; } set { D.playOnAwake = value; } }
            public int maxParticles { get { return D.maxParticles; } set { D.maxParticles = Math.Max(0, value); } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            EmissionData D { get { return ps.emissionData; } }

            /// <summary>Growing the count copies the last burst (or adds a burst of 30 at time 0) into the new slots.</summary>
            public int burstCount
            {
                get { return D.bursts.Length; }
                set
                {
                    var old = D.bursts;
                    var bursts = new Burst[Math.Max(0, value)];
                    for (int i = 0; i < bursts.Length; i++)
                        bursts[i] = i < old.Length ? old[i] : (old.Length > 0 ? old[old.Length - 1] : new Burst(0f, 30));
                    D.bursts = bursts;
                }
            }
            public Burst GetBurst(int index) { return D.bursts[index]; }
            public void SetBurst(int index, Burst burst)
            {
                var bursts = (Burst[])D.bursts.Clone();
                bursts[index] = burst;
                D.bursts = bursts;
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            ShapeData D { get { return ps.shapeData; } }

            public ParticleSystemShapeType shapeType { get { return D.shapeType; } set { D.shapeType = value; } }

            public Vector3 scale { get { return D.scale; } set { D.scale = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient color { get { return ps.colorOverLifetimeData.color; } set { ps.colorOverLifetimeData.color = value; } }
        }

        public struct ColorBySpeedModule
        {
            readonly ParticleSystem ps;
            internal ColorBySpeedModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient color { get { return ps.colorBySpeedData.color; } set { ps.colorBySpeedData.color = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            CollisionData D { get { return ps.collisionData; } }

            /// <summary>Whether OnParticleCollision messages are sent (see ParticleSystem.SendCollision).</summary>
            public bool enabled { get { return D.enabled; } set { D.enabled = value; } }
            public bool sendCollisionMessages { get { return D.sendCollisionMessages; } set { D.sendCollisionMessages = value; } }
            public Transform GetPlane(int index) { return index >= 0 && index < D.planes.Length ? D.planes[index] : null; }

            public void SetPlane(int index, Transform transform)
            {
                if (index < 0) throw new IndexOutOfRangeException("index");
                var planes = D.planes.Length > index ? (Transform[])D.planes.Clone() : D.planes.Concat(new Transform[index + 1 - D.planes.Length]).ToArray();
                planes[index] = transform;
                D.planes = planes;
            }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public ColorBySpeedModule colorBySpeed { get { return new ColorBySpeedModule(this); } }

        public CollisionModule collision { get { return new CollisionModule(this); } }

        // ----- runtime (not copied by Instantiate: a copy starts afresh) -----

        sealed class Runtime
        {
            public bool Registered;
            public bool PendingAwakePlay;
            public bool Playing;
            public bool Emitting;
            public bool Paused;
            public bool WasAlive;
            public float Time;
            public float DelayLeft;
            public float Accumulator;
            public readonly List<Particle> Particles = new List<Particle>();
            public System.Random Rng;
            public readonly Dictionary<GameObject, List<ParticleCollisionEvent>> Collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
            public int CollisionFrame = -1;
        }

        readonly Runtime rt = new Runtime();

        static readonly List<ParticleSystem> live = new List<ParticleSystem>();
        static bool hooked;

        public bool isPlaying { get { return rt.Playing && !rt.Paused; } }

        System.Random Rng
        {
            get
            {
                if (rt.Rng == null) rt.Rng = new System.Random(useAutoRandomSeedValue ? GetInstanceID() : (int)randomSeedValue);
                return rt.Rng;
            }
        }
        float NextRandom() { return (float)Rng.NextDouble(); }

        IEnumerable<ParticleSystem> Children()
        {
            if (gameObject == null) return Enumerable.Empty<ParticleSystem>();
            return gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(c => !ReferenceEquals(c, this));
        }

        IEnumerable<ParticleSystem> SelfAnd(bool withChildren)
        {
            yield return this;
            if (withChildren)
                foreach (var c in Children()) yield return c;
        }

        public void Play() { Play(true); }
        /// <summary>Starts emitting; playing again while playing does nothing.</summary>
        public void Play(bool withChildren)
        {
            foreach (var ps in SelfAnd(withChildren).ToArray()) ps.PlaySelf();
        }

        void PlaySelf()
        {
            EnsureRegistered();
            rt.PendingAwakePlay = false;
            if (rt.Paused) { rt.Paused = false; if (rt.Playing) return; }
            if (rt.Playing) return;
            rt.Playing = true;
            rt.Emitting = true;
            rt.Time = 0f;
            rt.Accumulator = 0f;
            rt.DelayLeft = mainData.startDelay.Evaluate(0f, NextRandom());
            rt.WasAlive = true;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        /// <summary>Stops emitting: isPlaying is false at once; the particles live out their lifetime, or are cleared with StopEmittingAndClear.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in SelfAnd(withChildren).ToArray())
            {
                ps.rt.PendingAwakePlay = false;
                ps.rt.Playing = false;
                ps.rt.Emitting = false;
                ps.rt.Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.rt.Particles.Clear();
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (var ps in SelfAnd(withChildren).ToArray()) ps.rt.Particles.Clear();
        }

        public void Emit(EmitParams emitParams, int count)
        {
            EnsureRegistered();
            for (int i = 0; i < count; i++) EmitOne(emitParams);
        }

        // ----- simulation -----

        void EmitOne(EmitParams? p)
        {
            if (rt.Particles.Count >= mainData.maxParticles) return;
            float t = mainData.duration > 0 ? rt.Time / mainData.duration : 0f;
            // Every particle starts at the single point shapeData.position and moves along
            // transform.forward, unlike Unity, which spreads particles over the shape's volume and
            // directions; shapeType and scale have no effect here.
            var origin = transform != null ? transform.TransformPoint(shapeData.enabled ? shapeData.position : Vector3.zero) : Vector3.zero;
            var direction = transform != null ? transform.forward : Vector3.forward;
            var particle = new Particle
            {
                position = origin,
                velocity = direction * mainData.startSpeed.Evaluate(t, NextRandom()),
                startLifetime = mainData.startLifetime.Evaluate(t, NextRandom()),
                startSize = mainData.startSize.Evaluate(t, NextRandom()),
                startColor = mainData.startColor.Evaluate(t, NextRandom()),
                rotation = mainData.startRotation.Evaluate(t, NextRandom()),
                randomSeed = (uint)Rng.Next(),
            };
            if (p.HasValue)
            {
                var e = p.Value;
                if (e.hasPosition) particle.position = e.applyShapeToPosition ? origin + e.position : e.position;
                if (e.hasVelocity) particle.velocity = e.velocity;
                if (e.hasLifetime) particle.startLifetime = e.startLifetime;
                if (e.hasSize) particle.startSize = e.startSize;
                if (e.hasColor) particle.startColor = e.startColor;
                if (e.hasRotation) particle.rotation = e.rotation;
                if (e.hasAngularVelocity) particle.angularVelocity = e.angularVelocity;
                if (e.hasSeed) particle.randomSeed = e.randomSeed;
            }
            particle.remainingLifetime = particle.startLifetime;
            if (particle.remainingLifetime <= 0f) return;
            rt.Particles.Add(particle);
            rt.WasAlive = true;
        }

        void EmitBetween(float from, float to)
        {
            if (!emissionData.enabled || to <= from) return;
            float duration = mainData.duration;
            float rate = emissionData.rateOverTime.Evaluate(duration > 0 ? from / duration : 0f, NextRandom());
            rt.Accumulator += Mathf.Max(0f, rate) * (to - from);
            int n = (int)rt.Accumulator;
            rt.Accumulator -= n;
            for (int i = 0; i < n; i++) EmitOne(null);

            foreach (var burst in emissionData.bursts)
            {
                int cycles = burst.cycleCount;
                float interval = Mathf.Max(1e-4f, burst.repeatInterval);
                for (int k = 0; cycles <= 0 || k < cycles; k++)
                {
                    float at = burst.time + k * interval;
                    if (at >= duration || at >= to) break;
                    if (at < from) continue;
                    if (burst.probability < 1f && NextRandom() > burst.probability) continue;
                    int count = Mathf.RoundToInt(burst.count.Evaluate(duration > 0 ? at / duration : 0f, NextRandom()));
                    for (int i = 0; i < count; i++) EmitOne(null);
                }
            }
        }

        void Step(float dt)
        {
            if (rt.Paused || dt <= 0f) return;
            if (!rt.Playing && rt.Particles.Count == 0) { FinishIfDead(); return; }

            // age and move the particles
            var gravity = new Vector3(0f, -9.81f, 0f) * mainData.gravityModifier.Evaluate(0f);
            for (int i = rt.Particles.Count - 1; i >= 0; i--)
            {
                var p = rt.Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { rt.Particles.RemoveAt(i); continue; }
                p.velocity += gravity * dt;
                // The velocity-over-lifetime curves are only read at time 0, unlike Unity, which
                // samples them by each particle's age; color over lifetime and color by speed are
                // stored but never applied to particles here.
                var extra = velocityOverLifetimeData.enabled
                    ? new Vector3(velocityOverLifetimeData.x.Evaluate(0f), velocityOverLifetimeData.y.Evaluate(0f), velocityOverLifetimeData.z.Evaluate(0f))
                    : Vector3.zero;
                p.position += (p.velocity + extra) * dt;
                rt.Particles[i] = p;
            }

            // emit
            if (rt.Playing && rt.Emitting)
            {
                float left = dt;
                if (rt.DelayLeft > 0f)
                {
                    rt.DelayLeft -= left;
                    left = rt.DelayLeft < 0f ? -rt.DelayLeft : 0f;
                    if (rt.DelayLeft < 0f) rt.DelayLeft = 0f;
                }
                float duration = Mathf.Max(0.05f, mainData.duration);
                int guard = 0;
                while (left > 0f && guard++ < 1000)
                {
                    float from = rt.Time;
                    float to = Mathf.Min(duration, from + left);
                    EmitBetween(from, to);
                    left -= to - from;
                    rt.Time = to;
                    if (rt.Time < duration) break;
                    if (mainData.loop) { rt.Time = 0f; continue; }
                    rt.Emitting = false;
                    break;
                }
            }

            if (rt.Playing && !rt.Emitting && rt.Particles.Count == 0) rt.Playing = false;
            FinishIfDead();
        }

        /// <summary>When the system was alive and is now stopped with no particles left, runs the stop action.</summary>
        void FinishIfDead()
        {
            bool alive = rt.Playing || rt.Particles.Count > 0;
            if (alive || !rt.WasAlive) { rt.WasAlive = alive; return; }
            rt.WasAlive = false;
            switch (mainData.stopAction)
            {
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Object.Destroy(gameObject); break;
                case ParticleSystemStopAction.Callback:
                    foreach (var b in gameObject.GetComponents<MonoBehaviour>()) b.InvokeMessage("OnParticleSystemStopped");
                    break;
            }
        }

        void EnsureRegistered()
        {
            if (rt.Registered) return;
            rt.Registered = true;
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                Host.LateUpdateHooks += StepAll;
                Host.Resetting += () => live.Clear();
            }
        }

        static void StepAll()
        {
            foreach (var ps in live.ToArray())
            {
                if (ps.destroyed || ps.gameObject == null || ps.gameObject.destroyed)
                {
                    live.Remove(ps);
                    ps.rt.Registered = false;
                    continue;
                }
                if (!ps.gameObject.activeInHierarchy) continue;
                if (ps.rt.PendingAwakePlay)
                {
                    ps.rt.PendingAwakePlay = false;
                    if (ps.mainData.playOnAwake && !ps.rt.Playing) ps.PlaySelf();
                }
                ps.Step((ps.mainData.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * ps.mainData.simulationSpeed);
            }
        }

        /// <summary>Play On Awake starts the system at the next frame after its object becomes active (so a host can still change the settings after AddComponent).</summary>
        internal override void Activate()
        {
            EnsureRegistered();
            if (mainData.playOnAwake && !rt.Playing) rt.PendingAwakePlay = true;
        }

        internal override void Deactivate()
        {
            rt.PendingAwakePlay = false;
            rt.Playing = false;
            rt.Emitting = false;
            rt.Paused = false;
            rt.Particles.Clear();
            rt.WasAlive = false;
        }

        internal override void DestroyWithObject(bool wasActive)
        {
            live.Remove(this);
            rt.Registered = false;
        }

        // ----- collisions delivered by the host -----

        /// <summary>
        /// Stand-in only: the host reports that particles of <paramref name="system"/> hit <paramref name="other"/>.
        /// The events become what GetCollisionEvents returns for that object (this frame and the next), and, when the
        /// collision module is enabled with sendCollisionMessages and the object's layer is in collidesWith, OnParticleCollision
        /// is sent to the behaviours of the system's object (with <paramref name="other"/>) and of the other object (with the
        /// system's object), as Unity does. Returns whether the messages were sent.
        /// </summary>
        public static bool SendCollision(ParticleSystem system, GameObject other, params ParticleCollisionEvent[] events)
        {
            if (system == null || other == null) return false;
            var rt = system.rt;
            if (rt.CollisionFrame != Time.frameCount) rt.Collisions.Clear();
            rt.CollisionFrame = Time.frameCount;
            List<ParticleCollisionEvent> list;
            if (!rt.Collisions.TryGetValue(other, out list)) rt.Collisions[other] = list = new List<ParticleCollisionEvent>();
            if (events != null) list.AddRange(events);

            var c = system.collisionData;
            if (!c.enabled || !c.sendCollisionMessages || (c.collidesWith.value & (1 << other.layer)) == 0) return false;
            if (system.gameObject.activeInHierarchy)
                foreach (var b in system.gameObject.GetComponents<MonoBehaviour>()) b.InvokeMessage("OnParticleCollision", other);
            if (other.activeInHierarchy && !ReferenceEquals(other, system.gameObject))
                foreach (var b in other.GetComponents<MonoBehaviour>()) b.InvokeMessage("OnParticleCollision", system.gameObject);
            return true;
        }

        internal List<ParticleCollisionEvent> CollisionEventsWith(GameObject go)
        {
            if (rt.CollisionFrame < 0 || Time.frameCount - rt.CollisionFrame > 1) return null;
            if (go == null)
                return rt.Collisions.Values.SelectMany(l => l).ToList();
            List<ParticleCollisionEvent> list;
            return rt.Collisions.TryGetValue(go, out list) ? list : null;
        }
    }

    /// <summary>One particle hitting a collider.</summary>
    public struct ParticleCollisionEvent
    {
        /// <summary>
        /// Nothing ever writes these fields, so intersection and normal are always zero vectors
        /// here, unlike Unity, where they hold the hit point and the surface normal.
        /// </summary>
        Vector3 m_Intersection;
        Vector3 m_Normal;

        public Vector3 intersection { get { return m_Intersection; } }
        public Vector3 normal { get { return m_Normal; } }
    }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>Fills the list with the collisions the host last reported (ParticleSystem.SendCollision) between the system and that object; returns how many.</summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            var found = ps.CollisionEventsWith(go);
            if (found != null) collisionEvents.AddRange(found);
            return collisionEvents.Count;
        }
    }

    /// <summary>
    /// Empty in this stub; Unity's renderer has members such as renderMode and material, and
    /// nothing in this file reads it apart from the RequireComponent attribute.
    /// </summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
