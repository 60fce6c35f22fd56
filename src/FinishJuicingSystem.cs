/*
 * When a food processor entity appears, each liquid entity added after that is tied to it. When
 * the processor's speed falls to zero with some amount left, outside Step2, its processed colours
 * are copied onto the liquid and the liquid is filled. Entering Step2 empties the liquid again.
 * Every subscription is released with the system and with the processor or liquid that owns it.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class FinishJuicingSystem : SystemBehaviour
{
    private IGroup liquids;
    private IGroup foodProcessors;

    [Inject]
    private StageNavigationEntities StageNavigationEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        liquids = CreateGroup(typeof(LiquidComponent), typeof(ColorComponent));
        foodProcessors = CreateGroup(typeof(FoodProcessorComponent), typeof(JuicerComponent), typeof(Animator), typeof(ProcessedLiquidComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        foodProcessors.OnAdd().Subscribe(entity =>
            {
                var foodProcessor = entity.GetComponent<FoodProcessorComponent>();
                var juicer = entity.GetComponent<JuicerComponent>();
                var foodLiquid = entity.GetComponent<ProcessedLiquidComponent>();
                var animator = entity.GetComponent<Animator>();

                // This subscription is nested inside the processor's, so each processor keeps its
                // own subscription to liquids added later. It is disposed with that processor.
                liquids.OnAdd().Subscribe(liquid =>
                    {
                        var liquidComponent = liquid.GetComponent<LiquidComponent>();
                        var colorComponent = liquid.GetComponent<ColorComponent>();
                        // DistinctUntilChanged stops a repeated Step2 value from emptying the
                        // liquid again. The reset fires only on entering Step2.
                        StageNavigationEntities.CurrentStepStage.DistinctUntilChanged().Where(e => e.Step == Step.Step2).Subscribe(_ => { liquidComponent.Percent.Value = 0; }).AddTo(Disposer).AddTo(liquidComponent.Disposer);

                        // Only a change of speed that lands on exactly zero counts. The amount
                        // check skips a processor that stopped while empty.
                        foodProcessor.CurrentProcessingSpeed.DistinctUntilChanged().Where(p => p == 0 && foodProcessor.CurrentAmount.Value > 0 && StageNavigationEntities.CurrentStepStage.Value.Step != Step.Step2).Subscribe(_ =>
                            {
                                colorComponent.ParticleColor = foodLiquid.TargetColor.Value;
                                colorComponent.BlenderColor.Value = foodLiquid.TargetColor.Value;
                                // Item colours fill the overlays in order: boiled, burnt, then
                                // fried. With two item colours, for example, fried falls back to
                                // the target colour.
                                colorComponent.BoiledOverlayColor = foodLiquid.ItemColors.Count > 0 ? foodLiquid.ItemColors[0] : foodLiquid.TargetColor.Value;
                                colorComponent.BurntOverlayColor = foodLiquid.ItemColors.Count > 1 ? foodLiquid.ItemColors[1] : foodLiquid.TargetColor.Value;
                                colorComponent.FriedOverlayColor = foodLiquid.ItemColors.Count > 2 ? foodLiquid.ItemColors[2] : foodLiquid.TargetColor.Value;
                                colorComponent.BaseColor.Value = foodLiquid.TargetColor.Value;
                                // Percent 1 shows the liquid as full. The Step2 subscription above
                                // sets it back to 0.
                                liquidComponent.Percent.Value = 1;
                            }).AddTo(Disposer).AddTo(foodProcessor.Disposer).AddTo(liquidComponent.Disposer);
                    }
                ).AddTo(Disposer).AddTo(foodProcessor.Disposer);
            }
        ).AddTo(Disposer);
    }
}
