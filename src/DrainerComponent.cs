/*
 * Holds settings for a draining object: what to rotate, how fast and between which angles, plus
 * colliders, particles and an observable draining flag.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class DrainerComponent : ComponentBehaviour
{
    public Transform RotationTarget;
    public DrainerType Type;
    public float RotationSpeed = 0.01f;
    public float MinAngle;
    public float MaxAngle;
    public BoolReactiveProperty IsDraining;
    public Transform TopCollider;
    public Transform BottomCollider;
    public ParticleSystem  Particles;
}
