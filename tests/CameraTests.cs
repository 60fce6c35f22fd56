/*
 * Drives the camera rig through target changes and checks its state, position, zoom and emitted
 * stream. Load builds the rig and systems inside a scene load, Target makes targets that move by
 * tween, and Record logs every camera stream emission as "Type State". Each fact starts the host,
 * loads, records, then sets CameraTarget and steps simulated time with Host.Seconds. Rig and
 * Streams are static, so other test classes reuse the most recently loaded rig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Xunit;

public class CameraTests
{
    /// <summary>
    /// Static so CleaningTests can build on this rig and convert drag points through its Camera;
    /// every Load overwrites it.
    /// </summary>
    internal static CameraComponent Rig;
    internal static StreamSystem Streams;

    /// <summary>The camera rig (nested move/rotate/zoom transforms, fade mask), the camera and stream systems, and what else builds.</summary>
    internal static void Load(string path, System.Action build = null)
    {
        GameHost.Load(path, () =>
        {
            new GameObject("CameraSystem").AddComponent<CameraSystem>();
            Streams = new GameObject("StreamSystem").AddComponent<StreamSystem>();
            var rig = new GameObject("CameraRig");
            var nested = rig.AddComponent<NestedCamera>();
            // The rig's own transform is the translation node, so Rig.transform.position is the
            // camera position the facts assert.
            nested.TranslationTransform = rig.transform;
            nested.RotationTransform = new GameObject("Rotation").transform;
            nested.RotationTransform.SetParent(rig.transform);
            // The hierarchy is rig, then Rotation, then Zoom, so the zoom offset sits inside both
            // rotation and translation.
            nested.ZoomTransform = new GameObject("Zoom").transform;
            nested.ZoomTransform.SetParent(nested.RotationTransform);
            rig.AddComponent<CameraVFXComponent>().CameraMask = new GameObject("Mask").AddComponent<Image>();
            rig.AddComponent<Camera>();
            Rig = rig.AddComponent<CameraComponent>();
            // The caller's build runs last, after the rig and both systems already exist.
            if (build != null) build();
        });
    }

    internal static CameraTarget Target(CameraTargetTag type, Vector3 position, float duration = 1f)
    {
        var target = new GameObject(type.AsString()).AddComponent<CameraTarget>();
        target.transform.position = position;
        target.TargetTransform = target.transform;
        // The first fact reads this -2 back as the zoom transform's local z. The 1 s default
        // duration is why facts step 0.5 s and then 0.6 s to pass a move's end.
        target.Zoom = -2f;
        target.Type = type;
        target.SequenceDelegate = ScriptableObject.CreateInstance<TweenCameraSequence>();
        target.SequenceOptions = new SequenceOptions { Duration = duration };
        return target;
    }

    static List<string> Record()
    {
        var seen = new List<string>();
        // The list is returned before any target is set, so it holds every emission from the first
        // change on.
        Streams.CameraStream.Subscribe(cc => seen.Add(cc.CameraTarget.Value.Type + " " + cc.State.Value));
        return seen;
    }

    [Fact]
    public void SettingATargetMovesTheCameraThereAndEndsIdle()
    {
        GameHost.Start();
        CameraTarget stove = null;
        Load("Assets/Scenes/Kitchen.unity", () => stove = Target(CameraTargetTag.Stove, new Vector3(4, 1, 2)));
        var seen = Record();

        Rig.CameraTarget.Value = stove;
        // At 0.5 s the 1 s default tween is half done and must still report Transitioning; another
        // 0.6 s brings the total to 1.1 s, past its end.
        Host.Seconds(0.5f);
        Assert.Equal(CameraState.Transitioning, Rig.State.Value);
        Host.Seconds(0.6f);

        Assert.Equal(CameraState.Idle, Rig.State.Value);
        Assert.Equal(new Vector3(4, 1, 2), Rig.transform.position);
        Assert.Equal(-2f, Rig.GetComponent<NestedCamera>().ZoomTransform.localPosition.z);
        // Exactly two emissions are expected: one when the move starts and one when it ends.
        Assert.Equal(new[] { "Stove Transitioning", "Stove Idle" }, seen);
    }

    [Fact]
    public void TheOverrideForThePreviousTargetIsUsedInsteadOfTheDefault()
    {
        GameHost.Start();
        CameraTarget table = null, fridge = null;
        Load("Assets/Scenes/Kitchen.unity", () =>
        {
            table = Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            fridge = Target(CameraTargetTag.Fridge, new Vector3(10, 0, 0));
            // The override is keyed by the previous target. Leaving table for fridge must use the
            // 2 s fade-with-pause instead of the fridge's own 1 s tween.
            fridge.Overrides.Add(new CameraTargetOverride { Target = table, Delegate = ScriptableObject.CreateInstance<FadeWithPauseCameraSequence>(), Options = new SequenceOptions { Duration = 2f } });
        });
        var mask = Rig.GetComponent<CameraVFXComponent>().CameraMask;

        Rig.CameraTarget.Value = table;
        // 0.2 s lets the 0.1 s move to the table finish before the fridge is set.
        Host.Seconds(0.2f);
        Rig.CameraTarget.Value = fridge;
        Host.Seconds(1f);

        // The fade has cut to the fridge behind the mask, where the default tween would be half way.
        Assert.Equal(new Vector3(10, 0, 0), Rig.transform.position);
        // While the fade runs, the mask takes raycasts.
        Assert.True(mask.raycastTarget);
        Assert.Equal(CameraState.Transitioning, Rig.State.Value);
        // 1 s plus 1.1 s is 2.1 s, past the 2 s fade, so the mask must have stopped taking
        // raycasts.
        Host.Seconds(1.1f);
        Assert.Equal(CameraState.Idle, Rig.State.Value);
        Assert.False(mask.raycastTarget);

        // Coming back from the fridge has no override: the table's own tween.
        Rig.CameraTarget.Value = table;
        Host.Seconds(0.05f);
        // After 0.05 s of the table's 0.1 s tween, x must lie strictly between 10 and 0. This
        // shows an interpolated move rather than a cut.
        Assert.InRange(Rig.transform.position.x, 0.01f, 9.99f);
    }

    [Fact]
    public void ANewTargetMidMoveTakesOverAndOnlyItsEndIsIdle()
    {
        GameHost.Start();
        CameraTarget sink = null, oven = null;
        Load("Assets/Scenes/Kitchen.unity", () =>
        {
            sink = Target(CameraTargetTag.Sink, new Vector3(0, 0, 8));
            oven = Target(CameraTargetTag.Oven, new Vector3(-6, 0, 0));
        });
        var seen = Record();

        Rig.CameraTarget.Value = sink;
        Host.Seconds(0.5f);
        Rig.CameraTarget.Value = oven;
        // The oven is set at 0.5 s into the sink move. The oven's 1 s tween is still running 0.7 s
        // later and is done after 0.4 s more.
        Host.Seconds(0.7f);
        Assert.Equal(CameraState.Transitioning, Rig.State.Value);
        Host.Seconds(0.4f);

        Assert.Equal(CameraState.Idle, Rig.State.Value);
        Assert.Equal(new Vector3(-6, 0, 0), Rig.transform.position);
        // The switch adds no log entry, and the sink never reports Idle.
        Assert.Equal(new[] { "Sink Transitioning", "Oven Idle" }, seen);
    }
}
