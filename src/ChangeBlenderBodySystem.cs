/*
 * Sets each blender's IsSmoothie animator flag whenever the camera enters the Transitioning state:
 * true only for a Smoothie recipe on Step3, false otherwise. Blender wiring waits for the first
 * camera entity to be added, since each blender subscribes to that camera's State.
 */
using UnityEngine;
using AlphaECS;
using System.Collections.Generic;
using UniRx;
using System;
using AlphaECS.Unity;
using Zenject;

public class ChangeBlenderBodySystem : SystemBehaviour
{
    private IGroup BlenderEntities;
    private CameraComponent cameraComponent;

    [Inject]
    private StageNavigationEntities StageNavigationEntities
    {
        get;
        set;
    }
    [Inject]
    private CameraEntities CameraEntities
    {
        get;
        set;
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        BlenderEntities = CreateGroup(new HashSet<Type> { typeof(BlenderComponent), typeof(Animator) }
        );
    }
    public override void OnEnable()
    {
        base.OnEnable();
        // Only the first camera entity is taken; its component is cached before blender
        // subscriptions are made, because they read it.
        CameraEntities.OnAdd().FirstOrDefault().Subscribe(delegate (IEntity entity)
        {
            cameraComponent = entity.GetComponent<CameraComponent>();
            OnDependenciesLoaded();
        }).AddTo(this.Disposer);
    }
    private void OnDependenciesLoaded()
    {
        // Each blender added after the camera is known gets its own State subscription, ended with
        // the system or the blender.
        this.BlenderEntities.OnAdd()
            .Subscribe(delegate (IEntity entity)
            {
                BlenderComponent blenderComponent = entity.GetComponent<BlenderComponent>();
                Animator animator = entity.GetComponent<Animator>();
                // DistinctUntilChanged fires once per switch into Transitioning, and the
                // CurrentStageEvent null check keeps the recipe lookup below from running before a
                // stage is set.
                cameraComponent.State.DistinctUntilChanged().Where(state => { return this.StageNavigationEntities.CurrentStageEvent != null && state == CameraState.Transitioning; }).Subscribe(_ =>
                {
                    if (this.StageNavigationEntities.CurrentStageEvent.RecipeName == RecipeType.Smoothie)
                    {
                        if (this.StageNavigationEntities.CurrentStepStage.Value.Step == Step.Step3)
                        {
                            animator.SetBool(AnimatorParameters.IsSmoothie, true);
                        }
                        else
                        {
                            animator.SetBool(AnimatorParameters.IsSmoothie, false);
                        }

                    }
                    else
                    {
                        animator.SetBool(AnimatorParameters.IsSmoothie, false);
                    }
                }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer);

            }).AddTo(this.Disposer);
    }
}
