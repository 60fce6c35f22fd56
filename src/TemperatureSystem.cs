/*
 * Drives each heated entity's temperature with a DOTween tween that restarts whenever its heater
 * intensity changes. When an entity with both a temperature and a heater component joins the
 * group, the system watches the intensity. Zero cools toward 0, and any other value heats toward a
 * target between 0.7 and 1. Every value the tween writes is clamped to [0, MaxTemperature].
 */
using System;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class TemperatureSystem : SystemBehaviour
{
    private IGroup temperatureGroup;
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        temperatureGroup = CreateGroup(new Type[] {
            typeof(TemperatureComponent),
            typeof(HeaterComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        temperatureGroup.OnAdd()
            .Subscribe(entity => {
                var temperature = entity.GetComponent<TemperatureComponent>();
                var heater = entity.GetComponent<HeaterComponent>();
                var entitView = entity.GetComponent<ViewComponent>();

                Tweener tempreatureTween = null;

                heater.HeatIntensity
                    .DistinctUntilChanged()
                    .Subscribe(intensity => {
                        // Each entity has at most one tween running: the old one is killed and the
                        // new one starts from the current temperature, so two tweens never write
                        // the same value.
                        if (tempreatureTween != null) tempreatureTween.Kill();

                        float temp = temperature.Temperature.Value;

                        // Heating time is measured from 1, not from the target, e.g. temp 0.4,
                        // intensity 2 and HeatingSpeed 0.5 give (1 - 0.4) / (2 * 0.5) = 0.6
                        // seconds.
                        if (intensity == 0)
                        {
                            // Cooling time grows with the current value, e.g. temp 0.6 at
                            // CoolingSpeed 0.3 gives 2 seconds to reach 0.
                            tempreatureTween = DOTween
                                .To(() => temp, x => temperature.Temperature.Value = Mathf.Clamp(x, 0, temperature.MaxTemperature), 0, temp / temperature.CoolingSpeed);
                        }
                        else
                        {
                            // Target is 1 - clamp(3 - intensity/conductivity, 0, 2) * 0.15, so it
                            // lies between 0.7 and 1; intensity/conductivity of 2 gives 0.85.
                            tempreatureTween = DOTween
                                .To(() => temp, x => temperature.Temperature.Value = Mathf.Clamp(x, 0, temperature.MaxTemperature), (1 - Mathf.Clamp(3 - intensity/heater.HeatConductivity, 0, 2) * 0.15f), (1 - temp) / (intensity * temperature.HeatingSpeed));
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(entitView.Disposer);
            })
            .AddTo(Disposer);
    }
}
