/*
 * Recolours a blender's particle effects to match an ingredient it holds. For each entity with
 * both blender and food processor components, the particle systems under the blender's Particles
 * object are collected once, inactive ones included. Changes to the processed amount are gathered
 * into one-second buffers. At the end of each buffer, if the absorber holds any items, one is
 * picked at random. Its blender colour is then applied as a gradient to every collected particle
 * system's start colour, colour over lifetime and colour by speed.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class BlenderParticlesSystem : SystemBehaviour
{
    private IGroup blenders;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        blenders = CreateGroup(new HashSet<Type>
        {
            typeof(BlenderComponent),
            typeof(FoodProcessorComponent),
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        var bufferTime = TimeSpan.FromSeconds(1f);

        blenders.OnAdd().Subscribe(entity =>
        {
            var blender = entity.GetComponent<BlenderComponent>();
            var foodProcessor = entity.GetComponent<FoodProcessorComponent>();
            var particleSystems = blender.Particles.GetComponentsInChildren<ParticleSystem>(true);

            // A time-based buffer emits every second even when it is empty, so recolouring can
            // repeat each second while items are present, not only when the amount changes.
            foodProcessor.ProcessedAmount.DistinctUntilChanged().Buffer(bufferTime).Where(_ => foodProcessor.Absorber.Items.Count > 0).Subscribe(_ =>
            {
                // The integer Random.Range excludes its maximum, so the index runs from 0 to
                // Count-1. The Where above guarantees Count is at least 1.
                var randomIngredient = foodProcessor.Absorber.Items[UnityEngine.Random.Range(0, foodProcessor.Absorber.Items.Count)];
                var color = randomIngredient.GetComponent<ColorComponent>().BlenderColor.Value;

                foreach (var ps in particleSystems)
                {
                    // The module values act as handles onto the particle system, so setting their
                    // colours below changes the live effect.
                    var main = ps.main;
                    var cOverLifetime = ps.colorOverLifetime;
                    var cBySpeed = ps.colorBySpeed;

                    var gradient = new Gradient();
                    // The colour stays fixed along the gradient while alpha fades from 1 at the
                    // start of a particle's life to 0 at its end.
                    gradient.SetKeys(
                        new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color, 1.0f) },
                        new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
                    );

                    main.startColor = gradient;
                    cOverLifetime.color = gradient;
                    cBySpeed.color = gradient;
                }
            }).AddTo(Disposer).AddTo(foodProcessor.Disposer);
        }).AddTo(Disposer);
    }
}
