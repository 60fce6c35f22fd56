/*
 * For each entity with lid and interactable components, a click on any non-null touch area flips
 * the lid's IsOpen, but only while IsInteractable is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;

public class LidInteractionSystem : SystemBehaviour
{

    private IGroup lids;

    public LidInteractionSystem()
    {
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        lids = CreateGroup(new HashSet<Type> { typeof(LidComponent), typeof(InteractableComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        lids.OnAdd().Subscribe(entity =>
        {
            var lid = entity.GetComponent<LidComponent>();
            var interactable = entity.GetComponent<InteractableComponent>();

            // Each area gets its own subscription, so all of them toggle the same lid; null slots
            // are skipped.
            for (var i = 0; i < interactable.TouchAreas.Length; i++)
            {
                if (interactable.TouchAreas[i] == null)
                    continue;

                interactable.TouchAreas[i]
                .OnPointerClickAsObservable()
                .Where(_ => interactable.IsInteractable.Value)
                .Subscribe(_ =>
                {

                    // A toggle, so two quick clicks return the lid to its first state.
                    lid.IsOpen.Value = !lid.IsOpen.Value;

                })
                .AddTo(Disposer).AddTo(interactable.Disposer);
            }
        }).AddTo(Disposer);

    }
}
