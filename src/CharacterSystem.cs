/*
 * Moves customer characters between states in response to the camera and to their walking. The
 * first camera's CameraComponent is cached in cameraComponent. For each added character, one
 * subscription follows that camera's state. When the state turns Idle while the camera targets the
 * table or a feeding spot, a Waiting character becomes Feeding if it has a dish, or Sitting
 * otherwise. A second subscription handles the walker's arrival. An Entering character that
 * reached a seat sits down, becomes the customer on every food order and publishes a
 * ReadyToOrderEvent. A Leaving character goes back to Patrolling one frame later.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterSystem : SystemBehaviour
{

    [Inject]
    StageToggleEntities StageToggleEntities { get; set; }

    private CameraComponent cameraComponent;
    private IGroup characters;
    private IGroup cameras;

    private IGroup doors;
    private IGroup seats;
    private IGroup foodOrders;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        this.cameras = base.CreateGroup(new HashSet<Type>()
        {
            typeof (Camera),
            typeof (CameraComponent)
        });
        this.characters = base.CreateGroup(new HashSet<Type>()
        {
            typeof (ViewComponent),
            typeof (CharacterComponent),
            typeof (EaterComponent),
            typeof (WalkerComponent),
            typeof (CustomerComponent),
            typeof (Animator)
        });
        this.doors = base.CreateGroup(new HashSet<Type>()
        {
          typeof (DoorComponent)
        });
        this.seats = base.CreateGroup(new HashSet<Type>()
        {
            typeof (SeatComponent)
        });
        this.foodOrders = base.CreateGroup(new HashSet<Type>()
        {
            typeof (FoodOrderComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Only the first camera is kept; characters added before it exists wait for it.
        this.cameras.OnAdd().First<IEntity>().Subscribe(entity => this.cameraComponent = entity.GetComponent<CameraComponent>()).AddTo(base.Disposer);

        this.characters.OnAdd().Subscribe(delegate(IEntity entity)
        {
            var view = entity.GetComponent<ViewComponent>();
            var eater = entity.GetComponent<EaterComponent>();
            var animator = entity.GetComponent<Animator>();
            var walker = entity.GetComponent<WalkerComponent>();
            var character = entity.GetComponent<CharacterComponent>();

            // DistinctUntilChanged means only a change into Idle runs the check; staying Idle does
            // not rerun it. The subscription is tied to both the system and the character's view.
            this.cameras.OnAdd().First<IEntity>().SelectMany(c => c.GetComponent<CameraComponent>().State.DistinctUntilChanged()).Where(s => s == CameraState.Idle).Subscribe(s =>
            {
                var ct = cameraComponent.CameraTarget.Value;
                // The else pairs with the dish check: Waiting plus a dish gives Feeding, Waiting
                // without one gives Sitting, and other states are left unchanged.
                if (ct.Type == CameraTargetTag.Table || ct.Type == CameraTargetTag.Feeding)
                    if (character.State.Value == CharacterState.Waiting)
                        if (eater.CurrentDish != null)
                            character.State.Value = CharacterState.Feeding;
                        else
                            character.State.Value = CharacterState.Sitting;
            }).AddTo(base.Disposer).AddTo(view.Disposer);

            // A repeated true is dropped, and arrivals while neither Entering nor Leaving are
            // ignored.
            walker.HasArrived.DistinctUntilChanged().Where(b => b == true && (character.State.Value == CharacterState.Entering || character.State.Value == CharacterState.Leaving)).
            Subscribe(delegate(bool b)
            {
                if (character.State.Value == CharacterState.Entering)
                {
                    // seat
                    if (walker.Target.Value.GetComponent<SeatComponent>() == null) return;

                    character.State.Value = CharacterState.Sitting;
                    // The customer who has just sat down is the one who orders.
                    this.foodOrders.Entities.ForEachRun(e => e.GetComponent<FoodOrderComponent>().Customer.Value = entity);
                    base.EventSystem.Publish(new ReadyToOrderEvent());
                }
                else if (character.State.Value == CharacterState.Leaving)
                {
                    // Deferred one frame and bound to the view, so it is dropped if the view is
                    // disposed before then.
                    Observable.NextFrame().Subscribe(_ => character.State.Value = CharacterState.Patrolling).AddTo(view.Disposer);
                }
            }).AddTo(view.Disposer);
        }).AddTo(base.Disposer);
    }
}
