/*
 * Drives each customer through its character states and translates every state change into
 * animator flags, stage toggles, seat claims and idle reactions. When a dish is finished, seated
 * customers go back to Sitting one frame later and a meal-finished event is published. That event
 * sends them to Leaving once its IsBlocked value turns false. Food order entities link menu open
 * and close preferences to Ordering and Sitting, and a recipe order gives every seated customer
 * the dish and sets Waiting. Per customer, a click clears the random reaction, and reaching the
 * animator's Stand state releases the seat the customer held.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class CustomerSystem : SystemBehaviour
{
    IGroup Customers;
    IGroup doors;
    IGroup seats;
    IGroup foodOrders;

    /// <summary>
    /// The injected set of seated customers is the one all meal-level events act on, rather than
    /// the whole customer group.
    /// </summary>
    [Inject] SeatedCustomers SeatedCustomers;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        Customers = CreateGroup(typeof(ViewComponent), typeof(CharacterComponent), typeof(EaterComponent), typeof(WalkerComponent),
                                typeof(CustomerComponent), typeof(Animator), typeof(CapsuleCollider));

        doors = CreateGroup(typeof(DoorComponent));
        seats = CreateGroup(typeof(SeatComponent));
        foodOrders = CreateGroup(typeof(FoodOrderComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Waits one frame after the event before setting every seated customer back to Sitting, then
        // ends the meal.
        EventSystem.OnEvent<FinishedEatingDishEvent>().DelayFrame(1).Subscribe(_ =>
        {
            // The members are copied to an array first, so the loop walks a fixed list even if
            // setting State changes the collection.
            var customers = SeatedCustomers.Entities.ToArray();

            customers.ForEachRun(e =>
            {
					 e.GetComponent<CharacterComponent> ().State.Value = CharacterState.Sitting;
            });

            EventSystem.Publish(new FinishedEatingMealEvent());
        }).AddTo(Disposer);

        // For each meal event, SelectMany waits for the first distinct false value of that event's
        // IsBlocked and takes only that one. So each meal event sends customers to Leaving at most
        // once.
        EventSystem.OnEvent<FinishedEatingMealEvent>().SelectMany(evt => evt.IsBlocked.DistinctUntilChanged().Where(isBlocked => !isBlocked).FirstOrDefault()).Subscribe(isBlocked =>
        {
            var customers = SeatedCustomers.Entities.ToArray();

            customers.ForEachRun(e => e.GetComponent<CharacterComponent>().State.Value = CharacterState.Leaving);
        }).AddTo(Disposer);

        // Check for food order changes
        foodOrders.OnAdd().Subscribe(entity => {

            var foodOrderComponent = entity.GetComponent<FoodOrderComponent>();

            // Show Menu?
            EventSystem.OnEvent<EnablerPreferenceChangedEvent>()
            .Where(evt => evt.Preference.Value != null && evt.Preference.Value.Enablables.Any(ec => ec.Type == EnablableType.FoodMenu && ec.Command == AnimatorCommands.Maximizing))
            .Subscribe(_ => foodOrderComponent.Customer.Value.GetComponent<CharacterComponent>().State.Value = CharacterState.Ordering).AddTo(Disposer).AddTo(foodOrderComponent.Disposer);

            // Hide food menu?
            EventSystem.OnEvent<EnablerPreferenceChangedEvent>()
            .Where(evt => evt.Preference.Value != null && evt.Preference.Value.Enablables.Any(ec => ec.Type == EnablableType.FoodMenu && ec.Command == AnimatorCommands.Minimizing))
            .Subscribe(_ => foodOrderComponent.Customer.Value.GetComponent<CharacterComponent>().State.Value = CharacterState.Sitting).AddTo(Disposer).AddTo(foodOrderComponent.Disposer);
        }).AddTo(Disposer);

        // Check for food order changes
        EventSystem.OnEvent<RecipeOrderedEvent>().Subscribe(evt =>
        {
            // Every seated customer gets the same dish and moves to Waiting, whichever customer
            // placed the order.
            var currentCustomers = SeatedCustomers.Entities;

            currentCustomers.ForEachRun(e =>
            {
                var eaterComponent = e.GetComponent<EaterComponent>();
                var characterComponent = e.GetComponent<CharacterComponent>();

                eaterComponent.CurrentDish = evt.Dish;
                characterComponent.State.Value = CharacterState.Waiting;
            });
        }).AddTo(Disposer);

        // IDLE GEN
        Customers.OnAdd()
        .Subscribe(entity => {
            var viewComponent = entity.GetComponent<ViewComponent>();
            var animator = entity.GetComponent<Animator>();
            var walker = entity.GetComponent<WalkerComponent>();
            var customer = entity.GetComponent<CustomerComponent>();
            var character = entity.GetComponent<CharacterComponent>();

            // DistinctUntilChanged limits this handler to real transitions, so setting the same
            // state twice does not rerun the setup.
            character.State.DistinctUntilChanged().Subscribe(s =>
            {
                // Ordered is cleared on every transition, and only the Waiting branch sets it back
                // to true.
                animator.SetBool(AnimatorParameters.Ordered, false);

                // Setup random Idles
                if (!entity.HasComponent<ParameterRandomizer>())
                {
                    if (s == CharacterState.Sitting || s == CharacterState.Ordering)
                    {
                        var reactionRandomizer = viewComponent.Transforms[0].gameObject.AddComponent<ParameterRandomizer>();
                        reactionRandomizer.Delay = 12;
                        reactionRandomizer.Interval = 12;
                        reactionRandomizer.ParameterName = AnimatorParameters.RandomReactionString;
                        reactionRandomizer.Initialize(EventSystem);
                        // Registering it on the entity is what lets HasComponent find it on the
                        // next transition so it can be removed.
                        entity.AddComponent(reactionRandomizer);
                    }
                }
                else
                {
                    var reactionRandomizer = entity.GetComponent<ParameterRandomizer>();
                    entity.RemoveComponent(reactionRandomizer);
                    Object.Destroy(reactionRandomizer);
                }

                if (s == CharacterState.Patrolling)
                {
                    character.GetComponent<StageToggle>().IsOn = false;
                    walker.Target.Value = null;
                }

                if (s == CharacterState.Entering)
                {
                    character.GetComponent<StageToggle>().IsOn = true;
                }

                if (s == CharacterState.Sitting)
                {
                    character.GetComponent<StageToggle>().IsOn = true;
                    animator.SetBool(AnimatorParameters.Sitting, true);
                    animator.SetBool(AnimatorParameters.WaitingForOrder, false);
                    animator.SetBool(AnimatorParameters.WatchingFridge, false);

                    // The nearest seat is chosen by squared distance, which gives the same order
                    // as true distance. With no seats the handler returns here and the customer
                    // claims nothing.
                    var seat = seats.Entities.Select(e => e.GetComponent<SeatComponent>()).OrderBy(sc => (sc.transform.position - character.transform.position).sqrMagnitude).FirstOrDefault();

                    if (seat == null) return;

                    // Setting this value claims the seat, and the payment and Stand handlers look
                    // the seat up by it.
                    seat.CustomerTransform.Value = viewComponent.Transforms[0];

                    if (customer.PortraitCameraAnchor != null)
                    {
                        seat.PortraitCameraAnchor = customer.PortraitCameraAnchor;
                    }                    
                }

                if (s == CharacterState.Ordering)
                {
                    character.GetComponent<StageToggle>().IsOn = true;
                    animator.SetBool(AnimatorParameters.WaitingForOrder, true);
                }

                if (s == CharacterState.Waiting)
                {
                    character.GetComponent<StageToggle>().IsOn = true;
                    animator.SetBool(AnimatorParameters.WaitingForOrder, false);
                    animator.SetBool(AnimatorParameters.Ordered, true);
                }

                if (character.State.Value == CharacterState.Leaving)
                {
                    character.GetComponent<StageToggle>().IsOn = false;
                    // Giving the entry path up sends the customer to the matching exit path.
                    if (walker.Path.Value != null)
                        walker.Path.Value.CurrentOccupant.Value = null;
                }
            }).AddTo(Disposer).AddTo(viewComponent.Disposer);
        
            customer.transform.OnPointerClickAsObservable().Subscribe(info =>{
                // The check uses the enum's underlying order, so it covers every state declared
                // from Sitting through Waiting, inclusive.
                if (character.State.Value >= CharacterState.Sitting && character.State.Value <= CharacterState.Waiting)
                {
                    animator.SetInteger(AnimatorParameters.RandomReaction, 0);
                }
            }).AddTo(Disposer).AddTo(viewComponent.Disposer);

            // need when leaving early to null reference the seat component
            EventSystem.OnEvent<AnimatorStateEvent>().Where(evt => evt.Animator == animator && evt.State == AnimatorState.State && evt.PathHash == CharacterStates.Stand).
                ObserveOnMainThread().Subscribe(delegate (AnimatorStateEvent evt)
            {
                // Clearing CustomerTransform frees the seat for the nearest-seat search of later
                // customers.
                var seatComponent = seats.Entities.Select(e => e.GetComponent<SeatComponent>()).Where(sc => sc.CustomerTransform.Value == customer.transform).FirstOrDefault();

                if (seatComponent != null)
                {
                    seatComponent.CustomerTransform.Value = null;
                }
            }).AddTo(Disposer).AddTo(viewComponent.Disposer);
        }).AddTo(Disposer);
    }
}
