/*
 * Turns any selected drink so it faces the nearest seated customer's mouth. A group filtered to
 * dish parts whose affordance is Drink feeds drinkParts, and seated customers feed customerMouths
 * with their lips transforms. Each list is kept in the same order as its group's entities, which
 * the index-based removals depend on. Update eases every selected drink toward its closest mouth
 * each frame.
 */
using System;
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class RotateDrinkToMouthSystem : SystemBehaviour
{
    [Inject]
    private SeatedCustomers SeatedCustomers { get; set; }

    private Group drinkDishParts;
    private List<InteractableComponent> drinkParts = new List<InteractableComponent>();
    private List<Transform> customerMouths = new List<Transform>();
    [SerializeField]
    private float rotationSpeed = 2.5f;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // The predicate reads Affordance once into a new ReactiveProperty, and nothing updates
        // that property afterwards.
        Func<IEntity, ReactiveProperty<bool>> isDrink = (entity) =>
        {
            var result = new ReactiveProperty<bool>();
            result.Value = (entity.GetComponent<DishPartComponent>().Affordance == FoodAffordance.Drink);
            return result;
        };

        drinkDishParts = CreateGroup(
            new HashSet<Type>() { typeof(DishPartComponent), typeof(InteractableComponent) },
            isDrink);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        //set observers to add and remove DishPartComponents into lists as they come in and out of existence,(easier to do this with lists)
        drinkDishParts.OnAdd().Subscribe(entity =>
        {
            InteractableComponent drinkPart = entity.GetComponent<InteractableComponent>();
            drinkParts.Add(drinkPart);
        }).AddTo(Disposer);

        // Removal by index relies on drinkParts matching drinkDishParts.Entities position for
        // position, with the entity still in the group when OnPreRemove fires.
        drinkDishParts.OnPreRemove().Subscribe(entity =>
        {
            int index = drinkDishParts.Entities.IndexOf(entity);
            drinkParts.RemoveAt(index);
        }).AddTo(Disposer);

        SeatedCustomers.OnAdd().Subscribe(entity =>
        {
            EaterComponent eater = entity.GetComponent<EaterComponent>();
            customerMouths.Add(eater.Lips);
        }).AddTo(Disposer);

        // The same positional pairing holds between customerMouths and SeatedCustomers.Entities.
        SeatedCustomers.OnPreRemove().Subscribe(entity =>
        {
            int index = SeatedCustomers.Entities.IndexOf(entity);
            customerMouths.RemoveAt(index);
        }).AddTo(Disposer);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Both lists are refilled from the groups when the system is enabled again.
        drinkParts.Clear();
        customerMouths.Clear();
    }

    void Update()
    {
        for (int i = 0; i < drinkParts.Count; i++)
        {
            if (drinkParts[i].IsSelected.Value)
            {
                Transform closestMouth = drinkParts[i].transform.FindClosestTransform(customerMouths);

                // The target keeps the drink's own height, so the look direction is horizontal and
                // the drink turns only about the vertical axis.
                Vector3 next = new Vector3(
                    closestMouth.position.x,
                    drinkParts[i].transform.position.y,
                    closestMouth.transform.position.z);

                var targetRotation = Quaternion.LookRotation(next - drinkParts[i].transform.position);
                // The Slerp factor is deltaTime times rotationSpeed: at 30 fps, 0.033 × 2.5 ≈
                // 0.083, so each frame covers about 8% of the remaining angle, which eases in
                // rather than turning at a fixed speed.
                drinkParts[i].transform.rotation = Quaternion.Slerp(drinkParts[i].transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);
            }
        }
    }
}
