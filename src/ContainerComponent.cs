/*
 * Data-only ECS component holding an origin, a plane, two shape curves, a min/max range and a
 * container transform.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class ContainerComponent : ComponentBehaviour
{
    public Transform Origin;
    public Plane Plane;
    /// <summary>
    /// Defaults to a flat curve: both keys, at time 0 and time 1, have value 1.
    /// </summary>
    public AnimationCurve Shape = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public AnimationCurve ShapeX;
    public float Min;
    public float Max;

    public Transform Container;
}
