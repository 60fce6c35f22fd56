/*
 * Drives how customers eat. When a customer is seated, it zeroes their flavor and affection values
 * and pushes them into the animator. Each time any part of a dish changes its remaining
 * percentage, eaters drop food that is used up, and once every part is at zero a
 * FinishedEatingDishEvent is published. For each eater it reacts to animator state events
 * (Consume, Swallow, None) and keeps FollowFood in step with SelectedFood and IsReady. Update
 * walks the parallel eaterComponents and animators lists each frame to steer mouth openness, neck
 * angles and catching toward the selected food.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

public class EatingSystem : SystemBehaviour
{
    /// <summary>
    /// Range of mouth-to-food offsets that InverseLerp maps onto 0..1 before easing into the neck
    /// range. Offsets beyond either end clamp to that end.
    /// </summary>
    public RangedFloat FoodXRange;
    public RangedFloat FoodYRange;
    /// <summary>
    /// Multiplies Time.deltaTime to form SmoothStep's blend factor. At 60 fps this gives t ≈ 0.167,
    /// which SmoothStep turns into about 7% of the remaining gap per frame.
    /// </summary>
    public float MouthUpdateSpeed = 10;

    /// <summary>
    /// Bounds of the NeckX and NeckY animator floats. Both the eased target and the smoothed value
    /// are clamped to -1..1.
    /// </summary>
    private static readonly RangedFloat NeckXRange = new RangedFloat(-1, 1);
    private static readonly RangedFloat NeckYRange = new RangedFloat(-1, 1);

    private Group eaters;

    /// <summary>
    /// Parallel to eaters.Entities: index i in both lists belongs to the i-th entity in the group.
    /// OnAdd appends to them and OnPreRemove removes from them.
    /// </summary>
    private readonly List<EaterComponent> eaterComponents = new List<EaterComponent>();
    private readonly List<Animator> animators = new List<Animator>();

    [Inject]
    private DishEntities Dishes { get; set; }

    [Inject]
    SeatedCustomers seatedCustomers { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // Only entities with all four components are included, so Update and the handlers can
        // fetch an Animator and an EaterComponent without null checks.
        eaters = CreateGroup(typeof(ViewComponent), typeof(EaterComponent), typeof(Animator), typeof(CharacterComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Each newly seated customer starts from zero. The component values are reset first and
        // then copied into the animator, so the animator no longer shows the previous levels or a
        // pending Pay.
        seatedCustomers.OnAdd().Subscribe(entity =>
        {
            EaterComponent eater = entity.GetComponent<EaterComponent>();
            Animator animator = entity.GetComponent<Animator>();

            eater.FoodEaten.Clear();

            eater.SpicyLevel = 0;
            eater.PepperLevel = 0;
            eater.SaltyLevel = 0;
            eater.SourLevel = 0;

            eater.CurrentAffectionLevel.Value = 0;
            eater.TotalAffectionLevel.Value = 0;

            animator.SetInteger(AnimatorParameters.SpicyLevel, eater.SpicyLevel);
            animator.SetInteger(AnimatorParameters.PepperLevel, eater.PepperLevel);
            animator.SetInteger(AnimatorParameters.SourLevel, eater.SourLevel);
            animator.SetInteger(AnimatorParameters.SaltyLevel, eater.SaltyLevel);
            animator.SetInteger(AnimatorParameters.CurrentAffectionLevel, eater.CurrentAffectionLevel.Value);
            animator.SetInteger(AnimatorParameters.TotalAffectionLevel, eater.TotalAffectionLevel.Value);
            animator.SetBool(AnimatorParameters.Pay, false);
        }).AddTo(Disposer);

        // For each dish, SelectMany merges the PercentageRemaining streams of every part added to
        // it. The handler therefore runs, one frame after the change, on any part's update.
        Dishes.OnAdd().Subscribe(entity =>
        {
            var dish = entity.GetComponent<DishComponent>();

            dish.DishParts.ObserveAdd().SelectMany(evt => evt.Value.PercentageRemaining)
                .DelayFrame(1).Subscribe(value =>
                {
                    eaters.Entities.Select(e => e.GetComponent<EaterComponent>()).ForEachRun(e =>
                    {
                        Animator animator = e.GetComponent<Animator>();
                        // Food at or below zero percent is released from both the caught and the
                        // selected slot, and Eat is cleared. Setting SelectedFood to null also
                        // fires the SelectedFood subscription below, which stops FollowFood and
                        // closes the mouth target.
                        if (e.CaughtFood != null && e.CaughtFood.PercentageRemaining.Value <= 0)
                        {
                            e.CaughtFood = null;

                            animator.SetBool(AnimatorParameters.Eat, false);
                        }

                        if (e.SelectedFood.Value != null && e.SelectedFood.Value.PercentageRemaining.Value <= 0)
                        {
                            e.SelectedFood.Value = null;

                            animator.SetBool(AnimatorParameters.Eat, false);
                        }
                    });

                    // This is checked after every percentage update. The event fires whenever all
                    // parts of this dish are at or below zero. The subscription is tied to both
                    // the system's and the dish's Disposer, so disposing either one ends it.
                    if (dish.DishParts.All(dp => dp.PercentageRemaining.Value <= 0))
                    {
                        EventSystem.Publish(new FinishedEatingDishEvent(dish));
                    }
                }).AddTo(Disposer).AddTo(dish.Disposer);
        }).AddTo(Disposer);

        eaters.OnAdd().Subscribe(entity =>
        {
            var view = entity.GetComponent<ViewComponent>();

            var eater = entity.GetComponent<EaterComponent>();
            var animator = entity.GetComponent<Animator>();
            var character = entity.GetComponent<CharacterComponent>();

            // Appended in the same order as the group adds entities. Update and OnPreRemove depend
            // on the list positions matching eaters.Entities.
            animators.Add(animator);
            eaterComponents.Add(eater);

            eater.TotalAffectionLevel.DistinctUntilChanged().Subscribe(value =>
            {
                animator.SetInteger(AnimatorParameters.TotalAffectionLevel, value);
            }).AddTo(Disposer).AddTo(view.Disposer);

            // Entering the Consume state spawns a bite particle at the caught food, tinted with
            // the dish part's color, and announces the bite. If the eater has no BiteParticle, the
            // handler returns before FoodEatenEvent is published.
            EventSystem.OnEvent<AnimatorStateEvent>()
                .Where(evt => evt.Animator == animator && evt.State == AnimatorState.State &&
                              evt.PathHash == CharacterStates.Consume)
                .ObserveOnMainThread()
                .Subscribe(_ =>
                {
                    GameObject biteParticle = eater.BiteParticle;
                    if (biteParticle == null)
                    {
                        return;
                    }

                    // Assumes SelectedFood and CaughtFood are both set whenever Consume is
                    // entered.
                    var dishPart = eater.SelectedFood.Value.GetComponent<DishPartComponent>();

                    GameObject instance = PrefabFactory.Instantiate(biteParticle, transform, instantiateInWorldSpace: true);
                    instance.transform.position = eater.CaughtFood.transform.position;
                    instance.GetComponent<ParticleColorComponent>().Color.Value = new MinMaxGradient(dishPart.Color);
                    // The particle instance is destroyed after two seconds.
                    Destroy(instance, 2);

                    EventSystem.Publish(new FoodEatenEvent(entity, dishPart));
                }).AddTo(Disposer).AddTo(view.Disposer);

            // On entering Swallow, the eater's current affection and flavor levels are copied into
            // the animator and Swallow is reset. Update sets Swallow when a drink finishes with
            // nothing caught.
            EventSystem.OnEvent<AnimatorStateEvent>()
                .Where(evt => evt.Animator == animator && evt.State == AnimatorState.State &&
                              evt.PathHash == CharacterStates.Swallow)
                .ObserveOnMainThread()
                .Subscribe(_ =>
                {
                    animator.SetInteger(AnimatorParameters.CurrentAffectionLevel, eater.CurrentAffectionLevel.Value);
                    animator.SetInteger(AnimatorParameters.SpicyLevel, eater.SpicyLevel);
                    animator.SetInteger(AnimatorParameters.PepperLevel, eater.PepperLevel);
                    animator.SetInteger(AnimatorParameters.SourLevel, eater.SourLevel);
                    animator.SetInteger(AnimatorParameters.SaltyLevel, eater.SaltyLevel);
                    animator.SetBool(AnimatorParameters.Swallow, false);
                })
                .AddTo(view.Disposer).AddTo(animator);

            // The eater becomes ready again on entering either None or Swallow.
            EventSystem.OnEvent<AnimatorStateEvent>()
                .Where(evt =>
                    evt.Animator == animator && evt.State == AnimatorState.State &&
                    (evt.PathHash == CharacterStates.None || evt.PathHash == CharacterStates.Swallow))
                .ObserveOnMainThread()
                .Subscribe(_ => { eater.IsReady.Value = true; })
                .AddTo(view.Disposer).AddTo(animator);

            // A null selection stops following and sets the mouth target to closed. A non-null
            // selection starts following, passing Affordance as an int, only if the eater is
            // already ready. Otherwise the IsReady subscription starts it later.
            eater.SelectedFood.DistinctUntilChanged().Subscribe(food =>
            {
                if (food == null)
                {
                    animator.SetBool(AnimatorParameters.FollowFood, false);
                }
                else if (eater.IsReady.Value)
                {
                    animator.SetBool(AnimatorParameters.FollowFood, true);
                    animator.SetInteger(AnimatorParameters.FoodAffordance, (int) food.Affordance);
                }
                if (food == null)
                {
                    eater.MouthOpennessTarget = 0;
                }
            }).AddTo(view.Disposer);

            // Mirror of the SelectedFood handler. Whichever of the two values changes last decides
            // whether FollowFood is turned on.
            eater.IsReady.DistinctUntilChanged().Subscribe(isReady =>
            {
                if (!isReady)
                {
                    animator.SetBool(AnimatorParameters.FollowFood, false);
                }
                else if (eater.SelectedFood.Value != null)
                {
                    animator.SetBool(AnimatorParameters.FollowFood, true);
                    animator.SetInteger(AnimatorParameters.FoodAffordance, (int) eater.SelectedFood.Value.Affordance);
                }
            }).AddTo(view.Disposer);

            eater.MouthOpenness.DistinctUntilChanged().Subscribe(mouth =>
            {
                animator.SetFloat(AnimatorParameters.Mouth, mouth);
            }).AddTo(Disposer).AddTo(view.Disposer);
        }).AddTo(Disposer);

        // OnPreRemove runs while the entity is still in the group, so IndexOf still finds it.
        // Removing the same index from both lists keeps them aligned.
        eaters.OnPreRemove().Subscribe(entity =>
        {
            int index = eaters.Entities.IndexOf(entity);
            eaterComponents.RemoveAt(index);
            animators.RemoveAt(index);
        }).AddTo(Disposer);
    }

    private void Update()
    {
        for (var index = 0; index < eaters.Entities.Count; index++)
        {
            // Only eaters whose base layer is in Follow or SitIdle are steered. Any other state
            // leaves that eater's mouth and neck parameters untouched this frame.
            AnimatorStateInfo stateInfo = animators[index].GetCurrentAnimatorStateInfo(animators[index].GetLayerIndex(CharacterLayers.BaseLayer));

            if (stateInfo.fullPathHash != CharacterStates.Follow &&
                stateInfo.fullPathHash != CharacterStates.SitIdle)
            {
                continue;
            }

            // With no selected food, move stays zero. The neck then eases toward whatever neck
            // value the food ranges map a zero offset to.
            Vector3 move = Vector3.zero;
            bool xInCenter = false, yInCenter = false;

            AnimatorStateInfo currentBodyState = animators[index].GetCurrentAnimatorStateInfo(animators[index].GetLayerIndex(CharacterLayers.Body));
            if (eaterComponents[index].SelectedFood.Value != null)
            {
                // MouthPosition is refreshed only outside the three catch states. During a catch,
                // the offset is measured from the mouth's last position before the catch began.
                if (currentBodyState.fullPathHash != CharacterStates.StartCatch &&
                    currentBodyState.fullPathHash != CharacterStates.EatCatch &&
                    currentBodyState.fullPathHash != CharacterStates.DrinkCatch)
                {
                    eaterComponents[index].MouthPosition = eaterComponents[index].Mouth.position;
                }
                // World-space center of the food's consumable bounds, computed from their local
                // center.
                Vector3 foodPosition = eaterComponents[index].SelectedFood.Value.transform.TransformPoint(
                    eaterComponents[index].SelectedFood.Value.ConsumableBounds.center);
                move = eaterComponents[index].MouthPosition - foodPosition;

                float targetX = Mathf.Abs(move.x);
                float targetY = Mathf.Abs(move.y);
                // An axis counts as centered when the absolute offset is within the eat range's
                // minimum plus the food's half-size. For example, with a minimum of 0.1 and
                // extents.x of 0.05, an offset of -0.12 gives 0.12 ≤ 0.15, so it is centered.
                xInCenter = targetX <= eaterComponents[index].XEatRange.MinValue +
                            eaterComponents[index].SelectedFood.Value.ConsumableBounds.extents.x;
                yInCenter = targetY <= eaterComponents[index].YEatRange.MinValue +
                            eaterComponents[index].SelectedFood.Value.ConsumableBounds.extents.y;

                if (!xInCenter || !yInCenter)
                {
                    // While off center, nothing is caught and Eat is turned off.
                    eaterComponents[index].CaughtFood = null;

                    // The axis that exceeds its minimum by more drives the mouth. InverseLerp runs
                    // from max to min, so the mouth opens as the food gets closer. With a range of
                    // 0.1..0.5 and targetX = 0.3, the result is (0.3-0.5)/(0.1-0.5) = 0.5.
                    if (targetX - eaterComponents[index].XEatRange.MinValue >
                        targetY - eaterComponents[index].YEatRange.MinValue)
                    {
                        eaterComponents[index].MouthOpennessTarget = Mathf.InverseLerp(
                            eaterComponents[index].XEatRange.MaxValue,
                            eaterComponents[index].XEatRange.MinValue, targetX);
                    }
                    else
                    {
                        eaterComponents[index].MouthOpennessTarget = Mathf.InverseLerp(
                            eaterComponents[index].YEatRange.MaxValue,
                            eaterComponents[index].YEatRange.MinValue, targetY);
                    }

                    animators[index].SetBool(AnimatorParameters.Eat, false);
                }
                else if (eaterComponents[index].CaughtFood != eaterComponents[index].SelectedFood.Value)
                {
                    eaterComponents[index].CaughtFood = eaterComponents[index].SelectedFood.Value;
                    eaterComponents[index].MouthOpennessTarget = 0;
                }
            }
            else if (eaterComponents[index].CaughtFood != null)
            {
                eaterComponents[index].CaughtFood = null;
            }

            eaterComponents[index].MouthOpenness.Value = Mathf.SmoothStep(
                eaterComponents[index].MouthOpenness.Value,
                eaterComponents[index].MouthOpennessTarget,
                Time.deltaTime * MouthUpdateSpeed);

            float currentNeckX = animators[index].GetFloat(AnimatorParameters.NeckX);
            float currentNeckY = animators[index].GetFloat(AnimatorParameters.NeckY);
            // The Y offset is negated before being mapped to NeckY.
            float targetNeckX = move.x;
            float targetNeckY = -move.y;
            // NeckX moves in four cases: when Y is off center, when the target has the opposite
            // sign, when the target is larger in magnitude than the current value, or during a
            // consume state. Otherwise it holds its value.
            if (!yInCenter || Mathf.Sign(targetNeckX) != Mathf.Sign(currentNeckX) ||
                Mathf.Abs(targetNeckX) > Mathf.Abs(currentNeckX) ||
                currentBodyState.fullPathHash == CharacterStates.EatConsume ||
                currentBodyState.fullPathHash == CharacterStates.DrinkConsume)
            {
                // The offset is mapped to 0..1 in FoodXRange, eased InOutCubic into -1..1,
                // smoothed and clamped. With a range of -0.5..0.5 and an offset of 0.25: 0.75
                // eases to 0.9375, which gives a target of 0.875.
                float currentX = Mathf.InverseLerp(FoodXRange.MinValue, FoodXRange.MaxValue, targetNeckX);
                targetNeckX = DOVirtual.EasedValue(NeckXRange.MinValue, NeckXRange.MaxValue, currentX, Ease.InOutCubic);
                currentNeckX = Mathf.SmoothStep(currentNeckX, targetNeckX,
                    Time.deltaTime * eaterComponents[index].FollowSpeed);
                currentNeckX = Mathf.Clamp(currentNeckX, NeckXRange.MinValue, NeckXRange.MaxValue);
            }

            // Same gate as NeckX, with the axes swapped: X being off center lets NeckY move.
            if (!xInCenter || Mathf.Sign(targetNeckY) != Mathf.Sign(currentNeckY) ||
                Mathf.Abs(targetNeckY) > Mathf.Abs(currentNeckY) ||
                currentBodyState.fullPathHash == CharacterStates.EatConsume ||
                currentBodyState.fullPathHash == CharacterStates.DrinkConsume)
            {
                float currentY = Mathf.InverseLerp(FoodYRange.MinValue, FoodYRange.MaxValue, targetNeckY);
                targetNeckY = DOVirtual.EasedValue(NeckYRange.MinValue, NeckYRange.MaxValue, currentY,
                    Ease.InOutCubic);
                currentNeckY = Mathf.SmoothStep(currentNeckY, targetNeckY,
                    Time.deltaTime * eaterComponents[index].FollowSpeed);
                currentNeckY = Mathf.Clamp(currentNeckY, NeckYRange.MinValue, NeckYRange.MaxValue);
            }

            // Written every frame, including frames where the gates above left the values
            // unchanged.
            animators[index].SetFloat(AnimatorParameters.NeckX, currentNeckX);
            animators[index].SetFloat(AnimatorParameters.NeckY, currentNeckY);

            // CatchFood is set only on a change. Starting a catch also sets the mouth target to
            // closed.
            if (eaterComponents[index].CaughtFood != null && !animators[index].GetBool(AnimatorParameters.CatchFood))
            {
                animators[index].SetBool(AnimatorParameters.CatchFood, true);
                eaterComponents[index].MouthOpennessTarget = 0;
            }
            else if (eaterComponents[index].CaughtFood == null && animators[index].GetBool(AnimatorParameters.CatchFood))
            {
                animators[index].SetBool(AnimatorParameters.CatchFood, false);
            }

            // A drink that reaches DrinkConsume with nothing caught triggers Swallow. The GetBool
            // check sets it only once.
            if (eaterComponents[index].CaughtFood == null && currentBodyState.fullPathHash == CharacterStates.DrinkConsume && !animators[index].GetBool(AnimatorParameters.Swallow))
            {
                animators[index].SetBool(AnimatorParameters.Swallow, true);
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // The lists are emptied so no stale entries remain after the system is disabled.
        eaterComponents.Clear();
        animators.Clear();
    }
}
