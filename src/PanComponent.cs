/*
 * Data-only ECS component for a pan: reactive position, drag and tap tuning, grip, absorber, oil,
 * smoke particle and edge collider.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class PanComponent : ComponentBehaviour
{
    public Vector2ReactiveProperty Position;
    /// <summary>
    /// Defaults: drag factor 0.005 and tap intensity 100.
    /// </summary>
    public float DragFactor = 0.005f;
    public float TapIntensity = 100;
    public Transform Grip;
    public AbsorberComponent Absorb;
    public Transform Oil;
    public ParticleSystem OilSmokeParticle;
    public EdgeColliderComponent EdgeCollider;
}
