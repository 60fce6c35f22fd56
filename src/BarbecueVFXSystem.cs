/*
 * Drives barbecue visual effects from heat and tool state. The add streams of the VFX group and
 * the barbecue group are combined, so once each group has produced an entity, the newest pair is
 * wired up on every later add to either group. For that pair, heat changes set the barbecue
 * animator state and, for skewers, a falling-oil ratio. Tool changes reshape the smoke emitter and
 * move the fire, and an emptied absorber resets the oil ratio.
 */
using UnityEngine;
using AlphaECS.Unity;
using AlphaECS;
using Zenject;
using System;
using UniRx;

public class BarbecueVFXSystem : SystemBehaviour
{
    IGroup BarbecueEntities;
    IGroup BarbecueVFXEntities;

    /// <summary>
    /// Overwritten with the smoke particle of the most recently paired VFX entity.
    /// </summary>
    private ParticleSystem smokeParticle;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        BarbecueEntities = CreateGroup(typeof(BarbecueComponent), typeof(HeaterComponent), typeof(StageToggle), typeof(Animator));

        BarbecueVFXEntities = CreateGroup(typeof(BarbecueVFXComponent),typeof(Animator));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        BarbecueVFXEntities.OnAdd()
            .CombineLatest(BarbecueEntities.OnAdd(), (BBQFVXEntity, BBQEntity) =>
        {
            Animator fallOilAnimator = BBQFVXEntity.GetComponent<Animator>();
            BarbecueComponent barbecue = BBQEntity.GetComponent<BarbecueComponent>();
            AbsorberComponent absorb = barbecue.GetComponentInChildren<AbsorberComponent>();
            HeaterComponent heater = BBQEntity.GetComponent<HeaterComponent>();
            Animator animator = BBQEntity.GetComponent<Animator>();
            smokeParticle = BBQFVXEntity.GetComponent<BarbecueVFXComponent>().SmokeParticle;

            // The shape module writes through to the particle system, so assigning to this local
            // in the tool-type handler changes the live emitter.
            var shapeModule = smokeParticle.shape;

            var plateBox = new Vector3(0.28f, 0.4f,0f);
            var otherBox = new Vector3(0.25f, 0.35f, 0.0f);

            var plateFireHeight = 0.29f;
            var otherFireHeight = 0.352f;

            // Start in state 0; the Skip(1) below drops the first distinct intensity, so only
            // later changes update the state.
            animator.SetInteger(AnimatorParameters.BBQState, 0);
            heater.HeatIntensity
                .DistinctUntilChanged()
                .Skip(1)
                .Subscribe(intensity =>
            {
                // State is intensity times the reciprocal of conductivity, rounded up: with float
                // values 0.5 and 1.2, 1/0.5*1.2 = 2.4 gives state 3.
                var BBQState = Mathf.CeilToInt(1 / heater.HeatConductivity * intensity);

                animator.enabled = true;

                animator.SetInteger(AnimatorParameters.BBQState, BBQState);

                if (barbecue.CurrentToolType.Value == BarbecueToolType.Skewer)
                {
                    float capacity = 6;
                    // Fill share of a six-item capacity, so three absorbed items give 0.5.
                    float oilRatio = absorb.Items.Count / capacity;

                    // Oil falls only while heat is on and something is absorbed; otherwise the
                    // ratio is zeroed.
                    if (intensity != 0 && absorb.Items.Count != 0)
                    {
                        fallOilAnimator.SetFloat(AnimatorParameters.FallOilRatio, oilRatio);
                    }
                    else
                    {
                        fallOilAnimator.SetFloat(AnimatorParameters.FallOilRatio, 0);
                    }
                }

            }).AddTo(Disposer).AddTo(absorb.Disposer).AddTo(heater.Disposer);


            // Like the heat subscription, this one ends when either the system's disposer or the
            // barbecue's disposer is disposed.
            barbecue.CurrentToolType.
                     DistinctUntilChanged().
                     Subscribe(type =>
            {
                // Plate uses a box-edge emitter of 0.28 by 0.4 with the fire at local z 0.29.
                // Every other tool uses a solid 0.25 by 0.35 box and z 0.352, and the fire keeps
                // its x and y.
                if (type == BarbecueToolType.Plate)
                {
                    shapeModule.scale = plateBox;
                    shapeModule.shapeType = ParticleSystemShapeType.BoxEdge;

                    barbecue.FireParticlePrefab.transform.localPosition = new Vector3( barbecue.FireParticlePrefab.transform.localPosition.x,
                                                                                       barbecue.FireParticlePrefab.transform.localPosition.y,
                                                                                       plateFireHeight);
                }
                else
                {
                    shapeModule.scale = otherBox;
                    shapeModule.shapeType = ParticleSystemShapeType.Box;

                    barbecue.FireParticlePrefab.transform.localPosition = new Vector3(barbecue.FireParticlePrefab.transform.localPosition.x,
                                                                                      barbecue.FireParticlePrefab.transform.localPosition.y,
                                                                                      otherFireHeight);
                }
            }).AddTo(Disposer).AddTo(barbecue.Disposer);

            // Resets the oil ratio as soon as the absorber empties, even if the heat does not
            // change.
            absorb.Items
                .ObserveCountChanged()
                .Where(count => count == 0).
                Subscribe(_ => 
            {
                fallOilAnimator.SetFloat(AnimatorParameters.FallOilRatio, 0);
            }).AddTo(Disposer).AddTo(absorb.Disposer);

            // The selector's value is unused; the empty Subscribe only activates the chain.
            return true;
        }).Subscribe().AddTo(Disposer);
    }
}
