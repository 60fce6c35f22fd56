/*
 * Tests for station-level systems: the light following the camera's station, the camera mask fade
 * around scene loads and the camera shake, movables sent to their targets, lid and window taps,
 * circular UI layout, the clock hands, and device-dependent settings. Each test starts the host,
 * loads the kitchen scene with the systems and objects it needs, and then advances frames or
 * simulated seconds. It then checks transforms, animator parameters, toggles or component values.
 */
using System;
using System.Collections.Generic;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StationSystemsTests
{
    const string Kitchen = "Assets/Scenes/Kitchen.unity";

    [Fact]
    public void TheLightMovesToTheLightTargetOfTheCamerasStation()
    {
        GameHost.Start();
        CameraTarget fridge = null, stove = null;
        Light light = null;
        CameraTests.Load(Kitchen, () =>
        {
            // The light needs an EntityBehaviour because the system is handed that behaviour
            // rather than the Light.
            light = new GameObject("Sun", typeof(EntityBehaviour)).AddComponent<Light>();
            new GameObject("LightTransitionSystem").AddComponent<LightTransitionSystem>().DirectionalLight = light.GetComponent<EntityBehaviour>();
            var target = new GameObject("FridgeLight").AddComponent<LightTarget>();
            target.transform.position = new Vector3(0, 5, 0);
            // The light target's tag is a bitmask with the Fridge and Table bits set, so one
            // target serves both stations.
            target.CameraTargetTag = (CameraTargetTag)(1 << (int)CameraTargetTag.Fridge | 1 << (int)CameraTargetTag.Table);
            target.SequenceDelegate = ScriptableObject.CreateInstance<LightTweenSequence>();
            target.SequenceOptions = new SequenceOptions();
            fridge = CameraTests.Target(CameraTargetTag.Fridge, Vector3.zero);
            stove = CameraTests.Target(CameraTargetTag.Stove, Vector3.one);
        });
        Host.Frames(2);

        // At 0.5 seconds the light is partway up; by 1.1 seconds it is at the target's position.
        CameraTests.Rig.CameraTarget.Value = fridge;
        Host.Seconds(0.5f);
        Assert.InRange(light.transform.position.y, 0.1f, 4.9f);
        Host.Seconds(0.6f);
        Assert.Equal(new Vector3(0, 5, 0), light.transform.position);

        // No light target for the stove: the light stays.
        light.transform.position = Vector3.zero;
        CameraTests.Rig.CameraTarget.Value = stove;
        Host.Seconds(1.1f);
        Assert.Equal(Vector3.zero, light.transform.position);
    }

    [Fact]
    public void TheLightWaitsItsTargetsOwnDelayOnTopOfTheCamerasEachTime_AndItsSettingsStay()
    {
        GameHost.Start();
        CameraTarget fridge = null, table = null;
        LightTarget target = null;
        Light light = null;
        CameraTests.Load(Kitchen, () =>
        {
            light = new GameObject("Sun", typeof(EntityBehaviour)).AddComponent<Light>();
            new GameObject("LightTransitionSystem").AddComponent<LightTransitionSystem>().DirectionalLight = light.GetComponent<EntityBehaviour>();
            target = new GameObject("KitchenLight").AddComponent<LightTarget>();
            target.transform.position = new Vector3(0, 5, 0);
            target.CameraTargetTag = (CameraTargetTag)(1 << (int)CameraTargetTag.Fridge | 1 << (int)CameraTargetTag.Table);
            target.SequenceDelegate = ScriptableObject.CreateInstance<LightTweenSequence>();
            // The target's own 0.5-second delay runs on top of the camera move.
            target.SequenceOptions = new SequenceOptions { Delay = 0.5f };
            fridge = CameraTests.Target(CameraTargetTag.Fridge, Vector3.zero);
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.one);
        });
        Host.Frames(2);

        // Repeating fridge, table and fridge shows the delay applies on every change. Each time
        // the light is still at the origin at 0.4 seconds and at the target by 1.6 seconds.
        foreach (var camera in new[] { fridge, table, fridge })
        {
            light.transform.position = Vector3.zero;
            CameraTests.Rig.CameraTarget.Value = camera;
            Host.Seconds(0.4f);
            Assert.Equal(Vector3.zero, light.transform.position);
            Host.Seconds(1.2f);
            Assert.Equal(new Vector3(0, 5, 0), light.transform.position);
        }
        // After three runs the shared options still hold Delay 0.5 and Duration 0.
        Assert.Equal(0.5f, target.SequenceOptions.Delay);
        Assert.Equal(0f, target.SequenceOptions.Duration);
    }

    [Fact]
    public void ASceneLoadFadesTheCameraMaskOutAndInAndAShakeEndsBackAtRest()
    {
        GameHost.Start();
        // Registers the Pasta scene with an empty builder so the load event has a scene to load.
        UnityEngine.SceneManagement.SceneManager.RegisterScene("Assets/Scenes/Pasta.unity", () => { });
        CameraTests.Load(Kitchen, () =>
        {
            new GameObject("CameraVFXSystem").AddComponent<CameraVFXSystem>();
            new GameObject("SceneLoadingSystem").AddComponent<SceneLoadingSystem>();
        });
        var vfx = CameraTests.Rig.GetComponent<CameraVFXComponent>();
        // By 0.6 seconds after startup the mask is fully transparent.
        Host.Seconds(0.6f);
        Assert.Equal(0f, vfx.CameraMask.color.a);

        StationPanelTests.Events.Publish(new LoadSceneEvent("Assets/Scenes/Pasta.unity"));
        // At 0.45 seconds the mask is nearly opaque and Pasta is not loaded yet. By 1.05 seconds
        // Pasta is loaded, the mask is clear again and the effect is back to None.
        Host.Seconds(0.45f);
        Assert.True(vfx.CameraMask.color.a > 0.9f);
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByPath("Assets/Scenes/Pasta.unity").isLoaded);
        Host.Seconds(0.6f);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByPath("Assets/Scenes/Pasta.unity").isLoaded);
        Assert.Equal(0f, vfx.CameraMask.color.a);
        Assert.Equal(CameraVFX.None, vfx.VFX.Value);

        // A shake moves the rig away from the origin within two frames, and after 0.3 seconds the
        // rig is back at rest with the effect cleared.
        StationPanelTests.Events.Publish(new CameraVFXEvent { VFX = CameraVFX.Shake });
        Host.Frames(2);
        Assert.NotEqual(Vector3.zero, CameraTests.Rig.transform.position);
        Host.Seconds(0.3f);
        Assert.Equal(Vector3.zero, CameraTests.Rig.transform.position);
        Assert.Equal(CameraVFX.None, vfx.VFX.Value);
    }

    /// <summary>
    /// Makes a target at the given position that moves its movable to itself over one second.
    /// CompleteOnKill decides whether an interrupted move jumps to its end. The returned toggle
    /// triggers the move.
    /// </summary>
    static StageToggle MovableTarget(MovableComponent movable, Vector3 position, bool completeOnKill)
    {
        var target = new GameObject("Target").AddComponent<MovableTargetComponent>();
        target.transform.position = position;
        target.TargetTransform = target.transform;
        target.movableComponent = movable;
        target.SequenceDelegate = ScriptableObject.CreateInstance<MovableTweenSequence>();
        target.SequenceOptions = new SequenceOptions { Duration = 1f, CompleteOnKill = completeOnKill };
        return target.gameObject.AddComponent<StageToggle>();
    }

    [Fact]
    public void TurningATargetOnMovesItsMovableThere_ATargetChangeMidwayCompletesTheOldMoveIfAsked()
    {
        GameHost.Start();
        MovableComponent pan = null;
        StageToggle hob = null, sink = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("MovableSystem").AddComponent<MovableSystem>();
            new GameObject("MovableTargetSystem").AddComponent<MovableTargetSystem>();
            pan = new GameObject("Pan").AddComponent<MovableComponent>();
            hob = MovableTarget(pan, new Vector3(2, 0, 0), true);
            sink = MovableTarget(pan, new Vector3(0, 0, 4), false);
        });

        // One frame after being turned on, the hob's toggle is already off again.
        hob.IsOn = true;
        Host.Frame();
        Assert.False(hob.IsOn);
        Host.Seconds(0.5f);
        // Halfway through the hob move the sink is chosen. Because the hob's CompleteOnKill is
        // true, the pan jumps to the hob's end at (2,0,0), and then it reaches the sink by 1.1
        // seconds.
        sink.IsOn = true;
        Assert.Equal(new Vector3(2, 0, 0), pan.transform.position);
        Host.Seconds(1.1f);
        Assert.Equal(new Vector3(0, 0, 4), pan.transform.position);

        // The same target again does not restart its move.
        pan.transform.position = Vector3.zero;
        // Turning the sink on again while it is already the current target leaves the pan where it
        // was placed.
        sink.IsOn = true;
        Host.Seconds(1.1f);
        Assert.Equal(Vector3.zero, pan.transform.position);
    }

    static InteractableComponent Interactable(GameObject owner)
    {
        var area = new GameObject("TouchArea").transform;
        area.SetParent(owner.transform);
        var interactable = owner.AddComponent<InteractableComponent>();
        // The array holds a null entry first and the real child area second; the tests click index
        // 1.
        interactable.TouchAreas = new[] { null, area };
        return interactable;
    }

    [Fact]
    public void TappingALidOrWindowOpensAndClosesIt_NotWhileItIsNotInteractable()
    {
        GameHost.Start();
        LidComponent lid = null;
        WindowComponent window = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("LidInteractionSystem").AddComponent<LidInteractionSystem>();
            new GameObject("WindowSystem").AddComponent<WindowSystem>();
            lid = new GameObject("PotLid").AddComponent<LidComponent>();
            Interactable(lid.gameObject);
            window = new GameObject("Window").AddComponent<WindowComponent>();
            window.IsOpen = new BoolReactiveProperty();
            var controller = new RuntimeAnimatorController();
            // The window's animator needs an IsOpen parameter so the tap can be read back.
            controller.AddParameter("IsOpen", false);
            window.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            window.gameObject.AddComponent<StageToggle>();
            Interactable(window.gameObject);
        });
        var lidArea = lid.GetComponent<InteractableComponent>().TouchAreas[1];
        var windowArea = window.GetComponent<InteractableComponent>().TouchAreas[1];

        // One tap each opens the lid, sets the window's IsOpen and turns its toggle on.
        PointerInput.Click(lidArea);
        PointerInput.Click(windowArea);
        Assert.True(lid.IsOpen.Value);
        Assert.True(window.GetComponent<Animator>().GetBool(AnimatorParameters.IsOpen));
        Assert.True(window.GetComponent<StageToggle>().IsOn);

        // A second tap on the window closes its toggle.
        PointerInput.Click(windowArea);
        Assert.False(window.GetComponent<StageToggle>().IsOn);
        // Once the lid is made non-interactable, a tap leaves it open.
        lid.GetComponent<InteractableComponent>().IsInteractable.Value = false;
        PointerInput.Click(lidArea);
        Assert.True(lid.IsOpen.Value);
    }

    [Fact]
    public void ChildrenAreLaidOutOnACircleAroundTheCenter_AgainWhenTheAngleOrTheirOrderChanges()
    {
        GameHost.Start();
        CircularLayoutComponent circle = null;
        RectTransform a = null, b = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("CircularLayoutSystem").AddComponent<Systems.Unity.CircularLayoutSystem>();
            circle = new GameObject("Circle", typeof(RectTransform)).AddComponent<CircularLayoutComponent>();
            var center = new GameObject("Center", typeof(RectTransform)).GetComponent<RectTransform>();
            // Center (10,0) with distance 100 and angle 90. Child i sits at 180° − i × Angle
            // around the center: A (i = 0) at 180° gives (−90,0), and B (i = 1) at 90° gives
            // (10,100).
            center.anchoredPosition = new Vector2(10, 0);
            circle.Center = center;
            circle.Distance = 100;
            circle.Angle = 90;
            a = new GameObject("A", typeof(RectTransform)).GetComponent<RectTransform>();
            b = new GameObject("B", typeof(RectTransform)).GetComponent<RectTransform>();
            a.SetParent(circle.transform);
            b.SetParent(circle.transform);
        });
        Host.Frame();
        AssertNear(new Vector2(-90, 0), a.anchoredPosition);
        AssertNear(new Vector2(10, 100), b.anchoredPosition);

        // With angle 180, B is at 180 − 180 = 0°, that is (110,0). The layout updates at once,
        // without a frame.
        circle.Angle = 180;
        AssertNear(new Vector2(110, 0), b.anchoredPosition);
        // A sibling reorder needs a frame. Afterwards B is index 0 at (−90,0) and A is index 1 at
        // (110,0).
        b.SetAsFirstSibling();
        Host.Frame();
        AssertNear(new Vector2(-90, 0), b.anchoredPosition);
        AssertNear(new Vector2(110, 0), a.anchoredPosition);
    }

    static void AssertNear(Vector2 expected, Vector2 actual)
    {
        // Tolerance is 0.01 units, with both vectors in the failure message.
        Assert.True(Vector2.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void TheClockHandsShowTheDeviceTime_SetValuesAreKeptOnTheDial()
    {
        GameHost.Start();
        ClockComponent clock = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("ClockSystem").AddComponent<ClockSystem>();
            clock = new GameObject("Clock").AddComponent<ClockComponent>();
            clock.Hour = new IntReactiveProperty();
            clock.Minute = new IntReactiveProperty();
            clock.HourHand = new GameObject("Hour").transform;
            clock.MinuteHand = new GameObject("Minute").transform;
            // The minute hand's angle is offset by 10 degrees.
            clock.MinuteOffset = 10;
        });
        Host.Seconds(1.05f);
        var now = DateTime.Now;
        // After about a second the hour shows the device hour modulo 12, and the minute hand's z
        // is 10 − minute × 6 degrees.
        Assert.Equal(now.Hour % 12, clock.Hour.Value);
        Assert.Equal(0f, Mathf.DeltaAngle(10f - now.Minute * 6f, clock.MinuteHand.localEulerAngles.z), 2);

        // Written values drive the hands at once. Minute 30 gives 10 − 180 = −170, which reads
        // back as 190.
        clock.Hour.Value = 15;
        clock.Minute.Value = 30;
        Assert.Equal(15f, clock.HourHand.localEulerAngles.z, 2);
        Assert.Equal(190f, clock.MinuteHand.localEulerAngles.z, 2);

        // At 3 o'clock the hour hand's up vector points along +x.
        clock.Hour.Value = 3;
        clock.Minute.Value = 0;
        Assert.Equal(1f, clock.HourHand.up.x, 3);
    }

    [Fact]
    public void DeviceInfoFrameRateObjectsForOtherPlatformsAndGlassMaterialsFollowTheDevice()
    {
        GameHost.Start();
        var clear = new Material(Shader.Find("Standard"));
        // Registers the clear glass material under the resource path that the low-quality list
        // names.
        Resources.Register("Materials/GlassClear", clear);
        Text text = null;
        DevicePerformanceComponent performance = null;
        GameObject pcOnly = null, everywhere = null;
        MeshRenderer glass = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            performance = new GameObject("Device").AddComponent<DevicePerformanceComponent>();
            performance.Performance = DevicePerformance.MidLow;
            text = new GameObject("Info", typeof(RectTransform)).AddComponent<Text>();
            new GameObject("DeviceInfoSystem").AddComponent<DeviceInfoSystem>().messageText = text;
            new GameObject("PlatformDependentSystem").AddComponent<PlatformDependentSystem>();
            pcOnly = new GameObject("PcOnly");
            pcOnly.AddComponent<PlatformDependentComponent>().ActivePlatforms = new[] { RuntimePlatform.WindowsPlayer };
            everywhere = new GameObject("Everywhere");
            everywhere.AddComponent<PlatformDependentComponent>().ActivePlatforms = new[] { RuntimePlatform.WindowsPlayer, Application.platform };
            new GameObject("GlassesSystem").AddComponent<GlassesSystem>();
            glass = new GameObject("Glass").AddComponent<MeshRenderer>();
            var paths = glass.gameObject.AddComponent<GlassesComponent>();
            // The high list names a path with no registered resource; the low list names
            // GlassClear twice.
            paths.HighMaterialPaths = new List<string> { "Missing" };
            paths.LowMaterialPaths = new List<string> { "GlassClear", "GlassClear" };
            new GameObject("SceneLoadingSystem").AddComponent<SceneLoadingSystem>();
            new GameObject("StreamSystem").AddComponent<StreamSystem>();
            new GameObject("ResourceOptimizationSystem").AddComponent<ResourceOptimizationSystem>();
        });

        // The info text lists the device model on its own line and the starting MidLow quality.
        Assert.Contains("Device Model:" + SystemInfo.deviceModel + "\n", text.text);
        Assert.Contains("Quality Settings:MidLow", text.text);
        // Setting performance on the container's QualitySettingsSystem rewrites the quality line
        // in the text.
        ProjectInstaller.Container.Resolve<QualitySettingsSystem>().Performance.Value = DevicePerformance.High;
        Assert.Contains("Quality Settings:High", text.text);
        // The test expects the target frame rate to be 30.
        Assert.Equal(30, Application.targetFrameRate);
        // The WindowsPlayer-only object is inactive, so the test expects not to run on
        // WindowsPlayer. The object listing the current platform stays active.
        Assert.False(pcOnly.activeSelf);
        Assert.True(everywhere.activeSelf);
        // The glass ends with the two clear materials from the low list.
        Assert.Equal(new[] { clear, clear }, glass.sharedMaterials);
    }
}
