using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class WorktopTests
{
    internal static Camera Camera;

    /// <summary>The kitchen with its camera (seen through a physics raycaster), the given systems and what else builds.</summary>
    internal static void Load(System.Action build, params System.Type[] systems)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            Camera = CameraTests.Rig.GetComponent<Camera>();
            Camera.gameObject.AddComponent<PhysicsRaycaster>();
            foreach (var system in systems)
                new GameObject(system.Name).AddComponent(system);
            build();
        });
        Host.Frame();
    }

    internal static T Box<T>(string name, Vector3 position, int layer = 0) where T : Component
    {
        var go = new GameObject(name);
        go.layer = layer;
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = Vector3.one;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    internal static Vector2 Screen(Vector3 world) { return Camera.WorldToScreenPoint(world); }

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
            slot.releaseMask = 1 << LayerUtilities.InputAnchorLayer;
            board = Box<InputAnchorComponent>("Board", new Vector3(1.5f, -1, 5), LayerUtilities.InputAnchorLayer);
            board.InputAnchor = new GameObject("Anchor").transform;
            board.InputAnchor.position = new Vector3(1.5f, 0, 5);
            board.InputAction = ScriptableObject.CreateInstance<InputAnchorAction>();
            var config = new InputAnchorConfig();
            config[FoodType.Tomato] = new Vector3(0, 90, 0);
            GameHost.SetField(board.InputAction, "config", config);
            pieces = new GameObject("Pieces").transform;
            tomato = Box<Rigidbody>("Tomato", Vector3.zero, LayerUtilities.FoodLayer).transform;
            tomato.gameObject.AddComponent<FoodTypeComponent>().Type = FoodType.Tomato;
            tomato.SetParent(pieces);
        }, typeof(AlphaECS.Unity.DragSystem));
        slot.OnPointerDown.Subscribe(_ => slot.Target.Value = pieces.gameObject);
    }

    [Fact]
    public void DraggingOutOfASlotOntoAnInputAnchorLaysThePiecesAtTheAnchor()
    {
        LoadSlot();
        Assert.True(slot.IsReady.Value);

        PointerInput.Down(slot.gameObject, Screen(slot.transform.position));
        for (var i = 1; i <= 4; i++)
        {
            Host.Frame();
            PointerInput.MoveAt(Vector2.Lerp(Screen(slot.transform.position), Screen(board.transform.position), i / 4f));
        }
        Assert.True(slot.Dragging.Value && slot.Release);
        Assert.Equal(board.gameObject, slot.HitObject.Value);
        Assert.Equal(LayerUtilities.IgnorePhysicsLayer, tomato.gameObject.layer);
        Assert.True(tomato.GetComponent<Rigidbody>().isKinematic);
        Assert.InRange(pieces.position.x, 1f, 2f);

        PointerInput.UpAt(Screen(board.transform.position));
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
        board.transform.position = new Vector3(0, 0, 5);
        board.InputAnchor.position = new Vector3(0, 1, 5);

        PointerInput.Click(slot.gameObject);
        Host.Seconds(0.5f);
        Assert.Equal(board.InputAnchor.position, tomato.position);
        Assert.Null(slot.Target.Value);

        slot.releaseMask = 0;
        PointerInput.Click(slot.gameObject);
        Host.Seconds(0.5f);
        Assert.True(pieces == null);
    }

    [Fact]
    public void DeactivatingDropsTheTargetOnlyOnceTheItemIsUnlocked()
    {
        LoadSlot();
        var unlockable = slot.gameObject.AddComponent<UnlockableComponent>();
        PointerInput.Down(slot.gameObject);

        slot.Activate.Value = false;
        Assert.Same(pieces.gameObject, slot.Target.Value);
        slot.Activate.Value = true;
        unlockable.IsUnlocked.Value = true;
        slot.Activate.Value = false;
        Assert.Null(slot.Target.Value);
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
        var from = Screen(steak.position);

        PointerInput.Down(steak.gameObject, from);
        for (var i = 1; i <= 4; i++)
        {
            Host.Frame();
            PointerInput.Move(steak.gameObject, from + new Vector2(30 * i, 0));
        }
        Assert.True(pan.Dragging.Value);
        Assert.True(steak.isKinematic);
        Assert.True(steak.position.x > 0.3f);
        Assert.Equal(-1f, steak.position.y, 3);
        Assert.True(dragged > 0);

        PointerInput.Up(steak.gameObject, from + new Vector2(120, 0));
        Host.Frames(2);
        Assert.False(steak.isKinematic);
        Assert.True(steak.velocity.x > 0);
        Assert.Empty(pan.DragItemTable);
        Assert.False(pan.Dragging.Value);
    }

    [Fact]
    public void TappingASteakFlipsItAndDoesNotThrowIt()
    {
        LoadPan();

        PointerInput.Click(steak.gameObject);
        Assert.True(steak.isKinematic);
        Host.Seconds(0.2f);
        Assert.True(steak.position.y > -1f);
        Host.Seconds(0.3f);
        Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, steak.rotation), 0);
        Assert.False(steak.isKinematic);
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
            pan.ConstrainArea.size = new Vector3(2, 1, 2);
        });
        var from = Screen(steak.position);

        PointerInput.Down(steak.gameObject, from);
        PointerInput.Move(steak.gameObject, from + new Vector2(400, 0));
        PointerInput.Move(steak.gameObject, from + new Vector2(800, 0));
        Assert.Equal(1f, steak.position.x, 3);
        PointerInput.Up(steak.gameObject, from);
        Host.Frames(2);

        pan.GetComponent<StageToggle>().IsOn = false;
        PointerInput.Down(steak.gameObject, from);
        Assert.Empty(pan.DragItemTable);
    }
}
