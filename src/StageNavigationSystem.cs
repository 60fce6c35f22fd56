/*
 * Drives camera targeting and panel operations from stage changes. For each stage-navigation
 * entity and each camera added, it picks a camera target whenever the stage changes. It then
 * merges stage changes with camera-state changes into one stream. On each merged event it
 * publishes a StageNavigationEvent and runs the configured panel toggle operations that match the
 * camera state and target. Per-camera flags keep operations from running twice for the same stage
 * and target until either changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;
using Zenject;

public class StageNavigationSystem : SystemBehaviour
{
    /// <summary>
    /// Every entity carrying a CameraTarget, used as the candidate pool when a stage picks its
    /// camera.
    /// </summary>
    private IGroup CameraTargets;

    [Inject]
    public CameraEntities Cameras { get; set; }

    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    [Inject]
    public StageToggleEntities StageToggleEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        CameraTargets = CreateGroup(new System.Type[] { typeof(CameraTarget) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        var stagePanelStream = StageToggleEntities.GetStageToggleAsync("StagePanel", true);

        // The selector reruns for each new pairing of stage panel and navigation entity and wires
        // fresh subscriptions each time; its return value is only there to give CombineLatest
        // something to emit.
        stagePanelStream
                                .CombineLatest(StageNavigationEntities.OnAdd(), (stagePanel, entity) =>
                                {
                                    var stageNavigation = entity.GetComponent<StageNavigationComponent>();
                                    var stageStream = stageNavigation.CurrentStage.DistinctUntilChanged();
                                    // Declared per navigation entity, so all cameras added for
                                    // that entity share it; it is used to detect a move back from
                                    // Step3 Stage1.
                                    var previousStepStage = new StepStage();
                                    var recipeTag = entity.GetComponent<RecipeTagComponent>();

                                    Cameras.OnAdd()
                                            .Subscribe(cameraEntity =>
                                            {
                                                var cameraComponent = cameraEntity.GetComponent<CameraComponent>();
                                                // State changes are dropped while the step is None.
                                                // The leading Transitioning exists only as an
                                                // initial element, which the Skip(1) in the merge
                                                // below discards.
                                                var cameraState = cameraComponent.State
                                                                                    .DistinctUntilChanged()
                                                                                        .Where(a => stageNavigation.CurrentStage.Value.Step != Step.None)
                                                                                            .StartWith(CameraState.Transitioning);

                                                stageStream.Subscribe(stepStage =>
                                                {
                                                    var stageStep = stageNavigation.Preference.Stages.Where(x => x.Step == stepStage.Step &&
                                                                                                                        x.Stage == stepStage.Stage)
                                                                                                                            .FirstOrDefault();

                                                    IEnumerable<IEntity> availableTargets;
                                                    // Going back from Step3 Stage1 to a lower step
                                                    // ignores the preference and picks an Overview
                                                    // target. Otherwise a candidate must match the
                                                    // stage's camera name, must carry this recipe's tag
                                                    // or no recipe tag, and must carry a stage tag
                                                    // covering this step and stage or no stage tag.
                                                    if (previousStepStage.Step == Step.Step3 && previousStepStage.Stage == Stage.Stage1 && stepStage.Step < previousStepStage.Step)
                                                        availableTargets = CameraTargets.Entities.Where(e => e.GetComponent<CameraTarget>().Type == CameraTargetTag.Overview);
                                                    else
                                                        availableTargets = CameraTargets.Entities.Where(e => e.GetComponent<CameraTarget>().Type.Equals(stageStep.Camera.Name) && ((e.HasComponent<RecipeTagComponent>() && e.GetComponent<RecipeTagComponent>().RecipeName.Equals(recipeTag.RecipeName)) || !e.HasComponent<RecipeTagComponent>()) &&
                                                                (!e.HasComponent<StageTagComponent>() || (e.HasComponent<StageTagComponent>() &&
                                                                    StepStageExtensions.Contains(e.GetComponent<StageTagComponent>().State.Step, stepStage.Step) &&
                                                                    StepStageExtensions.Contains(e.GetComponent<StageTagComponent>().State.Stage, stepStage.Stage))))
                                                            .OrderByDescending(e => e.HasComponent<StageTagComponent>()).ThenByDescending(e => e.HasComponent<RecipeTagComponent>());

                                                    // Ordering puts stage-tagged targets first, then
                                                    // recipe-tagged ones. Among an untagged target, a
                                                    // recipe-tagged one and one with both tags, the
                                                    // doubly tagged target wins. With no candidates the
                                                    // target is null.
                                                    var target = availableTargets.Select(e => e.GetComponent<CameraTarget>()).FirstOrDefault();
                                                    // Forcing notification makes listeners react even
                                                    // when the chosen target equals the current one.
                                                    cameraComponent.CameraTarget.SetValueAndForceNotify(target);

                                                    // Every stage change hides the stage panel;
                                                    // SmoothieStageSystem's Idle handler turns it back
                                                    // on for the Step3 stages.
                                                    stagePanel.IsOn = false;

                                                    previousStepStage = stepStage;
                                                })
                                                .AddTo(Disposer).AddTo(stageNavigation.Disposer);

                                                // These track whether the Transitioning and Idle
                                                // operations have already run for the current stage
                                                // and target tag. They are reset in the handler
                                                // below.
                                                var transitioningActionsFired = false;
                                                var idleActionsFired = false;
                                                var previousEventStepStage = new StepStage();
                                                var previousCameraTargetTag = CameraTargetTag.None;
                                                // Holds the toggle subscriptions made by operations,
                                                // so a stage or target change drops any that are
                                                // still pending.
                                                var actionsDisposer = new CompositeDisposable();

                                                // Each source re-reads the current stage. Skip(1) on
                                                // each discards its initial emission, which is the
                                                // value at subscription and the StartWith
                                                // Transitioning, so only real changes publish
                                                // events.
                                                Observable.Merge(stageStream.Select(a => stageNavigation.CurrentStage.Value).Skip(1),
                                                                    cameraState.Select(a => stageNavigation.CurrentStage.Value).Skip(1))
                                                            .Subscribe(state =>
                                                            {
                                                                // A stage with no matching target leaves CameraTarget.Value
                                                                // null; its tag then counts as None.
                                                                var targetTag = cameraComponent.CameraTarget.Value != null ? cameraComponent.CameraTarget.Value.Type : CameraTargetTag.None;
                                                                // Stored on StageNavigationEntities as the latest
                                                                // event before publishing, so it can be read outside
                                                                // this stream as well as received from the event
                                                                // system.
                                                                StageNavigationEntities.CurrentStageEvent = new StageNavigationEvent(state, recipeTag.RecipeName, cameraComponent.State.Value, cameraComponent.CameraTarget.Value,
                                                                                                            targetTag);
                                                                EventSystem.Publish(StageNavigationEntities.CurrentStageEvent);

                                                                // Example: at Step3/Stage1 with target Recipe, a
                                                                // Transitioning event runs the transitioning
                                                                // operations. The following Idle event keeps the
                                                                // same stage and tag, so it runs only the idle ones.
                                                                // A repeated Idle event runs nothing. Moving to
                                                                // Stage2 or switching target resets both flags.
                                                                if (state.Step != previousEventStepStage.Step || state.Stage != previousEventStepStage.Stage || state.Step == Step.None ||
                                                                    previousCameraTargetTag != targetTag)
                                                                {
                                                                    transitioningActionsFired = false;
                                                                    idleActionsFired = false;
                                                                    actionsDisposer.Clear();
                                                                }

                                                                var stageStep = stageNavigation.Preference.Stages.Where(x => x.Step == state.Step && x.Stage == state.Stage).FirstOrDefault();
                                                                // A stage without targets returns before the
                                                                // previous stage and tag are stored.
                                                                if (stageStep.Targets == null) return;

                                                                // ToArray never yields null, so the block below
                                                                // always runs.
                                                                var stageBehaviours = stageStep.Targets.Where(x => x.Camera.Name.Equals(targetTag)).Select(x => x.Behaviours).ToArray();
                                                                if (stageBehaviours != null)
                                                                {
                                                                    for (var i = 0; i < stageBehaviours.Length; i++)
                                                                    {
                                                                        for (var j = 0; j < stageBehaviours[i].Count; j++)
                                                                        {
                                                                            var behaviour = stageBehaviours[i][j];

                                                                            if (behaviour.State == cameraComponent.State.Value)
                                                                            {
                                                                                // This return leaves the whole handler, so no later
                                                                                // behaviours are visited and the previous values are
                                                                                // not stored.
                                                                                if (cameraComponent.State.Value == CameraState.Transitioning && transitioningActionsFired) return;
                                                                                if (cameraComponent.State.Value == CameraState.Idle && idleActionsFired) return;

                                                                                for (var k = 0; k < behaviour.Operations.Count; k++)
                                                                                {
                                                                                    // A copy is needed because the toggle callback may
                                                                                    // run after the loop has advanced. C# shares one
                                                                                    // for-loop variable across iterations, so using k
                                                                                    // directly could read the wrong operation.
                                                                                    var index = k;
                                                                                    IObservable<StageToggle> toggle = null;
                                                                                    // Custom operations name their panel through
                                                                                    // customName; all others use the string form of
                                                                                    // their PanelTag.
                                                                                    if(behaviour.Operations[index].Name == PanelTag.Custom)
                                                                                        toggle = StageToggleEntities.GetStageToggleAsync(behaviour.Operations[index].customName, true);
                                                                                    else
                                                                                        toggle = StageToggleEntities.GetStageToggleAsync(PanelTagUtilities.AsString(behaviour.Operations[index].Name), true);

                                                                                    // Forced notification reapplies isOn even when the
                                                                                    // toggle already has that value.
                                                                                    toggle.Subscribe(t => t.isOn.SetValueAndForceNotify(behaviour.Operations[index].isOn)).AddTo(Disposer).AddTo(actionsDisposer);
                                                                                }

                                                                                if (cameraComponent.State.Value == CameraState.Transitioning) transitioningActionsFired = true;
                                                                                if (cameraComponent.State.Value == CameraState.Idle) idleActionsFired = true;
                                                                            }
                                                                        }
                                                                    }

                                                                    // Set after every pass that reaches the behaviours,
                                                                    // even when none matched. A later Transitioning
                                                                    // event for the same stage and tag therefore runs
                                                                    // nothing until a reset.
                                                                    transitioningActionsFired = true;
                                                                }

                                                                // Stored for the reset comparison on the next merged
                                                                // event.
                                                                previousEventStepStage = state;
                                                                previousCameraTargetTag = targetTag;
                                                            })
                                                            .AddTo(Disposer).AddTo(cameraComponent.Disposer).AddTo(stageNavigation.Disposer).AddTo(stagePanel.Disposer);
                                            })
                                            .AddTo(Disposer).AddTo(stageNavigation.Disposer).AddTo(stagePanel.Disposer);

                                    return true;
                                }).Subscribe().AddTo(Disposer);
    }
}
