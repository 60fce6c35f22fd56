/*
 * Exercises the blender station end to end. LoadBlender builds a blender whose components share a
 * trigger jar, plus power buttons, a lid, and a banana of two pieces held in an inventory. It
 * records start and completion events as text, and Drop sends pieces into the jar through trigger
 * enters. LoadChopped adds drag systems and runs a full blend, so chopped pieces are ready to take
 * out. LoadSpinning instead switches the animator on with three cutting-simulation pieces. The
 * tests cover power rules, the lid, liquid colour, inventory hand-off, the glass and the blender's
 * body.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BlenderTests
{
    BlenderComponent blender;
    FoodProcessorComponent processor;
    ProcessedLiquidComponent liquid;
    PowerSelectorComponent low, high;
    Transform lid;
    Animator animator;
    AbsorberComponent jar;
    OutsideFoodComponent banana;
    InventoryComponent held;
    /// <summary>
    /// The banana's two pieces in creation order; Drop(n) uses the first n.
    /// </summary>
    readonly List<GameObject> pieces = new List<GameObject>();
    /// <summary>
    /// Text log of blender events, e.g. "Started 2" for two ingredients or "Completed 1" for the
    /// amount.
    /// </summary>
    readonly List<string> events = new List<string>();

    static Transform Child(string name, Transform parent, float y)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent);
        // The position is set after SetParent and is a world position, so y is the world height
        // whatever the parent; a null parent makes a root object.
        t.position = new Vector3(0, y, 0);
        return t;
    }

    /// <summary>
    /// Each button carries a StageToggle, which the tests read to see whether it is left on after a
    /// blend.
    /// </summary>
    PowerSelectorComponent Button(string name, int power)
    {
        var button = new GameObject(name).AddComponent<PowerSelectorComponent>();
        button.gameObject.AddComponent<StageToggle>();
        button.Power = power;
        return button;
    }

    /// <summary>The blender (jar, blades at y 0, clip plane at y 1, liquid, two power buttons, lid), a banana of two pieces held in an inventory, and the blender systems.</summary>
    void LoadBlender(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Smoothie.unity", () =>
        {
            new GameObject("BlenderSystem").AddComponent<BlenderSystem>();
            new GameObject("FoodProcessingSystem").AddComponent<FoodProcessingSystem>();
            var go = new GameObject("Blender");
            animator = go.AddComponent<Animator>();
            go.AddComponent<StageToggle>();
            blender = go.AddComponent<BlenderComponent>();
            processor = go.AddComponent<FoodProcessorComponent>();
            liquid = go.AddComponent<ProcessedLiquidComponent>();
            jar = new GameObject("Jar").AddComponent<AbsorberComponent>();
            jar.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // One jar serves the blender, the processor and the liquid, so a piece entering it is
            // seen by all three.
            blender.Absorber = processor.Absorber = liquid.Absorber = jar;
            processor.ItemTarget = Child("Blades", go.transform, 0f);
            // The blades are both the item target and the centre, at y 0; the clip plane is above
            // them at y 1.
            processor.Center = processor.ItemTarget;
            processor.ClipPlane = Child("ClipPlane", go.transform, 1f);
            liquid.LiquidRenderers = new Renderer[] { Child("Liquid", go.transform, 0f).gameObject.AddComponent<MeshRenderer>() };
            // The liquid starts clear with a yellow target; a finished blend is expected to leave
            // it yellow.
            liquid.TargetColor = new ColorReactiveProperty(Color.yellow);
            liquid.CurrentColor = new ColorReactiveProperty(Color.clear);
            low = Button("Low", 1);
            high = Button("High", 2);
            blender.PowerButtons = new[] { low, high };
            blender.InteractiveLid = new GameObject("Lid").AddComponent<InteractableComponent>();
            // The lid's one touch area is at y 1.2; tests click it to open or close the lid.
            lid = Child("LidTouch", blender.InteractiveLid.transform, 1.2f);
            blender.InteractiveLid.TouchAreas = new[] { lid };

            banana = new GameObject("Banana").AddComponent<OutsideFoodComponent>();
            (held = new GameObject("Inventory").AddComponent<InventoryComponent>()).ItemContainer.Value = banana;
            for (int i = 0; i < 2; i++)
            {
                // Root pieces at y 0.5 with bodies and colliders, so the blender can later make
                // them kinematic or release them.
                var piece = Child("Piece" + i, null, 0.5f).gameObject;
                piece.AddComponent<FoodTypeComponent>().Type = FoodType.Piece;
                piece.AddComponent<Rigidbody>();
                piece.AddComponent<BoxCollider>();
                piece.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Food"));
                pieces.Add(piece);
            }
            if (build != null) build();
        });
        // After the load has finished, each piece's entity is read and added to the banana's
        // pieces in creation order.
        foreach (var piece in pieces)
            banana.Pieces.Add(piece.GetComponent<EntityBehaviour>().Entity);
        var eventSystem = CameraTests.Streams.EventSystem;
        // Subscribed after loading, so only events caused by a test are recorded.
        eventSystem.OnEvent<BlenderSpeedChangedAboveZeroEvent>().Subscribe(e => events.Add("Started " + e.Ingredients.Length));
        eventSystem.OnEvent<FoodProcessingCompleted>().Subscribe(e => events.Add("Completed " + e.Amount));
    }

    void Drop(int count)
    {
        for (int i = 0; i < count; i++)
            Physics.SendTriggerEnter(jar.GetComponent<Collider>(), pieces[i].GetComponent<Collider>());
    }

    [Fact]
    public void PressingPowerWithEveryPieceInTheJarBlendsThemIntoLiquidAndStops()
    {
        LoadBlender();
        Drop(2);
        // Sixteen frames let the dropped pieces settle before power is pressed.
        Host.Frames(16);

        PointerInput.Down(high.gameObject);
        PointerInput.Up();
        // High has power 2 and gives speed 0.2, while Low gives power 1 and 0.1 further down.
        // While running, the lid is locked and the pieces are kinematic.
        Host.Frames(2);
        Assert.Equal(2f, blender.Power.Value);
        Assert.Equal(0.2f, processor.CurrentProcessingSpeed.Value, 4);
        Assert.False(blender.InteractiveLid.IsInteractable.Value);
        Assert.True(pieces[0].GetComponent<Rigidbody>().isKinematic);

        // Ten seconds finish the blend. Power drops to 0, the pieces turn inactive and High turns
        // off. The lid frees, the liquid reaches yellow, and one start for two ingredients plus
        // one completion of 1 are logged.
        Host.Seconds(10f);

        Assert.Equal(1f, processor.ProcessedAmount.Value, 4);
        Assert.Equal(0f, blender.Power.Value);
        Assert.All(pieces, p => Assert.False(p.activeSelf));
        Assert.False(high.GetComponent<StageToggle>().IsOn);
        Assert.True(blender.InteractiveLid.IsInteractable.Value);
        Assert.Equal(Color.yellow, liquid.CurrentColor.Value);
        Assert.Equal(new[] { "Started 2", "Completed 1" }, events);
    }

    [Fact]
    public void PowerWaitsForEveryPieceAndForDropsToSettleAndTheLidMovesOnlyAtRest()
    {
        LoadBlender();
        Drop(1);
        Host.Frames(16);
        PointerInput.Down(low.gameObject);
        PointerInput.Up();
        Host.Frames(2);
        // With one of two pieces in the jar, pressing Low leaves power at 0.
        Assert.Equal(0f, blender.Power.Value);

        Drop(2);
        // Five frames after the second drop are too few for the drops to settle, so power still
        // stays at 0.
        Host.Frames(5);
        PointerInput.Down(low.gameObject);
        PointerInput.Up();
        Host.Frames(2);
        Assert.Equal(0f, blender.Power.Value);

        // At rest the lid starts open, and a click closes it at once.
        Assert.True(animator.GetBool(AnimatorParameters.IsOpen));
        PointerInput.Click(lid.gameObject);
        Assert.False(animator.GetBool(AnimatorParameters.IsOpen));
        // Clicked again and given ten frames, the blender starts at power 1 and speed 0.1 on the
        // next Low press, with IsOpen false.
        PointerInput.Click(lid.gameObject);
        Host.Frames(10);
        PointerInput.Down(low.gameObject);
        PointerInput.Up();
        Host.Frames(2);
        Assert.Equal(1f, blender.Power.Value);
        Assert.Equal(0.1f, processor.CurrentProcessingSpeed.Value, 4);
        Assert.False(animator.GetBool(AnimatorParameters.IsOpen));
        // While the blender runs, a lid click leaves IsOpen false.
        PointerInput.Click(lid.gameObject);
        Assert.False(animator.GetBool(AnimatorParameters.IsOpen));
    }

    [Fact]
    public void PiecesDroppedIntoTheRunningBlenderAreBlended()
    {
        LoadBlender();
        // Setting the speed directly has the blender already running when the pieces arrive. They
        // are still expected to become kinematic and be fully processed.
        processor.CurrentProcessingSpeed.Value = 0.2f;
        Host.Frames(2);
        Drop(2);
        Host.Seconds(10f);
        Assert.True(pieces[0].GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1f, processor.ProcessedAmount.Value, 4);
    }

    [Fact]
    public void LeavingTheRunningBlenderLetsItsPiecesGo()
    {
        LoadBlender(() =>
        {
            // The build step assigns the class fields blenderTarget and table, which are declared
            // further down.
            blenderTarget = CameraTests.Target(CameraTargetTag.Blender, Vector3.zero, 0.1f);
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.one, 0.1f);
        });
        CameraTests.Rig.CameraTarget.Value = blenderTarget;
        Drop(2);
        Host.Frames(16);
        PointerInput.Down(high.gameObject);
        PointerInput.Up();
        Host.Seconds(1f);
        // Moving to the table mid-blend lets the pieces go. Their position is taken one frame
        // later, and after another second they are expected to be non-kinematic and in the same
        // place.
        CameraTests.Rig.CameraTarget.Value = table;
        Host.Frame();
        var left = pieces[0].transform.position;
        Host.Seconds(1f);
        Assert.False(pieces[0].GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(left, pieces[0].transform.position);
    }

    /// <summary>
    /// Set by LoadChopped, or by the build step of an earlier test, and used by the tests that
    /// follow.
    /// </summary>
    InventoryComponent empty;
    CameraTarget blenderTarget, table;
    GameObject prefab;
    PieceComponent handle;

    /// <summary>The blender with two chopped pieces, the drag systems, a handle to drag them by, an empty inventory, and the camera at the table.</summary>
    void LoadChopped(System.Action build = null)
    {
        LoadBlender(() =>
        {
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            new GameObject("DragSystem").AddComponent<DragSystem>();
            new GameObject("Performance").AddComponent<DevicePerformanceComponent>().Performance = DevicePerformance.High;
            new GameObject("AddPieceToInventorySystem").AddComponent<AddPieceToInventorySystem>();
            var system = new GameObject("DragBlenderPieceSystem").AddComponent<DragBlenderPieceSystem>();
            prefab = new GameObject("BlenderPiece");
            prefab.SetActive(false);
            // The inactive prefab carries the components an inventory piece needs, and the
            // hand-off events are expected to name it as their Piece.
            foreach (var type in new[] { typeof(SliceComponent), typeof(VolumeComponent), typeof(FoodTypeComponent), typeof(FoodTypeCollectionComponent), typeof(HeatableComponent), typeof(MeshFilter), typeof(MeshRenderer), typeof(ColorComponent) })
                prefab.AddComponent(type);
            system.BlenderPiecePrefab = prefab;
            // The jar is its own container, so the blended pieces are sought under the jar's
            // transform.
            jar.Container.Value = jar.transform;
            blender.PiecesTransform = Child("Chopped", blender.transform, 0f);
            for (int i = 0; i < 2; i++)
            {
                // Two chopped pieces under PiecesTransform, each yellow with an empty mesh and a
                // food material.
                var chopped = Child("Chopped" + i, blender.PiecesTransform, 0f).gameObject;
                chopped.AddComponent<ColorComponent>().BlenderColor.Value = Color.yellow;
                chopped.AddComponent<HeatableComponent>();
                chopped.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                chopped.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Food"));
            }
            // A root handle at y 0.5 with a drag component and collider; dragging it pulls the
            // blended pieces out of the jar.
            handle = Child("Handle", null, 0.5f).gameObject.AddComponent<PieceComponent>();
            handle.gameObject.AddComponent<DragComponent>();
            handle.gameObject.AddComponent<BoxCollider>();
            empty = new GameObject("EmptyInventory").AddComponent<InventoryComponent>();
            blenderTarget = CameraTests.Target(CameraTargetTag.Blender, Vector3.zero, 0.1f);
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.one, 0.1f);
            // The camera starts at the table during the load, and moves to the blender only after
            // loading, before the drop.
            CameraTests.Rig.CameraTarget.Value = table;
            if (build != null) build();
        });
        CameraTests.Rig.CameraTarget.Value = blenderTarget;
        Drop(2);
        Host.Frames(16);
        PointerInput.Down(high.gameObject);
        PointerInput.Up();
        // After this blend the processed amount is 1 and the current amount 2.
        Host.Seconds(10f);
    }

    [Fact]
    public void DraggingTheBlendedPiecesOntoAnEmptyInventoryAddsThemThereAndEmptiesTheJar()
    {
        LoadChopped();
        AddPieceToInventory added = null;
        CameraTests.Streams.EventSystem.OnEvent<AddPieceToInventory>().Subscribe(e => added = e);
        var from = PointerInput.ScreenPointOf(handle.gameObject);
        // A first drag released over nothing publishes no AddPieceToInventory, and the processed
        // amount returns to 1 with the current amount still 2.
        PointerInput.Drag(handle.gameObject, from + new Vector2(100, 0));
        PointerInput.Up();
        Assert.Null(added);
        Assert.Equal(1f, processor.ProcessedAmount.Value);
        Assert.Equal(2f, processor.CurrentAmount.Value);

        PointerInput.Drag(handle.gameObject, from + new Vector2(100, 0));
        // On the second drag the dragged target holds both pieces, and the processed amount reads
        // 0 while they are held.
        var dragged = handle.GetComponent<DragComponent>().Target.Value;
        Assert.Equal(2, dragged.transform.childCount);
        Assert.Equal(0f, processor.ProcessedAmount.Value);

        PointerInput.Move(empty.gameObject, from + new Vector2(200, 0));
        // Releasing over the empty inventory adds its two entities there with the prefab as the
        // piece. 0.2 s later the dragged object is gone while the original pieces remain.
        PointerInput.Up();

        Assert.Same(empty.GetComponent<EntityBehaviour>().Entity, added.Inventory);
        Assert.Equal(2, added.Entities.Length);
        Assert.Same(prefab, added.Piece);
        Host.Seconds(0.2f);
        Assert.True(dragged == null);
        Assert.All(pieces, p => Assert.False(p == null));
    }

    [Fact]
    public void BlendedPiecesLetGoWhileTheBlenderHasNoJarGoBackIntoIt()
    {
        LoadChopped();
        var from = PointerInput.ScreenPointOf(handle.gameObject);
        PointerInput.Drag(handle.gameObject, from + new Vector2(100, 0));
        Assert.Equal(0f, processor.ProcessedAmount.Value);
        // With no absorber at release, the pieces are expected back in the blender: the processed
        // amount returns to 1 and the drag target clears.
        processor.Absorber = null;
        PointerInput.Up();
        Assert.Equal(1f, processor.ProcessedAmount.Value);
        Assert.Null(handle.GetComponent<DragComponent>().Target.Value);
    }

    [Fact]
    public void BlendedPiecesDroppedOnAnEmptySlotAreKeptThereAndTakenOutOntoTheWorktopAgain()
    {
        InventoryComponent full = null;
        InputAnchorComponent board = null;
        LoadChopped(() =>
        {
            var ingredient = new GameObject("Ingredient");
            ingredient.SetActive(false);
            // SetField gives the drag-outside system an inactive prefab that carries an
            // OutsideFoodComponent.
            GameHost.SetField(new GameObject("DragOutsideSystem").AddComponent<DragOutsideSystem>(), "ingredientPrefab", ingredient.AddComponent<OutsideFoodComponent>().gameObject);
            full = new GameObject("FullInventory").AddComponent<InventoryComponent>();
            // This inventory already holds a Tomato prefab, so the pieces dropped on it are
            // expected to be refused.
            full.ItemPrefab.Value = new GameObject("Tomato");
            foreach (var inventory in new[] { held, full, empty })
            {
                inventory.gameObject.AddComponent<Animator>();
                inventory.gameObject.AddComponent<DragOutsideComponent>().GroupsSize = new List<int>();
                // Releases only hit the input anchor layer, the layer the board is built on.
                inventory.gameObject.AddComponent<DragComponent>().releaseMask = 1 << LayerUtilities.InputAnchorLayer;
            }
            board = WorktopTests.Box<InputAnchorComponent>("Board", new Vector3(3, -1, 5), LayerUtilities.InputAnchorLayer);
            board.InputAnchor = board.transform;
            board.InputAction = ScriptableObject.CreateInstance<InputAnchorAction>();
            GameHost.SetField(board.InputAction, "config", new InputAnchorConfig());
        });
        var from = PointerInput.ScreenPointOf(handle.gameObject);
        // The same drag is tried on the full inventory, then on the empty one, each followed by
        // 0.2 s.
        foreach (var slot in new[] { full, empty })
        {
            PointerInput.Drag(handle.gameObject, from + new Vector2(100, 0));
            PointerInput.Move(slot.gameObject, from + new Vector2(200, 0));
            PointerInput.Up();
            Host.Seconds(0.2f);
        }
        // The full inventory keeps the Tomato with no serialized items; the empty one takes the
        // prefab and two items.
        Assert.Equal("Tomato", full.ItemPrefab.Value.name);
        Assert.Empty(full.SerializedItems);
        Assert.Same(prefab, empty.ItemPrefab.Value);
        Assert.Equal(2, empty.SerializedItems.Count);

        var added = WorktopTests.Record<OutsideFoodComponentAdded>();
        // Dragging the filled slot onto the board lays out two distinct pieces, active, at the
        // anchor and still yellow, and clears the slot's prefab.
        InventoryTests.DragToBoard(empty.gameObject, board.gameObject);
        var laid = added[0].OutsideFoodComponent.Pieces.Select(p => p.GetComponent<ViewComponent>().Transforms[0].gameObject).ToList();
        Assert.Equal(2, laid.Distinct().Count());
        Assert.All(laid, p => Assert.True(p.activeInHierarchy && p.transform.position == board.InputAnchor.position && p.GetComponent<ColorComponent>().BlenderColor.Value == Color.yellow));
        Assert.Null(empty.ItemPrefab.Value);
    }

    [Fact]
    public void LeavingTheBlenderHandsItsPiecesToAnEmptyInventoryAndEmptiesIt()
    {
        LoadChopped();
        ExitBlenderEvent exit = null;
        CameraTests.Streams.EventSystem.OnEvent<ExitBlenderEvent>().Subscribe(e => exit = e);

        // No frame runs before the checks, so the exit event, the hand-off and the emptied jar are
        // expected as soon as the target changes.
        CameraTests.Rig.CameraTarget.Value = table;

        Assert.Same(empty.GetComponent<EntityBehaviour>().Entity, exit.Inventory);
        Assert.Equal(2, exit.Entities.Length);
        Assert.All(exit.Entities, e => Assert.Equal(Color.yellow, e.GetComponent<ColorComponent>().BlenderColor.Value));
        // The two handed-off entities each get a max volume of 0.5, the blender colour and the
        // prefab; the inventory is intact and holds them.
        Assert.Equal(0.5f, exit.Entities[0].GetComponent<VolumeComponent>().MaxVolume);
        Assert.Same(prefab, exit.Piece);
        Assert.True(empty.Intact.Value);
        Assert.Equal(exit.Entities, empty.ItemEntities);
        Assert.Empty(jar.Items);
        Assert.Equal(0f, processor.CurrentAmount.Value);
        Host.Frame();
        // The jar is emptied, but the original pieces are not destroyed even a frame later.
        Assert.All(pieces, p => Assert.False(p == null));
    }

    [Fact]
    public void WhileBlendingTheSprayGlassAndChoppedPiecesTakeTheLookOfWhatIsInTheJar()
    {
        ParticleSystem spray = null;
        BlenderGlassComponent glass = null;
        GameObject chopped = null;
        LoadBlender(() =>
        {
            // Each system gets its own object, named after its type.
            foreach (var type in new[] { typeof(BlenderGlassSystem), typeof(BlenderParticlesSystem), typeof(BlenderPiecesSystem) })
                new GameObject(type.Name).AddComponent(type);
            blender.Particles = Child("Particles", blender.transform, 0f);
            spray = Child("Spray", blender.Particles, 0f).gameObject.AddComponent<ParticleSystem>();
            spray.gameObject.SetActive(false);
            glass = Child("Glass", blender.transform, 0f).gameObject.AddComponent<BlenderGlassComponent>();
            // The glass material starts at alpha 0.5, which the glass component is expected to
            // report.
            glass.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Glass")) { color = new Color(1, 1, 1, 0.5f) };
            chopped = Child("Chopped", blender.transform, 0f).gameObject;
            foreach (var type in new[] { typeof(ChoppedComponent), typeof(MeshRenderer), typeof(ColorComponent), typeof(HeatableComponent) })
                chopped.AddComponent(type);
            chopped.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[3] };
            foreach (var piece in pieces)
            {
                piece.AddComponent<ColorComponent>().BlenderColor.Value = Color.red;
                piece.AddComponent<HeatableComponent>().GrilledPercent = new FloatReactiveProperty(0.5f);
                // Each piece is red, half grilled, with a two-vertex red mesh; the chopped mesh
                // has three vertices and no colours.
                piece.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[2], colors = new[] { Color.red, Color.red } };
            }
        });
        // The chopped object starts inactive; it is switched on below only so its look can be
        // checked.
        Assert.False(chopped.activeSelf);
        Assert.Equal(0.5f, glass.Alpha);
        Drop(2);
        Host.Frames(16);
        PointerInput.Down(high.gameObject);
        PointerInput.Up();
        Host.Seconds(2f);

        // After two seconds of blending, the spray's start and lifetime colours come from the red
        // pieces.
        Assert.Equal(Color.red, spray.main.startColor.Evaluate(0f, 0f));
        Assert.Equal(Color.red, spray.colorOverLifetime.color.Evaluate(0f, 0f));
        chopped.SetActive(true);
        // The chopped object takes a piece's material, its red colour and 0.5 grilled, and red on
        // all three vertices even though each piece mesh has only two.
        Assert.Contains(chopped.GetComponent<MeshRenderer>().sharedMaterial, pieces.Select(p => p.GetComponent<MeshRenderer>().sharedMaterial));
        Assert.Equal(Color.red, chopped.GetComponent<ColorComponent>().BlenderColor.Value);
        Assert.Equal(0.5f, chopped.GetComponent<HeatableComponent>().GrilledPercent.Value);
        Assert.Equal(new[] { Color.red, Color.red, Color.red }, chopped.GetComponent<MeshFilter>().sharedMesh.colors);
        // Offset and alpha set on the glass component are expected to reach its material after one
        // frame.
        glass.Offset = new Vector2(0.3f, 0f);
        glass.Alpha = 0.2f;
        Host.Frame();
        var material = glass.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Equal(new Vector2(0.3f, 0f), material.mainTextureOffset);
        Assert.Equal(0.2f, material.color.a);
    }

    [Fact]
    public void TheBlenderTakesItsSmoothieBodyOnlyWhenTheCameraMovesOffAtTheSmoothiesThirdStep()
    {
        StageNavigationComponent navigation = null;
        CameraTarget table = null, other = null;
        LoadBlender(() =>
        {
            new GameObject("ChangeBlenderBodySystem").AddComponent<ChangeBlenderBodySystem>();
            navigation = new GameObject("Smoothie").AddComponent<StageNavigationComponent>();
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            other = CameraTests.Target(CameraTargetTag.Blender, Vector3.one, 0.1f);
        });
        var stages = ProjectInstaller.Container.Resolve<StageNavigationEntities>();
        // Each tuple holds the recipe, step, camera target and expected IsSmoothie. Smoothie at
        // Step3 at the table sets it; Step4 at the blender clears it, Step3 sets it again, and
        // Pasta at Step3 clears it.
        foreach (var (recipe, step, target, smoothie) in new[] { (RecipeType.Smoothie, Step.Step3, table, true), (RecipeType.Smoothie, Step.Step4, other, false), (RecipeType.Smoothie, Step.Step3, table, true), (RecipeType.Pasta, Step.Step3, other, false) })
        {
            navigation.CurrentStage.Value = new StepStage(step, Stage.Stage1);
            // The stage event is assigned on the shared StageNavigationEntities, not published,
            // before the camera moves.
            stages.CurrentStageEvent = new StageNavigationEvent(navigation.CurrentStage.Value, recipe, CameraState.Idle, target, target.Type);
            CameraTests.Rig.CameraTarget.Value = target;
            Host.Seconds(0.2f);
            Assert.Equal(smoothie, animator.GetBool(AnimatorParameters.IsSmoothie));
        }
    }

    ParticleSystem spray;
    readonly List<GameObject> spinning = new List<GameObject>();

    /// <summary>The blender, switched on, with the cutting simulation and three pieces that spin once they are enabled.</summary>
    void LoadSpinning(System.Action build = null)
    {
        LoadBlender(() =>
        {
            // The simulation shares the processor's centre and clip plane, with a blue target and
            // one green item colour; tests expect both copied onto the liquid.
            var system = new GameObject("SimulateBlenderCuttingSystem").AddComponent<SimulateBlenderCuttingSystem>();
            system.Center = processor.Center;
            system.ClipPlane = processor.ClipPlane;
            system.TargetColor = Color.blue;
            system.ItemColors = new[] { Color.green };
            blender.Particles = Child("Particles", blender.transform, 0f);
            spray = Child("Spray", blender.Particles, 0f).gameObject.AddComponent<ParticleSystem>();
            for (int i = 0; i < 3; i++)
            {
                // Three pieces under the blender at y 0.5, green, with bodies and a food material.
                var piece = Child("Spinning" + i, blender.transform, 0.5f).gameObject;
                piece.AddComponent<SimulateBlenderCuttingComponent>();
                piece.AddComponent<Rigidbody>();
                piece.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Food"));
                piece.AddComponent<ColorComponent>().BlenderColor.Value = Color.green;
                spinning.Add(piece);
            }
            if (build != null) build();
        });
        // The animator's IsOn flag acts as the switch; tests clear it to stop the simulation.
        animator.SetBool(AnimatorParameters.IsOn, true);
    }

    void Spin()
    {
        // Turning each piece off and on runs its enable handling, which the tests expect to start
        // the spin.
        foreach (var piece in spinning)
        {
            piece.SetActive(false);
            piece.SetActive(true);
        }
    }

    [Fact]
    public void ThreePiecesSpinningInTheRunningBlenderFillItInTheirColourUntilItStops()
    {
        LoadSpinning();
        Spin();
        // On enable the first piece is expected at the blender's local origin, with the target and
        // item colours already on the liquid.
        Assert.Equal(Vector3.zero, spinning[0].transform.localPosition);
        Assert.Equal(Color.blue, liquid.TargetColor.Value);
        Assert.Equal(new[] { Color.green }, liquid.ItemColors);
        // After 3.6 s the liquid is fully blue, the processed percentage is 1 and the spray is
        // green.
        Host.Seconds(3.6f);
        Assert.Equal(Color.blue, liquid.CurrentColor.Value);
        Assert.Equal(1f, animator.GetFloat(AnimatorParameters.ProcessedPercentage));
        Assert.Equal(Color.green, spray.main.startColor.Evaluate(0f, 0f));

        animator.SetBool(AnimatorParameters.IsOn, false);
        // 1.1 s after switching off, the liquid is clear, the percentage 0 and the item colours
        // empty.
        Host.Seconds(1.1f);
        Assert.Equal(Color.clear, liquid.CurrentColor.Value);
        Assert.Equal(0f, animator.GetFloat(AnimatorParameters.ProcessedPercentage));
        Assert.Empty(liquid.ItemColors);
    }

    [Fact]
    public void TheFillFadesInOverTwoSecondsAndATurnedPieceIsStillPulledToTheCentre()
    {
        LoadSpinning();
        Spin();
        var turned = spinning[0].transform;
        // A piece turned 180° and placed at x 1 is expected within 0.1 of the centre on x after
        // one frame.
        turned.rotation = Quaternion.Euler(0, 180, 0);
        turned.position = new Vector3(1, 0, 0);
        turned.GetComponent<SimulateBlenderCuttingComponent>().IsEnabled = true;
        Host.Frame();
        Assert.True(turned.position.x < 0.1f);
        Host.Seconds(2.4f);
        var percent = animator.GetFloat(AnimatorParameters.ProcessedPercentage);
        // 2.4 s in, the percentage is only partway, and the liquid colour equals clear blended
        // toward blue by exactly that fraction.
        Assert.InRange(percent, 0.1f, 0.9f);
        Assert.Equal(Color.Lerp(Color.clear, Color.blue, percent), liquid.CurrentColor.Value);
    }

    [Fact]
    public void SwitchingOffOneOfTwoBlendersEmptiesItWhileTheOtherRunsOn()
    {
        Animator other = null;
        LoadSpinning(() =>
        {
            var go = new GameObject("OtherBlender");
            other = go.AddComponent<Animator>();
            // The second blender has its own particles and liquid, but no pieces, and stays on.
            go.AddComponent<BlenderComponent>().Particles = Child("OtherParticles", go.transform, 0f);
            var otherLiquid = go.AddComponent<ProcessedLiquidComponent>();
            otherLiquid.TargetColor = new ColorReactiveProperty();
            otherLiquid.CurrentColor = new ColorReactiveProperty();
        });
        other.SetBool(AnimatorParameters.IsOn, true);
        Spin();
        // Only the first blender is switched off; 2.1 s later its liquid is clear and its
        // percentage 0.
        animator.SetBool(AnimatorParameters.IsOn, false);
        Host.Seconds(2.1f);
        Assert.Equal(Color.clear, liquid.CurrentColor.Value);
        Assert.Equal(0f, animator.GetFloat(AnimatorParameters.ProcessedPercentage));
    }
}
