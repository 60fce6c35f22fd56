// Replacement for DOTween's DOTween static class and tween manager (DOTween): creating tweens and sequences, and advancing them on the frame clock.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Keeps the running top-level tweens and advances them once per frame from Host.UpdateHooks by
    /// Time.deltaTime. A tween is first advanced in the frame after the one it was created in, so a tween of
    /// duration d created at time t0 ends on the frame where Time.time reaches t0 + d.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                Host.UpdateHooks += Update;
                Host.Resetting += Reset;
            }
            tweens.Add(t);
        }

        static void Update()
        {
            double dt = Time.deltaTime;
            int frame = Time.frameCount;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !t.isPlaying || t.creationFrame >= frame) continue;
                var unityTarget = t.target as UnityEngine.Object;
                if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
                {
                    // The target was destroyed: the tween dies without completing (DOTween's safe mode).
                    t.KillInternal();
                    continue;
                }
                t.Step(dt);
                if (t.active && t.isComplete && t.autoKill) t.KillInternal();
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        static void Reset()
        {
            // Dropped without callbacks: a reset starts a new world.
            foreach (var t in tweens)
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
        }
    }

    /// <summary>Creates tweens and sequences.</summary>
    public static class DOTween
    {
        /// <summary>A new empty sequence, playing from the next frame.</summary>
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Tweens a float from its value when the tween starts to endValue.</summary>
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(TweenPlugins.Float(getter, setter, endValue, duration));
        }

        /// <summary>Tweens an int (rounded to the nearest whole number) from its value when the tween starts to endValue.</summary>
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Register(TweenPlugins.Int(getter, setter, endValue, duration));
        }

        /// <summary>Tweens a Vector2 from its value when the tween starts to endValue.</summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Register(TweenPlugins.Vector2(getter, setter, endValue, duration));
        }

        /// <summary>Tweens a Vector3 from its value when the tween starts to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Register(TweenPlugins.Vector3(getter, setter, endValue, duration, AxisConstraint.None, false));
        }

        internal static T Register<T>(T t) where T : Tween
        {
            TweenManager.Add(t);
            return t;
        }
    }

    /// <summary>The start capture and evaluation of each kind of tweened value.</summary>
    internal static class TweenPlugins
    {
        static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        internal static TweenerCore<float, float, FloatOptions> Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue - t.startValue;
                },
                (t, e, raw, inc) => Snap(t.startValue + t.changeValue * (inc + e), t.plugOptions.snapping));
        }

        internal static TweenerCore<int, int, NoOptions> Int(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue - t.startValue;
                },
                (t, e, raw, inc) => (int)Math.Round(t.startValue + (double)t.changeValue * (inc + e)));
        }

        internal static TweenerCore<Vector2, Vector2, VectorOptions> Vector2(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue - t.startValue;
                },
                (t, e, raw, inc) =>
                {
                    var v = t.startValue + t.changeValue * (inc + e);
                    return t.plugOptions.snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
                });
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, AxisConstraint axis, bool snapping)
        {
            var tween = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue - t.startValue;
                },
                (t, e, raw, inc) =>
                {
                    var v = t.startValue + t.changeValue * (inc + e);
                    var axes = t.plugOptions.axisConstraint;
                    if (axes != AxisConstraint.None)
                    {
                        var current = t.getter();
                        if ((axes & AxisConstraint.X) == 0) v.x = current.x;
                        if ((axes & AxisConstraint.Y) == 0) v.y = current.y;
                        if ((axes & AxisConstraint.Z) == 0) v.z = current.z;
                    }
                    return Snap(v, t.plugOptions.snapping);
                });
            tween.plugOptions.axisConstraint = axis;
            tween.plugOptions.snapping = snapping;
            return tween;
        }

        /// <summary>A rotation given in euler angles, turning as the RotateMode says.</summary>
        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> Euler(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion startRotation = Quaternion.identity;
            Quaternion endRotation = Quaternion.identity;
            var tween = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(getter, setter, endValue, duration,
                t =>
                {
                    startRotation = t.getter();
                    t.startValue = startRotation.eulerAngles;
                    switch (t.plugOptions.rotateMode)
                    {
                        case RotateMode.Fast:
                            endRotation = Quaternion.Euler(t.endValue);
                            t.changeValue = t.endValue - t.startValue;
                            break;
                        case RotateMode.FastBeyond360:
                            t.changeValue = t.endValue - t.startValue;
                            break;
                        default:
                            t.changeValue = t.endValue;
                            break;
                    }
                },
                (t, e, raw, inc) =>
                {
                    switch (t.plugOptions.rotateMode)
                    {
                        case RotateMode.Fast:
                            // The shortest turn from the start rotation to the end rotation.
                            return Quaternion.SlerpUnclamped(startRotation, endRotation, e);
                        case RotateMode.FastBeyond360:
                            return Quaternion.Euler(t.startValue + t.changeValue * (inc + e));
                        case RotateMode.WorldAxisAdd:
                            return Quaternion.Euler(t.changeValue * (inc + e)) * startRotation;
                        default:
                            return startRotation * Quaternion.Euler(t.changeValue * (inc + e));
                    }
                });
            tween.plugOptions.rotateMode = mode;
            return tween;
        }

        internal static TweenerCore<Quaternion, Quaternion, NoOptions> Quaternions(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion endValue, float duration)
        {
            return new TweenerCore<Quaternion, Quaternion, NoOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue;
                },
                (t, e, raw, inc) => Quaternion.SlerpUnclamped(t.startValue, t.endValue, e));
        }

        /// <summary>A color tween; alphaOnly changes only the alpha and keeps the target's current red, green and blue.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> Color(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, bool alphaOnly)
        {
            var tween = new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    if (t.plugOptions.alphaOnly)
                    {
                        var end = t.startValue;
                        end.a = t.endValue.a;
                        t.endValue = end;
                    }
                    t.changeValue = t.endValue - t.startValue;
                },
                (t, e, raw, inc) =>
                {
                    var c = t.startValue + t.changeValue * (inc + e);
                    if (t.plugOptions.alphaOnly)
                    {
                        var current = t.getter();
                        current.a = c.a;
                        return current;
                    }
                    return c;
                });
            tween.plugOptions.alphaOnly = alphaOnly;
            return tween;
        }

        /// <summary>
        /// A punch: the value swings around its start along punch, vibrato half-swings that shrink to nothing,
        /// and ends exactly at the start. Elasticity (0..1) scales the swings to the opposite side.
        /// </summary>
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            if (vibrato < 1) vibrato = 1;
            elasticity = Mathf.Clamp01(elasticity);
            return new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, punch, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue;
                },
                (t, e, raw, inc) =>
                {
                    if (raw >= 1f || raw <= 0f) return t.startValue;
                    float wave = (float)Math.Sin(raw * vibrato * Math.PI);
                    if (wave < 0) wave *= elasticity;
                    return t.startValue + t.changeValue * (wave * (1f - raw));
                });
        }

        /// <summary>
        /// A shake: the value moves through about vibrato random offsets per second of at most strength (shrinking
        /// over the tween when fadeOut) and ends exactly at the start. The offsets come from UnityEngine.Random
        /// when the shake starts; each swings back against the last one, turned by up to randomness degrees.
        /// </summary>
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Vector3[] points = null;
            var tween = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, strength, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = UnityEngine.Vector3.zero;
                    int count = Math.Max(2, (int)Math.Round(vibrato * (double)t.duration));
                    points = new Vector3[count + 1];
                    var direction = UnityEngine.Random.onUnitSphere;
                    for (int i = 1; i < count; i++)
                    {
                        float fade = fadeOut ? (float)(count - i) / count : 1f;
                        // Each swing goes roughly opposite to the last, turned by up to randomness degrees.
                        var turn = Quaternion.AngleAxis(UnityEngine.Random.Range(-randomness, randomness), UnityEngine.Random.onUnitSphere);
                        direction = turn * -direction;
                        points[i] = UnityEngine.Vector3.Scale(direction, strength) * fade;
                    }
                    points[0] = UnityEngine.Vector3.zero;
                    points[count] = UnityEngine.Vector3.zero;
                },
                (t, e, raw, inc) =>
                {
                    if (points == null || raw >= 1f || raw <= 0f) return t.startValue;
                    int segments = points.Length - 1;
                    float f = raw * segments;
                    int i = Math.Min(segments - 1, (int)f);
                    var offset = UnityEngine.Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
                    return Snap(t.startValue + offset, t.plugOptions.snapping);
                });
            tween.plugOptions.snapping = snapping;
            return tween;
        }

        /// <summary>A jump: straight from the start to endValue, lifted by a parabola of height jumpPower numJumps times.</summary>
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Jump(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1) numJumps = 1;
            var tween = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration,
                t =>
                {
                    t.startValue = t.getter();
                    t.changeValue = t.endValue - t.startValue;
                },
                (t, e, raw, inc) =>
                {
                    if (raw >= 1f) return Snap(t.endValue, t.plugOptions.snapping);
                    var v = t.startValue + t.changeValue * raw;
                    float f = raw * numJumps;
                    f -= (float)Math.Floor(f);
                    v.y += jumpPower * 4f * f * (1f - f);
                    return Snap(v, t.plugOptions.snapping);
                });
            tween.plugOptions.snapping = snapping;
            tween.easeType = Ease.Linear;
            return tween;
        }
    }
}
