/*
 * For each entity with heater and view components, this follows the heat source the heater sits on
 * and turns a stove's heat into HeatIntensity. On a fixed interval it then sends heating requests
 * to heatable items held by its absorbers. Intensity drops to 0 when the source is cleared or when
 * the heater rises above the stove's heat distance; a source with no stove leaves intensity
 * unchanged. Each tick assigns the heater and sets Heating true on every HeatableComponent found,
 * which HeatableSystem turns into one cooking step.
 */
using System;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

public class HeatingSystem : SystemBehaviour
{
    private IGroup HeaterEntities { get; set; }

    private RaycastHit[] raycastHits = new RaycastHit[100];

    public HeatingSystem()
    {
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        HeaterEntities = CreateGroup(typeof(HeaterComponent), typeof(ViewComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        HeaterEntities.OnAdd().Subscribe(entity =>
        {
            var heater = entity.GetComponent<HeaterComponent>();
            var view = entity.GetComponent<ViewComponent>();

            // Absorbers are gathered once, including inactive ones; inactive ones are skipped on
            // each tick, so they can be switched on later.
            heater.Absorbs= view.Transforms[0].GetComponentsInChildren<AbsorberComponent>(true);
            var checkSize = new Vector3(heater.HeatRadius, 0.01f, heater.HeatRadius);
            // Read once when the entity is added; the same HeatInterval also scales the per-step
            // gains in HeatableSystem.
            var timeSpan = TimeSpan.FromSeconds(heater.HeatInterval);
            heater.HeatSource
            .DistinctUntilChanged()
            .Subscribe(heatSource =>
            {
                if (heatSource == null)
                {
                    heater.HeatIntensity.Value = 0;
                    return;
                }

                var stove = heatSource.GetComponent<StoveComponent>();
                //If not a stove, don't do things below
                if (stove == null)
                {
                    return;
                }
                stove.stoveHeat
                    .DistinctUntilChanged()
                    .TakeWhile(_ => heater.HeatSource.Value == heatSource)
                    .Subscribe(heat =>
                    {
                        // Heat 0.8 with conductivity 0.5 gives intensity 0.4.
                        heater.HeatIntensity.Value = heat * heater.HeatConductivity;
                    })
                    .AddTo(Disposer).AddTo(heater.Disposer);

                heater.transform
                .ObserveEveryValueChanged(a => a.position)
                .TakeWhile(_ => heater.HeatSource.Value == heatSource)
                .Subscribe(position =>
                {
                    // Height is measured in the stove's local space. After moving back down,
                    // intensity stays 0 until stoveHeat emits a different value.
                    var localPos = heatSource.InverseTransformPoint(position);
                    if (localPos.y > stove.stoveHeatDistance)
                    {
                        heater.HeatIntensity.Value = 0;
                    }
                })
                .AddTo(Disposer).AddTo(heater.Disposer);

            })
            .AddTo(Disposer).AddTo(heater.Disposer);

            Observable.Interval(timeSpan)
            .Where(_ => heater.HeatIntensity.Value > 0)
            .Subscribe(_ =>
            {
                    foreach(var absorber in heater.Absorbs) {
                        if(!absorber.gameObject.activeInHierarchy)
                            continue;
                        
                        for(var i=0;i<absorber.Items.Count;i++) {
                            var entityBehaviour = absorber.Items[i].GetComponent<EntityBehaviour>();
                                
                            if(entityBehaviour == null)
                                continue;

                            var heatable = entityBehaviour.Entity.GetComponent<HeatableComponent>();

                            if(heatable == null)
                                continue;
                            // Heater is set before Heating so HeatableSystem's filter sees a
                            // non-null heater when Heating turns true.
                            heatable.Heater.Value = heater;
                            heatable.Heating.Value = true;
                        }
                    }
            })
            .AddTo(Disposer).AddTo(heater.Disposer);

        }).AddTo(Disposer);
    }

}
