/*
 * Drives a salad recipe through the kitchen scene. A SaladSystem gets a lettuce prefab with two
 * leaves. A standalone lettuce is clicked while selectable, and moving to the next stage hides it
 * and spawns a copy of the prefab under LettuceParent. The bowl's Absorb toggle is expected on
 * once the copy has settled. Then dragging a copy's leaf sideways should publish exactly one pull
 * event and one add event for its piece. Stage changes go through SauceTests.Progress, so this
 * test uses the same navigation event path as the sauce tests.
 */
using System.Collections.Generic;
using System.Linq;
using Project;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SaladTests
{
    /// <summary>
    /// Builds a leaf transform at a local offset under parent, with one child piece named after it
    /// plus "Piece". The piece carries a kinematic Rigidbody and a mesh whose bounds are 1 x 0.1 x
    /// 1. That is the size the test later expects the piece's BoxCollider to take.
    /// </summary>
    static Transform Leaf(string name, Transform parent, Vector3 local)
    {
        var leaf = new GameObject(name).transform;
        leaf.SetParent(parent);
        leaf.localPosition = local;
        var piece = new GameObject(name + "Piece");
        piece.transform.SetParent(leaf);
        // The piece starts kinematic; the final assertions expect isKinematic to be false after
        // the piece has fallen in, so this start value is what makes that check meaningful.
        piece.AddComponent<Rigidbody>().isKinematic = true;
        piece.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1f, 0.1f, 1f)) };
        return leaf;
    }

    [Fact]
    public void APickedLettucesLeafPulledTowardTheBowlFallsInAsPieces()
    {
        GameHost.Start();
        LettuceComponent lettuce = null;
        Transform parent = null;
        StageToggle absorb = null;
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            var salad = new GameObject("SaladSystem").AddComponent<SaladSystem>();
            salad.LettuceParent = parent = new GameObject("Lettuces").transform;
            var prefabs = new GameObject("Prefabs");
            // Deactivating the holder keeps the template lettuce and its leaves inactive, so only
            // the copy spawned under the Lettuces parent takes part in the drag.
            prefabs.SetActive(false);
            var prefab = new GameObject("Lettuce").AddComponent<LettuceComponent>();
            prefab.transform.SetParent(prefabs.transform);
            prefab.transform.position = new Vector3(0, 0, 5);
            prefab.IsSelected = new BoolReactiveProperty();
            prefab.PickForce = 0.01f;
            prefab.gameObject.AddComponent<InteractableComponent>();
            // Leaf1 sits at the lettuce origin and Leaf2 one unit up; the test drags Leaves[0],
            // which is why Leaf1Piece is the piece expected in the add event.
            prefab.Leaves = new List<Transform> { Leaf("Leaf1", prefab.transform, Vector3.zero), Leaf("Leaf2", prefab.transform, Vector3.up) };
            salad.LettucePrefabs = new[] { prefab.gameObject };

            lettuce = new GameObject("Lettuce").AddComponent<LettuceComponent>();
            lettuce.IsSelected = new BoolReactiveProperty();
            lettuce.Leaves = new List<Transform>();
            lettuce.gameObject.AddComponent<InteractableComponent>();
            // The clickable lettuce needs an Animator with an IsSelected bool parameter, because
            // the test reads it to confirm the click selected the lettuce and the stage change
            // cleared it.
            var controller = new RuntimeAnimatorController();
            controller.AddParameter("IsSelected", false);
            lettuce.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;

            // Builds the hierarchy Bowl, then Container, then Absorb and AddDish; absorb is kept
            // so the test can check it has turned on 1.6 s after Stage2 begins.
            var bowl = new GameObject("Bowl").AddComponent<StageToggle>();
            var container = new GameObject("Container").transform;
            container.SetParent(bowl.transform);
            absorb = new GameObject("Absorb").AddComponent<StageToggle>();
            absorb.transform.SetParent(container);
            var addDish = new GameObject("AddDish").AddComponent<AddDishComponent>();
            addDish.gameObject.AddComponent<StageToggle>();
            addDish.transform.SetParent(container);
            // The add-dish anchor is placed at (3,0,5), on the same z as the prefab at (0,0,5) and
            // three units along x.
            addDish.InputAnchor = new GameObject("Anchor").AddComponent<InputAnchorComponent>();
            addDish.InputAnchor.InputAnchor = addDish.InputAnchor.transform;
            addDish.InputAnchor.transform.position = new Vector3(3, 0, 5);
        });
        // Subscriptions are made after Load, so the counters only see events raised from the stage
        // changes and the drag onward.
        var events = ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>();
        var pulled = 0;
        var added = new List<GameObject>();
        events.OnEvent<PulledLettuceLeafEvent>().Subscribe(_ => pulled++);
        events.OnEvent<RecordLettuceAdd>().Subscribe(e => added.Add(e.target));

        // At Stage1 the standalone lettuce must accept a click: Click has to return true and the
        // Animator's IsSelected has to be set.
        SauceTests.Progress(Step.Step1, Stage.Stage1, RecipeType.Salad);
        Assert.True(PointerInput.Click(lettuce.gameObject));
        Assert.True(lettuce.GetComponent<Animator>().GetBool("IsSelected"));
        // Stage2 is expected to hide the clicked lettuce, clear its IsSelected parameter and spawn
        // a prefab copy under LettuceParent, which GetComponentInChildren then finds.
        SauceTests.Progress(Step.Step1, Stage.Stage2, RecipeType.Salad);
        Assert.False(lettuce.gameObject.activeSelf);
        Assert.False(lettuce.GetComponent<Animator>().GetBool("IsSelected"));
        var copy = parent.GetComponentInChildren<LettuceComponent>();
        var leaf = copy.Leaves[0];
        Host.Seconds(1.6f);
        Assert.True(absorb.IsOn);

        var cam = CameraTests.Rig.GetComponent<Camera>();
        // The drag starts at the leaf's own screen position so the pointer is on it, moves 40 px
        // along x, and ends there with EndDrag.
        Vector2 at = cam.WorldToScreenPoint(leaf.position);
        PointerInput.Drag(leaf.gameObject, at);
        PointerInput.Drag(leaf.gameObject, at + new Vector2(40, 0));
        PointerInput.EndDrag(leaf.gameObject, at + new Vector2(40, 0));
        // Exactly one pull must be counted, and the single added target must be Leaf1's piece. The
        // copy's Leaves list must have dropped the pulled leaf, leaving one of two.
        Assert.Equal(1, pulled);
        var piece = added.Single();
        Assert.Equal("Leaf1Piece", piece.name);
        Assert.Single(copy.Leaves);
        // After 0.6 s the piece is expected detached from its leaf, no longer kinematic, and given
        // a BoxCollider matching its 1 x 0.1 x 1 mesh bounds. The copy is expected turned to 72
        // degrees about y, to three decimals.
        Host.Seconds(0.6f);

        Assert.Null(piece.transform.parent);
        Assert.False(piece.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(1f, 0.1f, 1f), piece.GetComponent<BoxCollider>().size);
        Assert.Equal(72f, copy.transform.localEulerAngles.y, 3);
    }
}
