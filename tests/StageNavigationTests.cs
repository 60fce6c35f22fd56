/*
 * Tests for stage navigation in the kitchen scene. Changing a recipe's current stage should aim
 * the camera rig at the matching target, publish progression events and run the panel operations
 * listed for the camera state. LoadKitchen starts the host and loads the scene through the Kitchen
 * builder, which creates the systems, panel toggles, camera targets and a Pasta recipe whose
 * preference lists the None, Step1, Step2 and Step4 stages. Tests then change the stage, either
 * directly with GoTo or by clicking panel buttons, and step simulated time with Host.Seconds. The
 * 1.1-second waits let the camera finish its transition before the Idle effects are checked. The
 * fields are reassigned on every load, so a test reads them only after loading.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StageNavigationTests
{
    /// <summary>
    /// Assigned by the Kitchen builder; GoTo writes its CurrentStage, and the tests read its entity
    /// for the recipe streams.
    /// </summary>
    StageNavigationComponent navigation;
    /// <summary>
    /// Both targets are tagged Fridge. fridgeForStep2 also carries a StageTagComponent, so
    /// GoTo(Step1) resolves to fridge and GoTo(Step2) resolves to fridgeForStep2.
    /// </summary>
    CameraTarget fridge, fridgeForStep2;
    StageToggle stagePanel, fridgePanel;
    StagePanelComponent panel;

    /// <summary>
    /// Builds a StageStep for Stage1 and tags its camera. It then replaces the first target slot
    /// with a target that shares that same Camera object and holds a fresh list of the given
    /// behaviours. The assignment to Targets[0] needs the StageStep constructor to have made at
    /// least one slot. With no behaviours, the stage only aims the camera.
    /// </summary>
    internal static StagePreference.StageStep Stage(Step step, CameraTargetTag camera, params StagePreference.StageBehaviour[] behaviours)
    {
        var stage = new StagePreference.StageStep(step, global::Stage.Stage1);
        stage.Camera.Name = camera;
        stage.Targets[0] = new StagePreference.StageTarget { Camera = stage.Camera, Behaviours = new List<StagePreference.StageBehaviour>(behaviours) };
        return stage;
    }

    /// <summary>
    /// Pairs a camera state with the operations to apply in it. The params array is copied into a
    /// new list, so the caller's array is not shared.
    /// </summary>
    internal static StagePreference.StageBehaviour When(CameraState state, params StagePreference.StageElement[] operations)
    {
        return new StagePreference.StageBehaviour { State = state, Operations = new List<StagePreference.StageElement>(operations) };
    }

    /// <summary>
    /// Creates a named StageToggle under the given parent so the panel hierarchy can be built in a
    /// few lines.
    /// </summary>
    static StageToggle Toggle(string name, Transform parent)
    {
        var toggle = new GameObject(name).AddComponent<StageToggle>();
        toggle.transform.SetParent(parent);
        return toggle;
    }

    /// <summary>The kitchen: a pasta recipe whose Step1 goes to the fridge and opens the fridge panel on arrival (Step1 and Step2 open the stage panel there; Step4 serves at the table), the stage systems, panels and targets.</summary>
    void LoadKitchen(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", Kitchen(build));
    }

    /// <summary>
    /// Returned as a lambda rather than run by LoadKitchen, so other loaders such as
    /// InventoryTests.LoadFridge can build the same kitchen inside their own scenes.
    /// </summary>
    System.Action Kitchen(System.Action build)
    {
        return () =>
        {
            new GameObject("StageNavigationSystem").AddComponent<StageNavigationSystem>();
            new GameObject("StepActiveSystem").AddComponent<StepActiveSystem>();
            new GameObject("EventMaskSystem").AddComponent<EventMaskSystem>();
            new GameObject("ToggleActivationSystem").AddComponent<ToggleActivationSystem>();
            new GameObject("StagePanelSystem").AddComponent<StagePanelSystem>();
            var canvas = new GameObject("Canvas").transform;
            stagePanel = Toggle("StagePanel", canvas);
            panel = stagePanel.gameObject.AddComponent<StagePanelComponent>();
            panel.Next = Toggle("Next", stagePanel.transform);
            panel.Serving = Toggle("Serving", stagePanel.transform);
            // The blocker is a root object of its own, not a child of the stage panel. Its
            // raycastTarget flag is what the tests read as "blocking".
            panel.InputBlocker = new GameObject("InputBlocker").AddComponent<Image>();
            fridgePanel = Toggle("FridgePanel", canvas);

            // The Table target at the origin is not stored; the None and Step4 stages aim at it by
            // tag.
            CameraTests.Target(CameraTargetTag.Table, Vector3.zero);
            fridge = CameraTests.Target(CameraTargetTag.Fridge, new Vector3(5, 0, 0));
            fridgeForStep2 = CameraTests.Target(CameraTargetTag.Fridge, new Vector3(5, 2, 0));
            // The step and stage sets are bitmasks made by shifting 1 by each enum's value, so
            // this tag covers Step2 of Stage1 only.
            fridgeForStep2.gameObject.AddComponent<StageTagComponent>().State = new StepStage((Step)(1 << (int)Step.Step2), (Stage)(1 << (int)global::Stage.Stage1));

            var preference = ScriptableObject.CreateInstance<StagePreference>();
            // No stage is listed for Step3. AStageWithNoTargetIsPublishedWithNoTag relies on that
            // gap.
            preference.Stages.Add(Stage(Step.None, CameraTargetTag.Table));
            // Step1 turns FridgePanel off while moving and turns both FridgePanel and StagePanel
            // on once idle. The custom panel is matched by customName, which is the GameObject
            // name given to the fridge panel above. The Transitioning element leaves isOn at its
            // default of false, which makes it a "turn off" operation.
            preference.Stages.Add(Stage(Step.Step1, CameraTargetTag.Fridge,
                When(CameraState.Transitioning, new StagePreference.StageElement { Name = PanelTag.Custom, customName = "FridgePanel" }),
                When(CameraState.Idle, new StagePreference.StageElement { Name = PanelTag.Custom, customName = "FridgePanel", isOn = true },
                                       new StagePreference.StageElement { Name = PanelTag.StagePanel, isOn = true })));
            // Step2 only opens the stage panel on arrival and has no Transitioning behaviour.
            preference.Stages.Add(Stage(Step.Step2, CameraTargetTag.Fridge, When(CameraState.Idle, new StagePreference.StageElement { Name = PanelTag.StagePanel, isOn = true })));
            preference.Stages.Add(Stage(Step.Step4, CameraTargetTag.Table));
            var recipe = new GameObject("Pasta");
            recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pasta;
            navigation = recipe.AddComponent<StageNavigationComponent>();
            navigation.Preference = preference;
            // The caller's build runs last, so anything it creates can already see the navigation,
            // the panels and the targets.
            if (build != null) build();
        };
    }

    void GoTo(Step step)
    {
        // Bypasses menus and buttons by writing the reactive stage directly. The stage part is
        // always Stage1.
        navigation.CurrentStage.Value = new StepStage(step, global::Stage.Stage1);
    }

    [Fact]
    public void ChangingTheStageAimsTheCameraPublishesAndRunsThePanelOperations()
    {
        LoadKitchen();
        var events = new List<StageNavigationEvent>();
        CameraTests.Streams.ProgressionStream.Subscribe(events.Add);
        // The stage panel starts on so the test can see it close as soon as the stage changes.
        stagePanel.IsOn = true;

        GoTo(Step.Step1);
        Assert.Same(fridge, CameraTests.Rig.CameraTarget.Value);
        // The stage panel is already off right after the change, before any simulated time passes.
        Assert.False(stagePanel.IsOn);
        Assert.Equal(Step.Step1, ProjectInstaller.Container.Resolve<StageNavigationEntities>().CurrentStepStage.Value.Step);
        // The first published event is the Transitioning one. It carries the Fridge tag and the
        // recipe's Pasta name from its RecipeTagComponent.
        Assert.Equal(CameraState.Transitioning, events[0].CameraState);
        Assert.Equal(CameraTargetTag.Fridge, events[0].CameraTargetTag);
        Assert.Equal(RecipeType.Pasta, events[0].RecipeName);
        Assert.False(fridgePanel.IsOn);

        // After 1.1 seconds the last event is Idle, and Step1's Idle operations have opened both
        // panels.
        Host.Seconds(1.1f);
        Assert.Equal(CameraState.Idle, events[events.Count - 1].CameraState);
        Assert.True(fridgePanel.IsOn);
        Assert.True(stagePanel.IsOn);
    }

    [Fact]
    public void AnOrderedRecipeGoesOnAStageWithEachNextOnceTheCameraHasArrived_ServingOnToTheServingStep()
    {
        // Ordering runs inside the builder; the two taps then put the recipe on Step1, as the
        // camera assertion that follows confirms.
        LoadKitchen(() => RecipeMenuTests.Ordering());
        RecipeMenuTests.Tap(navigation);
        RecipeMenuTests.Tap(navigation);
        Assert.Same(fridge, CameraTests.Rig.CameraTarget.Value);

        // Shut while the camera moves: the press does nothing and the blocker is up.
        PointerInput.Click(panel.Next);
        Assert.Equal(Step.Step1, navigation.CurrentStage.Value.Step);
        // While the camera is still moving, the Next click is ignored and the input blocker stays
        // raycastable.
        Assert.True(panel.InputBlocker.raycastTarget);
        Host.Seconds(1.1f);
        Assert.True(panel.Next.IsOn);
        // Once the camera arrives, Next is shown, Serving is hidden and the blocker no longer
        // catches raycasts.
        Assert.False(panel.Serving.IsOn || panel.InputBlocker.raycastTarget);

        // Next advances to Step2, which selects the step-tagged fridge target and hides the stage
        // panel and Next straight away.
        PointerInput.Click(panel.Next);
        Assert.Same(fridgeForStep2, CameraTests.Rig.CameraTarget.Value);
        Assert.False(stagePanel.IsOn || panel.Next.IsOn);
        Host.Seconds(1.1f);
        // On arrival at Step2, Serving is offered in place of Next.
        Assert.True(panel.Serving.IsOn);
        Assert.False(panel.Next.IsOn);

        // Serving moves the recipe to Step4. After the transition the recipe's entity is published
        // as completed and both buttons are hidden.
        PointerInput.Click(panel.Serving);
        Host.Seconds(1.1f);
        Assert.Equal(new StepStage(Step.Step4, global::Stage.Stage1), navigation.CurrentStage.Value);
        Assert.Same(navigation.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity, CameraTests.Streams.RecipeCompletedAndFaded.Value);
        Assert.False(panel.Next.IsOn || panel.Serving.IsOn);
    }

    [Fact]
    public void BackReturnsTheRecipeAStageAndPutsWhatWasPutDownThereBackInItsInventory()
    {
        var fridgeSlot = new InventoryTests();
        BackComponent back = null;
        // Loads the fridge variant of the scene with the same kitchen build, plus a Back button
        // that has its own StageToggle and a fresh IsUndoing flag.
        fridgeSlot.LoadFridge(Kitchen(() =>
        {
            RecipeMenuTests.Ordering();
            back = new GameObject("Back").AddComponent<BackComponent>();
            back.Toggle = back.gameObject.AddComponent<StageToggle>();
            back.IsUndoing = new BoolReactiveProperty();
        }));
        var slot = fridgeSlot.slot;
        slot.ItemPrefab.Value = fridgeSlot.tomato;
        var undoing = new List<bool>();
        // A UniRx reactive property emits its current value on subscribe, so the recorded undoing
        // list starts with false.
        back.IsUndoing.Subscribe(undoing.Add);
        var undone = WorktopTests.Record<UndoIngredientEvent>();
        var taken = WorktopTests.Record<DragOutsideStartNonInstantiate>();
        RecipeMenuTests.Tap(navigation);
        RecipeMenuTests.Tap(navigation);
        Host.Seconds(1.1f);
        // A piece is placed on the board during Step1, and then Next moves the recipe on to Step2.
        InventoryTests.DragToBoard(slot.gameObject, fridgeSlot.board.gameObject);
        var piece = Object.FindObjectOfType<OutsideFoodComponent>().Pieces[0];
        PointerInput.Click(panel.Next);
        Host.Seconds(1.1f);

        // Back returns the recipe to Step1 and the fridge camera. IsUndoing goes true and then
        // false, and one undo event names the piece.
        PointerInput.Click(back);
        Assert.Equal(Step.Step1, navigation.CurrentStage.Value.Step);
        Assert.Same(fridge, CameraTests.Rig.CameraTarget.Value);
        Assert.Equal(new[] { false, true, false }, undoing);
        Assert.Same(piece, undone.Single().Entity);
        // The undone piece's view is deactivated, and the tomato is back in the slot as one
        // serialized item.
        Assert.False(piece.GetComponent<AlphaECS.Unity.ViewComponent>().Transforms[0].gameObject.activeSelf);
        Assert.Same(fridgeSlot.tomato, slot.ItemPrefab.Value);
        Assert.Single(slot.SerializedItems);

        // The piece comes out of the slot again; the first stage has nothing to go back to.
        InventoryTests.DragToBoard(slot.gameObject, fridgeSlot.board.gameObject);
        // The same piece entity is taken out again rather than a new one being made.
        Assert.Same(piece, taken.Single().Entity);
        PointerInput.Click(back);
        Assert.Equal(Step.Step1, navigation.CurrentStage.Value.Step);
        // Still only one undo event in total, and the slot stays empty.
        Assert.Single(undone);
        Assert.Empty(slot.SerializedItems);
    }

    [Fact]
    public void ATargetTaggedWithStepsIsChosenOnlyInThoseSteps()
    {
        LoadKitchen();

        // Step1 gets the untagged fridge and Step2 gets the Step2-tagged one, even though both
        // carry the Fridge tag.
        GoTo(Step.Step1);
        Assert.Same(fridge, CameraTests.Rig.CameraTarget.Value);
        GoTo(Step.Step2);
        Assert.Same(fridgeForStep2, CameraTests.Rig.CameraTarget.Value);
    }

    [Fact]
    public void ARecipeStartingOrRestartingIsReportedOnceTheCameraHasArrived()
    {
        LoadKitchen();
        var streams = CameraTests.Streams;

        // The start is reported only after arrival: it is still null at 0.5 seconds and set by 1.1
        // seconds.
        GoTo(Step.Step1);
        Host.Seconds(0.5f);
        Assert.Null(streams.RecipeStartedAndFaded.Value);
        Host.Seconds(0.6f);
        Assert.Same(navigation.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity, streams.RecipeStartedAndFaded.Value);

        // Going back to None reports a restart once the camera arrives at the Table, with the same
        // entity as the start. The completion stream stays null.
        GoTo(Step.None);
        Assert.Null(streams.RecipeRestartedAndFaded.Value);
        Host.Seconds(1.1f);
        Assert.Same(streams.RecipeStartedAndFaded.Value, streams.RecipeRestartedAndFaded.Value);
        Assert.Null(streams.RecipeCompletedAndFaded.Value);
    }

    [Fact]
    public void ObjectsAreShownOnlyDuringTheirSteps()
    {
        StepActivableComponent whisk = null;
        LoadKitchen(() =>
        {
            // Created inside the build, so the step system sees it from the first frame.
            whisk = new GameObject("Whisk").AddComponent<StepActivableComponent>();
            whisk.ActiveSteps.Add(Step.Step2);
        });
        // The whisk is hidden before any step has been chosen.
        Host.Frame();
        Assert.False(whisk.gameObject.activeSelf);

        // The whisk is shown only in Step2, its one active step.
        GoTo(Step.Step2);
        Assert.True(whisk.gameObject.activeSelf);
        GoTo(Step.Step1);
        Assert.False(whisk.gameObject.activeSelf);
    }

    [Fact]
    public void WhatCanBeTouchedFollowsTheStationAndTheRecipesStage()
    {
        PhysicsRaycaster raycaster = null;
        LoadKitchen(() =>
        {
            // The raycaster's starting mask of 1 is the default that stages with no matching mask
            // return to.
            raycaster = CameraTests.Rig.gameObject.AddComponent<PhysicsRaycaster>();
            raycaster.eventMask = 1;
            // A general mask for the Fridge target with layer bit 5, not tied to any recipe or
            // step.
            new GameObject("GeneralMasks").AddComponent<EventMaskComponent>().Masks.Add(new EventMask { TargetName = CameraTargetTag.Fridge, LayerMask = 1 << 5 });
            var pastaMasks = new GameObject("PastaStep2Masks");
            pastaMasks.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pasta;
            // The Pasta mask copies fridgeForStep2's step tag, so it applies only in Step2 of
            // Stage1.
            pastaMasks.AddComponent<StageTagComponent>().State = fridgeForStep2.GetComponent<StageTagComponent>().State;
            pastaMasks.AddComponent<EventMaskComponent>().Masks.Add(new EventMask { TargetName = CameraTargetTag.Fridge, LayerMask = 1 << 6 });
        });

        // Each stage change is followed by one frame before the raycaster's mask is read.
        GoTo(Step.Step1);
        Host.Frame();
        Assert.Equal(1 << 5, (int)raycaster.eventMask);
        // In Step2 the Pasta Step2 mask wins over the general Fridge mask.
        GoTo(Step.Step2);
        Host.Frame();
        Assert.Equal(1 << 6, (int)raycaster.eventMask);
        // The None stage aims at the Table, which has no mask, so the raycaster gets 1 back.
        GoTo(Step.None);
        Host.Frame();
        Assert.Equal(1, (int)raycaster.eventMask);
    }

    [Fact]
    public void WithOnlyRecipeMasksAStageNoneMatchesGetsTheDefaultMaskBack()
    {
        PhysicsRaycaster raycaster = null;
        LoadKitchen(() =>
        {
            raycaster = CameraTests.Rig.gameObject.AddComponent<PhysicsRaycaster>();
            raycaster.eventMask = 1;
            var pastaMasks = new GameObject("PastaStep2Masks");
            pastaMasks.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pasta;
            pastaMasks.AddComponent<StageTagComponent>().State = fridgeForStep2.GetComponent<StageTagComponent>().State;
            pastaMasks.AddComponent<EventMaskComponent>().Masks.Add(new EventMask { TargetName = CameraTargetTag.Fridge, LayerMask = 1 << 6 });
        });

        // With only the Pasta Step2 mask defined, Step2 gets bit 6.
        GoTo(Step.Step2);
        Host.Frame();
        Assert.Equal(1 << 6, (int)raycaster.eventMask);
        // Step1 at the fridge matches no mask, so the default 1 is restored rather than bit 6
        // kept.
        GoTo(Step.Step1);
        Host.Frame();
        Assert.Equal(1, (int)raycaster.eventMask);
    }

    [Fact]
    public void AStageWithNoTargetIsPublishedWithNoTag_AndLaterStagesStillRunTheirPanels()
    {
        LoadKitchen();
        var events = new List<StageNavigationEvent>();
        CameraTests.Streams.ProgressionStream.Subscribe(events.Add);

        // Step3 has no preference entry. The camera target becomes null, and the event carries
        // CameraTargetTag.None.
        GoTo(Step.Step3);
        Assert.Null(CameraTests.Rig.CameraTarget.Value);
        Assert.Equal(CameraTargetTag.None, events.Last().CameraTargetTag);
        // After passing through Step4, Step1 still runs its Idle panel operations once the camera
        // arrives.
        GoTo(Step.Step4);
        GoTo(Step.Step1);
        Host.Seconds(1.1f);
        Assert.Equal(CameraTargetTag.Fridge, events.Last().CameraTargetTag);
        Assert.True(fridgePanel.IsOn && stagePanel.IsOn);
    }

    [Fact]
    public void AToggleShowsItsTargetAfterItsDelay()
    {
        StageToggle toggle = null;
        LoadKitchen(() =>
        {
            toggle = new GameObject("Lid").AddComponent<StageToggle>();
            // The lid shows only after its 0.5-second enable delay has passed.
            toggle.gameObject.AddComponent<ActivatableComponent>().EnableDelay = 0.5f;
        });
        // Hidden at once by its off toggle, then woken for one frame.
        Host.Frames(2);
        Assert.False(toggle.gameObject.activeSelf);

        // Still hidden at 0.3 seconds and shown by 0.6 seconds. Turning it off hides it at once,
        // with no delay.
        toggle.IsOn = true;
        Host.Seconds(0.3f);
        Assert.False(toggle.gameObject.activeSelf);
        Host.Seconds(0.3f);
        Assert.True(toggle.gameObject.activeSelf);
        toggle.IsOn = false;
        Assert.False(toggle.gameObject.activeSelf);
    }

    [Fact]
    public void AToggleSwitchedOffBeforeItsDelayEndsStaysHidden()
    {
        StageToggle toggle = null;
        LoadKitchen(() =>
        {
            toggle = new GameObject("Lid").AddComponent<StageToggle>();
            toggle.gameObject.AddComponent<ActivatableComponent>().EnableDelay = 0.5f;
        });
        Host.Frames(2);

        toggle.IsOn = true;
        Host.Seconds(0.3f);
        // Switching off at 0.3 seconds cancels the pending show, so the lid is still hidden 0.8
        // seconds after it was turned on.
        toggle.IsOn = false;
        Host.Seconds(0.5f);
        Assert.False(toggle.gameObject.activeSelf);
    }
}
