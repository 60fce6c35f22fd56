/*
 * Tests for the smoothie scene's systems. Each test builds a fresh scene through Load, advances
 * time with Host.Frame or Host.Seconds, and asserts on component state. Load starts the host,
 * loads the scene through CameraTests.Load and, inside its callback, creates the systems, a drink
 * with cream on it, a cream pourer and two panels. It then runs an optional build action so a test
 * can add objects that reference them. Stage changes are driven by publishing navigation events,
 * and drags by setting and clearing a DragComponent target.
 */
using UniRx;
using UnityEngine;
using Xunit;

public class SmoothieTests
{
    /// <summary>
    /// These fields are filled by Load's callback, so they are only valid after Load has run in the
    /// current test.
    /// </summary>
    LiquidComponent drink;
    CreamComponent cream;
    PourComponent pourer;
    StageToggle stagePanel, overviewPanel;

    /// <summary>A drink (its top at y 0.5) with cream on it, a cream pourer, the two panels, the liquid, cream and smoothie stage systems, and what else builds.</summary>
    void Load(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Smoothie.unity", () =>
        {
            // Each system gets its own GameObject, named after its type.
            foreach (var type in new[] { typeof(LiquidSystem), typeof(CreamSystem), typeof(PourCreamSystem), typeof(SmoothieStageSystem) })
                new GameObject(type.Name).AddComponent(type);
            drink = new GameObject("Drink").AddComponent<LiquidComponent>();
            drink.gameObject.AddComponent<Animator>();
            drink.gameObject.AddComponent<ColorComponent>();
            drink.Percent = new FloatReactiveProperty();
            drink.Renderer = drink.gameObject.AddComponent<SkinnedMeshRenderer>();
            // The pouring test expects the cream to sit at y 0.5, the height of this Top.
            drink.Top = new GameObject("Top").transform;
            drink.Top.position = new Vector3(0, 0.5f, 0);
            cream = new GameObject("Cream").AddComponent<CreamComponent>();
            cream.gameObject.AddComponent<Animator>();
            cream.gameObject.AddComponent<BoxCollider>();
            // Links the cream to the drink; the last test clears this link to see a topping land
            // on the drink alone.
            cream.Liquid = drink;
            cream.Percent = new FloatReactiveProperty();
            pourer = new GameObject("CreamBottle").AddComponent<PourComponent>();
            // 0.25 is also the amount the pouring test expects one pour to add to the cream.
            pourer.gameObject.AddComponent<PourCreamComponent>().Speed = 0.25f;
            stagePanel = new GameObject("StagePanel").AddComponent<StageToggle>();
            overviewPanel = new GameObject("OverviewPanel").AddComponent<StageToggle>();
            // Runs last, inside the callback, so extra objects can use drink, cream and the
            // panels.
            if (build != null) build();
        });
    }

    [Fact]
    public void TheDrinkRisesInItsColourAndEachPourOfCreamToppingItRisesTooOnceSettled()
    {
        Load();
        // Both start at a Percent of 0, and after one frame both are inactive.
        Host.Frame();
        Assert.False(drink.gameObject.activeSelf);
        Assert.False(cream.gameObject.activeSelf);

        drink.Percent.Value = 0.8f;
        drink.GetComponent<ColorComponent>().BaseColor.Value = Color.red;
        // Waits past three seconds so the drink's rise has finished before its animator and colour
        // are read.
        Host.Seconds(3.1f);
        var animator = drink.GetComponent<Animator>();
        Assert.True(drink.gameObject.activeSelf);
        Assert.Equal(0.8f, animator.GetFloat("Percent"), 4);
        var block = new MaterialPropertyBlock();
        drink.Renderer.GetPropertyBlock(block);
        Assert.Equal(Color.red, block.GetColor(Shader.PropertyToID("_MainColor")));

        pourer.State.Value = PourState.Start;
        // At 0.4 s the cream is still at 0, and by 0.6 s it has stepped to 0.25 in one go rather
        // than growing gradually.
        Host.Seconds(0.4f);
        Assert.Equal(0f, cream.Percent.Value);
        Host.Seconds(0.2f);
        Assert.Equal(0.25f, cream.Percent.Value);
        Assert.True(cream.gameObject.activeSelf);
        // The collider stays off while the cream settles, and is back on once its animator reaches
        // 0.25 after 1.6 s more.
        Assert.False(cream.GetComponent<BoxCollider>().enabled);
        Assert.Equal(0.5f, cream.transform.position.y);
        Host.Seconds(1.6f);
        Assert.Equal(0.25f, cream.GetComponent<Animator>().GetFloat("Percent"), 4);
        Assert.True(cream.GetComponent<BoxCollider>().enabled);

        // Emptying the drink hides it and resets its animator at once, with no frame run.
        drink.Percent.Value = 0f;
        Assert.False(drink.gameObject.activeSelf);
        Assert.Equal(0f, animator.GetFloat("Percent"));
    }

    /// <summary>
    /// Sends a smoothie navigation event for one step and stage, then runs a frame so the systems
    /// react.
    /// </summary>
    void Publish(Step step, Stage stage, CameraState state, CameraTargetTag target)
    {
        CameraTests.Streams.EventSystem.Publish(new StageNavigationEvent(new StepStage(step, stage), RecipeType.Smoothie, state, null, target));
        Host.Frame();
    }

    [Fact]
    public void TheSmoothieStagesEmptyTheDrinkOpenThePanelOnceItIsFilledAndStartTheStraws()
    {
        Animator strawAnimator = null;
        Load(() => strawAnimator = new GameObject("Straw").AddComponent<StrawComponent>().gameObject.AddComponent<Animator>());
        drink.Percent.Value = 1f;
        cream.Percent.Value = 0.5f;

        // Transitioning into Step3 Stage1 empties both drink and cream immediately.
        Publish(Step.Step3, Stage.Stage1, CameraState.Transitioning, CameraTargetTag.Recipe);
        Assert.Equal(0f, drink.Percent.Value);
        Assert.Equal(0f, cream.Percent.Value);
        Publish(Step.Step3, Stage.Stage1, CameraState.Idle, CameraTargetTag.Recipe);
        // Three frames with the drink empty leave the panel off; refilling the drink turns it on
        // one frame later.
        Host.Frames(3);
        Assert.False(stagePanel.IsOn);
        drink.Percent.Value = 1f;
        Host.Frame();
        Assert.True(stagePanel.IsOn);

        // The panel is reset and cream is added again, so Stage2 can be seen both opening the
        // panel and emptying the cream.
        stagePanel.IsOn = false;
        cream.Percent.Value = 0.5f;
        Publish(Step.Step3, Stage.Stage2, CameraState.Idle, CameraTargetTag.Recipe);
        Assert.True(stagePanel.IsOn);
        Assert.Equal(0f, cream.Percent.Value);

        // Moving on to Step4 starts the straw animation.
        Publish(Step.Step4, Stage.Stage1, CameraState.Transitioning, CameraTargetTag.Recipe);
        Assert.True(strawAnimator.GetBool(AnimatorParameters.IsOn));
    }

    [Fact]
    public void TheDishIsEnlargedOnceAtTheLastStepHoweverOftenTheCameraSettlesThere()
    {
        Transform part = null;
        Load(() => part = new GameObject("Part").AddComponent<DishPartComponent>().transform);
        Publish(Step.Step3, Stage.Stage3, CameraState.Idle, CameraTargetTag.Recipe);
        // Settles at Step4 three times, once with the Table target; a single scale gives 1.5,
        // whereas repeated scaling would give 2.25 or 3.375.
        foreach (var target in new[] { CameraTargetTag.Recipe, CameraTargetTag.Table, CameraTargetTag.Recipe })
            Publish(Step.Step4, Stage.Stage1, CameraState.Idle, target);
        Assert.Equal(1.5f * Vector3.one, part.localScale);
    }

    /// <summary>
    /// Builds a draggable stick of one container type, with a collider and a material whose shader
    /// is found by the type's name.
    /// </summary>
    DragComponent Stick(ContainerType type)
    {
        var stick = new GameObject(type + "Stick").AddComponent<DragComponent>();
        stick.gameObject.AddComponent<StickDecorationComponent>();
        stick.gameObject.AddComponent<CondimentComponent>().ContainerType = type;
        stick.gameObject.AddComponent<BoxCollider>();
        stick.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find(type.ToString()));
        return stick;
    }

    /// <summary>
    /// Drops a copy, rotated 90° about y with a child mesh, by making it the stick's target and
    /// releasing, then runs one frame.
    /// </summary>
    GameObject Drop(DragComponent stick)
    {
        var copy = new GameObject("Copy");
        new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(copy.transform);
        copy.transform.rotation = Quaternion.Euler(0, 90, 0);
        stick.Target.Value = copy;
        stick.Release = true;
        Host.Frame();
        return copy;
    }

    [Fact]
    public void AStickDroppedSnapsToItsPointAndAnotherStickInTheGroupGivesTheFirstBack()
    {
        DragComponent cheese = null, flag = null;
        StickPointComponent cheesePoint = null, flagPoint = null;
        Load(() =>
        {
            new GameObject("SmoothieDecorationsSystem").AddComponent<SmoothieDecorationsSystem>();
            cheese = Stick(ContainerType.CheeseStick);
            flag = Stick(ContainerType.FlagStick);
            cheesePoint = new GameObject("CheesePoint").AddComponent<StickPointComponent>();
            flagPoint = new GameObject("FlagPoint").AddComponent<StickPointComponent>();
            cheesePoint.Type = ContainerType.CheeseStick;
            flagPoint.Type = ContainerType.FlagStick;
            cheesePoint.Target = new TransformReactiveProperty();
            flagPoint.Target = new TransformReactiveProperty();
            // Both points are in one group, so dropping the flag stick sends the cheese stick
            // back.
            new GameObject("Sticks").AddComponent<StickGroupComponent>().Points = new[] { cheesePoint, flagPoint };
        });
        var first = Drop(cheese);
        Assert.Same(cheesePoint.transform, first.transform.parent);
        Assert.Equal(Vector3.zero, first.transform.localPosition);
        Assert.Equal(Quaternion.identity, first.transform.localRotation);
        Assert.Equal(cheese.GetComponent<MeshRenderer>().sharedMaterial, first.GetComponentInChildren<MeshRenderer>().sharedMaterial);
        // Marks the cheese stick as used; the second drop in the group should turn both of these
        // back on.
        cheese.Activate.Value = false;
        cheese.GetComponent<BoxCollider>().enabled = false;

        var second = Drop(flag);
        Assert.Same(flagPoint.transform, second.transform.parent);
        // Unity destroys objects at the end of a frame, and its overloaded == reports a destroyed
        // object as null.
        Host.Frame();
        Assert.True(first == null);
        Assert.True(cheese.Activate.Value && cheese.GetComponent<BoxCollider>().enabled);
        Assert.Null(cheesePoint.PreviousEntity);
    }

    DragComponent sprinkles;

    /// <summary>The topping placement system, a drink 0.5 high, filled to the top, and sprinkles whose topping, held at (0.9, 2, 0), is let go.</summary>
    Rigidbody LetGoOverTheFullDrink(System.Action build = null)
    {
        Load(() =>
        {
            new GameObject("SmoothieDecorationPlacementSystem").AddComponent<SmoothieDecorationPlacementSystem>();
            cream.gameObject.AddComponent<SkinnedMeshRenderer>();
            // Gives the drink mesh vertices from y 0 to 0.5 across x 0 to 1, so x 0.9 is over the
            // drink and its full height is 0.5.
            GameHost.SetField(drink.Renderer, "meshValue", new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0.5f, 0), new Vector3(1, 0.5f, 0) } });
            sprinkles = new GameObject("Sprinkles").AddComponent<DragComponent>();
            sprinkles.gameObject.AddComponent<DragCondimentComponent>();
            if (build != null) build();
        });
        // Fills to half and waits for the rise to finish, then raises the drink to full before the
        // let go.
        drink.Percent.Value = 0.5f;
        Host.Seconds(3.1f);
        drink.Percent.Value = 1f;
        var topping = new GameObject("Topping").AddComponent<Rigidbody>();
        topping.transform.SetParent(new GameObject("Glass").transform);
        topping.transform.position = new Vector3(0.9f, 2f, 0);
        // Setting and then clearing the target picks the topping up and lets it go.
        sprinkles.Target.Value = topping.gameObject;
        sprinkles.Target.Value = null;
        return topping;
    }

    [Fact]
    public void AToppingLetGoOverTheFullDrinkSettlesOnItsSurfaceAndFollowsItsLevel()
    {
        var topping = LetGoOverTheFullDrink();
        // The topping becomes kinematic as soon as it is let go.
        Assert.True(topping.isKinematic);
        Host.Seconds(0.2f);
        // After 0.2 s it rests at y 0.5, the top of the full 0.5-high drink.
        Assert.Equal(new Vector3(0.9f, 0.5f, 0), topping.transform.position);
        drink.Percent.Value = 0.5f;
        // Halving the level moves the topping at once to 0.5 × 0.5 = 0.25, with no frame run.
        Assert.Equal(new Vector3(0.9f, 0.25f, 0), topping.transform.position);
        Assert.Equal(0.5f * Vector3.one, topping.transform.localScale);
    }

    [Fact]
    public void AToppingLetGoOverAFullDrinkWithoutCreamSettlesOnTheDrink()
    {
        // With the cream unlinked from the drink, the topping still lands at the drink's surface
        // of 0.5.
        var topping = LetGoOverTheFullDrink(() => cream.Liquid = null);
        Host.Seconds(0.2f);
        Assert.Equal(new Vector3(0.9f, 0.5f, 0), topping.transform.position);
    }
}
