// Replacement for DOTween's TweenerCore, DOGetter/DOSetter and plugin options (DOTween): a tweener reading and writing one value through a getter and a setter.
using System;

namespace DG.Tweening
{
    /// <summary>Which axes of a vector tween move (the others follow the target's current value).</summary>
    [Flags]
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of a float tween.</summary>
    public struct FloatOptions
    {
        public bool snapping;
    }

    /// <summary>No options (int and quaternion tweens).</summary>
    public struct NoOptions
    {
    }

    /// <summary>Options of a vector tween.</summary>
    public struct VectorOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
    }

    /// <summary>Options of a rotation tween given in euler angles.</summary>
    public struct QuaternionOptions
    {
        public RotateMode rotateMode;
    }

    /// <summary>Options of a color tween.</summary>
    public struct ColorOptions
    {
        public bool alphaOnly;
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Reads the tweened value.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the tweened value.</summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A tweener of a T1 value through getter and setter, with start/end/change kept as T2. The start value is
    /// read from the getter when the tween first plays (after its delay); each update writes the value for the
    /// eased time through the setter.
    /// </summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public T2 changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        internal Action<TweenerCore<T1, T2, TPlugOptions>> startup;
        internal Func<TweenerCore<T1, T2, TPlugOptions>, float, float, int, T1> evaluate;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Action<TweenerCore<T1, T2, TPlugOptions>> startup,
            Func<TweenerCore<T1, T2, TPlugOptions>, float, float, int, T1> evaluate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
            this.evaluate = evaluate;
        }

        internal override void DoStartup()
        {
            startup(this);
        }

        internal override void ApplyValue(float eased, float raw, int incrementalLoops)
        {
            setter(evaluate(this, eased, raw, incrementalLoops));
        }
    }
}
