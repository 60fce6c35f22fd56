/*
 * Tests for UI driven by the camera and the recipe stage: interactive panels keyed by target and
 * camera state, sliding UI moves, enabler commands played on animators, the generic stage hints
 * and the open-kitchen hint cycle. Static helpers build panels, operations, enabler preferences,
 * hints and hint animators. Events resolves the event system so tests can publish navigation,
 * slice and enabler events directly; StationSystemsTests also uses it. Each test starts the host,
 * loads the kitchen scene with only the system under test and its objects, and then steps frames
 * or seconds.
 */
using System.Collections.Generic;
using AlphaECS;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StationPanelTests
{
    /// <summary>
    /// Resolved from the container on every access, so after a new GameHost.Start it returns the
    /// current event system.
    /// </summary>
    internal static IEventSystem Events { get { return ProjectInstaller.Container.Resolve<IEventSystem>(); } }

    static InteractivePanel Panel(params InteractiveOperation[] operations)
    {
        // The panel GameObject carries a RectTransform, a CanvasGroup and a StageToggle; the tests
        // read the CanvasGroup's alpha and interactable flag and the toggle's IsOn.
        var panel = new GameObject("Panel", typeof(RectTransform), typeof(CanvasGroup), typeof(StageToggle)).AddComponent<InteractivePanel>();
        panel.operations.AddRange(operations);
        return panel;
    }

    /// <summary>
    /// One operation: when the camera is on this target in this state, set the panel to isOn.
    /// </summary>
    static InteractiveOperation At(CameraTargetTag target, CameraState state, bool isOn)
    {
        return new InteractiveOperation { Name = target, state = state, isOn = isOn };
    }

    [Fact]
    public void APanelIsShownAndHiddenByTheCamerasTargetAndState()
    {
        GameHost.Start();
        CameraTarget fridge = null, stove = null;
        InteractivePanel panel = null;
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("ShowUIPanelSystem").AddComponent<ShowUIPanelSystem>();
            fridge = CameraTests.Target(CameraTargetTag.Fridge, Vector3.zero);
            stove = CameraTests.Target(CameraTargetTag.Stove, Vector3.one);
            // The panel turns on when the camera is idle at the fridge and turns off while the
            // camera is transitioning to the stove.
            panel = Panel(At(CameraTargetTag.Fridge, CameraState.Idle, true), At(CameraTargetTag.Stove, CameraState.Transitioning, false));
        });
        var group = panel.GetComponent<CanvasGroup>();
        // After two frames with no camera target, the panel is inactive.
        Host.Frames(2);
        Assert.False(panel.gameObject.activeSelf);

        // Aiming at the fridge shows nothing during the move. After 1.1 seconds the panel is
        // active, fully opaque and interactable.
        CameraTests.Rig.CameraTarget.Value = fridge;
        Assert.False(panel.gameObject.activeSelf);
        Host.Seconds(1.1f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(1f, group.alpha);
        Assert.True(group.interactable);

        // Aiming at the stove makes the panel non-interactable at once and deactivates it one
        // frame later.
        CameraTests.Rig.CameraTarget.Value = stove;
        Assert.False(group.interactable);
        Host.Frame();
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void APanelTaggedWithStepsFollowsTheCameraOnlyInThoseSteps_AndAnIsOnAnimatorIsSetInstead()
    {
        GameHost.Start();
        CameraTarget fridge = null;
        InteractivePanel panel = null;
        StageNavigationComponent navigation = null;
        Animator animator = null;
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("ShowUIPanelSystem").AddComponent<ShowUIPanelSystem>();
            fridge = CameraTests.Target(CameraTargetTag.Fridge, Vector3.zero);
            panel = Panel(At(CameraTargetTag.Fridge, CameraState.Idle, true));
            // The panel is tagged for Step2 of Stage1 only, using the same shift-built bitmasks as
            // the stage tags.
            panel.gameObject.AddComponent<StageTagComponent>().State = new StepStage((Step)(1 << (int)Step.Step2), (Stage)(1 << (int)Stage.Stage1));
            var controller = new RuntimeAnimatorController();
            // The controller needs an IsOn parameter so the animator bool can be read back.
            controller.AddParameter("IsOn", false);
            animator = panel.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            // The recipe has only a navigation component, so its stage is set directly below.
            navigation = new GameObject("Recipe").AddComponent<StageNavigationComponent>();
        });
        Host.Frame();

        // In Step1 the fridge Idle operation is ignored and the panel's toggle stays off.
        navigation.CurrentStage.Value = new StepStage(Step.Step1, Stage.Stage1);
        CameraTests.Rig.CameraTarget.Value = fridge;
        Host.Seconds(1.1f);
        Assert.False(panel.GetComponent<StageToggle>().IsOn);

        navigation.CurrentStage.Value = new StepStage(Step.Step2, Stage.Stage1);
        // A second Fridge target is created so the camera target actually changes value for Step2.
        // This time the toggle turns on, the animator's IsOn is set and the panel is active.
        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Fridge, Vector3.one);
        Host.Seconds(1.1f);
        Assert.True(panel.GetComponent<StageToggle>().IsOn);
        Assert.True(animator.GetBool(AnimatorParameters.IsOn));
        Assert.True(panel.gameObject.activeSelf);
    }

    /// <summary>A sliding panel under an open drawer, at its right corner.</summary>
    static RectTransform Slide(out StageToggle parent, out StageToggle toggle)
    {
        GameHost.Start();
        StageToggle drawer = null, slide = null;
        GameHost.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("MoveUISystem").AddComponent<MoveUISystem>();
            drawer = new GameObject("Drawer").AddComponent<StageToggle>();
            var move = new GameObject("Slide", typeof(RectTransform)).AddComponent<UIMoveComponent>();
            move.transform.SetParent(drawer.transform);
            move.DismissOnClick = true;
            ((RectTransform)move.transform).anchoredPosition = new Vector2(89f, 0);
            slide = move.gameObject.AddComponent<StageToggle>();
        });
        drawer.IsOn = true;
        parent = drawer;
        toggle = slide;
        return (RectTransform)slide.transform;
    }

    [Fact]
    public void AToggledPanelSlidesToTheOtherCornerAndSnapsBackWhenItsParentCloses()
    {
        StageToggle parent, toggle;
        var rect = Slide(out parent, out toggle);

        // Clicking turns the slide on. It is partway at 0.5 seconds and settles at x −236.25 by
        // 1.1 seconds.
        PointerInput.Click(toggle.gameObject);
        Assert.True(toggle.IsOn);
        Host.Seconds(0.5f);
        Assert.InRange(rect.anchoredPosition.x, -236f, 88f);
        Host.Seconds(0.6f);
        Assert.Equal(new Vector2(-236.25f, 0), rect.anchoredPosition);

        // Closing the parent turns the slide's toggle off at once and puts it back at 89 within
        // two frames.
        parent.IsOn = false;
        Assert.False(toggle.IsOn);
        Host.Frames(2);
        Assert.Equal(new Vector2(89f, 0), rect.anchoredPosition);
    }

    [Fact]
    public void AFlipMidSlideTurnsBackFromWhereThePanelIs_AndAParentClosingMidSlideSnapsItHome()
    {
        StageToggle parent, toggle;
        var rect = Slide(out parent, out toggle);

        PointerInput.Click(toggle.gameObject);
        Host.Seconds(0.5f);
        var x = rect.anchoredPosition.x;
        // The second click reverses the slide from its current x toward 89, not from the far end,
        // and it is home by 1.3 seconds.
        PointerInput.Click(toggle.gameObject);
        Host.Frame();
        Assert.InRange(rect.anchoredPosition.x, x, 89f);
        Host.Seconds(0.8f);
        Assert.Equal(new Vector2(89f, 0), rect.anchoredPosition);

        PointerInput.Click(toggle.gameObject);
        Host.Seconds(0.5f);
        // Closing the parent halfway through a slide also snaps it back to 89 within two frames.
        parent.IsOn = false;
        Host.Frames(2);
        Assert.Equal(new Vector2(89f, 0), rect.anchoredPosition);
    }

    /// <summary>
    /// Wraps a one-entry EnablerPreference, holding this type and command with a zero vector, in
    /// the reactive property that enablers carry and events publish.
    /// </summary>
    internal static EnablerPreferenceReactiveProperty Command(EnablableType type, AnimatorCommands command)
    {
        var preference = ScriptableObject.CreateInstance<EnablerPreference>();
        preference.Enablables = new List<EnablableCommand> { new EnablableCommand(type, command, Vector2.zero) };
        return new EnablerPreferenceReactiveProperty(preference);
    }

    /// <summary>
    /// Gives the animator's GameObject an enablable with a single type, which the system matches
    /// against a command's type.
    /// </summary>
    static EnablableComponent Enablable(Animator animator, EnablableType type)
    {
        var enablable = animator.gameObject.AddComponent<EnablableComponent>();
        enablable.Preference = ScriptableObject.CreateInstance<EnablablePreference>();
        enablable.Preference.Types = new List<Enablable> { new Enablable { EnablableType = type } };
        return enablable;
    }

    /// <summary>
    /// Checks only layer 0's current state name.
    /// </summary>
    static bool Plays(Animator animator, string state)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    [Fact]
    public void ClickingAnEnablerPlaysItsCommandOnTheEnablablesOfItsType()
    {
        GameHost.Start();
        EnablerComponent enabler = null;
        Animator menu = null, shop = null;
        GameHost.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("EnableDisableSystem").AddComponent<EnableDisableSystem>();
            enabler = new GameObject("MenuButton").AddComponent<EnablerComponent>();
            enabler.Preference = Command(EnablableType.FoodMenu, AnimatorCommands.Maximizing);
            // Both animators are built by RecipeMenuTests.MakeAnimator with a Maximizing state.
            // Only the menu has the FoodMenu type that the button's command targets.
            Enablable(menu = RecipeMenuTests.MakeAnimator(new GameObject("Menu"), "Maximizing"), EnablableType.FoodMenu);
            Enablable(shop = RecipeMenuTests.MakeAnimator(new GameObject("Shop"), "Maximizing"), EnablableType.FridgeShop);
        });
        Host.Frame();

        PointerInput.Click(enabler.gameObject);
        Host.Frames(2);
        // Two frames after the click, the menu plays Maximizing and the shop stays Idle.
        Assert.True(Plays(menu, "Maximizing"));
        Assert.True(Plays(shop, "Idle"));

        // A command the animator has no state for plays nothing.
        Events.Publish(new EnablerPreferenceChangedEvent(Command(EnablableType.FoodMenu, AnimatorCommands.Minimizing)));
        Host.Frames(2);
        Assert.True(Plays(menu, "Maximizing"));
    }

    /// <summary>
    /// Builds a hint for a recipe, step and camera target at any stage. A null show preference
    /// makes a hint that shows nothing.
    /// </summary>
    static HintPreference Hint(RecipeType recipe, Step step, CameraTargetTag target, EnablerPreferenceReactiveProperty show)
    {
        var hint = ScriptableObject.CreateInstance<HintPreference>();
        hint.Hint = new Hint { Recipe = recipe, Step = step, Stage = Stage.Any, Target = target, EnablerPreference = show };
        return hint;
    }

    /// <summary>
    /// Publishes an Idle navigation event for Pasta with no CameraTarget object, only the tag, and
    /// then waits three frames.
    /// </summary>
    static void Arrive(Step step, CameraTargetTag target)
    {
        Events.Publish(new StageNavigationEvent(new StepStage(step, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, null, target));
        Host.Frames(3);
    }

    [Fact]
    public void TheFirstMatchingHintShowsOnArrivalAndHidesWhileThePointerIsHeldOrASliceIsUnderway()
    {
        GameHost.Start();
        var show = Command(EnablableType.FridgeShop, AnimatorCommands.Hinting);
        var hide = Command(EnablableType.FridgeShop, AnimatorCommands.Disabling);
        GameHost.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("StreamSystem").AddComponent<StreamSystem>();
            var hints = new GameObject("GenericStageHintSystem").AddComponent<GenericStageHintSystem>();
            // The same hide preference is used as both the required and the optional disabler, so
            // every refresh publishes hide twice.
            hints.RequiredHintDisablerPreference = hints.OptionalHintDisablerPreference = Hint(RecipeType.Any, Step.Any, CameraTargetTag.Any, hide);
            hints.Hints.Add(Hint(RecipeType.Pasta, Step.Step1, CameraTargetTag.Fridge, show));
            // A catch-all hint with no preference follows the specific Pasta Step1 Fridge hint.
            hints.Hints.Add(Hint(RecipeType.Any, Step.Any, CameraTargetTag.Any, null));
        });
        var seen = new List<EnablerPreferenceReactiveProperty>();
        Events.OnEvent<EnablerPreferenceChangedEvent>().Subscribe(e => seen.Add(e.Preference));

        Arrive(Step.Step1, CameraTargetTag.Fridge);
        // On arrival both disablers fire, and then the first matching hint, the Pasta fridge one,
        // shows.
        Assert.Equal(new[] { hide, hide, show }, seen);

        seen.Clear();
        // Holding the mouse button publishes only the two hides. Releasing it shows the hint again
        // as the third event.
        Input.SetMouseButton(0, true);
        Host.Frame();
        Assert.Equal(new[] { hide, hide }, seen);
        Input.SetMouseButton(0, false);
        Host.Frame();
        Assert.Equal(show, seen[2]);

        seen.Clear();
        // A slice at progress 0.5 is underway. The mouse press hides the hint, and progress 1 ends
        // the slice and shows it again.
        Events.Publish(new SliceProgressEvent(null, 0.5f, null));
        Input.SetMouseButton(0, true);
        Host.Frame();
        Events.Publish(new SliceProgressEvent(null, 1f, null));
        Assert.Equal(new[] { hide, hide, show }, seen);

        // A station with only the catch-all hint (no preference) just hides the last one.
        seen.Clear();
        // At the stove only the catch-all matches, so only the two hides are published.
        Arrive(Step.Step2, CameraTargetTag.Stove);
        Assert.Equal(new[] { hide, hide }, seen);
    }

    /// <summary>
    /// The animator gets one layer with four named states, so the tests can check which state a
    /// hint is in. The GameObject is named after the tag.
    /// </summary>
    static OpenKitchenHintComponent KitchenHint(CameraTargetTag tag)
    {
        var controller = new RuntimeAnimatorController();
        var layer = controller.AddLayer("OpenKitchenHint");
        foreach (var state in new[] { "Disabled", "Enabling", "Enabled", "Disabling" }) layer.AddState(state);
        var animator = new GameObject(tag.ToString()).AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        var hint = animator.gameObject.AddComponent<OpenKitchenHintComponent>();
        hint.Tag = tag;
        return hint;
    }

    [Fact]
    public void AtTheFridgeInStep2TheKitchenHintsCycleOverStationsNotYetVisited()
    {
        GameHost.Start();
        OpenKitchenHintComponent fridge = null, stove = null, oven = null;
        InventoryComponent full = null;
        GameHost.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("StreamSystem").AddComponent<StreamSystem>();
            new GameObject("OpenKitchenHintSystem").AddComponent<OpenKitchenHintSystem>();
            fridge = KitchenHint(CameraTargetTag.Fridge);
            stove = KitchenHint(CameraTargetTag.Stove);
            oven = KitchenHint(CameraTargetTag.Oven);
            full = new GameObject("Slot1").AddComponent<InventoryComponent>();
            // One filled slot and one empty one make up the inventory the hint system looks at.
            new GameObject("Slot2").AddComponent<InventoryComponent>();
        });
        full.ItemPrefab.Value = new GameObject("Tomato");
        // One CameraTarget object is reused; arrive changes its Type to match the tag before
        // publishing an Idle Step2 event.
        var cameraTarget = new GameObject("Target").AddComponent<CameraTarget>();
        System.Action<CameraTargetTag> arrive = tag =>
        {
            cameraTarget.Type = tag;
            Events.Publish(new StageNavigationEvent(new StepStage(Step.Step2, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, cameraTarget, tag));
        };

        // The stove is visited first and then the fridge.
        arrive(CameraTargetTag.Stove);
        arrive(CameraTargetTag.Fridge);
        Host.Seconds(5.1f);
        // After 5.1 seconds at the fridge, either the fridge or the oven hint is on, never the
        // stove's, and the shown hint's animator is in Enabling.
        Assert.True(fridge.IsHinting.Value || oven.IsHinting.Value);
        Assert.False(stove.IsHinting.Value);
        var shown = fridge.IsHinting.Value ? fridge : oven;
        Assert.True(shown.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Enabling"));
        Host.Seconds(5f);
        // Five seconds later the shown hint is off and the other one differs from it.
        Assert.NotEqual(shown.IsHinting.Value, (shown == fridge ? oven : fridge).IsHinting.Value);
        Assert.False(shown.IsHinting.Value);

        // Leaving the fridge stops the cycle.
        arrive(CameraTargetTag.Oven);
        // After arriving at the oven, the fridge hint's flag does not change over ten seconds.
        var hinting = fridge.IsHinting.Value;
        Host.Seconds(10f);
        Assert.Equal(hinting, fridge.IsHinting.Value);
    }

    [Fact]
    public void KitchenHintsRemovedAndAddedInAnyOrderKeepTheirOwnTagsAndAnimators()
    {
        GameHost.Start();
        OpenKitchenHintComponent stove = null, oven = null;
        InventoryComponent full = null;
        GameHost.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("StreamSystem").AddComponent<StreamSystem>();
            new GameObject("OpenKitchenHintSystem").AddComponent<OpenKitchenHintSystem>();
            KitchenHint(CameraTargetTag.Fridge);
            stove = KitchenHint(CameraTargetTag.Stove);
            oven = KitchenHint(CameraTargetTag.Oven);
            full = new GameObject("Slot1").AddComponent<InventoryComponent>();
            new GameObject("Slot2").AddComponent<InventoryComponent>();
        });
        full.ItemPrefab.Value = new GameObject("Tomato");
        // The stove hint is destroyed, a Slice hint is added from a second scene, and then the
        // oven hint is destroyed, so hints leave and join in mixed order.
        Object.Destroy(stove.gameObject);
        Host.Frame();
        OpenKitchenHintComponent slice = null;
        GameHost.Load("Assets/Scenes/CuttingBoard.unity", () => slice = KitchenHint(CameraTargetTag.Slice));
        Object.Destroy(oven.gameObject);
        Host.Frame();
        var shown = new List<bool>();
        // The subscription first records the current value.
        slice.IsHinting.Subscribe(shown.Add);

        // A stage with no camera target (none, tagged None), then the fridge in Step2.
        Events.Publish(new StageNavigationEvent(new StepStage(Step.Step2, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, null, CameraTargetTag.None));
        var fridge = new GameObject("Target").AddComponent<CameraTarget>();
        fridge.Type = CameraTargetTag.Fridge;
        // After a None-tagged stage with a null target and then the fridge in Step2, the Slice
        // hint turns on within 10.1 seconds.
        Events.Publish(new StageNavigationEvent(new StepStage(Step.Step2, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, fridge, CameraTargetTag.Fridge));
        Host.Seconds(10.1f);
        Assert.Contains(true, shown);
    }
}
