/*
 * Applies smoothie-recipe scene rules whenever the stage-progression stream reports the camera as
 * Idle or Transitioning for the Smoothie recipe. OnEnable first resolves the StagePanel and
 * OverviewPanel toggles, and DependenciesLoaded turns true only when both are present. Each
 * progression event is held until that flag is true, then dispatched by its step and stage. Idle
 * events turn panels on, either directly or by polling every frame until a condition holds, and
 * they rescale dish parts. Transitioning events reset cream, liquid and juicer state and start the
 * straw animators.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class SmoothieStageSystem : SystemBehaviour
{
    /// <summary>
    /// Read by both progression pipelines as a gate, so neither handler touches stagePanel or
    /// overviewPanel before they are assigned.
    /// </summary>
    [SerializeField]
    private BoolReactiveProperty DependenciesLoaded = new BoolReactiveProperty();

    private IGroup creams;
    private IGroup dishParts;
    private IGroup liquids;
    private IGroup straws;
    private IGroup juicers;

    /// <summary>
    /// The step and stage of the last Idle event.
    /// </summary>
    StepStage previousStepStage = new StepStage(Step.None, Stage.Stage1);

    /// <summary>
    /// Assigned inside the CombineLatest in OnEnable and replaced whenever either toggle stream
    /// emits again.
    /// </summary>
    StageToggle stagePanel;
    StageToggle overviewPanel;

    [Inject]
    StreamSystem StreamSystem { get; set; }

    [Inject]
    InventoryEntities InventoryEntities { get; set; }

    [Inject]
    public StageToggleEntities StageToggleEntities { get; set; }

    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        creams = CreateGroup(new HashSet<System.Type> { typeof(CreamComponent) });
        dishParts = CreateGroup(new HashSet<System.Type> { typeof(DishPartComponent) });
        liquids = CreateGroup(new HashSet<System.Type> { typeof(LiquidComponent) });
        // Straws also need an Animator because the Transitioning handler calls SetBool on it;
        // juicers need ProcessedLiquidComponent because their colors are cleared there.
        straws = CreateGroup(new HashSet<System.Type> { typeof(StrawComponent), typeof(Animator) });
        juicers = CreateGroup(new HashSet<System.Type> { typeof(JuicerComponent), typeof(ProcessedLiquidComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        StageToggleEntities.GetStageToggleAsync("StagePanel", false)
            .CombineLatest(StageToggleEntities.GetStageToggleAsync("OverviewPanel", false), (stagePanel, overviewPanel) =>
            {
                this.stagePanel = stagePanel;
                this.overviewPanel = overviewPanel;
                // The flag is false if either toggle resolved to null, so events stay queued until
                // a later pair with both non-null arrives.
                DependenciesLoaded.Value = this.stagePanel != null && this.overviewPanel != null;
                return true;
            })
            .Subscribe()
            .AddTo(Disposer);

        // StartWith(Value) lets an already-true flag pass at once, and the first true value
        // releases the event exactly once; an event that arrives before loading waits until the
        // panels are ready.
        StreamSystem.ProgressionStream
                    .Where(x => x.RecipeName == RecipeType.Smoothie && x.CameraState == CameraState.Idle)
                        .SelectMany(e => DependenciesLoaded.DistinctUntilChanged().StartWith(DependenciesLoaded.Value).Where(value => value).FirstOrDefault().Select(_ => e))
                            .Subscribe(e =>
                            {
                                var stepStageChangedDisposer = new CompositeDisposable();

                                if (e.State.Step == Step.Step2)
                                {
                                    stepStageChangedDisposer.Clear();
                                    // Polls each frame until the stage changes. TakeWhile stops
                                    // the poll once the overview panel is on, or on the first
                                    // frame if this event's target is not the Fridge. The panel
                                    // turns on as soon as any inventory slot holds a prefab.
                                    StageNavigationEntities.EveryUpdateUntilStageChanged()
                                                                .TakeWhile(_ => overviewPanel.IsOn == false && e.CameraTargetTag == CameraTargetTag.Fridge)
                                                                    .Subscribe(_ => overviewPanel.IsOn = InventoryEntities.Entities
                                                                                                                            .Select(ie => ie.GetComponent<InventoryComponent>())
                                                                                                                                .Any(inventory => inventory.ItemPrefab.Value != null))
                                                                        .AddTo(Disposer).AddTo(overviewPanel.Disposer);
                                }
                                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage1)
                                {
                                    // Turns the stage panel on only when every liquid has Percent
                                    // above zero. With liquids at 0.4 and 0 it stays off and is
                                    // checked again next frame. An empty liquids group makes All
                                    // return true, so the panel turns on at the first frame.
                                    StageNavigationEntities.EveryUpdateUntilStageChanged()
                                                                .TakeWhile(_ => stagePanel.IsOn == false && e.CameraTargetTag == CameraTargetTag.Recipe)
                                                                    .Subscribe(_ => stagePanel.IsOn = liquids.Entities
                                                                                                            .Select(le => le.GetComponent<LiquidComponent>())
                                                                                                                .All(liquid => liquid.Percent.Value > 0))
                                                                        .AddTo(Disposer).AddTo(overviewPanel.Disposer).AddTo(stepStageChangedDisposer);
                                }
                                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage2)
                                {
                                    // Creams are zeroed as this stage is shown, so it starts with
                                    // no cream.
                                    stagePanel.IsOn = true;
                                    foreach (var cream in creams.Entities.Select(ce => ce.GetComponent<CreamComponent>()))
                                        cream.Percent.Value = 0;
                                }
                                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage3)
                                {

                                    stagePanel.IsOn = true;
                                }
                                else if (e.State.Step == Step.Step4 && e.State.Stage == Stage.Stage1 && !previousStepStage.Equals(e.State))
                                {
                                    // Scales the first transform of each dish part by 1.5 when this
                                    // step is reached; an Idle event that arrives again for it, e.g.
                                    // after the camera target changes and returns, leaves them be.
                                    foreach (var part in dishParts.Entities
                                                .Select(g => g.GetComponent<ViewComponent>().Transforms[0]))
                                        part.localScale *= 1.5f;
                                }

                                // Updated after every Idle event, whichever branch ran, so the
                                // Step4 check compares against the immediately preceding Idle
                                // event.
                                previousStepStage = e.State;
                            })
                                .AddTo(Disposer);

        // Transitioning events go through the same gate and prepare state while the camera is
        // still moving to the new stage.
        StreamSystem.ProgressionStream
                    .Where(x => x.RecipeName == RecipeType.Smoothie && x.CameraState == CameraState.Transitioning)
                        .SelectMany(e => DependenciesLoaded.DistinctUntilChanged().StartWith(DependenciesLoaded.Value).Where(value => value).FirstOrDefault().Select(_ => e))
                            .Subscribe(e =>
                            {
                                if (e.State.Step == Step.Step2)
                                {
                                }
                                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage1)
                                {
                                    // Entering Step3 Stage1 zeroes creams and liquids and clears
                                    // juicer colors, so the Idle poll for that stage starts from
                                    // all liquids at zero.
                                    foreach (var cream in creams.Entities.Select(ce => ce.GetComponent<CreamComponent>()))
                                        cream.Percent.Value = 0f;
                                    foreach (var liquid in liquids.Entities.Select(le => le.GetComponent<LiquidComponent>()))
                                        liquid.Percent.Value = 0f;
                                    foreach (var processedLiquid in juicers.Entities.Select(je => je.GetComponent<ProcessedLiquidComponent>()))
                                    {
                                        processedLiquid.TargetColor.Value = Color.clear;
                                        processedLiquid.CurrentColor.Value = Color.clear;
                                    }
                                }
                                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage2)
                                {
                                }
                                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage3)
                                {
                                }
                                else if (e.State.Step == Step.Step4 && e.State.Stage == Stage.Stage1)
                                {
                                    // Straw animators are switched on while the camera moves
                                    // toward Step4 Stage1.
                                    foreach (var animator in straws.Entities.Select(se => se.GetComponent<Animator>()))
                                        animator.SetBool(AnimatorParameters.IsOn, true);
                                }
                            })
                                .AddTo(Disposer);
    }
}
