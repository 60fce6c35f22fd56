/*
 * Tests the condiment features of the kitchen scene: pouring bottles, condiment boxes, holders and
 * cereal boxes. Each test creates its objects inside a loader callback and then drives reactive
 * properties, pointer input or host time before making assertions. Load starts the host and loads
 * the kitchen scene with its camera rig. LoadBottle loads through WorktopTests instead and then
 * publishes a started recipe on the shared camera stream, so bottle tests act only after that. The
 * bottle, drag, pourSystem and states fields are filled by LoadBottle and then read by the test
 * bodies.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CondimentTests
{
    /// <summary>
    /// GameHost.Start runs before the scene load. The build callback is passed on to
    /// CameraTests.Load to add the objects a test needs.
    /// </summary>
    static void Load(System.Action build)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", build);
    }

    PourComponent bottle;
    DragComponent drag;
    Transform pourSystem;
    /// <summary>
    /// Records every value the bottle's State stream emits, in order. The first test expects the
    /// first entry to be None, which is the value held when LoadBottle subscribes.
    /// </summary>
    readonly List<PourState> states = new List<PourState>();

    /// <summary>A chili bottle whose pouring item plays Idle, then Start (0.2 s) and Loop (0.5 s) while IsPouring; the recipe started.</summary>
    void LoadBottle(System.Action build = null, params System.Type[] systems)
    {
        // Declared outside the callback so that its entity can be published as the started recipe
        // once loading has finished.
        GameObject recipe = null;
        WorktopTests.Load(() =>
        {
            // The first test expects exactly one pooled item instance to end up as a child of this
            // object.
            pourSystem = new GameObject("PourSystem").AddComponent<PourSystem>().transform;
            // Idle moves to Start when IsPouring is true. Start lasts 0.2 s and then moves on to
            // Loop, and Loop repeats every 0.5 s.
            var controller = new RuntimeAnimatorController();
            controller.AddParameter("IsPouring", AnimatorControllerParameterType.Bool);
            var idle = controller.BaseLayer.AddState("Idle");
            idle.AddBehaviour<AnimatorStateBehaviour>();
            idle.AddTransition("Start", new AnimatorCondition("IsPouring", AnimatorConditionMode.If));
            controller.BaseLayer.AddState("Start", 0.2f, "Loop").AddBehaviour<AnimatorStateBehaviour>();
            var loop = controller.BaseLayer.AddState("Loop", 0.5f);
            loop.loop = true;
            loop.AddBehaviour<AnimatorStateBehaviour>();
            var prefabs = new GameObject("Prefabs");
            // Because the parent is inactive, the ChiliBottle template is never active in the
            // hierarchy. The instance placed under PourSystem is expected to start inactive as
            // well.
            prefabs.SetActive(false);
            var item = new GameObject("ChiliBottle");
            item.transform.SetParent(prefabs.transform);
            item.AddComponent<PourItemComponent>();
            item.AddComponent<Animator>().runtimeAnimatorController = controller;
            bottle = new GameObject("Chili").AddComponent<PourComponent>();
            bottle.ItemPrefab = item;
            drag = bottle.gameObject.AddComponent<DragComponent>();
            recipe = new GameObject("Pizza");
            recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pizza;
            // The build callback runs last, so callers can change the bottle, drag and ItemPrefab
            // that already exist, or add objects of their own.
            if (build != null) build();
        }, systems);
        // Marks the Pizza recipe as started. The held-bottle test depends on this recipe being
        // Pizza.
        CameraTests.Streams.RecipeStartedAndFaded.Value = recipe.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
        bottle.State.Subscribe(states.Add);
    }

    [Fact]
    public void DraggingABottleOverTheDishPoursUntilReleased()
    {
        LoadBottle();
        Assert.Equal(1, pourSystem.childCount);
        Assert.False(pourSystem.GetChild(0).gameObject.activeSelf);

        // Starting a drag alone is expected to activate the pooled item and make it both the
        // bottle's target and the drag target. Without a release, State stays None even after 0.5
        // s.
        drag.Dragging.Value = true;
        var item = bottle.Target.Value;
        Assert.Same(pourSystem.GetChild(0).gameObject, item);
        Assert.True(item.activeSelf);
        Assert.Same(drag.Target.Value, item);
        Host.Seconds(0.5f);
        Assert.Equal(PourState.None, bottle.State.Value);

        // After the release, State is Start at 0.5 s and Completed at 1.0 s. IsPouring stays true
        // until the drag ends.
        drag.Release = true;
        Host.Seconds(0.5f);
        Assert.Equal(PourState.Start, bottle.State.Value);
        Host.Seconds(0.5f);
        Assert.Equal(PourState.Completed, bottle.State.Value);
        Assert.True(bottle.PourItem.GetComponent<Animator>().GetBool(AnimatorParameters.IsPouring));

        drag.Dragging.Value = false;
        Assert.False(bottle.PourItem.GetComponent<Animator>().GetBool(AnimatorParameters.IsPouring));
        // Clearing the drag target is expected to clear the bottle target and deactivate the
        // pooled item. The item is only deactivated here, not destroyed.
        drag.Target.Value = null;
        Assert.Null(bottle.Target.Value);
        Assert.False(item.activeSelf);
        Assert.Equal(new[] { PourState.None, PourState.Start, PourState.Completed, PourState.None }, states);
    }

    [Fact]
    public void ABottleHeldWhileAnotherRecipeStartsIsLetGo()
    {
        GameObject smoothie = null;
        LoadBottle(() =>
        {
            // Tags the bottle with the same recipe that LoadBottle starts, so that publishing
            // Smoothie afterwards counts as another recipe starting.
            bottle.gameObject.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pizza;
            smoothie = new GameObject("Smoothie");
            smoothie.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Smoothie;
        });
        drag.Dragging.Value = true;
        Assert.NotNull(bottle.Target.Value);
        CameraTests.Streams.RecipeStartedAndFaded.Value = smoothie.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
        drag.Dragging.Value = false;
        drag.Target.Value = null;
        Assert.Null(bottle.Target.Value);
    }

    [Fact]
    public void EveryBottleThereBeforeTheCameraIsHandedItsItem()
    {
        DragComponent other = null;
        LoadBottle(() =>
        {
            other = new GameObject("Chili2").AddComponent<DragComponent>();
            other.gameObject.AddComponent<PourComponent>().ItemPrefab = bottle.ItemPrefab;
            // Disabling the rig during the build means both bottles exist before the camera. The
            // test body turns the rig back on and waits one frame before dragging.
            CameraTests.Rig.gameObject.SetActive(false);
        });
        CameraTests.Rig.gameObject.SetActive(true);
        Host.Frame();
        drag.Dragging.Value = true;
        Assert.NotNull(bottle.Target.Value);
        Assert.Same(bottle.Target.Value, drag.Target.Value);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    public void PouringOverAPlateAddsTheCondimentToTheDishOnIt(int draggerMask)
    {
        DishComponent dish = null, other = null;
        GameObject plate = null;
        LoadBottle(() =>
        {
            bottle.transform.position = new Vector3(0, -1, 5);
            bottle.gameObject.AddComponent<SpicyComponent>().Level = 2;
            drag.draggerMask = draggerMask;
            // Only the input-anchor layer can receive a release, and the plate is placed on that
            // layer.
            drag.releaseMask = 1 << LayerUtilities.InputAnchorLayer;
            plate = WorktopTests.Box<Transform>("Plate", new Vector3(1.5f, -1, 5), LayerUtilities.InputAnchorLayer).gameObject;
            dish = new GameObject("Dish").AddComponent<DishComponent>();
            dish.transform.SetParent(plate.transform);
            other = new GameObject("Other").AddComponent<DishComponent>();
            var prefab = new GameObject("Chili Sauce", typeof(SpicyComponent));
            // Sits under the same inactive Prefabs parent as the bottle item, so the template
            // itself never runs.
            prefab.transform.SetParent(bottle.ItemPrefab.transform.parent);
            ((PourableCondimentSystem)WorktopTests.Systems[0]).PourableCondimentPrefab = prefab;
        }, typeof(PourableCondimentSystem), typeof(AlphaECS.Unity.DragSystem));
        var added = new List<GameObject>();
        ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>().OnEvent<CondimentAddedRecord>().Subscribe(e => added.Add(e.Target));

        PointerInput.Down(bottle.gameObject);
        // Moves the pointer in four steps from the bottle's screen point to the plate's, at t =
        // 0.25, 0.5, 0.75 and 1.0. The last step lands on the plate, which is expected to become
        // the drag's HitObject.
        for (var i = 1; i <= 4; i++)
        {
            Host.Frame();
            PointerInput.MoveAt(Vector2.Lerp(WorktopTests.Screen(bottle.transform.position), WorktopTests.Screen(plate.transform.position), i / 4f));
        }
        Assert.Same(plate, drag.HitObject.Value);
        Host.Seconds(1f);

        Assert.Equal(PourState.Completed, bottle.State.Value);
        // Exactly one CondimentAddedRecord is expected. Its condiment is parented to the dish on
        // the plate, carries the bottle's spicy level of 2, and the other dish gets nothing.
        var condiment = Assert.Single(added);
        Assert.Same(dish.transform, condiment.transform.parent);
        Assert.Equal(2, condiment.GetComponent<SpicyComponent>().Level);
        Assert.Equal(0, other.transform.childCount);
    }

    [Fact]
    public void ABoxOpensWithItsToggleAndClosesWhenTheCameraSettles()
    {
        StageToggle box = null;
        Load(() =>
        {
            new GameObject("CondimentsSystem").AddComponent<CondimentsSystem>();
            box = new GameObject("SpiceBox").AddComponent<StageToggle>();
            box.gameObject.AddComponent<CondimentBoxComponent>();
            box.gameObject.AddComponent<Animator>();
        });
        var animator = box.GetComponent<Animator>();

        // Turning the toggle on is expected to set IsOpen. Progressing to Step3, Stage1 of Pizza
        // is expected to turn the toggle off and clear IsOpen.
        box.IsOn = true;
        Assert.True(animator.GetBool(AnimatorParameters.IsOpen));
        SauceTests.Progress(Step.Step3, Stage.Stage1, RecipeType.Pizza);
        Assert.False(box.IsOn);
        Assert.False(animator.GetBool(AnimatorParameters.IsOpen));
    }

    [Fact]
    public void ACondimentDroppedInItsHolderSnapsIntoItAndOthersStayLoose()
    {
        CondimentTarget holder = null;
        CondimentComponent salt = null, pepper = null;
        Load(() =>
        {
            new GameObject("CondimentTransitionSystem").AddComponent<CondimentTransitionSystem>();
            holder = new GameObject("SaltHolder").AddComponent<CondimentTarget>();
            holder.Type = ContainerType.Salt;
            holder.Target = new GameObject("Slot").transform;
            holder.Target.position = new Vector3(1, 2, 3);
            holder.Target.localScale = Vector3.one * 2;
            holder.gameObject.AddComponent<AbsorberComponent>();
            salt = new GameObject("Salt").AddComponent<CondimentComponent>();
            salt.ContainerType = ContainerType.Salt;
            salt.gameObject.AddComponent<Rigidbody>();
            pepper = new GameObject("Pepper").AddComponent<CondimentComponent>();
            pepper.ContainerType = ContainerType.Pepper;
        });
        var absorber = holder.GetComponent<AbsorberComponent>();

        // The pepper goes in first and the salt second. Only the salt matches the holder's Salt
        // type, so only it is expected to leave Items and become the holder's Condiment.
        absorber.Items.Add(pepper.gameObject);
        absorber.Items.Add(salt.gameObject);

        Assert.Equal(new[] { pepper.gameObject }, absorber.Items);
        Assert.Same(salt.gameObject, holder.Condiment.Value);
        // The snapped salt is parented to the slot, placed at (1, 2, 3) with a local scale of 2,
        // and made kinematic so physics no longer moves it.
        Assert.Same(holder.Target, salt.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), salt.transform.position);
        Assert.Equal(Vector3.one * 2, salt.transform.localScale);
        Assert.True(salt.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void CerealRingsTakeTheColourOfTheBoxTheyAreDraggedFrom()
    {
        DragComponent box = null;
        Load(() =>
        {
            new GameObject("FruitLoopsSystem").AddComponent<FruitLoopsSystem>();
            box = new GameObject("FruitLoops").AddComponent<DragComponent>();
            box.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Cereal")) { color = Color.magenta };
            box.gameObject.AddComponent<CondimentComponent>().ContainerType = ContainerType.FruitLoops;
        });
        var ring = new GameObject("Ring");
        var mesh = new GameObject("Mesh").AddComponent<MeshRenderer>();
        mesh.transform.SetParent(ring.transform);
        mesh.sharedMaterial = new Material(Shader.Find("Cereal"));

        // Making the ring the box's drag target is expected to copy the box's magenta colour onto
        // the ring's child mesh material.
        box.Target.Value = ring;
        Assert.Equal(Color.magenta, mesh.sharedMaterial.color);
    }
}
