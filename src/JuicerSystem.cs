/*
 * Runs juicers: power buttons start blending, power drives processing speed and liquid color, and
 * finishing moves the ingredients into a glass. Initialize builds three groups; the glass group
 * holds dishware whose type is GlassPortion. OnEnable keeps an undo flag that blocks button
 * presses for 15 frames after each undo event, and turns all power toggles off on camera changes
 * during Step1. For each added juicer, button toggles set Power, and Power starts or stops a
 * per-frame color blend and sets the speed. When ProcessedAmount reaches the current amount, the
 * juicer empties with a three-second drain.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using AlphaECS.Unity;
using DG.Tweening;
using AlphaECS;
using Zenject;
using System.Collections.Generic;

public class JuicerSystem : SystemBehaviour
{

    IGroup juicers;
    IGroup dishes;
    IGroup glasses;
    /// <summary>
    /// One block and one cached shader ID are shared by all juicers; the block is reused as a read
    /// buffer each frame.
    /// </summary>
    MaterialPropertyBlock propertyBlock;
    int mainLiquidColorID;

    [Inject]
    public StreamSystem StreamSystem { get; set; }

    [Inject]
    StageNavigationEntities StageNavigationEntities { get; set; }

	[Inject]
	public InventoryEntities InventoryEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        juicers = CreateGroup(new HashSet<Type>
        {
            typeof(JuicerComponent),
            typeof(StageToggle),
            typeof(Animator),
            typeof(FoodProcessorComponent),
            typeof(ProcessedLiquidComponent)
        });

        dishes = CreateGroup(new HashSet<Type>
        {
            typeof(DishComponent),
        });

        // The filter's property is set once from the current dishware type and is not updated
        // here.
        Func<IEntity, ReactiveProperty<bool>> isGlass = delegate (IEntity entity)
        {
            ReactiveProperty<bool> result = new ReactiveProperty<bool>();

            result.Value = entity.GetComponent<DishwareComponent>().DishwareType == DishwareType.GlassPortion;

            return result;
        };

        glasses = CreateGroup(new HashSet<Type>
        {
            typeof(DishwareComponent),
        }, isGlass);

        mainLiquidColorID = Shader.PropertyToID("_MainColor");
        propertyBlock = new MaterialPropertyBlock();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Captured by every handler below, so one undo window covers all juicers.
        bool isUndoing = false;
        IDisposable timer = null;

        EventSystem.OnEvent<UndoIngredientEvent>()
                   .Subscribe(_1 =>
                   {
                       isUndoing = true;

                       // Disposing the pending timer restarts the window: undos at frames 0 and 10
                       // keep the flag set until frame 25.
                       if (timer != null)
                       {
                           timer.Dispose();
                       }

                       timer = Observable.TimerFrame(15).Subscribe(_2 =>
                       {
                           isUndoing = false;
                       }).AddTo(Disposer);
                   }).AddTo(Disposer);

        StreamSystem.CameraStream.Subscribe(cc =>
        {
            // Turning the toggles off lets the toggle handler drop each juicer's power to 0.
            if (StageNavigationEntities.CurrentStepStage.Value.Step == Step.Step1)
            {
                foreach (var juicerEntity in juicers.Entities)
                {
                    JuicerComponent jc = juicerEntity.GetComponent<JuicerComponent>();

                    foreach (PowerSelectorComponent powerButton in jc.PowerButtons)
                    {
                        StageToggle toggle = powerButton.GetComponent<StageToggle>();
                        toggle.isOn.Value = false;
                    }
                }
            }
        }).AddTo(Disposer);

        juicers.OnAdd().Subscribe(entity =>
        {

            Color defaultColor = new Color(1f, 1f, 1f, 0.0f);

            // Holds only the current per-frame blend loop. It is cleared on each power change, so
            // at most one loop runs per juicer.
            var disposer = new CompositeDisposable();
            Animator animator = entity.GetComponent<Animator>();
            JuicerComponent juicerComponent = entity.GetComponent<JuicerComponent>();
            FoodProcessorComponent foodProcessor = entity.GetComponent<FoodProcessorComponent>();
            ProcessedLiquidComponent foodLiquid = entity.GetComponent<ProcessedLiquidComponent>();

            // Highest button power, used as the divisor when scaling processing speed.
            int maxPower = 0;

            foreach (var powerButton in juicerComponent.PowerButtons)
            {
                StageToggle toggle = powerButton.GetComponent<StageToggle>();

                if (powerButton.Power > maxPower)
                {
                    maxPower = powerButton.Power;
                }

                // Presses count only while the juicer is off, its processor's absorber holds items
                // and no undo window is open.
                powerButton.OnPointerDownAsObservable()
                           .Where(_ =>
                                  juicerComponent.Power.Value == 0 &&
                                  foodProcessor.Absorber.Items.Count > 0 && !
                                  isUndoing)
                           .Subscribe(_ =>
                           {
                               // Counts pieces across all inventory containers; an empty container
                               // slot counts as 0.
                               var total = 0;

                               total = total + InventoryEntities.Entities.Select(e =>
                                {
                                    InventoryComponent inventory = e.GetComponent<InventoryComponent>();

                                    if (inventory.ItemContainer.Value != null)
                                        return inventory.ItemContainer.Value.Pieces.Count;
                                    else
                                        return 0;

                                }).Sum();

                               // Switches on only if every counted piece is an active item in the
                               // juicer. For example, 3 pieces and 3 active items turn it on,
                               // while 3 pieces and 2 active items force it off.
                               if ((!toggle.isOn.Value) && total > 0 && 
                                   total == juicerComponent.Absorber.Items.Where(go=> go.activeSelf).Count())
                               {
                                   toggle.isOn.Value = true;
                               }
                               else
                               {
                                   toggle.isOn.Value = false;
                               }
                           }).AddTo(Disposer).AddTo(powerButton.Disposer);

                toggle
                    .isOn
                    .DistinctUntilChanged()
                    .Subscribe(isOn =>
                    {
                        // On closes the lid and applies this button's power. Off sets power to 0,
                        // and the power handler then switches every button toggle off.
                        if (isOn)
                        {
                            animator.SetBool(AnimatorParameters.IsOpen, false);
                            juicerComponent.Power.Value = powerButton.Power;
                            animator.SetInteger(AnimatorParameters.Power, powerButton.Power);
                        }
                        else
                        {
                            juicerComponent.Power.Value = 0;
                            animator.SetInteger(AnimatorParameters.Power, 0);
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(juicerComponent.Disposer)
                    .AddTo(powerButton.Disposer);
            }

            // Liquid starts as fully transparent white.
            foodLiquid.TargetColor.Value = defaultColor;
            foodLiquid.CurrentColor.Value = defaultColor;

            StageNavigationEntities
                  .CurrentStepStage
                  .DistinctUntilChanged()
                  .Select(state => state.Step)
                  .Subscribe(step =>
            {
                // Liquid renderers are hidden whenever the step changes to Step2 and shown when it
                // changes to any other step.
                foreach (var renderer in foodLiquid.LiquidRenderers)
                {
                    renderer.gameObject.SetActive(step != Step.Step2);
                }
            }
            ).AddTo(Disposer).AddTo(juicerComponent.Disposer);

            juicerComponent
                .Power
                .DistinctUntilChanged()
                .Subscribe(power =>
            {
                disposer.Clear();

                if (power > 0)
                {
                    // Runs each frame until power drops to 0, blending only while the processed
                    // amount has not passed the current amount.
                    Observable
                            .EveryUpdate()
                            .TakeWhile(_ => juicerComponent.Power.Value > 0
                            ).
                            Subscribe(_ =>
                            {
                                if (foodProcessor.ProcessedAmount.Value <= foodProcessor.CurrentAmount.Value)
                                {
                                    foodLiquid.LiquidRenderers[0].GetPropertyBlock(propertyBlock);
                                    Color mainColor = propertyBlock.GetColor(mainLiquidColorID);
                                    // ProcessedAmount is the blend factor, clamped by Color.Lerp
                                    // to 0..1, so 0.25 moves the renderer's color a quarter of the
                                    // way to the target. A clear color jumps straight to the
                                    // target.
                                    foodLiquid.CurrentColor.Value = mainColor != Color.clear ? Color.Lerp(mainColor, foodLiquid.TargetColor.Value, foodProcessor.ProcessedAmount.Value) : foodLiquid.TargetColor.Value;
                                }
                            })
                            .AddTo(Disposer).AddTo(juicerComponent.Disposer).AddTo(disposer);

                    animator.SetBool(AnimatorParameters.IsOpen, false);

                    // Announces the juicer's absorbed item transforms when power rises above zero.
                    EventSystem.Publish(new BlenderSpeedChangedAboveZeroEvent(juicerComponent.Absorber.Items.Select(x => x.transform).ToArray()));
                }
                else
                {
                    // Power 0 switches every button off and, outside Step2, reports completion
                    // with the current amount.
                    juicerComponent
                    .PowerButtons
                    .Select(c => c.GetComponent<StageToggle>())
                    .ForEachRun(t =>
                    {
                        t.isOn.Value = false;
                    });

                    if (StageNavigationEntities.CurrentStepStage.Value.Step != Step.Step2)
                    {
                        EventSystem.Publish(new FoodProcessingCompleted(foodProcessor.CurrentAmount.Value));
                    }
                }

                // Speed scales with the share of the highest power: the top button gives
                // MaxProcessingSpeed and 0 gives none.
                foodProcessor.CurrentProcessingSpeed.Value = power / maxPower * foodProcessor.MaxProcessingSpeed;
                animator.SetInteger(AnimatorParameters.Power, (int)power);

            }).AddTo(Disposer).AddTo(juicerComponent.Disposer);

            // The drain tween, non-null while the processed amount is being run back to 0.
            Tween maximumScaleFoodSequence = null;

            foodProcessor.ProcessedAmount
                         .DistinctUntilChanged()
                         .Subscribe(amount =>
            {

                // Progress against MaxAmount, capped at the current amount: amount 0.8, current
                // 0.6 and max 1.2 give 0.5.
                var percentage = Mathf.Min(amount, foodProcessor.CurrentAmount.Value) / foodProcessor.MaxAmount;
                animator.SetFloat(AnimatorParameters.ProcessedPercentage, percentage);

                // Reaching 0 drops the tween reference so the next batch can trigger emptying
                // again.
                if (amount == 0 && maximumScaleFoodSequence != null)
                {
                    maximumScaleFoodSequence.Kill(false);
                    maximumScaleFoodSequence = null;
                }

                // Runs when the amount reaches the current amount and no drain is running. Setting
                // Power to 0 also runs the power-off branch, which reports completion outside
                // Step2.
                if(maximumScaleFoodSequence == null && amount > 0 && amount >= foodProcessor.CurrentAmount.Value)
                {
                    juicerComponent.Power.Value = 0;

                    // The target dish and glass are the first entities of their groups. The glass
                    // absorber is searched under the glass's first view transform, including
                    // inactive children.
                    DishComponent dish = dishes.Entities.FirstOrDefault().GetComponent<DishComponent>();
                    IEntity dishwareEntity = glasses.Entities.FirstOrDefault();

                    AbsorberComponent dishwareAbsorber = null;

                    if(dishwareEntity != null)
                    {
                        dishwareAbsorber = dishwareEntity.GetComponent<ViewComponent>()
                                                .Transforms[0]
                                                .GetComponentInChildren<AbsorberComponent>(true);
                    }

                    // Copy before clearing, since clearing the list would lose the item
                    // references.
                    var gos = juicerComponent.Absorber.Items.ToArray();

                    juicerComponent.Absorber.Items.Clear();

                    if(dishwareAbsorber != null)
                    {
                        // Each item is placed at the glass's interaction area, recorded in the
                        // glass absorber and the dish, reparented to the absorber's container and
                        // hidden. Without a glass, the items are only removed from the juicer.
                        foreach (var go in gos)
                        {
                            go.transform.position = dishwareAbsorber.InteractionArea.Value.position;
                            dishwareAbsorber.Items.Add(go);
                            dish.Ingredients.Add(go.transform);
                            go.transform.SetParent(dishwareAbsorber.Container.Value);
                            go.SetActive(false);
                        }
                    }


                    animator.SetBool(AnimatorParameters.IsEmptying, true);

                    if(maximumScaleFoodSequence != null)
                    {
                        maximumScaleFoodSequence.Kill(false);
                    }

                    // Start the drain from exactly the current amount, then tween it to 0 over 3
                    // seconds and zero both amounts on completion.
                    foodProcessor.ProcessedAmount.Value = foodProcessor.CurrentAmount.Value;

                    maximumScaleFoodSequence = DOTween.To(() => foodProcessor.ProcessedAmount.Value, setter => { foodProcessor.ProcessedAmount.Value = setter; }, 0, 3f)
                    .OnComplete(() =>
                    {
                        foodProcessor.CurrentAmount.Value = 0;
                        foodProcessor.ProcessedAmount.Value = 0;
                    });
                }

            }).AddTo(Disposer).AddTo(foodProcessor.Disposer);
        }).AddTo(Disposer);
    }
}
