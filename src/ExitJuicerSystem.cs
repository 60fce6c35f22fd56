/*
 * Whenever a camera's target becomes Overview, resets every juicer entity's power, and its food
 * processor's current and processed amounts, to zero. Cameras come from an injected group, and the
 * juicer group, which needs both components, is built in Initialize.
 */
using System;
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class ExitJuicerSystem : SystemBehaviour {

    private IGroup juicers;
    [Inject] public CameraEntities cameras { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        juicers = CreateGroup(new HashSet<Type> {
            typeof(JuicerComponent),
            typeof(FoodProcessorComponent)
        });
    }

    public override void OnEnable() {
        base.OnEnable();

        cameras.OnAdd().Subscribe( (entity) => {
            var cameraComponent = entity.GetComponent<CameraComponent>();
            // DistinctUntilChanged stops repeated Overview values from resetting again until the
            // target has changed to something else.
            cameraComponent.CameraTarget.DistinctUntilChanged().Where(t => t.Type == CameraTargetTag.Overview).Subscribe((_) => {

                foreach (var juicerEntity in juicers.Entities) {
                    JuicerComponent juicer = juicerEntity.GetComponent<JuicerComponent>();
                    FoodProcessorComponent foodProcessor = juicerEntity.GetComponent<FoodProcessorComponent>();
                    juicer.Power.Value = 0f;
                    foodProcessor.CurrentAmount.Value = 0f;
                    foodProcessor.ProcessedAmount.Value = 0f;
                }

            }).AddTo(Disposer).AddTo(cameraComponent.Disposer);
        }).AddTo(Disposer);

    }
}
