/*
 * Turns the player's selection of dish parts into the food that every seated customer targets.
 * Each part's InteractableComponent is kept in a list that parallels the dishParts group. When a
 * part's IsSelected changes and StreamSystem reports FoodReady, the first selected part becomes
 * selectedDishPart and DishPartSelectedEvent is published. Every seated customer's SelectedFood is
 * then set to that part, or to null when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using Zenject;

public class FeedingSystem : SystemBehaviour
{
    private readonly List<InteractableComponent> interactableComponents = new List<InteractableComponent>();

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    [Inject]
    private SeatedCustomers SeatedCustomers { get; set; }

    private bool foodSelected = false;
    private Group dishParts;
    private DishPartComponent selectedDishPart;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        dishParts = CreateGroup(typeof(DishPartComponent), typeof(InteractableComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        dishParts.OnAdd().Subscribe(entity =>
        {
            var dishPart = entity.GetComponent<DishPartComponent>();
            var interactable = entity.GetComponent<InteractableComponent>();

            interactableComponents.Add(interactable);

            interactable.IsSelected
                .DistinctUntilChanged()
                .Subscribe(isSelected =>
                {
                    //check if we can eat at this point
                    if (!StreamSystem.FoodReady) return;

                    foodSelected = interactableComponents.Any(ic => ic.IsSelected.Value);

                    //deselect
                    if (!foodSelected)
                    {
                        selectedDishPart = null;
                    }
                    else
                    {
                        // With several parts selected, the first in group order wins. A match is
                        // expected because foodSelected was computed over the parallel list.
                        selectedDishPart = dishParts.Entities.FirstOrDefault(e => e.GetComponent<InteractableComponent>().IsSelected.Value).GetComponent<DishPartComponent>();
                        EventSystem.Publish(new DishPartSelectedEvent());
                    }

                    // Every seated customer gets the same part, or null.
                    this.SeatedCustomers.Entities.ForEachRun((e) =>
                    {
                        if (this.selectedDishPart == null)
                        {
                            e.GetComponent<EaterComponent>().SelectedFood.Value = null;
                            return;
                        }
                        e.GetComponent<EaterComponent>().SelectedFood.Value = this.selectedDishPart;
                    });
                }).AddTo(Disposer).AddTo(dishPart.Disposer);
        }).AddTo(Disposer);

        dishParts.OnPreRemove().Subscribe(entity =>
        {
            // The index is taken before the entity leaves the group, keeping
            // interactableComponents aligned with dishParts.Entities.
            var index = dishParts.Entities.IndexOf(entity);
            interactableComponents.RemoveAt(index);
        }).AddTo(Disposer);
    }

    public override void OnDisable()
    {
        base.OnDisable();

        interactableComponents.Clear();
    }
}
