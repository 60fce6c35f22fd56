/*
 * ECS component configuring sauce particles: culling ratio, warm-up count, prefab, delegate list
 * and a reactive particle collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;
using SubjectNerd.Utilities;

public class SauceParticleComponent : ComponentBehaviour
{
    /// <summary>
    /// Inspector slider limited to 0 through 1; default 0.5.
    /// </summary>
    [Range(0, 1)]
    public float Culling = 0.5f;
    public int WarmUpCount = 30;
    public GameObject Prefab;
    /// <summary>
    /// Reorderable list of ParticleDelegate assets.
    /// </summary>
    [Reorderable] public List<ParticleDelegate> ParticleDelegates = new List<ParticleDelegate>();

    /// <summary>
    /// Reactive collection, so subscribers get notified of each add or removal.
    /// </summary>
    public ReactiveCollection<SauceParticle> Particles = new ReactiveCollection<SauceParticle>();
}
