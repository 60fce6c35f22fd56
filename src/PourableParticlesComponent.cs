/*
 * Data-only ECS component for pouring particles: drip prefab, layer mask, warm-up and
 * simulation-space flags, a reactive target and particle, and a disposer.
 */
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class PourableParticlesComponent : ComponentBehaviour
{
    public GameObject DripdownParticle;
    [FormerlySerializedAs("layerMask")]
    public LayerMask LayerMask;
    /// <summary>
    /// Both flags default to true.
    /// </summary>
    public bool WarmUp = true;
    public bool ForceCustomSimulationSpace = true;

    /// <summary>
    /// Created here, so subscribers never see a null property.
    /// </summary>
    public TransformReactiveProperty Target = new TransformReactiveProperty();

    /// <summary>
    /// Hidden in the inspector; reactive so subscribers see each particle system assigned.
    /// </summary>
    [HideInInspector] public ReactiveProperty<ParticleSystem> Particle = new ReactiveProperty<ParticleSystem>();
    /// <summary>
    /// Disposing it disposes every subscription added to it at once.
    /// </summary>
    public CompositeDisposable PourDisposer = new CompositeDisposable();
}
