// Replacement for DOTween's ShortcutExtensions (DOTween): the Transform tweens the game calls (move, rotate, scale, punch, shake, jump).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Tweens of a Transform; each has the transform as its target and starts from its value when the tween starts.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Moves the world position to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = TweenPlugins.Vector3(() => target.position, x => target.position = x, endValue, duration, AxisConstraint.None, snapping);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Moves the world position's y to endValue (x and z stay as they are).</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = TweenPlugins.Vector3(() => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Moves the local position to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = TweenPlugins.Vector3(() => target.localPosition, x => target.localPosition = x, endValue, duration, AxisConstraint.None, snapping);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Turns the world rotation to the euler angles endValue (or by them, for the AxisAdd modes).</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = TweenPlugins.Euler(() => target.rotation, x => target.rotation = x, endValue, duration, mode);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Turns the local rotation to the euler angles endValue (or by them, for the AxisAdd modes).</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = TweenPlugins.Euler(() => target.localRotation, x => target.localRotation = x, endValue, duration, mode);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Turns the local rotation to endValue along the shortest way.</summary>
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var t = TweenPlugins.Quaternions(() => target.localRotation, x => target.localRotation = x, endValue, duration);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Scales the local scale to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var t = TweenPlugins.Vector3(() => target.localScale, x => target.localScale = x, endValue, duration, AxisConstraint.None, false);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Punches the local scale by punch, vibrato swings that fade out, back to the start scale at the end.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var t = TweenPlugins.Punch(() => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Shakes the local position by up to strength on every axis, back to the start position at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var t = TweenPlugins.Shake(() => target.localPosition, x => target.localPosition = x, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Jumps the world position to endValue: numJumps hops of height jumpPower over duration, as a Sequence.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = TweenPlugins.Jump(() => target.position, x => target.position = x, endValue, jumpPower, numJumps, duration, snapping);
            jump.target = target;
            var s = DOTween.Sequence();
            s.target = target;
            s.AppendTween(jump);
            return s;
        }
    }
}
