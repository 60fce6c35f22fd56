/*
 * Describes a sauce target: its transform, sauce state, local position and scale, radius, clip
 * flag and offset.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class DeformableSauceTarget : ComponentBehaviour {
    public Transform Target;
    public SauceState State;
    public Vector3 LocalPosition;
    public Vector3 LocalScale;
    public float Radius = 0.1f;
    [Space]
    public bool Clip = false;

    public Vector3 Offset = new Vector3(0.08f, 0.05f, 0f);
}
