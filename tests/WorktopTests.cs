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
}
