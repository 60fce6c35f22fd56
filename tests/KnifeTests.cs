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
    readonly Dictionary<KnifeType, CuttingBoardComponent> boards = new Dictionary<KnifeType, CuttingBoardComponent>();
    readonly List<KnifeType> changes = new List<KnifeType>();
    CameraTarget slice, table;

    /// <summary>The slicing station: camera rig, the knife, a board per knife, the Slice touch item, and what else builds.</summary>
    void LoadBoard(System.Action build = null)
    {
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
        CameraTests.Streams.KnifeChangingStream.Subscribe(e => changes.Add(e.Type));
    }

    bool[] BoardsOn()
    {
        return boards.Values.Select(b => b.GetComponent<StageToggle>().IsOn).ToArray();
    }

    [Fact]
    public void PickingABoardSelectsItsKnifeAndShowsOnlyThatBoard()
    {
        LoadBoard();

        PointerInput.Click(boards[KnifeType.Grater]);

        Assert.Equal(KnifeType.Grater, knife.Type.Value);
        Assert.Equal(new[] { false, true, false, false }, BoardsOn());
        Assert.False(sliceTouch.Interactable.Value);
        Assert.Equal(KnifeType.Grater, changes.Last());
    }

    [Fact]
    public void TheBreadKnifeBringsOutTheAlternateBreadBoardAndADragEndAlsoPicks()
    {
        LoadBoard();

        boards[KnifeType.BreadKnife].GetComponent<DragComponent>().Dragging.Value = true;
        boards[KnifeType.BreadKnife].GetComponent<DragComponent>().Dragging.Value = false;

        Assert.Equal(KnifeType.BreadKnife, knife.Type.Value);
        Assert.Equal(new[] { false, false, false, true }, BoardsOn());
        Assert.Equal(KnifeType.BreadKnife_Alt, changes.Last());
    }

    [Fact]
    public void AtTheBoardAnEmptyDragOutShowsTheKnifeOnceAndLeavingPutsTheKnifeAway()
    {
        InventoryComponent empty = null;
        LoadBoard(() => empty = new GameObject("Inventory").AddComponent<InventoryComponent>());
        var emptyEntity = empty.GetComponent<EntityBehaviour>().Entity;
        CameraTests.Rig.CameraTarget.Value = slice;
        Host.Seconds(0.2f);

        CameraTests.Streams.EventSystem.Publish(new DragOutsideEnd(emptyEntity));
        Assert.True(knifeToggle.IsOn);
        knifeToggle.IsOn = false;
        PointerInput.Click(boards[KnifeType.Slicer]);
        CameraTests.Streams.EventSystem.Publish(new DragOutsideEnd(emptyEntity));
        Assert.False(knifeToggle.IsOn);

        SliceUtilities.GlobalMinCutVolume = 10f;
        CameraTests.Rig.CameraTarget.Value = table;
        Host.Frame();

        Assert.Equal(KnifeType.None, knife.Type.Value);
        Assert.True(sliceTouch.Interactable.Value);
        Assert.Equal(SliceUtilities.DefaultGlobalMinCutVolume, SliceUtilities.GlobalMinCutVolume);
        CameraTests.Streams.EventSystem.Publish(new DragOutsideEnd(emptyEntity));
        Assert.False(knifeToggle.IsOn);
    }
}
