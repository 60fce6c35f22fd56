/*
 * Recolors a juicer's particle effects to match an item it is absorbing. For each entity with both
 * components, every change in processed amount starts a one-second window. At the end of a window,
 * if the absorber holds items, one is picked at random. Each particle system is then given a
 * gradient in that item's blender color.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Linq;

public class JuicerParticlesSystem : SystemBehaviour
{
    IGroup juicers;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        juicers = CreateGroup(new HashSet<Type> { typeof(JuicerComponent), typeof(FoodProcessorComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Changes are gathered into one-second windows, so the particles are recolored at most
        // once per window rather than on every change.
        TimeSpan bufferTime = TimeSpan.FromSeconds(1);

        juicers.OnAdd().Subscribe(entity =>
        {
            JuicerComponent juicer = entity.GetComponent<JuicerComponent>();
            FoodProcessorComponent foodProcessor = entity.GetComponent<FoodProcessorComponent>();

            // Fetched once per entity with includeInactive true, so systems under disabled objects
            // are included; children added later are not.
            ParticleSystem[] particleSystems = juicer.Particles.GetComponentsInChildren<ParticleSystem>(true);

            foodProcessor.ProcessedAmount
                .DistinctUntilChanged()
                .Buffer(bufferTime)
                .Where(_=> foodProcessor.Absorber.Items.Count > 0)
                .Subscribe(_ =>
                {
                    // The integer Random.Range excludes its upper bound, so with 3 items the index
                    // is 0, 1 or 2; the Where above keeps this from running on an empty list.
                    GameObject item = foodProcessor.Absorber.Items[UnityEngine.Random.Range(0, foodProcessor.Absorber.Items.Count)];

                    Color color = item.GetComponent<ColorComponent>().BlenderColor.Value;

                    foreach (ParticleSystem particleSystem in particleSystems)
                    {
                        // These module structs are handles onto the particle system, so assigning
                        // through the local copies changes the live system.
                        ParticleSystem.MainModule main = particleSystem.main;
                        ParticleSystem.ColorOverLifetimeModule colorOverLifetime = particleSystem.colorOverLifetime;
                        ParticleSystem.ColorBySpeedModule colorBySpeed = particleSystem.colorBySpeed;

                        // The same color at both ends with alpha going from 1 to 0, so particles
                        // keep the item's hue and fade out over the gradient.
                        Gradient grad = new Gradient();
                        grad.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });

                        main.startColor = grad;
                        colorOverLifetime.color = grad;
                        colorBySpeed.color = grad;
                    }

                }).AddTo(Disposer).AddTo(foodProcessor.Disposer); ;
                
            
        }).AddTo(Disposer);

        
    }
}
