/*
 * Holds one animation curve per axis.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Vector3Curve
{
    public AnimationCurve X;
    public AnimationCurve Y;
    public AnimationCurve Z;

    public Vector3Curve(AnimationCurve x, AnimationCurve y, AnimationCurve z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <summary>
    /// Gives each axis a flat curve at 1 from time 0 to 1, so evaluating anywhere in that range
    /// returns 1 on every axis.
    /// </summary>
    public Vector3Curve()
    {
        X = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
        Y = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
        Z = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
    }
}
