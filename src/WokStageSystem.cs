/*
 * Switches the wok recipe's stage panel, overview panel and rice plate on and off in response to
 * progression events. OnEnable first looks up the three toggles asynchronously and raises a flag
 * once all of them are present. Each wok progression event that arrives while the camera is idle
 * waits for that flag, then branches on its step and stage. Step 1 and step 3 stage 1 set up
 * one-shot watchers that turn the stage panel back on and then clear their own local disposer. A
 * separate subscription destroys rice condiments when the recipe is restarted or feeding
 * completes.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using Zenject;
using UniRx;
using UniRx.Triggers;

public class WokStageSystem : SystemBehaviour
{
    /// <summary>
    /// Gates progression handling; it is true only while all three toggles are non-null.
    /// </summary>
    [SerializeField] BoolReactiveProperty DependenciesLoaded = new BoolReactiveProperty();
    [Inject] StageToggleEntities StageToggleEntities { get; set; }
    [Inject] StageNavigationEntities StageNavigationEntities { get; set; }
    [Inject] StreamSystem StreamSystem { get; set; }
    StageToggle stagePanel;
    StageToggle overviewPanel;
    StageToggle ricePlate;
    IGroup DeformableSauceEntities;
    IGroup CondimentTargets;
    IGroup InventoryEntities;
    IGroup DragEntities;

    /// <summary>
    /// OnEnable's subscriptions read these groups, so they must exist before it runs.
    /// </summary>
    public override void Initialize(IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        DeformableSauceEntities = CreateGroup(new HashSet<System.Type> {typeof(DeformableSauceComponent), typeof(HeatableComponent)});
        CondimentTargets = CreateGroup(new HashSet<System.Type> {typeof(CondimentTarget)});
        InventoryEntities = CreateGroup(new HashSet<System.Type>{typeof(InventoryComponent)});
        DragEntities = CreateGroup(new HashSet<System.Type>{typeof(CondimentComponent), typeof(DragComponent)});
    }

    public override void OnEnable() {
        base.OnEnable();
        var stagePanelStream = StageToggleEntities.GetStageToggleAsync("StagePanel", true);
        var overviewPanelStream = StageToggleEntities.GetStageToggleAsync("OverviewPanel", true);
        var ricePlateStream = StageToggleEntities.GetStageToggleAsync("RicePlate/MoveToOrigin", true);
        // CombineLatest emits only after all three lookups have produced a value; each later
        // emission overwrites the stored toggles and recomputes the flag.
        stagePanelStream.CombineLatest(overviewPanelStream, ricePlateStream, (stagePanel, overviewPanel, ricePlate) => {
            this.stagePanel = stagePanel;
            this.overviewPanel = overviewPanel;
            this.ricePlate = ricePlate;
            DependenciesLoaded.Value = this.stagePanel != null && this.overviewPanel != null && this.ricePlate != null;
            return true;
        }).Subscribe().AddTo(Disposer);
        Observable.Merge(
            StreamSystem.RecipeRestartedAndFaded.Where(e => e != null).Select(_ => true),
            StreamSystem.FeedingCompleted.Select(_ => true)
        ).Subscribe(_ => {
            // Only rice targets are cleared; the Condiment value of each one is the GameObject
            // that gets destroyed.
            foreach (var condiment in CondimentTargets.Entities.Where(
                      e => e.GetComponent<CondimentTarget>().Type ==
                           ContainerType.Rice
                  )
                  .Select(e => e.GetComponent<CondimentTarget>().Condiment.Value))
            {
                UnityEngine.GameObject.Destroy(condiment);
            }
        }).AddTo(Disposer);
        
        // SelectMany holds each event until the flag is true. StartWith replays the current value,
        // so an event passes at once when the toggles are already loaded. FirstOrDefault stops
        // after the first true, so each event is emitted only once.
        StreamSystem.ProgressionStream.Where(e => e.RecipeName == RecipeType.Wok && e.CameraState == CameraState.Idle).SelectMany(e =>
            DependenciesLoaded.DistinctUntilChanged().StartWith(DependenciesLoaded.Value).Where(value => value).FirstOrDefault().Select(_ => e)).Subscribe(e => {
                if (e.State.Step == Step.Step1 && e.State.Stage == Stage.Stage1) {
                    // The watchers for this step go into a local disposer, so clearing it after
                    // the panel turns on stops later sauce entities from triggering again.
                    var disposer = new CompositeDisposable();
                    DeformableSauceEntities.OnAdd().Subscribe(entity => {
                        var deformableSauceComponent = entity.GetComponent<DeformableSauceComponent>();
                        var heatableComponent = entity.GetComponent<HeatableComponent>();
                        deformableSauceComponent.State.DistinctUntilChanged().Where(state => state == SauceState.Completed).Subscribe(_ => {
                            // The panel turns on only after the sauce reaches Completed and the
                            // cooked percent then rises above zero, for example from 0 to 0.1.
                            heatableComponent.CookedPercent.DistinctUntilChanged().Where(p => p > 0).Subscribe(_ => {
                                stagePanel.IsOn = true;
                                disposer.Clear();
                            }).AddTo(Disposer).AddTo(stagePanel.Disposer).AddTo(deformableSauceComponent.Disposer).AddTo(disposer);
                        }).AddTo(Disposer).AddTo(stagePanel.Disposer).AddTo(deformableSauceComponent.Disposer).AddTo(disposer);
                    }).AddTo(Disposer).AddTo(stagePanel.Disposer).AddTo(disposer);
                }
                else if (e.State.Step == Step.Step2) {
                    // Polls every frame until the stage changes, but only while the overview panel
                    // is off and the event targets the fridge. The panel turns on as soon as any
                    // inventory holds a non-null prefab, and TakeWhile then ends the polling.
                    StageNavigationEntities.EveryUpdateUntilStageChanged()
                        .TakeWhile(_ => !overviewPanel.IsOn && e.CameraTargetTag == CameraTargetTag.Fridge)
                        .Subscribe(_ => { overviewPanel.isOn.Value = InventoryEntities.Entities
                                                                                      .Select(en => en.GetComponent<InventoryComponent>())
                                                                                      .Any(inventory => inventory.ItemPrefab.Value != null); 
                    }).AddTo(Disposer).AddTo(overviewPanel.Disposer);
                }
                else if (e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage1) {
                    var disposer = new CompositeDisposable();
                    CondimentTargets.OnAdd().Where(entity => entity.GetComponent<CondimentTarget>().Type == ContainerType.Rice).Subscribe(entity => {
                        var condimentTarget = entity.GetComponent<CondimentTarget>();
                        stagePanel.IsOn = false;
                        // Resetting to null lets the DistinctUntilChanged filter below react only
                        // to a condiment placed after this point.
                        condimentTarget.Condiment.Value = null;
                        condimentTarget.Condiment.DistinctUntilChanged().Where(go => go != null).Subscribe(_ => {
                            // Every rice drag is released and untargeted, so no drag stays active
                            // once the condiment lands.
                            DragEntities.Entities.Where(de => de.GetComponent<CondimentComponent>().ContainerType == ContainerType.Rice).Select(de => de.GetComponent<DragComponent>()).ForEachRun(cd => {
                                cd.Release = false;
                                cd.Dragging.Value = false;
                                cd.Target.Value = null;
                            });
                            stagePanel.IsOn = true;
                            ricePlate.IsOn = true;
                            // Clearing the local disposer stops the watchers for rice targets
                            // added later.
                            disposer.Clear();
                        }).AddTo(Disposer).AddTo(condimentTarget.Disposer).AddTo(disposer);
                    }).AddTo(Disposer).AddTo(disposer);
                }
                else if(e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage2) {      
                    // Stages 2 to 4 of step 3 only show the stage panel again.
                    stagePanel.IsOn = true;
                }
                else if(e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage3) {      
                    stagePanel.IsOn = true;
                }
                else if(e.State.Step == Step.Step3 && e.State.Stage == Stage.Stage4) {      
                    stagePanel.IsOn = true;
                }
            }
        ).AddTo(Disposer);
    }
}
