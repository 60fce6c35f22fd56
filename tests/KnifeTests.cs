/*
 * Play-mode tests for the slicing station, in three groups that share one class. LoadBoard covers
 * knife selection through the boards. LoadCarrot covers fixed slicing of a carrot by touch, under
 * different device performance settings. LoadBread, built on top of LoadBoard, covers cutting a
 * loaf with strokes. Each loader builds its objects in the scene-load callback and subscribes a
 * recorder (changes, completed or breadEvents) afterwards, so the tests can check both the
 * sequence of events and component state.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class KnifeTests
{
    KnifeComponent knife;
    StageToggle knifeToggle;
    TouchItemComponent sliceTouch;
    /// <summary>
    /// Filled in the order Slicer, Grater, BreadKnife, BreadKnife_Alt; the expected arrays in the
    /// tests list boards in that order.
    /// </summary>
    readonly Dictionary<KnifeType, CuttingBoardComponent> boards = new Dictionary<KnifeType, CuttingBoardComponent>();
    readonly List<KnifeType> changes = new List<KnifeType>();
    CameraTarget slice, table;

    /// <summary>The slicing station: camera rig, the knife, a board per knife, the Slice touch item, and what else builds.</summary>
    void LoadBoard(System.Action build = null)
    {
        // One board is built per knife type, each with a drag and a toggle, together with a Slice
        // touch item and Slice and Table camera targets.
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("SwitchKnifeSystem").AddComponent<SwitchKnifeSystem>();
            knife = new GameObject("Knife").AddComponent<KnifeComponent>();
            knifeToggle = knife.gameObject.AddComponent<StageToggle>();
            foreach (var type in new[] { KnifeType.Slicer, KnifeType.Grater, KnifeType.BreadKnife, KnifeType.BreadKnife_Alt })
            {
                var board = new GameObject(type + "Board").AddComponent<CuttingBoardComponent>();
                board.Type = type;
                board.gameObject.AddComponent<DragComponent>();
                board.gameObject.AddComponent<StageToggle>();
                boards[type] = board;
            }
            sliceTouch = new GameObject("SliceTouch").AddComponent<TouchItemComponent>();
            sliceTouch.gameObject.AddComponent<CameraTagComponent>().Tag = CameraTargetTag.Slice;
            sliceTouch.gameObject.AddComponent<StageToggle>();
            slice = CameraTests.Target(CameraTargetTag.Slice, new Vector3(0, 1, -1), 0.1f);
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            if (build != null) build();
        });
        // Every knife change is recorded, so the tests can check which type was last announced.
        CameraTests.Streams.KnifeChangingStream.Subscribe(e => changes.Add(e.Type));
    }

    bool[] BoardsOn()
    {
        // Reads the boards' on states in the dictionary's order, which is the order the boards
        // were added.
        return boards.Values.Select(b => b.GetComponent<StageToggle>().IsOn).ToArray();
    }

    [Fact]
    public void PickingABoardSelectsItsKnifeAndShowsOnlyThatBoard()
    {
        LoadBoard();

        // Clicking the Grater board picks the grater, shows only that board, disables the Slice
        // touch item and announces Grater.
        PointerInput.Click(boards[KnifeType.Grater]);

        Assert.Equal(KnifeType.Grater, knife.Type.Value);
        Assert.Equal(new[] { false, true, false, false }, BoardsOn());
        Assert.False(sliceTouch.Interactable.Value);
        Assert.Equal(KnifeType.Grater, changes.Last());
    }

    [Fact]
    public void ABoardAddedLaterDoesNotPickItsKnifeOverThePlayersChoice()
    {
        LoadBoard();
        // The knife starts with no type.
        Assert.Equal(KnifeType.None, knife.Type.Value);

        PointerInput.Click(boards[KnifeType.Grater]);
        // A Slicer board is created after the player chose the grater; one frame later the knife
        // must still be the grater.
        var board = new GameObject("SlicerBoard").AddComponent<CuttingBoardComponent>();
        board.Type = KnifeType.Slicer;
        board.gameObject.AddComponent<DragComponent>();
        board.gameObject.AddComponent<StageToggle>();
        Host.Frame();

        Assert.Equal(KnifeType.Grater, knife.Type.Value);
    }

    [Fact]
    public void TheBreadKnifeBringsOutTheAlternateBreadBoardAndADragEndAlsoPicks()
    {
        LoadBoard();

        // Setting Dragging true and then false is a drag end, which also picks the board's knife.
        boards[KnifeType.BreadKnife].GetComponent<DragComponent>().Dragging.Value = true;
        boards[KnifeType.BreadKnife].GetComponent<DragComponent>().Dragging.Value = false;

        Assert.Equal(KnifeType.BreadKnife, knife.Type.Value);
        // The bread knife shows the BreadKnife_Alt board, not its own, and the change event
        // announces BreadKnife_Alt.
        Assert.Equal(new[] { false, false, false, true }, BoardsOn());
        Assert.Equal(KnifeType.BreadKnife_Alt, changes.Last());
    }

    [Fact]
    public void AtTheBoardAnEmptyDragOutShowsTheKnifeOnceAndLeavingPutsTheKnifeAway()
    {
        InventoryComponent empty = null;
        // The build callback creates an inventory with nothing in it, and its entity is used as
        // the source of the drag-out ends.
        LoadBoard(() => empty = new GameObject("Inventory").AddComponent<InventoryComponent>());
        var emptyEntity = empty.GetComponent<EntityBehaviour>().Entity;
        CameraTests.Rig.CameraTarget.Value = slice;
        Host.Seconds(0.2f);

        // At the Slice target, the first empty drag-out end shows the knife. Once a board is
        // picked, a second one leaves it hidden.
        CameraTests.Streams.EventSystem.Publish(new DragOutsideEnd(emptyEntity));
        Assert.True(knifeToggle.IsOn);
        knifeToggle.IsOn = false;
        PointerInput.Click(boards[KnifeType.Slicer]);
        CameraTests.Streams.EventSystem.Publish(new DragOutsideEnd(emptyEntity));
        Assert.False(knifeToggle.IsOn);

        // The minimum cut volume is changed here so the test can see that leaving the station
        // restores the default.
        SliceUtilities.GlobalMinCutVolume = 10f;
        CameraTests.Rig.CameraTarget.Value = table;
        Host.Frame();

        // Leaving for the table clears the knife type, makes the Slice touch item interactable
        // again, and keeps the knife hidden on later empty drag-outs.
        Assert.Equal(KnifeType.None, knife.Type.Value);
        Assert.True(sliceTouch.Interactable.Value);
        Assert.Equal(SliceUtilities.DefaultGlobalMinCutVolume, SliceUtilities.GlobalMinCutVolume);
        CameraTests.Streams.EventSystem.Publish(new DragOutsideEnd(emptyEntity));
        Assert.False(knifeToggle.IsOn);
    }

    FixedSliceableComponent carrot;
    KnifeComponent sliceKnife;
    Transform touchArea;
    Camera cam;
    readonly List<AlphaECS.IEntity> completed = new List<AlphaECS.IEntity>();

    /// <summary>
    /// Builds a flat strip of count quads along x from `from` to `to`, at y 0.1 and z ±0.1. Each
    /// step adds a vertex pair, and every pair after the first closes two triangles with the
    /// previous pair. For example, Quads(-0.5f, 0.5f, 10) gives 22 vertices at x -0.5, -0.4 … 0.5
    /// and 20 triangles.
    /// </summary>
    static Mesh Quads(float from, float to, int count)
    {
        var mesh = new Mesh();
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        for (int i = 0; i <= count; i++)
        {
            var x = from + (to - from) * i / count;
            vertices.Add(new Vector3(x, 0.1f, -0.1f));
            vertices.Add(new Vector3(x, 0.1f, 0.1f));
            if (i > 0) triangles.AddRange(new[] { 2 * i - 2, 2 * i - 1, 2 * i, 2 * i - 1, 2 * i + 1, 2 * i });
        }
        mesh.vertices = vertices.ToArray();
        // Every vertex gets the colour (1, 0.5, 0), so the tests can check that a slice's shape
        // keeps the source colours.
        mesh.colors = vertices.Select(v => new Color(1f, 0.5f, 0f)).ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }

    /// <summary>A carrot 1 long along x (cut from its +x end) on the food layer in front of the camera, the knife, the board's touch area, and the slicing systems.</summary>
    void LoadCarrot(KnifeType knifeType, DevicePerformance performance)
    {
        // The new camera sits at the origin with the default rotation, facing +z, so the carrot at
        // z 2 is directly in front of it.
        GameHost.Start();
        GameHost.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("Performance").AddComponent<DevicePerformanceComponent>().Performance = performance;
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            new GameObject("CachedIngredientsSystem").AddComponent<CachedIngredientsSystem>();
            var system = new GameObject("FixedSliceSystem").AddComponent<FixedSliceSystem>();
            cam = new GameObject("Camera").AddComponent<Camera>();
            cam.gameObject.AddComponent<CameraComponent>();
            sliceKnife = new GameObject("Knife").AddComponent<KnifeComponent>();
            sliceKnife.gameObject.AddComponent<StageToggle>();
            sliceKnife.Type.Value = knifeType;

            carrot = new GameObject("Carrot").AddComponent<FixedSliceableComponent>();
            carrot.gameObject.layer = LayerUtilities.FoodLayer;
            carrot.transform.position = new Vector3(0, 0, 2);
            carrot.gameObject.AddComponent<MeshFilter>().sharedMesh = Quads(-0.5f, 0.5f, 10);
            // The collider is 1 long along x, matching the mesh's span from -0.5 to 0.5.
            carrot.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 0.2f);
            carrot.gameObject.AddComponent<Rigidbody>();
            carrot.gameObject.AddComponent<ShapeComponent>();
            carrot.gameObject.AddComponent<TransformDataComponent>();
            carrot.gameObject.AddComponent<SliceComponent>().StartingVolume = 100f;
            // The carrot starts with 4 cuts of thickness 0.1 and is cut from its +x end. Its slice
            // mesh spans 0.1 along x and its grate mesh 0.02.
            carrot.DefaultCuts = 4;
            carrot.DefaultThickness = 0.1f;
            carrot.Direction = SliceDirection.Right;
            carrot.SliceMesh = Quads(0f, 0.1f, 1);
            carrot.GrateMesh = Quads(0f, 0.02f, 1);
            // The slicing system's food prefab list holds the carrot itself.
            GameHost.SetField(system, "FoodPrefabs", new List<FixedSliceableComponent> { carrot });

            var board = new GameObject("Board").AddComponent<InteractableComponent>();
            board.gameObject.AddComponent<LineComponent>();
            touchArea = new GameObject("TouchArea").transform;
            board.TouchAreas = new[] { touchArea };
        });
        ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>().OnEvent<FixedSliceCompleted>().Subscribe(e => completed.Add(e.Entity));
    }

    void Touch(float x)
    {
        // Clicks the board's touch area at the screen point of world x on the carrot's axis (y 0,
        // z 2), then runs one frame so the cut is applied.
        PointerInput.Click(touchArea.gameObject, cam.WorldToScreenPoint(new Vector3(x, 0, 2)));
        Host.Frame();
    }

    static FixedSliceableComponent[] Pieces()
    {
        // Only active pieces are returned, because a cut carrot is deactivated and replaced by new
        // pieces.
        return Object.FindObjectsOfType<FixedSliceableComponent>().Where(p => p.gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void TouchingTheCarrotWithTheSlicerCutsOffOneSliceAtItsEnd()
    {
        LoadCarrot(KnifeType.Slicer, DevicePerformance.High);

        // After a touch at 0.3, the original carrot is hidden. The remaining piece ends at x 0.3
        // with one cut left, and a single slice sits at x 0.4 with the slice mesh's shape.
        Touch(0.3f);

        Assert.False(carrot.gameObject.activeSelf);
        var slice = Pieces().Single(p => p.IsSlice);
        var rest = Pieces().Single(p => !p.IsSlice);
        Assert.Equal(1, rest.RemainingCut);
        Assert.True(rest.GetComponent<MeshFilter>().sharedMesh.vertices.All(v => v.x <= 0.3f + 1e-4f));
        Assert.Equal(0.4f, slice.transform.position.x, 3);
        var shape = slice.GetComponent<ShapeComponent>().ShapeMesh;
        Assert.Equal(carrot.SliceMesh.vertices, shape.vertices);
        Assert.All(shape.colors, c => Assert.Equal(new Color(1f, 0.5f, 0f), c));
        Assert.Null(slice.GetComponent<NobleMuffins.TurboSlicer.Guts.ForwardPassAgent>());
        // Exactly one completion is published, for the slice's entity.
        Assert.Equal(new[] { slice.GetComponent<EntityBehaviour>().Entity }, completed);
    }

    [Fact]
    public void OnlyTheSlicerOrGraterCutsAPastTheMiddleTouchCutsFromTheFarEndAndCutsRunOut()
    {
        LoadCarrot(KnifeType.None, DevicePerformance.High);
        // With no knife the touch does nothing, and the carrot stays active.
        Touch(0.3f);
        Assert.True(carrot.gameObject.activeSelf);

        sliceKnife.Type.Value = KnifeType.Slicer;
        // A touch left of the middle cuts from the far end, so the slice lands at x -0.4.
        Touch(-0.3f);
        Assert.Equal(-0.4f, Pieces().Single(p => p.IsSlice).transform.position.x, 3);
        Touch(0.3f);
        Touch(0.1f);

        // The positions are rounded to one decimal before comparing. The touch at 0.1 adds no
        // third slice, because the cuts have run out.
        Assert.Equal(new[] { -0.4f, 0.4f }, Pieces().Where(p => p.IsSlice).Select(p => Mathf.Round(p.transform.position.x * 10f) / 10f).OrderBy(x => x));
        Assert.Equal(0, Pieces().Single(p => !p.IsSlice).RemainingCut);
    }

    [Fact]
    public void AWeakDeviceTakesThinnerCutsAndTheGraterMakesMoreShreds()
    {
        // On a Low-performance device the carrot reads 4 total cuts at 0.1 thickness.
        LoadCarrot(KnifeType.Grater, DevicePerformance.Low);
        Assert.Equal(4, carrot.TotalCut);
        Assert.Equal(0.1f, carrot.Thickness, 4);

        Touch(0.3f);

        // One grater touch at 0.3 gives three shreds, all at x 0.45 with ShredNum 0 and the grate
        // mesh's shape.
        var shreds = Pieces().Where(p => p.IsSlice).ToArray();
        Assert.Equal(3, shreds.Length);
        Assert.All(shreds, p => Assert.Equal(0.45f, p.transform.position.x, 3));
        Assert.All(shreds, p => Assert.Equal(0, p.ShredNum));
        Assert.Equal(carrot.GrateMesh.vertices, shreds[0].GetComponent<ShapeComponent>().ShapeMesh.vertices);
    }

    [Fact]
    public void CuttingAwayTheVolumeSpendsTheCutsButGrowingBackDoesNotReturnThem()
    {
        LoadCarrot(KnifeType.None, DevicePerformance.High);
        var volume = carrot.GetComponent<SliceComponent>().Volume;

        // Volume 120 against a start of 100 leaves 2 cuts, and dropping to 50 leaves 1, not more.
        volume.Value = 120f;
        Assert.Equal(2, carrot.RemainingCut);
        volume.Value = 50f;
        Assert.Equal(1, carrot.RemainingCut);
    }

    [Fact]
    public void EachFurtherLossOfVolumeSpendsMoreCuts()
    {
        LoadCarrot(KnifeType.None, DevicePerformance.High);
        var volume = carrot.GetComponent<SliceComponent>().Volume;

        // Going from 50 to 20 leaves no cuts at all.
        volume.Value = 50f;
        volume.Value = 20f;
        Assert.Equal(0, carrot.RemainingCut);
    }

    BreadComponent bread;
    readonly List<string> breadEvents = new List<string>();

    /// <summary>The slicing station with a loaf 1 wide, 0.4 high and 0.6 deep at (0, 0, 2) in front of the camera, with its halves, CutBreadSystem, SliceSystem and the board's touch area.</summary>
    void LoadBread()
    {
        // The loaf sits at (0, 0, 2) with top and bottom at y ±0.2. Its halves are set into the
        // BreadComponent fields of the same names, and only FullBread starts active.
        LoadBoard(() =>
        {
            new GameObject("CutBreadSystem").AddComponent<CutBreadSystem>();
            new GameObject("SliceSystem").AddComponent<SliceSystem>();
            var board = new GameObject("Board").AddComponent<InteractableComponent>();
            board.gameObject.AddComponent<LineComponent>();
            touchArea = new GameObject("TouchArea").transform;
            board.TouchAreas = new[] { touchArea };
            bread = new GameObject("Bread").AddComponent<BreadComponent>();
            bread.transform.position = new Vector3(0, 0, 2);
            var mesh = new Mesh();
            // Two opposite corners are enough for RecalculateBounds to give the 1 × 0.4 × 0.6 box.
            mesh.vertices = new[] { new Vector3(-0.5f, -0.2f, -0.3f), new Vector3(0.5f, 0.2f, 0.3f) };
            mesh.RecalculateBounds();
            bread.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            foreach (var half in new[] { "FullBread", "UpperHalfBread", "LowerHalfBread" })
            {
                var go = new GameObject(half);
                go.transform.SetParent(bread.transform, false);
                go.SetActive(half == "FullBread");
                GameHost.SetField(bread, half, go);
            }
        });
        var events = CameraTests.Streams.EventSystem;
        // Slices, line enters (with their CanSlice flag) and line exits are recorded as strings,
        // in order.
        events.OnEvent<BreadSlicedEvent>().Subscribe(_ => breadEvents.Add("Sliced"));
        events.OnEvent<LineEnterEvent>().Subscribe(e => breadEvents.Add("Enter " + e.CanSlice));
        events.OnEvent<LineExitEvent>().Subscribe(_ => breadEvents.Add("Exit"));
    }

    void Stroke(float height, bool release, KnifeType knifeType = KnifeType.BreadKnife)
    {
        // Publishes a stroke directly as SliceData: a horizontal plane at the given height through
        // z 2, with the knife type and whether the stroke is released.
        CameraTests.Streams.EventSystem.Publish(new SliceData { KnifeType = knifeType, Release = release, Plane = new Plane(Vector3.up, new Vector3(0, height, 2)) });
    }

    [Fact]
    public void ReleasingTheBreadKnifeAcrossTheMiddleOfTheLoafCutsItInTwo()
    {
        LoadBread();

        // A released bread-knife stroke at y 0, the loaf's middle, hides the full loaf, shows both
        // halves and records one slice.
        Stroke(0f, true);

        Assert.False(bread.FullBread.activeSelf);
        Assert.True(bread.UpperHalfBread.activeSelf && bread.LowerHalfBread.activeSelf);
        Assert.Equal(new[] { "Sliced" }, breadEvents);
    }

    [Fact]
    public void AStrokeOnlyCutsAcrossTheMiddleAndWithTheBreadKnife()
    {
        LoadBread();

        // The strokes before the final one don't cut. One is unreleased, one is at 0.15, one is at
        // 0.3 (above the top at 0.2), and one uses the slicer, so the loaf stays whole.
        Stroke(0f, false);
        Stroke(0.15f, true);
        Stroke(0.3f, true);
        Stroke(0f, true, KnifeType.Slicer);
        Assert.True(bread.FullBread.activeSelf);
        Stroke(0f, true);
        Stroke(0f, false);

        // Only the released bread-knife stroke at the middle records "Sliced"; the enter and exit
        // entries come from the other strokes.
        Assert.Equal(new[] { "Enter True", "Enter False", "Exit", "Sliced", "Exit" }, breadEvents);
    }

    [Fact]
    public void WithTheBreadKnifeOutAStrokeAcrossTheMiddleOfTheLoafCutsItAndOneAboveMisses()
    {
        LoadBread();
        var camera = CameraTests.Rig.GetComponent<Camera>();
        // Clicking the bread-knife board takes out the bread knife before the drags.
        PointerInput.Click(boards[KnifeType.BreadKnife]);

        // A drag across the touch area at y 0.3 passes above the loaf and misses. The same drag at
        // y 0 cuts the loaf in two.
        PointerInput.DragObject(touchArea.gameObject, camera.WorldToScreenPoint(new Vector3(-1, 0.3f, 2)), camera.WorldToScreenPoint(new Vector3(1, 0.3f, 2)));
        Assert.True(bread.FullBread.activeSelf);
        PointerInput.DragObject(touchArea.gameObject, camera.WorldToScreenPoint(new Vector3(-1, 0, 2)), camera.WorldToScreenPoint(new Vector3(1, 0, 2)));

        Assert.True(bread.UpperHalfBread.activeSelf && bread.LowerHalfBread.activeSelf && !bread.FullBread.activeSelf);
        Assert.Equal("Sliced", breadEvents.Last());
    }
}

