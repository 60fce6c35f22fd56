/*
 * Drives blender entities reactively: when an entity with blender, stage toggle, animator, food
 * processor and processed-liquid components joins the group, its power buttons, lid touch areas,
 * absorber additions and processed-amount changes are wired into subscriptions. Power buttons set
 * the blender's Power, and each Power change then sets processing speed, lid interactability,
 * animator parameters and a per-frame liquid colour blend. When the processed amount reaches the
 * current amount, Power is forced to zero, which untoggles the power buttons and publishes a
 * completion event. Subscriptions go to the system's Disposer and to component disposers, so
 * either teardown ends them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using AlphaECS.Unity;
using AlphaECS;
using System.Collections.Generic;
using System;
using Zenject;
using System.Linq;

public class BlenderSystem : SystemBehaviour
{
    private IGroup blenders;
    /// <summary>
    /// Reused buffer for reading the first liquid renderer's property block each frame, so no block
    /// is allocated per frame.
    /// </summary>
    private MaterialPropertyBlock propertyBlock;
    private int mainLiquidColorID;

    [Inject]
    public StreamSystem StreamSystem
    {
        get;
        set;
    }
    [Inject]
    public InventoryEntities InventoryEntities
    {
        get;
        set;
    }


    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        blenders = CreateGroup(new HashSet<Type>
        {
            typeof(BlenderComponent),
            typeof(StageToggle),
            typeof(Animator),
            typeof(FoodProcessorComponent),
            typeof(ProcessedLiquidComponent)
        });
        mainLiquidColorID = Shader.PropertyToID("_MainColor");
        propertyBlock = new MaterialPropertyBlock();
    }


    public override void OnEnable()
    {
        base.OnEnable();

        blenders.OnAdd().Subscribe(delegate (IEntity entity)
        {
            // Holds only the per-frame colour-blending subscription; it is cleared on every Power
            // change, so at most one blend loop runs per blender.
            CompositeDisposable disposer = new CompositeDisposable();

            Animator animator = entity.GetComponent<Animator>();
            BlenderComponent blenderComponent = entity.GetComponent<BlenderComponent>();
            FoodProcessorComponent foodProcessor = entity.GetComponent<FoodProcessorComponent>();
            ProcessedLiquidComponent foodLiquid = entity.GetComponent<ProcessedLiquidComponent>();

            // maxPower ends as the highest Power among the buttons and later scales processing
            // speed; isAddingItems blocks power-on while items are still arriving in the absorber.
            int maxPower = 0;
            bool isAddingItems = false;
            IDisposable addingItemsTimer = null;
            foreach (PowerSelectorComponent powerButton in blenderComponent.PowerButtons)
            {

                StageToggle powerToggle = powerButton.GetComponent<StageToggle>();
                if (powerButton.Power > maxPower)
                {
                    maxPower = powerButton.Power;
                }
                // A press counts only when the blender is off, the food processor's absorber holds
                // items, and no item arrived in the last 15 frames.
                powerButton.OnPointerDownAsObservable().Where(_ => blenderComponent.Power.Value == 0 && foodProcessor.Absorber.Items.Count > 0 && !isAddingItems).Subscribe(_ =>
                {
                    // Sums pieces across every inventory entity with a filled container, e.g.
                    // containers with 3 and 2 pieces give 5; the toggle turns on only if that
                    // total equals the count of active objects in the blender's absorber.
                    int foodCount = 0;
                    this.InventoryEntities.Entities.Select(e =>
                    {
                        InventoryComponent inventory = e.GetComponent<InventoryComponent>();
                        if (inventory.ItemContainer.Value != null)
                        {
                            return inventory.ItemContainer.Value.Pieces.Count;
                        }
                        return 0;

                    }).ForEachRun(c => { foodCount += c; });
                    if (!powerToggle.isOn.Value && foodCount > 0)
                    {
                        int inList = blenderComponent.Absorber.Items.Where(go => go.activeSelf).Count();
                        if (foodCount == inList)
                        {
                            powerToggle.isOn.Value = true;
                        }
                    }
                }).AddTo(this.Disposer).AddTo(powerButton.Disposer);

                // DistinctUntilChanged stops repeated values from re-applying; switching on closes
                // the lid and copies this button's Power, switching off sets Power and the
                // animator Power integer to 0.
                powerToggle.isOn.DistinctUntilChanged().Subscribe(b =>
                {
                    if (b)
                    {
                        animator.SetBool(AnimatorParameters.IsOpen, false);
                        blenderComponent.Power.Value = powerButton.Power;
                        animator.SetInteger(AnimatorParameters.Power, powerButton.Power);
                    }
                    else
                    {
                        blenderComponent.Power.Value = 0f;
                        animator.SetInteger(AnimatorParameters.Power, 0);
                    }
                }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer).AddTo(powerButton.Disposer);
            }

            // Null touch areas are skipped; each click flips the animator's IsOpen flag, but only
            // while the lid is interactable, which the Power subscription allows only at Power 0.
            for (int i = 0; i < blenderComponent.InteractiveLid.TouchAreas.Length; i++)
            {
                if (blenderComponent.InteractiveLid.TouchAreas[i] == null) continue;
                blenderComponent.InteractiveLid.TouchAreas[i].OnPointerClickAsObservable().Where(_ => blenderComponent.InteractiveLid.IsInteractable.Value).Subscribe(delegate (PointerEventData obj)
                {
                    animator.SetBool(AnimatorParameters.IsOpen, !animator.GetBool(AnimatorParameters.IsOpen));
                }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer);
            }

            // Runs one frame after each distinct Power value. A positive value starts an update
            // loop that lasts while Power stays above zero, closes the lid and publishes the
            // absorber items' transforms; zero switches off every power button and publishes
            // completion with the current amount.
            blenderComponent.Power.DistinctUntilChanged().DelayFrame(1).Subscribe(delegate (float power)
            {

                disposer.Clear();
                if (power > 0)
                {

                    Observable.EveryUpdate().TakeWhile(_ => blenderComponent.Power.Value > 0).Subscribe(_ =>
                    {

                        // While processing has not passed the current amount, the liquid colour
                        // lerps from the renderer's main colour toward the target by
                        // ProcessedAmount, e.g. 0.25 gives a colour a quarter of the way; a clear
                        // main colour jumps straight to the target.
                        if (foodProcessor.ProcessedAmount.Value <= foodProcessor.CurrentAmount.Value)
                        {
                            foodLiquid.LiquidRenderers[0].GetPropertyBlock(propertyBlock);
                            Color mainColor = propertyBlock.GetColor(mainLiquidColorID);
                            foodLiquid.CurrentColor.Value = mainColor == Color.clear ? 
                                foodLiquid.TargetColor.Value :
                                Color.Lerp(mainColor, foodLiquid.TargetColor.Value, foodProcessor.ProcessedAmount.Value);
                        }
                    }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer).AddTo(disposer);
                    animator.SetBool(AnimatorParameters.IsOpen, false);
                    EventSystem.Publish(new BlenderSpeedChangedAboveZeroEvent(blenderComponent.Absorber.Items.Select(x => x.transform).ToArray()));
                }
                else
                {

                    blenderComponent.PowerButtons.Select(c => c.GetComponent<StageToggle>()).ForEachRun(t => t.isOn.Value = false);
                    EventSystem.Publish(new FoodProcessingCompleted(foodProcessor.CurrentAmount.Value));
                }
                blenderComponent.InteractiveLid.IsInteractable.Value = power == 0;
                // Speed scales linearly with power: power 2 with maxPower 4 gives half of
                // MaxProcessingSpeed, and power 0 gives 0.
                foodProcessor.CurrentProcessingSpeed.Value = (power / maxPower) * foodProcessor.MaxProcessingSpeed;
                animator.SetFloat(AnimatorParameters.Power, power);
            }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer);

            // For items that are not Piece type, collisions are turned off between the new item's
            // first child collider and each other absorber item's, so they don't push each other.
            blenderComponent.Absorber.Items.ObserveAdd()
                .Select(i => i.Value)
                .Subscribe(delegate (GameObject item)
                {
                    if (item.GetComponent<FoodTypeComponent>().Type != FoodType.Piece)
                    {
                        Collider itemCollider = item.GetComponentInChildren<Collider>();
                        foreach (GameObject absorberItem in blenderComponent.Absorber.Items)
                        {
                            if (absorberItem != item)
                            {
                                Physics.IgnoreCollision(absorberItem.GetComponentInChildren<Collider>(), itemCollider);
                            }
                        }
                    }

                    // Each addition restarts a 15-frame timer, so isAddingItems clears only after
                    // 15 frames with no new item; items on frames 0 and 10 keep it set until frame
                    // 25.
                    isAddingItems = true;
                    if (addingItemsTimer != null)
                    {
                        addingItemsTimer.Dispose();
                    }
                    addingItemsTimer = Observable.TimerFrame(15).Subscribe(_2 =>
                    {
                        isAddingItems = false;
                    }).AddTo(this.Disposer);

                }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer).AddTo(blenderComponent.Absorber.Disposer);


            foodProcessor.ProcessedAmount
                .DistinctUntilChanged()
                .Subscribe(delegate (float amount)
                {
                    // Maps ProcessedAmount to a 0..1 share of MaxAmount and scrubs the height
                    // animation on animator layer 4 to that point; 30 of 60 plays it from the
                    // midpoint.
                    float normalized = amount / foodProcessor.MaxAmount;
                    animator.Play(AnimatorParameters.HeightAnimation, 4, normalized);
                    animator.SetFloat(AnimatorParameters.ProcessedPercentage, normalized);
                }).AddTo(this.Disposer).AddTo(foodProcessor.Disposer);

            foodProcessor.ProcessedAmount
                .DistinctUntilChanged()
                .Subscribe(delegate (float processedAmount)
                {
                    // Once processing reaches the current amount, absorber items are hidden if the
                    // blender was running, and Power goes to 0, which through the Power
                    // subscription untoggles the buttons and publishes completion; the liquid then
                    // shows the target colour if anything was processed, else clear.
                    if (processedAmount >= foodProcessor.CurrentAmount.Value)
                    {
                        if (blenderComponent.Power.Value > 0)
                        {
                            foreach (GameObject item in blenderComponent.Absorber.Items)
                            {
                                item.SetActive(false);
                            }
                        }
                        blenderComponent.Power.Value = 0f;
                    }
                    foodLiquid.CurrentColor.Value = processedAmount > 0 ? foodLiquid.TargetColor.Value : Color.clear;
                }).AddTo(this.Disposer).AddTo(blenderComponent.Disposer);
        }).AddTo(this.Disposer);
    }
}
