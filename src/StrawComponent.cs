/*
 * Holds a straw's target, an axis transform, its starting local position and its maximum length,
 * which is 1 by default.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class StrawComponent : ComponentBehaviour {

    public Transform Target;
    [Header("Config")]
    public Transform Axis;
    public Vector3 StartingLocalPosition;
    public float MaxLength = 1.0f;
}
