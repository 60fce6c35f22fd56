// Stand-in for Unity's ParticleSystem: settings live on the system and the module structs write through to them; the system keeps a simple particle list (emitted by rate and bursts, aged each frame) so isPlaying, isEmitting and particleCount behave as in Unity. Nothing is drawn. ParticleSystem.SendCollision is the host's call for delivering a particle collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemShapeType { Sphere = 0, SphereShell = 1, Hemisphere = 2, HemisphereShell = 3, Cone = 4, Box = 5, Mesh = 6, ConeShell = 7, ConeVolume = 8, ConeVolumeShell = 9, Circle = 10, CircleEdge = 11, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20 }
    public enum ParticleSystemMeshShapeType { Vertex = 0, Edge = 1, Triangle = 2 }
    public enum ParticleSystemCollisionType { Planes = 0, World = 1 }
    public enum ParticleSystemCollisionMode { Collision3D = 0, Collision2D = 1 }
    public enum ParticleSystemCollisionQuality { High = 0, Medium = 1, Low = 2 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemRenderSpace { View = 0, World = 1, Local = 2, Facing = 3, Velocity = 4 }
    public enum ParticleSystemSortMode { None = 0, Distance = 1, OldestInFront = 2, YoungestInFront = 3 }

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
            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_CurveMultiplier = 0f;
                m_CurveMin = null;
                m_CurveMax = null;
                m_ConstantMin = min;
                m_ConstantMax = max;
            }
            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_CurveMultiplier = multiplier;
                m_CurveMin = null;
                m_CurveMax = curve;
                m_ConstantMin = 0f;
                m_ConstantMax = 0f;
            }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max)
            {
                m_Mode = ParticleSystemCurveMode.TwoCurves;
                m_CurveMultiplier = multiplier;
                m_CurveMin = min;
                m_CurveMax = max;
                m_ConstantMin = 0f;
                m_ConstantMax = 0f;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }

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
            public MinMaxGradient(Color min, Color max)
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_GradientMin = null;
                m_GradientMax = null;
                m_ColorMin = min;
                m_ColorMax = max;
            }
            public MinMaxGradient(Gradient min, Gradient max)
            {
                m_Mode = ParticleSystemGradientMode.TwoGradients;
                m_GradientMin = min;
                m_GradientMax = max;
                m_ColorMin = Color.black;
                m_ColorMax = Color.black;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Gradient gradientMax { get { return m_GradientMax; } set { m_GradientMax = value; } }
            public Gradient gradientMin { get { return m_GradientMin; } set { m_GradientMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            /// <summary>The stored single color (colorMax); a gradient set through the Gradient constructor leaves it black, as in Unity.</summary>
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Gradient gradient { get { return m_GradientMax; } set { m_GradientMax = value; } }

            public Color Evaluate(float time) { return Evaluate(time, 0.5f); }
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
            public Burst(float _time, short _minCount, short _maxCount) : this(_time, new MinMaxCurve(_minCount, _maxCount), 1, 0.01f) { }
            public Burst(float _time, short _minCount, short _maxCount, int _cycleCount, float _repeatInterval) : this(_time, new MinMaxCurve(_minCount, _maxCount), _cycleCount, _repeatInterval) { }
            public Burst(float _time, MinMaxCurve _count) : this(_time, _count, 1, 0.01f) { }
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
            public short minCount { get { return (short)m_Count.constantMin; } set { m_Count.constantMin = value; } }
            public short maxCount { get { return (short)m_Count.constantMax; } set { m_Count.constantMax = value; } }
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
            public Vector3 animatedVelocity { get { return Vector3.zero; } }
            public Vector3 totalVelocity { get { return velocity; } }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public Vector3 startSize3D { get { return new Vector3(startSize, startSize, startSize); } set { startSize = value.x; } }
            public float rotation { get; set; }
            public Vector3 rotation3D { get { return new Vector3(0, 0, rotation); } set { rotation = value.z; } }
            public float angularVelocity { get; set; }
            public Vector3 angularVelocity3D { get { return new Vector3(0, 0, angularVelocity); } set { angularVelocity = value.z; } }
            public Vector3 axisOfRotation { get; set; }
            public uint randomSeed { get; set; }

            /// <summary>The start color times the color-over-lifetime gradient at the particle's age, when that module is on.</summary>
            public Color32 GetCurrentColor(ParticleSystem system)
            {
                Color c = startColor;
                if (system != null && system.colorOverLifetimeData.enabled)
                    c *= system.colorOverLifetimeData.color.Evaluate(AgeFraction);
                return c;
            }

            public float GetCurrentSize(ParticleSystem system)
            {
                float s = startSize;
                if (system != null && system.sizeOverLifetimeData.enabled)
                    s *= system.sizeOverLifetimeData.size.Evaluate(AgeFraction) * system.sizeOverLifetimeData.sizeMultiplier;
                return s;
            }
            public Vector3 GetCurrentSize3D(ParticleSystem system) { var s = GetCurrentSize(system); return new Vector3(s, s, s); }

            float AgeFraction { get { return startLifetime <= 0 ? 1f : Mathf.Clamp01(1f - remainingLifetime / startLifetime); } }
        }

        /// <summary>Overrides for the particles made by Emit(EmitParams, count); only the values that were set apply.</summary>
        public struct EmitParams
        {
            internal bool hasPosition, hasVelocity, hasLifetime, hasSize, hasColor, hasRotation, hasAngularVelocity, hasSeed;
            Vector3 m_Position, m_Velocity;
            float m_Lifetime, m_Size, m_Rotation, m_AngularVelocity;
            Color32 m_Color;
            uint m_Seed;

            public Particle particle
            {
                set
                {
                    position = value.position;
                    velocity = value.velocity;
                    startLifetime = value.startLifetime;
                    startSize = value.startSize;
                    startColor = value.startColor;
                    rotation = value.rotation;
                    angularVelocity = value.angularVelocity;
                    randomSeed = value.randomSeed;
                }
            }
            public Vector3 position { get { return m_Position; } set { m_Position = value; hasPosition = true; } }
            public bool applyShapeToPosition { get; set; }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; hasVelocity = true; } }
            public float startLifetime { get { return m_Lifetime; } set { m_Lifetime = value; hasLifetime = true; } }
            public float startSize { get { return m_Size; } set { m_Size = value; hasSize = true; } }
            public Vector3 startSize3D { get { return new Vector3(m_Size, m_Size, m_Size); } set { startSize = value.x; } }
            public Vector3 axisOfRotation { get; set; }
            public float rotation { get { return m_Rotation; } set { m_Rotation = value; hasRotation = true; } }
            public Vector3 rotation3D { get { return new Vector3(0, 0, m_Rotation); } set { rotation = value.z; } }
            public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; hasAngularVelocity = true; } }
            public Vector3 angularVelocity3D { get { return new Vector3(0, 0, m_AngularVelocity); } set { angularVelocity = value.z; } }
            public Color32 startColor { get { return m_Color; } set { m_Color = value; hasColor = true; } }
            public uint randomSeed { get { return m_Seed; } set { m_Seed = value; hasSeed = true; } }

            public void ResetPosition() { hasPosition = false; }
            public void ResetVelocity() { hasVelocity = false; }
            public void ResetStartLifetime() { hasLifetime = false; }
            public void ResetStartSize() { hasSize = false; }
            public void ResetStartColor() { hasColor = false; }
            public void ResetRotation() { hasRotation = false; }
            public void ResetAngularVelocity() { hasAngularVelocity = false; }
            public void ResetRandomSeed() { hasSeed = false; }
        }

        // ----- stored settings (copied by Instantiate) -----

        internal sealed class MainData
        {
            public float duration = 5f;
            public bool loop = true;
            public bool prewarm;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public bool startSize3D;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startSizeY = 1f;
            public MinMaxCurve startSizeZ = 1f;
            public bool startRotation3D;
            public MinMaxCurve startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve gravityModifier = 0f;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public Transform customSimulationSpace;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public ParticleSystemStopAction stopAction;
            public float flipRotation;
        }

        internal sealed class EmissionData
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public Burst[] bursts = new Burst[0];
        }

        internal sealed class ShapeData
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float radiusThickness = 1f;
            public float angle = 25f;
            public float arc = 360f;
            public float length = 5f;
            public float donutRadius = 0.2f;
            public Vector3 boxThickness;
            public Vector3 position;
            public Vector3 rotation;
            public Vector3 scale = Vector3.one;
            public Mesh mesh;
            public MeshRenderer meshRenderer;
            public SkinnedMeshRenderer skinnedMeshRenderer;
            public Sprite sprite;
            public SpriteRenderer spriteRenderer;
            public ParticleSystemMeshShapeType meshShapeType;
            public bool alignToDirection;
            public float randomDirectionAmount;
            public float sphericalDirectionAmount;
            public float randomPositionAmount;
            public bool useMeshColors = true;
            public float normalOffset;
        }

        internal sealed class ColorData
        {
            public bool enabled;
            public MinMaxGradient color = Color.white;
            public Vector2 range = new Vector2(0f, 1f);
        }

        internal sealed class VelocityData
        {
            public bool enabled;
            public MinMaxCurve x = 0f, y = 0f, z = 0f;
            public MinMaxCurve orbitalX = 0f, orbitalY = 0f, orbitalZ = 0f;
            public MinMaxCurve radial = 0f;
            public MinMaxCurve speedModifier = 1f;
            public ParticleSystemSimulationSpace space = ParticleSystemSimulationSpace.Local;
        }

        internal sealed class SizeData
        {
            public bool enabled;
            public MinMaxCurve size = 1f;
            public float sizeMultiplier = 1f;
            public bool separateAxes;
            public MinMaxCurve y = 1f, z = 1f;
        }

        internal sealed class CollisionData
        {
            public bool enabled;
            public ParticleSystemCollisionType type = ParticleSystemCollisionType.Planes;
            public ParticleSystemCollisionMode mode = ParticleSystemCollisionMode.Collision3D;
            public ParticleSystemCollisionQuality quality = ParticleSystemCollisionQuality.High;
            public LayerMask collidesWith = -1;
            public bool sendCollisionMessages;
            public MinMaxCurve dampen = 0f;
            public MinMaxCurve bounce = 1f;
            public MinMaxCurve lifetimeLoss = 0f;
            public float minKillSpeed;
            public float maxKillSpeed = 10000f;
            public float radiusScale = 1f;
            public bool enableDynamicColliders = true;
            public int maxCollisionShapes = 256;
            public Transform[] planes = new Transform[0];
        }

        internal sealed class ToggleData
        {
            public bool enabled;
        }

        internal MainData mainData = new MainData();
        internal EmissionData emissionData = new EmissionData();
        internal ShapeData shapeData = new ShapeData();
        internal ColorData colorOverLifetimeData = new ColorData();
        internal ColorData colorBySpeedData = new ColorData();
        internal VelocityData velocityOverLifetimeData = new VelocityData();
        internal SizeData sizeOverLifetimeData = new SizeData();
        internal CollisionData collisionData = new CollisionData();
        internal ToggleData noiseData = new ToggleData();
        internal ToggleData trailsData = new ToggleData();
        internal ToggleData textureSheetData = new ToggleData();
        internal ToggleData lightsData = new ToggleData();
        internal ToggleData subEmittersData = new ToggleData();
        internal ToggleData rotationOverLifetimeData = new ToggleData();
        internal ToggleData limitVelocityData = new ToggleData();
        internal ToggleData forceOverLifetimeData = new ToggleData();
        internal ToggleData inheritVelocityData = new ToggleData();
        internal ToggleData triggerData = new ToggleData();
        uint randomSeedValue;
        bool useAutoRandomSeedValue = true;

        // ----- modules: views that write through to the stored settings -----

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            MainData D { get { return ps.mainData; } }

            public float duration { get { return D.duration; } set { D.duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return D.loop; } set { D.loop = value; } }
            public bool prewarm { get { return D.prewarm; } set { D.prewarm = value; } }
            public MinMaxCurve startDelay { get { return D.startDelay; } set { D.startDelay = value; } }
            public float startDelayMultiplier { get { return D.startDelay.constant; } set { var c = D.startDelay; c.constant = value; D.startDelay = c; } }
            public MinMaxCurve startLifetime { get { return D.startLifetime; } set { D.startLifetime = value; } }
            public float startLifetimeMultiplier { get { return D.startLifetime.constant; } set { var c = D.startLifetime; c.constant = value; D.startLifetime = c; } }
            public MinMaxCurve startSpeed { get { return D.startSpeed; } set { D.startSpeed = value; } }
            public float startSpeedMultiplier { get { return D.startSpeed.constant; } set { var c = D.startSpeed; c.constant = value; D.startSpeed = c; } }
            public bool startSize3D { get { return D.startSize3D; } set { D.startSize3D = value; } }
            public MinMaxCurve startSize { get { return D.startSize; } set { D.startSize = value; } }
            public float startSizeMultiplier { get { return D.startSize.constant; } set { var c = D.startSize; c.constant = value; D.startSize = c; } }
            public MinMaxCurve startSizeX { get { return D.startSize; } set { D.startSize = value; } }
            public MinMaxCurve startSizeY { get { return D.startSizeY; } set { D.startSizeY = value; } }
            public MinMaxCurve startSizeZ { get { return D.startSizeZ; } set { D.startSizeZ = value; } }
            public bool startRotation3D { get { return D.startRotation3D; } set { D.startRotation3D = value; } }
            public MinMaxCurve startRotation { get { return D.startRotation; } set { D.startRotation = value; } }
            public MinMaxGradient startColor { get { return D.startColor; } set { D.startColor = value; } }
            public MinMaxCurve gravityModifier { get { return D.gravityModifier; } set { D.gravityModifier = value; } }
            public float gravityModifierMultiplier { get { return D.gravityModifier.constant; } set { var c = D.gravityModifier; c.constant = value; D.gravityModifier = c; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return D.simulationSpace; } set { D.simulationSpace = value; } }
            public Transform customSimulationSpace { get { return D.customSimulationSpace; } set { D.customSimulationSpace = value; } }
            public float simulationSpeed { get { return D.simulationSpeed; } set { D.simulationSpeed = value; } }
            public bool useUnscaledTime { get { return D.useUnscaledTime; } set { D.useUnscaledTime = value; } }
            public ParticleSystemScalingMode scalingMode { get { return D.scalingMode; } set { D.scalingMode = value; } }
            public bool playOnAwake { get { return D.playOnAwake; } set { D.playOnAwake = value; } }
            public int maxParticles { get { return D.maxParticles; } set { D.maxParticles = Math.Max(0, value); } }
            public ParticleSystemStopAction stopAction { get { return D.stopAction; } set { D.stopAction = value; } }
            public float flipRotation { get { return D.flipRotation; } set { D.flipRotation = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            EmissionData D { get { return ps.emissionData; } }

            public bool enabled { get { return D.enabled; } set { D.enabled = value; } }
            public MinMaxCurve rateOverTime { get { return D.rateOverTime; } set { D.rateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return D.rateOverTime.constant; } set { var c = D.rateOverTime; c.constant = value; D.rateOverTime = c; } }
            public MinMaxCurve rateOverDistance { get { return D.rateOverDistance; } set { D.rateOverDistance = value; } }
            public float rateOverDistanceMultiplier { get { return D.rateOverDistance.constant; } set { var c = D.rateOverDistance; c.constant = value; D.rateOverDistance = c; } }

            /// <summary>Growing the count copies the last burst (or adds a burst of 30 at time 0) into the new slots.</summary>
            public int burstCount
            {
                get { return D.bursts.Length; }
                set
                {
                    var old = D.bursts;
                    var bursts = new Burst[Math.Max(0, value)];
                    for (int i = 0; i < bursts.Length; i++)
                        bursts[i] = i < old.Length ? old[i] : (old.Length > 0 ? old[old.Length - 1] : new Burst(0f, (short)30));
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
            public void SetBursts(Burst[] bursts) { SetBursts(bursts, bursts == null ? 0 : bursts.Length); }
            public void SetBursts(Burst[] bursts, int size)
            {
                D.bursts = bursts == null ? new Burst[0] : bursts.Take(size).ToArray();
            }
            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, D.bursts.Length);
                Array.Copy(D.bursts, bursts, n);
                return n;
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            ShapeData D { get { return ps.shapeData; } }

            public bool enabled { get { return D.enabled; } set { D.enabled = value; } }
            public ParticleSystemShapeType shapeType { get { return D.shapeType; } set { D.shapeType = value; } }
            public float radius { get { return D.radius; } set { D.radius = value; } }
            public float radiusThickness { get { return D.radiusThickness; } set { D.radiusThickness = value; } }
            public float angle { get { return D.angle; } set { D.angle = value; } }
            public float arc { get { return D.arc; } set { D.arc = value; } }
            public float length { get { return D.length; } set { D.length = value; } }
            public float donutRadius { get { return D.donutRadius; } set { D.donutRadius = value; } }
            public Vector3 boxThickness { get { return D.boxThickness; } set { D.boxThickness = value; } }
            public Vector3 position { get { return D.position; } set { D.position = value; } }
            public Vector3 rotation { get { return D.rotation; } set { D.rotation = value; } }
            public Vector3 scale { get { return D.scale; } set { D.scale = value; } }
            public Mesh mesh { get { return D.mesh; } set { D.mesh = value; } }
            public MeshRenderer meshRenderer { get { return D.meshRenderer; } set { D.meshRenderer = value; } }
            public SkinnedMeshRenderer skinnedMeshRenderer { get { return D.skinnedMeshRenderer; } set { D.skinnedMeshRenderer = value; } }
            public Sprite sprite { get { return D.sprite; } set { D.sprite = value; } }
            public SpriteRenderer spriteRenderer { get { return D.spriteRenderer; } set { D.spriteRenderer = value; } }
            public ParticleSystemMeshShapeType meshShapeType { get { return D.meshShapeType; } set { D.meshShapeType = value; } }
            public bool alignToDirection { get { return D.alignToDirection; } set { D.alignToDirection = value; } }
            public float randomDirectionAmount { get { return D.randomDirectionAmount; } set { D.randomDirectionAmount = value; } }
            public float sphericalDirectionAmount { get { return D.sphericalDirectionAmount; } set { D.sphericalDirectionAmount = value; } }
            public float randomPositionAmount { get { return D.randomPositionAmount; } set { D.randomPositionAmount = value; } }
            public bool useMeshColors { get { return D.useMeshColors; } set { D.useMeshColors = value; } }
            public float normalOffset { get { return D.normalOffset; } set { D.normalOffset = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.colorOverLifetimeData.enabled; } set { ps.colorOverLifetimeData.enabled = value; } }
            public MinMaxGradient color { get { return ps.colorOverLifetimeData.color; } set { ps.colorOverLifetimeData.color = value; } }
        }

        public struct ColorBySpeedModule
        {
            readonly ParticleSystem ps;
            internal ColorBySpeedModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.colorBySpeedData.enabled; } set { ps.colorBySpeedData.enabled = value; } }
            public MinMaxGradient color { get { return ps.colorBySpeedData.color; } set { ps.colorBySpeedData.color = value; } }
            public Vector2 range { get { return ps.colorBySpeedData.range; } set { ps.colorBySpeedData.range = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            VelocityData D { get { return ps.velocityOverLifetimeData; } }
            public bool enabled { get { return D.enabled; } set { D.enabled = value; } }
            public MinMaxCurve x { get { return D.x; } set { D.x = value; } }
            public MinMaxCurve y { get { return D.y; } set { D.y = value; } }
            public MinMaxCurve z { get { return D.z; } set { D.z = value; } }
            public float xMultiplier { get { return D.x.constant; } set { var c = D.x; c.constant = value; D.x = c; } }
            public float yMultiplier { get { return D.y.constant; } set { var c = D.y; c.constant = value; D.y = c; } }
            public float zMultiplier { get { return D.z.constant; } set { var c = D.z; c.constant = value; D.z = c; } }
            public MinMaxCurve orbitalX { get { return D.orbitalX; } set { D.orbitalX = value; } }
            public MinMaxCurve orbitalY { get { return D.orbitalY; } set { D.orbitalY = value; } }
            public MinMaxCurve orbitalZ { get { return D.orbitalZ; } set { D.orbitalZ = value; } }
            public MinMaxCurve radial { get { return D.radial; } set { D.radial = value; } }
            public MinMaxCurve speedModifier { get { return D.speedModifier; } set { D.speedModifier = value; } }
            public ParticleSystemSimulationSpace space { get { return D.space; } set { D.space = value; } }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            SizeData D { get { return ps.sizeOverLifetimeData; } }
            public bool enabled { get { return D.enabled; } set { D.enabled = value; } }
            public MinMaxCurve size { get { return D.size; } set { D.size = value; } }
            public float sizeMultiplier { get { return D.sizeMultiplier; } set { D.sizeMultiplier = value; } }
            public bool separateAxes { get { return D.separateAxes; } set { D.separateAxes = value; } }
            public MinMaxCurve x { get { return D.size; } set { D.size = value; } }
            public MinMaxCurve y { get { return D.y; } set { D.y = value; } }
            public MinMaxCurve z { get { return D.z; } set { D.z = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            CollisionData D { get { return ps.collisionData; } }
            public bool enabled { get { return D.enabled; } set { D.enabled = value; } }
            public ParticleSystemCollisionType type { get { return D.type; } set { D.type = value; } }
            public ParticleSystemCollisionMode mode { get { return D.mode; } set { D.mode = value; } }
            public ParticleSystemCollisionQuality quality { get { return D.quality; } set { D.quality = value; } }
            public LayerMask collidesWith { get { return D.collidesWith; } set { D.collidesWith = value; } }
            /// <summary>Whether OnParticleCollision messages are sent (see ParticleSystem.SendCollision).</summary>
            public bool sendCollisionMessages { get { return D.sendCollisionMessages; } set { D.sendCollisionMessages = value; } }
            public MinMaxCurve dampen { get { return D.dampen; } set { D.dampen = value; } }
            public float dampenMultiplier { get { return D.dampen.constant; } set { var c = D.dampen; c.constant = value; D.dampen = c; } }
            public MinMaxCurve bounce { get { return D.bounce; } set { D.bounce = value; } }
            public float bounceMultiplier { get { return D.bounce.constant; } set { var c = D.bounce; c.constant = value; D.bounce = c; } }
            public MinMaxCurve lifetimeLoss { get { return D.lifetimeLoss; } set { D.lifetimeLoss = value; } }
            public float lifetimeLossMultiplier { get { return D.lifetimeLoss.constant; } set { var c = D.lifetimeLoss; c.constant = value; D.lifetimeLoss = c; } }
            public float minKillSpeed { get { return D.minKillSpeed; } set { D.minKillSpeed = value; } }
            public float maxKillSpeed { get { return D.maxKillSpeed; } set { D.maxKillSpeed = value; } }
            public float radiusScale { get { return D.radiusScale; } set { D.radiusScale = value; } }
            public bool enableDynamicColliders { get { return D.enableDynamicColliders; } set { D.enableDynamicColliders = value; } }
            public int maxCollisionShapes { get { return D.maxCollisionShapes; } set { D.maxCollisionShapes = value; } }

            /// <summary>The transforms used as collision planes (Planes mode); a null entry is an unused slot.</summary>
            public int planeCount { get { return D.planes.Length; } }
            public int maxPlaneCount { get { return int.MaxValue; } }
            public void SetPlane(int index, Transform transform)
            {
                if (index < 0) throw new IndexOutOfRangeException("index");
                var planes = D.planes.Length > index ? (Transform[])D.planes.Clone() : D.planes.Concat(new Transform[index + 1 - D.planes.Length]).ToArray();
                planes[index] = transform;
                D.planes = planes;
            }
            public Transform GetPlane(int index) { return index >= 0 && index < D.planes.Length ? D.planes[index] : null; }
        }

        /// <summary>A module the stand-in only keeps switched on or off.</summary>
        public struct ToggleModule
        {
            readonly ToggleData data;
            internal ToggleModule(ToggleData data) { this.data = data; }
            public bool enabled { get { return data.enabled; } set { data.enabled = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public ColorBySpeedModule colorBySpeed { get { return new ColorBySpeedModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
        public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }
        public ToggleModule noise { get { return new ToggleModule(noiseData); } }
        public ToggleModule trails { get { return new ToggleModule(trailsData); } }
        public ToggleModule textureSheetAnimation { get { return new ToggleModule(textureSheetData); } }
        public ToggleModule lights { get { return new ToggleModule(lightsData); } }
        public ToggleModule subEmitters { get { return new ToggleModule(subEmittersData); } }
        public ToggleModule rotationOverLifetime { get { return new ToggleModule(rotationOverLifetimeData); } }
        public ToggleModule limitVelocityOverLifetime { get { return new ToggleModule(limitVelocityData); } }
        public ToggleModule forceOverLifetime { get { return new ToggleModule(forceOverLifetimeData); } }
        public ToggleModule inheritVelocity { get { return new ToggleModule(inheritVelocityData); } }
        public ToggleModule trigger { get { return new ToggleModule(triggerData); } }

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
        public bool isEmitting { get { return rt.Playing && rt.Emitting && !rt.Paused; } }
        public bool isStopped { get { return !rt.Playing && !rt.Paused; } }
        public bool isPaused { get { return rt.Paused; } }
        public int particleCount { get { return rt.Particles.Count; } }
        public float time { get { return rt.Time; } set { rt.Time = Mathf.Max(0f, value); } }
        public float totalTime { get { return rt.Time; } }
        public bool proceduralSimulationSupported { get { return true; } }
        public uint randomSeed { get { return randomSeedValue; } set { randomSeedValue = value; rt.Rng = null; } }
        public bool useAutoRandomSeed { get { return useAutoRandomSeedValue; } set { useAutoRandomSeedValue = value; } }

        System.Random Rng
        {
            get
            {
                if (rt.Rng == null) rt.Rng = new System.Random(useAutoRandomSeedValue ? GetInstanceID() : (int)randomSeedValue);
                return rt.Rng;
            }
        }
        float NextRandom() { return (float)Rng.NextDouble(); }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            if (rt.Playing || rt.Particles.Count > 0) return true;
            return withChildren && Children().Any(c => c.IsAlive(false));
        }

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
        /// <summary>Starts (or resumes after Pause) emitting; playing again while playing does nothing.</summary>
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
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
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

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (var ps in SelfAnd(withChildren).ToArray())
                if (ps.rt.Playing || ps.rt.Particles.Count > 0) ps.rt.Paused = true;
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (var ps in SelfAnd(withChildren).ToArray()) ps.rt.Particles.Clear();
        }

        public void Simulate(float t) { Simulate(t, true, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
        /// <summary>Runs the simulation forward by t seconds (from the start when restart) and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var ps in SelfAnd(withChildren).ToArray())
            {
                ps.EnsureRegistered();
                ps.rt.PendingAwakePlay = false;
                if (restart)
                {
                    ps.rt.Particles.Clear();
                    ps.rt.Playing = false;
                    ps.rt.Paused = false;
                    ps.PlaySelf();
                }
                else if (!ps.rt.Playing)
                {
                    ps.PlaySelf();
                }
                ps.rt.Paused = false;
                float left = Mathf.Max(0f, t);
                while (left > 1e-6f)
                {
                    float step = Mathf.Min(left, Host.FrameDelta);
                    ps.Step(step);
                    left -= step;
                }
                ps.rt.Paused = true;
            }
        }

        public void Emit(int count)
        {
            EnsureRegistered();
            for (int i = 0; i < count; i++) EmitOne(null);
        }

        public void Emit(EmitParams emitParams, int count)
        {
            EnsureRegistered();
            for (int i = 0; i < count; i++) EmitOne(emitParams);
        }

        public int GetParticles(Particle[] particles) { return GetParticles(particles, particles.Length, 0); }
        public int GetParticles(Particle[] particles, int size) { return GetParticles(particles, size, 0); }
        public int GetParticles(Particle[] particles, int size, int offset)
        {
            int n = Math.Max(0, Math.Min(Math.Min(size, particles.Length), rt.Particles.Count - offset));
            for (int i = 0; i < n; i++) particles[i] = rt.Particles[offset + i];
            return n;
        }

        public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length, 0); }
        public void SetParticles(Particle[] particles, int size) { SetParticles(particles, size, 0); }
        /// <summary>Replaces the live particles from offset on with the given ones; those with no remaining lifetime die.</summary>
        public void SetParticles(Particle[] particles, int size, int offset)
        {
            offset = Math.Max(0, Math.Min(offset, rt.Particles.Count));
            rt.Particles.RemoveRange(offset, rt.Particles.Count - offset);
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].remainingLifetime > 0f && rt.Particles.Count < mainData.maxParticles)
                    rt.Particles.Add(particles[i]);
            if (rt.Particles.Count > 0) { EnsureRegistered(); rt.WasAlive = true; }
        }

        // ----- simulation -----

        void EmitOne(EmitParams? p)
        {
            if (rt.Particles.Count >= mainData.maxParticles) return;
            float t = mainData.duration > 0 ? rt.Time / mainData.duration : 0f;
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

    /// <summary>One particle hitting a collider. The constructor is the stand-in's, for the host to describe a hit.</summary>
    public struct ParticleCollisionEvent
    {
        Vector3 m_Intersection;
        Vector3 m_Normal;
        Vector3 m_Velocity;
        Component m_Collider;

        public ParticleCollisionEvent(Vector3 intersection, Vector3 normal, Vector3 velocity, Component colliderComponent)
        {
            m_Intersection = intersection;
            m_Normal = normal;
            m_Velocity = velocity;
            m_Collider = colliderComponent;
        }

        public Vector3 intersection { get { return m_Intersection; } }
        public Vector3 normal { get { return m_Normal; } }
        public Vector3 velocity { get { return m_Velocity; } }
        public Component colliderComponent { get { return m_Collider; } }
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

        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            var found = ps.CollisionEventsWith(go);
            if (found == null) return 0;
            int n = Math.Min(found.Count, collisionEvents.Length);
            for (int i = 0; i < n; i++) collisionEvents[i] = found[i];
            return n;
        }

        public static int GetSafeCollisionEventSize(this ParticleSystem ps)
        {
            var all = ps.CollisionEventsWith(null);
            return all == null ? 0 : all.Count;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; } = ParticleSystemRenderMode.Billboard;
        public ParticleSystemRenderSpace alignment { get; set; } = ParticleSystemRenderSpace.View;
        public ParticleSystemSortMode sortMode { get; set; }
        public Mesh mesh { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float cameraVelocityScale { get; set; }
        public float normalDirection { get; set; } = 1f;
        public float sortingFudge { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Vector3 pivot { get; set; }
        public Vector3 flip { get; set; }
        public Material trailMaterial { get; set; }
        public bool enableGPUInstancing { get; set; } = true;
        public int meshCount { get { return mesh != null ? 1 : 0; } }
    }
}
