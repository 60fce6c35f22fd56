/*
 * Integration tests for kitchen worktop behaviour: slot dragging onto input anchors, steak
 * dragging and flipping, stirring, area and material effectors, food retrieval and the trash bin.
 * Each test first calls Load or one of the Load* helpers. Load starts the host, loads the kitchen
 * scene, adds a physics raycaster to the rig camera, creates the requested systems and then runs
 * the test's build callback. The helpers keep the objects they build in instance fields, and the
 * test then drives them with pointer, physics and event calls. Record subscribes a list to one
 * event type, so a test can count or inspect what was published.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class WorktopTests
{
    /// <summary>
    /// Shared by every test; Load sets it, and Screen needs it, so Screen only works after Load.
    /// </summary>
    internal static Camera Camera;
    /// <summary>
    /// Emptied and refilled on each Load, so it only holds the systems of the latest test.
    /// </summary>
    internal static List<Component> Systems = new List<Component>();

    /// <summary>The kitchen with its camera (seen through a physics raycaster), the given systems and what else builds.</summary>
    internal static void Load(System.Action build, params System.Type[] systems)
    {
        // The host is started before the scene loads; inside the callback the systems are added
        // before build runs, so they already exist when build's objects are created.
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            Camera = CameraTests.Rig.GetComponent<Camera>();
            Camera.gameObject.AddComponent<PhysicsRaycaster>();
            Systems.Clear();
            foreach (var system in systems)
                Systems.Add(new GameObject(system.Name).AddComponent(system));
            build();
        });
        // One frame runs after setup, before the test body sends any input.
        Host.Frame();
    }

    /// <summary>
    /// Every box gets a unit BoxCollider first. If T is already on the object, as with Collider or
    /// BoxCollider, that existing component is returned; otherwise T is added. For example,
    /// Box&lt;BoxCollider&gt; hands back the new collider, whose size the caller may then override.
    /// </summary>
    internal static T Box<T>(string name, Vector3 position, int layer = 0) where T : Component
    {
        var go = new GameObject(name);
        go.layer = layer;
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = Vector3.one;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Projects through the shared camera; x and y are pixels, and the depth in z is dropped by the
    /// Vector2 conversion.
    /// </summary>
    internal static Vector2 Screen(Vector3 world) { return Camera.WorldToScreenPoint(world); }

    /// <summary>
    /// Requires an EntityBehaviour on the component's object.
    /// </summary>
    internal static IEntity Entity(Component c) { return c.GetComponent<EntityBehaviour>().Entity; }

    DragComponent slot;
    InputAnchorComponent board;
    Transform pieces, tomato;

    /// <summary>An inventory slot whose drag carries a group of pieces; a board with an input anchor on the release layer.</summary>
    void LoadSlot()
    {
        Load(() =>
        {
            slot = Box<DragComponent>("Slot", new Vector3(0, -1, 5));
            // A mask with only the input anchor layer's bit set, so only the board, which sits on
            // that layer, counts as a release target.
            slot.releaseMask = 1 << LayerUtilities.InputAnchorLayer;
            board = Box<InputAnchorComponent>("Board", new Vector3(1.5f, -1, 5), LayerUtilities.InputAnchorLayer);
            board.InputAnchor = new GameObject("Anchor").transform;
            board.InputAnchor.position = new Vector3(1.5f, 0, 5);
            board.InputAction = ScriptableObject.CreateInstance<InputAnchorAction>();
            var config = new InputAnchorConfig();
            // The tomato's rotation on this anchor; the test later expects a y angle of 90.
            config[FoodType.Tomato] = new Vector3(0, 90, 0);
            GameHost.SetField(board.InputAction, "config", config);
            pieces = new GameObject("Pieces").transform;
            tomato = Box<Rigidbody>("Tomato", Vector3.zero, LayerUtilities.FoodLayer).transform;
            tomato.gameObject.AddComponent<FoodTypeComponent>().Type = FoodType.Tomato;
            // The tomato is parented under Pieces, so moving the dragged group moves the tomato
            // too.
            tomato.SetParent(pieces);
        }, typeof(AlphaECS.Unity.DragSystem));
        // Subscribed after Load returns, so each press on the slot sets the drag target to the
        // group of pieces.
        slot.OnPointerDown.Subscribe(_ => slot.Target.Value = pieces.gameObject);
    }

    [Fact]
    public void DraggingOutOfASlotOntoAnInputAnchorLaysThePiecesAtTheAnchor()
    {
        LoadSlot();
        Assert.True(slot.IsReady.Value);

        PointerInput.Down(slot.gameObject, Screen(slot.transform.position));
        // The lerp fractions i/4f run 0.25, 0.5, 0.75 and 1, so the last move lands exactly on the
        // board's screen point.
        for (var i = 1; i <= 4; i++)
        {
            Host.Frame();
            PointerInput.MoveAt(Vector2.Lerp(Screen(slot.transform.position), Screen(board.transform.position), i / 4f));
        }
        // While the drag is held, the piece is expected to sit on the ignore-physics layer and be
        // kinematic. The group is expected to follow the pointer to within one unit of the board's
        // x of 1.5.
        Assert.True(slot.Dragging.Value && slot.Release);
        Assert.Equal(board.gameObject, slot.HitObject.Value);
        Assert.Equal(LayerUtilities.IgnorePhysicsLayer, tomato.gameObject.layer);
        Assert.True(tomato.GetComponent<Rigidbody>().isKinematic);
        Assert.InRange(pieces.position.x, 1f, 2f);

        PointerInput.UpAt(Screen(board.transform.position));
        // After release and half a second, the target is cleared and the tomato rests at the
        // anchor with the configured yaw. Its food layer and physics are expected back.
        Host.Seconds(0.5f);
        Assert.Null(slot.Target.Value);
        Assert.Equal(board.InputAnchor.position, tomato.position);
        Assert.Equal(90f, tomato.eulerAngles.y, 1);
        Assert.Equal(LayerUtilities.FoodLayer, tomato.gameObject.layer);
        Assert.False(tomato.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ATapReleasesOnTheAnchorAtTheScreenCentreAndWithoutAReleaseMaskThePiecesAreDestroyed()
    {
        LoadSlot();
        // Puts the board at x = 0 and the anchor one unit above it; per the test name, a tap
        // releases on the anchor found at the screen centre.
        board.transform.position = new Vector3(0, 0, 5);
        board.InputAnchor.position = new Vector3(0, 1, 5);

        PointerInput.Click(slot.gameObject);
        Host.Seconds(0.5f);
        Assert.Equal(board.InputAnchor.position, tomato.position);
        Assert.Null(slot.Target.Value);

        // With a zero mask no layer can match, so the release is expected to destroy the pieces
        // instead.
        slot.releaseMask = 0;
        PointerInput.Click(slot.gameObject);
        Host.Seconds(0.5f);
        // Unity's overloaded equality reports a destroyed object as null even though the C#
        // reference remains.
        Assert.True(pieces == null);
    }

    [Fact]
    public void DeactivatingDropsTheTargetOnlyOnceTheItemIsUnlocked()
    {
        LoadSlot();
        // While this component is not unlocked, deactivation must keep the target.
        var unlockable = slot.gameObject.AddComponent<UnlockableComponent>();
        PointerInput.Down(slot.gameObject);

        slot.Activate.Value = false;
        Assert.Same(pieces.gameObject, slot.Target.Value);
        // Activate is set back to true first, so the next false is again a change.
        slot.Activate.Value = true;
        unlockable.IsUnlocked.Value = true;
        slot.Activate.Value = false;
        Assert.Null(slot.Target.Value);
    }

    [Fact]
    public void DeactivatingWhileDraggingPutsBackThePiecesLayersAndPhysics()
    {
        LoadSlot();
        PointerInput.Down(slot.gameObject);
        // Pressing alone already moves the piece to the ignore-physics layer; deactivation must
        // restore its layer and physics.
        Assert.Equal(LayerUtilities.IgnorePhysicsLayer, tomato.gameObject.layer);

        slot.Activate.Value = false;
        Assert.Equal(LayerUtilities.FoodLayer, tomato.gameObject.layer);
        Assert.False(tomato.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ATapOnAnAnchorWithoutAnActionReleasesAndLaterTapsStillWork()
    {
        LoadSlot();
        board.transform.position = new Vector3(0, 0, 5);
        board.InputAnchor.position = new Vector3(0, 1, 5);
        var action = board.InputAction;
        // With the action removed, a tap must still clear the target. The same slot must then keep
        // working once the action is restored.
        board.InputAction = null;

        PointerInput.Click(slot.gameObject);
        Host.Seconds(0.5f);
        Assert.Null(slot.Target.Value);

        board.InputAction = action;
        PointerInput.Click(slot.gameObject);
        Host.Seconds(0.5f);
        Assert.Equal(board.InputAnchor.position, tomato.position);
    }

    DragItemComponent pan;
    Rigidbody steak;

    /// <summary>A pan whose touch item is routed by TouchItemSystem, with a draggable steak on it.</summary>
    void LoadPan(System.Action build = null)
    {
        Load(() =>
        {
            pan = new GameObject("Pan").AddComponent<DragItemComponent>();
            pan.gameObject.AddComponent<TouchItemComponent>();
            pan.gameObject.AddComponent<FlipItemComponent>();
            // The stage toggle starts on; a later test turns it off to check that presses are
            // ignored.
            pan.gameObject.AddComponent<StageToggle>().IsOn = true;
            steak = Box<Rigidbody>("Steak", new Vector3(0, -1, 5), LayerUtilities.FoodLayer);
            steak.gameObject.AddComponent<DraggableComponent>();
            steak.gameObject.AddComponent<MeshRenderer>();
            if (build != null) build();
        }, typeof(TouchItemSystem), typeof(DragItemSystem), typeof(FlipItemSystem), typeof(ThrowItemSystem));
    }

    [Fact]
    public void DraggingASteakMovesItOnTheWorktopAndReleasingThrowsIt()
    {
        LoadPan();
        var dragged = 0;
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<DraggedIngredientEvent>().Subscribe(_ => dragged++);
        var from = Screen(steak.transform.position);

        PointerInput.Down(steak.gameObject, from);
        // Four steps of 30 pixels reach +120 pixels, the same point where the pointer is released.
        for (var i = 1; i <= 4; i++)
        {
            Host.Frame();
            PointerInput.Move(steak.gameObject, from + new Vector2(30 * i, 0));
        }
        Assert.True(pan.Dragging.Value);
        Assert.True(steak.isKinematic);
        Assert.True(steak.transform.position.x > 0.3f);
        // The steak moves across the worktop but keeps its height of -1 while dragged.
        Assert.Equal(-1f, steak.transform.position.y, 3);
        Assert.True(dragged > 0);

        PointerInput.Up(steak.gameObject, from + new Vector2(120, 0));
        Host.Frames(2);
        Assert.False(steak.isKinematic);
        // The release is expected to throw the steak in the drag direction and to empty the pan's
        // drag table.
        Assert.True(steak.velocity.x > 0);
        Assert.Empty(pan.DragItemTable);
        Assert.False(pan.Dragging.Value);
    }

    [Fact]
    public void TappingASteakFlipsItAndDoesNotThrowIt()
    {
        LoadPan();

        PointerInput.Click(steak.gameObject);
        // A click turns the steak kinematic. After 0.2 s it is lifted above -1, and after 0.5 s it
        // is upside down: its up is 180 degrees from world up.
        Assert.True(steak.isKinematic);
        Host.Seconds(0.2f);
        Assert.True(steak.transform.position.y > -1f);
        Host.Seconds(0.3f);
        Assert.Equal(180f, Vector3.Angle(Vector3.up, steak.transform.up), 0);
        Assert.False(steak.isKinematic);
        // Zero velocity shows a tap flips the steak without throwing it.
        Assert.Equal(Vector3.zero, steak.velocity);
        Assert.Empty(pan.DragItemTable);
    }

    [Fact]
    public void ADraggedSteakStaysInsideTheConstrainAreaAndAnItemWhoseToggleIsOffIgnoresPresses()
    {
        LoadPan(() =>
        {
            pan.LayerMask = 1 << LayerUtilities.FoodLayer;
            pan.ConstrainArea = Box<BoxCollider>("Area", new Vector3(0, -1, 5));
            // The area is centred on the steak's x of 0 and is 2 units wide, so its half-width of
            // 1 gives the clamp at x = 1 that the test checks after an 800-pixel move.
            pan.ConstrainArea.size = new Vector3(2, 1, 2);
        });
        var from = Screen(steak.transform.position);

        PointerInput.Down(steak.gameObject, from);
        PointerInput.Move(steak.gameObject, from + new Vector2(400, 0));
        PointerInput.Move(steak.gameObject, from + new Vector2(800, 0));
        Assert.Equal(1f, steak.transform.position.x, 3);
        PointerInput.Up(steak.gameObject, from);
        Host.Frames(2);

        // With the toggle off, a fresh press must not add anything to the drag table.
        pan.GetComponent<StageToggle>().IsOn = false;
        PointerInput.Down(steak.gameObject, from);
        Assert.Empty(pan.DragItemTable);
    }

    internal static List<T> Record<T>()
    {
        var seen = new List<T>();
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<T>().Subscribe(seen.Add);
        return seen;
    }

    [Fact]
    public void DraggingTheStirrerOverThePotMovesItsColliderAndWakesTheFoodItHits()
    {
        StirrerComponent stirrer = null;
        Transform handle = null;
        Load(() =>
        {
            // The pot is centred at z = 0.9 and is 0.2 deep, so it spans z 0.8 to 1.0; the stirrer
            // collider is expected on its near face at 0.8.
            Box<BoxCollider>("Pot", new Vector3(0, 0, 0.9f), 11).size = new Vector3(1, 1, 0.2f);
            handle = Box<BoxCollider>("Handle", new Vector3(0.5f, -0.5f, 3)).transform;
            stirrer = new GameObject("Stirrer").AddComponent<StirrerComponent>();
            stirrer.Collider = new GameObject("Spoon").AddComponent<BoxCollider>();
            // The handle is the only touch area, so presses go to the handle object.
            stirrer.gameObject.AddComponent<InteractableComponent>().TouchAreas = new[] { handle };
            stirrer.gameObject.AddComponent<StageToggle>().IsOn = true;
        }, typeof(DryStirringSystem));
        var stirred = Record<StirrerDraggedEvent>();
        var food = Box<Rigidbody>("Rice", new Vector3(0, -1, 5));
        food.isKinematic = true;

        PointerInput.Down(handle.gameObject, Screen(handle.position));
        PointerInput.Drag(handle.gameObject, Screen(Vector3.forward));
        // Two drags, the second one pixel further, still yield a single StirrerDraggedEvent.
        PointerInput.Drag(handle.gameObject, Screen(Vector3.forward) + Vector2.one);
        Assert.True(stirrer.Collider.enabled);
        Assert.Equal(0.8f, stirrer.Collider.transform.position.z, 3);
        Assert.Single(stirred);
        // The food was made kinematic above, so a collision with the enabled stirrer collider must
        // wake it.
        Physics.SendCollisionEnter(stirrer.Collider, food.GetComponent<Collider>());
        Assert.False(food.isKinematic);

        PointerInput.Up(handle.gameObject, Screen(handle.position));
        // Release disables the collider and deselects the stirrer's interactable.
        Assert.False(stirrer.Collider.enabled);
        Assert.False(stirrer.GetComponent<InteractableComponent>().IsSelected.Value);
    }

    [Fact]
    public void AnAreaCalmsAndParksTheBodiesInsideUntilThePanIsPickedUp()
    {
        AreaEffectorComponent area = null;
        InteractableComponent panArea = null;
        Load(() =>
        {
            area = Box<AreaEffectorComponent>("Area", new Vector3(0, -1, 5));
            area.TriggerArea = area.GetComponent<Collider>();
            area.Layers = 1 << LayerUtilities.FoodLayer;
            // A drag and angular drag of 5 are applied to matching bodies while they are inside
            // the area.
            area.Drag = area.AngularDrag = 5;
            area.gameObject.AddComponent<StageToggle>().IsOn = true;
            area.InteractableArea = panArea = new GameObject("Pan").AddComponent<InteractableComponent>();
        }, typeof(AreaEffectorSystem));
        var steak = Box<Rigidbody>("Steak", new Vector3(0, -1, 5), LayerUtilities.FoodLayer);
        // The plate stays on the default layer, which the food-only mask excludes, so its drag
        // remains 0 and it is never parked.
        var plate = Box<Rigidbody>("Plate", new Vector3(0, -1, 5));

        Physics.SendTriggerEnter(area.TriggerArea, steak.GetComponent<Collider>());
        Physics.SendTriggerEnter(area.TriggerArea, plate.GetComponent<Collider>());
        Assert.Equal(5f, steak.drag);
        Assert.Equal(0f, plate.drag);
        // After just over a second inside the area the steak is expected to be parked as
        // kinematic.
        Host.Seconds(1.1f);
        Assert.True(steak.isKinematic);
        Assert.False(plate.isKinematic);

        // Selecting the pan releases parked bodies and removes the extra drag; deselecting puts
        // the drag back while the steak is still inside the area.
        panArea.IsSelected.Value = true;
        Assert.False(steak.isKinematic);
        Assert.Equal(0f, steak.drag);
        panArea.IsSelected.Value = false;
        Assert.Equal(5f, steak.drag);
        Physics.SendTriggerExit(area.TriggerArea, steak.GetComponent<Collider>());
        Assert.Equal(0f, steak.drag);
        // Turning the toggle off is expected to deactivate the area's whole object.
        area.GetComponent<StageToggle>().IsOn = false;
        Assert.False(area.gameObject.activeSelf);
    }

    [Fact]
    public void ContactsKickABodyOncePerStepGravityIsScaledAndZonesSwapTheMaterial()
    {
        PhysicsMaterialEffectorComponent zone = null;
        var ice = new PhysicMaterial("Ice");
        Load(() =>
        {
            zone = Box<PhysicsMaterialEffectorComponent>("Zone", Vector3.zero);
            zone.TriggerArea = zone.GetComponent<Collider>();
            zone.Layers = 1 << LayerUtilities.FoodLayer;
            zone.PhysicMaterial = ice;
        }, typeof(GravitySystem), typeof(PhysicsMaterialSystem));
        var wall = Box<AddCollisionForce>("Wall", Vector3.zero);
        // Both range arguments are 10, so the kick is exactly 10.
        wall.XForce = new RangedFloat(10, 10);
        var egg = Box<Rigidbody>("Egg", Vector3.zero, LayerUtilities.FoodLayer);
        var eggCollider = egg.GetComponent<Collider>();

        Physics.SendCollisionEnter(wall.GetComponent<Collider>(), eggCollider);
        // Enter and Stay arrive in the same step, yet the velocity equals one kick: 10 ×
        // fixedDeltaTime, for example 0.2 if the step is 0.02.
        Physics.SendCollisionStay(wall.GetComponent<Collider>(), eggCollider);
        Assert.Equal(10f * Time.fixedDeltaTime, egg.velocity.x, 4);

        egg.velocity = Vector3.zero;
        egg.gameObject.AddComponent<GravityScaleComponent>().Scale.Value = 0.5f;
        Host.Frame();
        Assert.False(egg.useGravity);
        // With a scale of 0.5, built-in gravity is switched off and one frame adds half of it: for
        // g.y = -9.81 and a 0.02 step, -0.0981.
        Assert.Equal(0.5f * Physics.gravity.y * Time.fixedDeltaTime, egg.velocity.y, 4);

        Physics.SendTriggerEnter(zone.TriggerArea, eggCollider);
        Assert.Same(ice, eggCollider.sharedMaterial);
        Physics.SendTriggerExit(zone.TriggerArea, eggCollider);
        // Leaving the zone returns the collider's earlier material.
        Assert.NotSame(ice, eggCollider.sharedMaterial);
    }

    [Fact]
    public void AKickerTouchingAStaticColliderSkipsItAndStillKicksBodies()
    {
        Load(() => { });
        var kicker = Box<AddCollisionForce>("Kicker", Vector3.zero);
        kicker.XForce = new RangedFloat(10, 10);
        kicker.gameObject.AddComponent<AddCollisionTorque>().YTorque = new RangedFloat(10, 10);
        var egg = Box<Rigidbody>("Egg", Vector3.zero, LayerUtilities.FoodLayer);

        // The shelf has no Rigidbody; the kicker must skip it and still push the egg both linearly
        // and in rotation.
        Physics.SendCollisionEnter(kicker.GetComponent<Collider>(), Box<BoxCollider>("Shelf", Vector3.zero));
        Physics.SendCollisionStay(kicker.GetComponent<Collider>(), egg.GetComponent<Collider>());
        Assert.True(egg.velocity.x > 0 && egg.angularVelocity.y > 0);
    }

    static PhysicsMaterialEffectorComponent Zone(string name)
    {
        var zone = Box<PhysicsMaterialEffectorComponent>(name, Vector3.zero);
        zone.TriggerArea = zone.GetComponent<Collider>();
        zone.Layers = 1 << LayerUtilities.FoodLayer;
        // Each zone gets its own material named like the zone, so tests can tell which zone's
        // material a collider holds.
        zone.PhysicMaterial = new PhysicMaterial(name);
        return zone;
    }

    [Fact]
    public void LeavingOverlappingZonesOrTurningOneOffHandsEachColliderItsMaterialBack()
    {
        PhysicsMaterialEffectorComponent ice = null, mud = null;
        Load(() => { ice = Zone("Ice"); mud = Zone("Mud"); }, typeof(PhysicsMaterialSystem));
        var egg = Box<Collider>("Egg", Vector3.zero, LayerUtilities.FoodLayer);
        var bun = Box<Collider>("Bun", Vector3.zero, LayerUtilities.FoodLayer);

        Physics.SendTriggerEnter(ice.TriggerArea, egg);
        Physics.SendTriggerEnter(mud.TriggerArea, egg);
        // Entered ice then mud; leaving mud must restore ice rather than the original material,
        // and leaving ice then restores the original.
        Physics.SendTriggerExit(mud.TriggerArea, egg);
        Assert.Same(ice.PhysicMaterial, egg.sharedMaterial);
        Physics.SendTriggerExit(ice.TriggerArea, egg);
        Assert.NotSame(ice.PhysicMaterial, egg.sharedMaterial);

        Physics.SendTriggerEnter(ice.TriggerArea, egg);
        Physics.SendTriggerEnter(mud.TriggerArea, bun);
        // Deactivating a zone while a collider is inside must also return that collider's
        // material.
        mud.gameObject.SetActive(false);
        Assert.NotSame(mud.PhysicMaterial, bun.sharedMaterial);
        Physics.SendTriggerExit(ice.TriggerArea, egg);
        Assert.NotSame(ice.PhysicMaterial, egg.sharedMaterial);
    }

    [Fact]
    public void ADestroyedTouchItemIsNoLongerUpdatedAsTheCameraMoves()
    {
        TouchItemComponent item = null;
        Load(() =>
        {
            item = new GameObject("SliceTouch").AddComponent<TouchItemComponent>();
            item.gameObject.AddComponent<CameraTagComponent>().Tag = CameraTargetTag.Table;
            item.gameObject.AddComponent<StageToggle>().IsOn = true;
            CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
        }, typeof(TouchItemSystem));
        Assert.True(item.Interactable.Value);

        // After destruction and a frame, a camera move away from Table must not reach the item.
        // Its C# object still reads the last value of Interactable.
        Object.Destroy(item.gameObject);
        Host.Frame();
        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Stove, Vector3.zero);
        Assert.True(item.Interactable.Value);
    }

    ObjectRetrieverComponent retriever;
    Rigidbody dropped;

    /// <summary>A retriever under the table that puts food back at the board's anchor, the camera on the given station.</summary>
    void LoadRetriever(CameraTargetTag station)
    {
        // Created inside the callback so it exists in the loaded scene, and applied after Load;
        // 0.2 s then passes for the camera to settle.
        CameraTarget target = null;
        Load(() =>
        {
            target = CameraTests.Target(station, Vector3.zero, 0.1f);
            retriever = Box<ObjectRetrieverComponent>("Retriever", new Vector3(0, -3, 5));
            retriever.TriggerArea = retriever.GetComponent<Collider>();
            retriever.gameObject.AddComponent<CameraTagComponent>().Tag = CameraTargetTag.Table;
            retriever.InputAnchor = new GameObject("Board").AddComponent<InputAnchorComponent>();
            // The board's own transform serves as its anchor, so food is returned to (0, 0, 5).
            retriever.InputAnchor.InputAnchor = retriever.InputAnchor.transform;
            retriever.InputAnchor.transform.position = new Vector3(0, 0, 5);
        }, typeof(ObjectRetrievalSystem));
        CameraTests.Rig.CameraTarget.Value = target;
        Host.Seconds(0.2f);
        dropped = Box<Rigidbody>("Tomato", new Vector3(0, -3, 5));
        dropped.gameObject.AddComponent<FoodTypeComponent>();
    }

    [Fact]
    public void FoodFallingIntoTheRetrieverGoesBackToTheAnchor()
    {
        LoadRetriever(CameraTargetTag.Table);
        var started = Record<ObjectRetrievalStarted>();
        var completed = Record<ObjectRetrievalCompleted>();

        // Entering the trigger turns the food kinematic and publishes one start event. Halfway
        // through, the food is shrunk; at 0.3 s it sits at the anchor at full scale, physics back,
        // with a completion event for its collider.
        Physics.SendTriggerEnter(retriever.TriggerArea, dropped.GetComponent<Collider>());
        Assert.True(dropped.isKinematic);
        Assert.Single(started);
        Host.Seconds(0.15f);
        Assert.True(dropped.transform.localScale.x < 1f);
        Host.Seconds(0.15f);
        Assert.Equal(new Vector3(0, 0, 5), dropped.transform.position);
        Assert.Equal(Vector3.one, dropped.transform.localScale);
        Assert.False(dropped.isKinematic);
        Assert.Same(dropped.GetComponent<Collider>(), completed[0].Collider);
    }

    [Fact]
    public void ARetrieverIsOffAwayFromItsStationButARetrievalEventForItsStationIsServed()
    {
        LoadRetriever(CameraTargetTag.Stove);
        // With the camera on Stove, the Table-tagged retriever is expected inactive; it is
        // reactivated so the trigger can be checked.
        Assert.False(retriever.gameObject.activeSelf);
        retriever.gameObject.SetActive(true);

        Physics.SendTriggerEnter(retriever.TriggerArea, dropped.GetComponent<Collider>());
        Assert.False(dropped.isKinematic);
        // The trigger entry and a Stove-tagged event are both ignored; only the event tagged
        // Table, the retriever's own tag, makes the food kinematic.
        ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new ObjectRetrievalEvent(dropped.GetComponent<Collider>(), CameraTargetTag.Stove));
        Assert.False(dropped.isKinematic);
        ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new ObjectRetrievalEvent(dropped.GetComponent<Collider>(), CameraTargetTag.Table));
        Assert.True(dropped.isKinematic);
    }

    /// <summary>The bin with the trash can system (smoke or not) and the recipe started.</summary>
    static AbsorberComponent LoadBin(bool smoke)
    {
        AbsorberComponent absorber = null;
        Load(() =>
        {
            // The trash can system is added here in build; only CachedIngredientsSystem goes
            // through the systems list.
            var trash = new GameObject("TrashCanSystem").AddComponent<TrashCanSystem>();
            // Without smoke no prefab is set, and destruction must still work.
            if (smoke) trash.SmokePrefab = new GameObject("Smoke", typeof(ParticleSystem));
            trash.ParticleParent = new GameObject("Lid").transform;
            var can = new GameObject("TrashCan").AddComponent<TrashCanComponent>();
            can.gameObject.AddComponent<Animator>();
            can.Absorber = absorber = Box<AbsorberComponent>("Bin", new Vector3(0, -1, 5));
        }, typeof(CachedIngredientsSystem));
        // Marks the recipe as started, using the bin's entity, before anything is dropped in.
        CameraTests.Streams.RecipeStartedAndFaded.Value = Entity(absorber);
        return absorber;
    }

    [Fact]
    public void ABinWithoutSmokeStillDestroysWhatFallsIn()
    {
        var absorber = LoadBin(false);
        var destroyed = Record<DestroyIngredientEvent>();
        var bun = Box<Rigidbody>("Bun", new Vector3(0, -1, 5));

        Physics.SendTriggerEnter(absorber.GetComponent<Collider>(), bun.GetComponent<Collider>());
        Assert.Same(bun.gameObject, destroyed.Single().Ingredient);
    }

    [Fact]
    public void SmokeStillPlayingWhenTheCleaningEmptiesThePoolEndsQuietly()
    {
        var absorber = LoadBin(true);
        var bun = Box<Rigidbody>("Bun", new Vector3(0, -1, 5));
        Physics.SendTriggerEnter(absorber.GetComponent<Collider>(), bun.GetComponent<Collider>());
        var smoke = GameObject.Find("Lid").GetComponentInChildren<ParticleSystem>();
        Assert.True(smoke.isPlaying);

        // Moving the camera to Cleaning, then stopping the smoke and running a frame, is expected
        // to leave the smoke object inactive.
        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Cleaning, Vector3.zero, 0.1f);
        Host.Seconds(0.2f);
        smoke.Stop();
        Host.Frame();
        Assert.False(smoke.gameObject.activeSelf);
    }

    [Fact]
    public void FoodDroppedInTheOpenBinIsSentToBeDestroyedWithASmokePuff()
    {
        CameraTarget bin = null;
        TrashCanSystem trash = null;
        AbsorberComponent absorber = null;
        Load(() =>
        {
            bin = CameraTests.Target(CameraTargetTag.TrashBin, Vector3.zero, 0.1f);
            trash = new GameObject("TrashCanSystem").AddComponent<TrashCanSystem>();
            trash.SmokePrefab = new GameObject("Smoke");
            trash.SmokePrefab.AddComponent<ParticleSystem>();
            trash.ParticleParent = new GameObject("Lid").transform;
            var can = new GameObject("TrashCan").AddComponent<TrashCanComponent>();
            can.gameObject.AddComponent<Animator>();
            can.Absorber = absorber = Box<AbsorberComponent>("Bin", new Vector3(0, -1, 5));
            // Unlike LoadBin, the bin collider here is a trigger.
            absorber.GetComponent<Collider>().isTrigger = true;
        }, typeof(CachedIngredientsSystem));
        var destroyed = Record<DestroyIngredientEvent>();
        var trashed = Record<ItemAddedToTrashCan>();
        CameraTests.Streams.RecipeStartedAndFaded.Value = Entity(absorber);
        CameraTests.Rig.CameraTarget.Value = bin;
        Host.Seconds(0.2f);
        // With the camera on the trash bin, the can's animator is expected to report open.
        Assert.True(Object.FindObjectOfType<TrashCanComponent>().GetComponent<Animator>().GetBool(AnimatorParameters.IsOpen));

        var bun = Box<Rigidbody>("Bun", new Vector3(0, -1, 5));
        Physics.SendTriggerEnter(absorber.GetComponent<Collider>(), bun.GetComponent<Collider>());
        Assert.Same(bun.gameObject, destroyed[0].Ingredient);
        // One drop publishes a destroy event for the bun and a trash-can event listing only its
        // transform.
        Assert.Equal(new[] { bun.transform }, trashed[0].Ingredients);
        var smoke = trash.ParticleParent.GetComponentInChildren<ParticleSystem>();
        Assert.True(smoke.isPlaying);
        smoke.Stop();
        Host.Frame();
        // Once the smoke stops and a frame runs, it is deactivated, the bun is destroyed and the
        // absorber holds no items.
        Assert.False(smoke.gameObject.activeSelf);
        Assert.True(bun == null);
        Assert.Empty(absorber.Items);
    }
}
