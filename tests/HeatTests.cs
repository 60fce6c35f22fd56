using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HeatTests
{
    StoveComponent stove;
    CameraTarget stoveTarget, table;
    Animator knobAnimator;
    readonly List<float> clicked = new List<float>(), strengths = new List<float>();

    /// <summary>The kitchen with the camera rig, the stove (knob, light, fire) and the stove's system, the camera at the stove.</summary>
    void LoadStove(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("StoveSystem").AddComponent<StoveSystem>();
            stoveTarget = CameraTests.Target(CameraTargetTag.Stove, new Vector3(0, 2, -3), 0.1f);
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            var go = new GameObject("Stove");
            stove = go.AddComponent<StoveComponent>();
            stove.Button = new GameObject("Knob").transform;
            stove.Button.SetParent(go.transform);
            stove.Button.gameObject.AddComponent<BoxCollider>();
            stove.Light = new GameObject("Light").transform;
            stove.Light.gameObject.AddComponent<MeshRenderer>();
            stove.LightMaterials = new[] { new Material(Shader.Find("Lit")) { name = "On" }, new Material(Shader.Find("Lit")) { name = "Off" } };
            stove.TuningAngle = 30f;
            stove.maxHeat = 9f;
            stove.Fire = new GameObject("Fire").AddComponent<ParticleSystem>();
            stove.Fire.transform.SetParent(go.transform);
            stove.CookerAnchor = new GameObject("CookerAnchor").AddComponent<MovableTargetComponent>();
            go.AddComponent<InteractableComponent>().TouchAreas = new[] { stove.Button };
            knobAnimator = go.AddComponent<Animator>();
            if (build != null) build();
        });
        var events = ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>();
        events.OnEvent<StoveButtonClickedEvent>().Subscribe(e => clicked.Add(e.Heat));
        events.OnEvent<StoveHeatChangedEvent>().Subscribe(e => strengths.Add(e.Strength));
        CameraTests.Rig.CameraTarget.Value = stoveTarget;
        Host.Seconds(0.3f);
    }

    void TurnKnob()
    {
        PointerInput.Click(stove.Button.gameObject);
        Host.Seconds(0.2f);
    }

    [Fact]
    public void EachTurnOfTheKnobRaisesTheHeatByAThirdThenTurnsItOff()
    {
        LoadStove();

        TurnKnob();
        Assert.Equal(3f, stove.stoveHeat.Value);
        Assert.Equal(30f, stove.Button.localEulerAngles.y, 3);
        Assert.Equal("On", stove.Light.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(1, knobAnimator.GetInteger(AnimatorParameters.BBQState));

        TurnKnob();
        TurnKnob();
        TurnKnob();
        Assert.Equal(0f, stove.stoveHeat.Value);
        Assert.Equal("Off", stove.Light.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(new[] { 3f, 6f, 9f, 0f }, clicked);
        Assert.Equal(new[] { 0.5f, 1.5f, 2.5f, 0f }, strengths);
    }

    void Swipe(float degrees)
    {
        var o = (Vector2)CameraTests.Rig.GetComponent<Camera>().WorldToScreenPoint(stove.Button.position);
        var from = o + new Vector2(50, 0);
        PointerInput.Down(stove.Button.gameObject, from);
        PointerInput.Up(null, o + (Vector2)(Quaternion.Euler(0, 0, degrees) * new Vector3(50, 0, 0)));
        Host.Seconds(0.2f);
    }

    [Fact]
    public void OnlyACounterClockwiseSwipeBeyondTheTuningAngleTurnsTheKnob()
    {
        LoadStove();

        Swipe(-90f);
        Swipe(20f);
        Assert.Equal(0f, stove.stoveHeat.Value);
        Swipe(60f);
        Assert.Equal(3f, stove.stoveHeat.Value);
    }

    [Fact]
    public void AwayFromTheStoveTheKnobIsIgnoredAndTheHeatGoesOff()
    {
        LoadStove();
        TurnKnob();

        CameraTests.Rig.CameraTarget.Value = table;
        Host.Seconds(0.3f);
        Assert.Equal(0f, stove.stoveHeat.Value);
        TurnKnob();
        Assert.Equal(0f, stove.stoveHeat.Value);
    }

    StoveUserComponent stoveUser;
    HeaterComponent pan, pot;
    SwitchPanComponent fryTool, boilTool, steamTool;
    StageNavigationComponent navigation;
    readonly List<HeatType> cookerUnits = new List<HeatType>();

    static HeaterComponent Heater(string name, params HeatType[] supported)
    {
        var heater = new GameObject(name).AddComponent<HeaterComponent>();
        heater.SupportedHeatTypes = supported;
        heater.FirePlane = heater.transform;
        heater.gameObject.AddComponent<MovableComponent>();
        return heater;
    }

    static SwitchPanComponent Tool(HeatType heatType)
    {
        var tool = new GameObject(heatType + "Tool").AddComponent<SwitchPanComponent>();
        tool.HeatType = heatType;
        tool.gameObject.AddComponent<DragComponent>();
        tool.gameObject.AddComponent<StageToggle>();
        tool.gameObject.AddComponent<BoxCollider>();
        return tool;
    }

    /// <summary>The stove with a pan (fry) and a pot (boil, steam), the tool buttons that pick them, and the stove user system.</summary>
    void LoadStoveUser()
    {
        LoadStove(() =>
        {
            pan = Heater("Pan", HeatType.Fry);
            pot = Heater("Pot", HeatType.Boil, HeatType.Steam);
            fryTool = Tool(HeatType.Fry);
            boilTool = Tool(HeatType.Boil);
            steamTool = Tool(HeatType.Steam);
            stoveUser = new GameObject("StoveUser").AddComponent<StoveUserComponent>();
            stoveUser.Stove = stove.transform;
            stoveUser.Heaters = new List<HeaterComponent> { pan, pot };
            var system = new GameObject("StoveUserSystem").AddComponent<StoveUserSystem>();
            system.StoveUser = stoveUser;
            system.StoveOrigin = new GameObject("StoveOrigin").AddComponent<MovableTargetComponent>();
            navigation = new GameObject("Pasta").AddComponent<StageNavigationComponent>();
        });
        ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>().OnEvent<CookerUnitChangedEvent>().Subscribe(e => cookerUnits.Add(e.HeatType));
    }

    void Pick(SwitchPanComponent tool)
    {
        PointerInput.Click(tool.gameObject);
        Host.Frames(2);
    }

    [Fact]
    public void PickingAToolPutsItsHeaterOnTheStove()
    {
        LoadStoveUser();

        Pick(boilTool);

        Assert.Same(pot, stoveUser.CurrentHeater.Value);
        Assert.Equal(HeatType.Boil, pot.HeatType.Value);
        Assert.Same(stove.transform, pot.HeatSource.Value);
        Assert.Same(stove.CookerAnchor, pot.GetComponent<MovableComponent>().MovableTarget.Value);
        Assert.Null(pan.HeatSource.Value);
        Assert.Same(pot.FirePlane, stove.Fire.collision.GetPlane(0));
        Assert.Equal(new[] { HeatType.Boil }, cookerUnits);
    }

    [Fact]
    public void OneToolAtATimeAndTheHeaterIsKeptWhenItSupportsTheNewHeat()
    {
        LoadStoveUser();
        Pick(boilTool);

        Pick(steamTool);
        Assert.False(boilTool.GetComponent<StageToggle>().IsOn);
        Assert.Same(pot, stoveUser.CurrentHeater.Value);
        Assert.Equal(HeatType.Steam, pot.HeatType.Value);

        Pick(fryTool);
        Assert.Same(pan, stoveUser.CurrentHeater.Value);
        Assert.Null(pot.HeatSource.Value);
        Assert.Same(stove.transform, pan.HeatSource.Value);
        Assert.Equal(new[] { HeatType.Boil, HeatType.Steam, HeatType.Fry }, cookerUnits);
    }

    [Fact]
    public void ArrivingAtTheStoveInStep2PicksThePanAndGoingHomeClearsIt()
    {
        LoadStoveUser();
        CameraTests.Rig.CameraTarget.Value = table;
        Host.Seconds(0.3f);
        navigation.CurrentStage.Value = new StepStage(Step.Step2, global::Stage.Stage1);

        CameraTests.Rig.CameraTarget.Value = stoveTarget;
        Host.Frames(2);
        Assert.Same(pan, stoveUser.CurrentHeater.Value);

        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Home, Vector3.zero);
        Host.Frames(2);
        Assert.Null(stoveUser.CurrentHeater.Value);
        Assert.Null(pan.HeatSource.Value);
        Assert.Equal(HeatType.None, cookerUnits[cookerUnits.Count - 1]);
    }
}
