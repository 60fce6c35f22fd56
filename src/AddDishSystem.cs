/*
 * When an add-dish entity's stage toggle turns on, it takes the current dish, parents it under the
 * entity's target and gathers ingredients into the entity's container. It then publishes an
 * AddToDishEvent and switches the toggle off on the next frame. If an AbsorberComponent sits under
 * the add-dish component's parent, CheckInContainer first sorts the absorber's items into inside
 * and outside lists using IsInContainer. RemoveOutsideItems then hides inventory containers that
 * hold outside items, and those items are pruned from the dish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Published with a copy of the dish's ingredient list made by ToArray, so later edits to the list
/// don't change the event.
/// </summary>
public class AddToDishEvent { 
    public Transform[] Ingredients;

    public AddToDishEvent(params Transform[] ingredients) {
        Ingredients = ingredients;
    }
}
public class AddDishSystem : SystemBehaviour {
    IGroup AddDishEntities, SauceEntities;
    [Inject]
    StreamSystem StreamSystem { get; set; }
    [Inject]
    public DishEntities DishEntities { get; set; }
    [Inject]
    public InventoryEntities InventoryEntities { get; set; }
    
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);

        AddDishEntities = CreateGroup(typeof(AddDishComponent), typeof(StageToggle));
        SauceEntities = CreateGroup(typeof(DeformableSauceComponent));
    }

    public override void OnEnable() {
        base.OnEnable();

        AddDishEntities.OnAdd().Subscribe(entity => {
            AddDishComponent addDish = entity.GetComponent<AddDishComponent>();
            StageToggle toggle = entity.GetComponent<StageToggle>();
            // Searched once per entity, from the add-dish component's parent downward; when it is
            // null the absorber steps below are skipped.
            AbsorberComponent absorber = addDish.transform.parent.GetComponentInChildren<AbsorberComponent>();

            // DistinctUntilChanged stops a repeated true from gathering twice; a change that
            // arrives while Target is null is dropped, and the toggle is not reset.
            toggle.isOn.DistinctUntilChanged().Where(_ => addDish.Target.Value != null).Subscribe(isOn => {
                if(isOn) {
                    // GetDishAsync may return null; nothing is moved or published then, but the
                    // toggle still resets below.
                    DishComponent dishComponent = DishEntities.GetDishAsync();

                    if(dishComponent != null) {
                        dishComponent.transform.SetParent(addDish.Target.Value);
                        dishComponent.transform.localPosition = Vector3.zero;

                        if(absorber != null) {
                            // The inside and outside lists must be refreshed before outside items
                            // are hidden and pruned from the dish.
                            CheckInContainer(absorber);
                            RemoveOutsideItems(absorber.OutsideItems.ToArray());

                            // Walks backward so RemoveAt doesn't shift unvisited entries: with
                            // three ingredients and index 1 outside, index 2 is checked and kept,
                            // then index 1 is removed.
                            for(int i = dishComponent.Ingredients.Count - 1; i >= 0; i--) {
                                if(dishComponent.Ingredients[i] != null && absorber.OutsideItems.Contains(dishComponent.Ingredients[i].gameObject)) {
                                    dishComponent.Ingredients.RemoveAt(i);
                                }
                            }
                        }

                        for(int i = 0; i < dishComponent.Ingredients.Count; i++) {
                            if(dishComponent.Ingredients[i] == null) continue;
                            if(!dishComponent.Ingredients[i].gameObject.activeSelf) continue;
                            
                            // Only active ingredients not already under the container are moved;
                            // velocities are zeroed so they carry no momentum into the new spot.
                            if(!dishComponent.Ingredients[i].IsChildOf(addDish.Container.Value)) {
                                Rigidbody[] rigidbodies = dishComponent.Ingredients[i].GetComponentsInChildren<Rigidbody>();

                                foreach(Rigidbody r in rigidbodies) {
                                    r.velocity = Vector3.zero;
                                }

                                dishComponent.Ingredients[i].SetParent(addDish.Container.Value);
                                Vector3 itemSpread = new Vector3(
                                    UnityEngine.Random.Range(addDish.InputAnchor.SpreadX.MinValue, addDish.InputAnchor.SpreadX.MaxValue),
                                    UnityEngine.Random.Range(addDish.InputAnchor.SpreadY.MinValue, addDish.InputAnchor.SpreadY.MaxValue),
                                    UnityEngine.Random.Range(addDish.InputAnchor.SpreadZ.MinValue, addDish.InputAnchor.SpreadZ.MaxValue)
                                );
                                
                                // Lands at anchor plus Offset plus a random spread on each axis;
                                // with Offset zero and SpreadX from 0 to 0.1, it ends up to 0.1
                                // along positive x from the anchor.
                                dishComponent.Ingredients[i].position = addDish.InputAnchor.InputAnchor.position + addDish.Offset + itemSpread;
                            }
                        }

                        // Reconciles in the other direction: any container child not yet on the
                        // dish is added, including children placed there earlier.
                        for(int i = 0; i < addDish.Container.Value.childCount; i++) {
                            Transform ingredient = addDish.Container.Value.GetChild(i);

                            if(!dishComponent.Ingredients.Contains(ingredient)) {
                                dishComponent.Ingredients.Add(ingredient);

                                // Declared before the subscription so the handler can dispose of
                                // its own subscription once this ingredient is undone.
                                IDisposable undoDisposer = null;

                                // TakeWhile is checked as each undo event arrives and ends the
                                // listener once the ingredient's Transform has been destroyed.
                                undoDisposer = EventSystem.OnEvent<UndoIngredientEvent>().TakeWhile(_ => ingredient != null).Subscribe(e => {
                                    if(e.Entity.HasComponent<ViewComponent>()) {
                                        if(e.Entity.GetComponent<ViewComponent>().Transforms[0] == ingredient) {
                                            dishComponent.Ingredients.Remove(ingredient);

                                            if(undoDisposer != null) {
                                                undoDisposer.Dispose();
                                            }
                                        }
                                    }
                                }).AddTo(Disposer);
                            }
                        }

                        EventSystem.Publish(new AddToDishEvent(dishComponent.Ingredients.ToArray()));
                    }

                    // Runs whether or not a dish was found, so the next on transition passes
                    // DistinctUntilChanged.
                    Observable.NextFrame().Subscribe(_ => {

                        toggle.IsOn = false;

                    }).AddTo(Disposer).AddTo(toggle.Disposer);
                }
            }).AddTo(Disposer).AddTo(addDish.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Needs a ContainerComponent on the absorber's own GameObject, otherwise nothing changes. Each
    /// item with a collider ends up in exactly one of Items or OutsideItems; items without a
    /// collider keep their lists.
    /// </summary>
    void CheckInContainer(AbsorberComponent absorber) {
        ContainerComponent container = absorber.GetComponent<ContainerComponent>();

        if(container == null) return;

        foreach(GameObject go in absorber.AllItems) {
            if(go == null) continue;

            Collider collider = go.GetComponentInChildren<Collider>();

            if(collider == null) continue;

            bool inContainer = IsInContainer(container, collider);

            if(!inContainer) {
                if(!absorber.OutsideItems.Contains(go)) {
                    absorber.OutsideItems.Add(go);
                }

                if(absorber.Items.Contains(go)) {
                    absorber.Items.Remove(go);
                }
            } else {
                if(!absorber.Items.Contains(go)) {
                    absorber.Items.Add(go);
                }

                if(absorber.OutsideItems.Contains(go)) {
                    absorber.OutsideItems.Remove(go);
                }
            }
        }
    }

    /// <summary>
    /// The collider's bounds centre must have a signed plane distance within Min to Max. At that
    /// height, Shape gives a radius, or, when ShapeX is set, Shape and ShapeX give half-extents on
    /// Origin's local z and x. Example: offsets of 0.3 and 0.4 on x and z give 0.5, which is
    /// outside a radius of 0.4.
    /// </summary>
    bool IsInContainer(ContainerComponent container, Collider collider) {
        Vector3 point = collider.bounds.center;
        float distancePlane = container.Plane.GetDistanceToPoint(point);
        float clampedEval = Mathf.Clamp(distancePlane, container.Min, container.Max);

        // Bodies on the ignore-physics layer always count as outside.
        if(collider.attachedRigidbody != null && collider.attachedRigidbody.gameObject.layer == LayerUtilities.IgnorePhysicsLayer) {
            return false;
        }
        
        if(distancePlane < container.Min || distancePlane > container.Max) {
            return false;
        }

        if(container.ShapeX == null || container.ShapeX.length == 0) {
            float radius = container.Shape.Evaluate(clampedEval);
            float pointDistance = Vector2.Distance(new Vector2(point.x, point.z), new Vector2(container.Origin.position.x, container.Origin.position.z));

            if(pointDistance > radius) {
                return false;
            }
        } else {
            float z = container.Shape.Evaluate(clampedEval);
            float x = container.ShapeX.Evaluate(clampedEval);
            Vector3 localPosition = container.Origin.InverseTransformPoint(point);

            if(Mathf.Abs(localPosition.x) > x || Mathf.Abs(localPosition.z) > z) {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// For each inventory, the first piece whose view is an outside item hides and clears that item
    /// container, and break ends the scan of it.
    /// </summary>
    void RemoveOutsideItems(GameObject[] outsideItems) {
        List<InventoryComponent> inventories = InventoryEntities.Entities.Select(y => y.GetComponent<InventoryComponent>()).ToList();

        foreach(InventoryComponent inventory in inventories) {
            if(inventory.ItemContainer.Value == null) continue;

            foreach(IEntity piece in inventory.ItemContainer.Value.Pieces) {
                if(piece == null) continue;

                Transform ingredient = piece.GetComponent<ViewComponent>().Transforms[0];

                if(ingredient == null) continue;

                if(outsideItems.Contains(ingredient.gameObject) && inventory.ItemContainer.Value != null) {
                    inventory.ItemContainer.Value.gameObject.SetActive(false);
                    inventory.ItemContainer.Value = null;
                    break;
                }
            }
        }
    }
}
