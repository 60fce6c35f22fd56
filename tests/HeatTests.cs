/*
 * Exercises the stove knob, the choice of heater on the stove, the heating of pans and food, and
 * the wok stage flow, each through scenes built by nested loaders. LoadStove builds the stove,
 * records click and heat-change events, and moves the camera to the stove. LoadStoveUser adds a
 * pan, a pot and three tool buttons. LoadCooking adds the heating, temperature, heatable and
 * colour systems with a steak in the pan, and LoadWok adds a heatable sauce with the wok panels.
 * Each loader passes its build step down to the one below, so everything is created in one scene
 * build.
 */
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
    /// <summary>
    /// These lists are filled by the event subscriptions in LoadStove, in the order the events are
    /// published.
    /// </summary>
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
            // Index 0 is the material expected while the stove is lit and index 1 while it is off,
            // as the Light asserts in the first test show.
            stove.LightMaterials = new[] { new Material(Shader.Find("Lit")) { name = "On" }, new Material(Shader.Find("Lit")) { name = "Off" } };
            stove.TuningAngle = 30f;
            // With maxHeat 9 each knob turn adds a third: the heat goes 3, 6, 9, then back to 0 on
            // the fourth turn.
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
        // The camera is moved to the stove and given 0.3 s to arrive, since the knob only responds
        // while the camera is there, as AwayFromTheStove shows.
        CameraTests.Rig.CameraTarget.Value = stoveTarget;
        Host.Seconds(0.3f);
    }

    void TurnKnob()
    {
        PointerInput.Click(stove.Button.gameObject);
        // The 0.2 s wait after each click lets the stove system apply the new heat before the
        // asserts read it.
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
        // The expected strengths follow heat / 3 − 0.5 for each lit step (3 → 0.5, 6 → 1.5, 9 →
        // 2.5) and are 0 once the stove is off.
        Assert.Equal(new[] { 0.5f, 1.5f, 2.5f, 0f }, strengths);
    }

    void Swipe(float degrees)
    {
        // The press starts 50 pixels right of the knob's screen point and is released at that
        // offset rotated by the given degrees about the screen normal. Positive degrees therefore
        // sweep counter-clockwise around the knob.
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
        // A swipe of −90 is clockwise and 20 falls short of the 30 degree TuningAngle, so neither
        // changes the heat. The 60 degree swipe below exceeds it and raises the heat to 3.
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

        // Moving the camera to the table turns a lit stove off, and a click made there is ignored.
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
        // FirePlane and HeatOrigin both use the heater's own transform, so the heat plane moves
        // and tilts with the heater, which ATiltedPanHeatsAlongItsTiltedPlane relies on.
        heater.FirePlane = heater.transform;
        heater.HeatOrigin = heater.transform;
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
    void LoadStoveUser(System.Action build = null)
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
            if (build != null) build();
        });
        // Records every CookerUnitChangedEvent so tests can check the order of the heat types
        // chosen.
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
        // Picking the boil tool puts the pot on the stove. Its heat source becomes the stove, it
        // moves to CookerAnchor, and the fire's first collision plane becomes the pot's FirePlane,
        // while the pan is left unheated.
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

        // The pot supports Steam as well, so picking steam keeps the pot and only changes its
        // HeatType, while the boil tool's toggle goes off.
        Pick(steamTool);
        Assert.False(boilTool.GetComponent<StageToggle>().IsOn);
        Assert.Same(pot, stoveUser.CurrentHeater.Value);
        Assert.Equal(HeatType.Steam, pot.HeatType.Value);

        // Only the pan supports Fry, so it replaces the pot, and the pot loses its heat source.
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
        // Step2 is set while the camera is at the table, so the arrival at the stove that follows
        // is what picks the pan.
        navigation.CurrentStage.Value = new StepStage(Step.Step2, global::Stage.Stage1);

        CameraTests.Rig.CameraTarget.Value = stoveTarget;
        Host.Frames(2);
        Assert.Same(pan, stoveUser.CurrentHeater.Value);

        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Home, Vector3.zero);
        Host.Frames(2);
        Assert.Null(stoveUser.CurrentHeater.Value);
        Assert.Null(pan.HeatSource.Value);
        // Leaving for home empties the stove, and None is the last heat type published.
        Assert.Equal(HeatType.None, cookerUnits[cookerUnits.Count - 1]);
    }

    HeatableComponent steak;
    AbsorberComponent panContents;
    TemperatureComponent panTemperature;

    /// <summary>A steak whose mesh has one vertex on the pan's heat plane and one far above it.</summary>
    static HeatableComponent Food(string name, FoodType type, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        // With the food at the origin, vertex 0 lies on the pan's heat plane and vertex 1 sits 1
        // unit above it, well beyond the HeatDepth of 0.1 set in LoadCooking.
        go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up } };
        // The shader exposes _Curing and _Overlay, the two properties the colour asserts read.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Create("Food", "_Curing", "_Overlay"));
        go.AddComponent<ColorComponent>();
        go.AddComponent<FoodTypeComponent>().Type = type;
        return go.AddComponent<HeatableComponent>();
    }

    /// <summary>The stove and its user, with the heating, temperature, heatable and colour systems; a steak in the pan.</summary>
    void LoadCooking(System.Action build = null)
    {
        LoadStoveUser(() =>
        {
            new GameObject("HeatingSystem").AddComponent<HeatingSystem>();
            new GameObject("TemperatureSystem").AddComponent<TemperatureSystem>();
            new GameObject("HeatableSystem").AddComponent<HeatableSystem>();
            new GameObject("ColorSystem").AddComponent<ColorSystem>();
            pan.HeatDepth = 0.1f;
            panTemperature = pan.gameObject.AddComponent<TemperatureComponent>();
            panContents = new GameObject("Contents").AddComponent<AbsorberComponent>();
            panContents.transform.SetParent(pan.transform);
            steak = Food("Steak", FoodType.Steak, Vector3.zero);
            // Adding the steak to the absorber under the pan is what makes it part of the pan's
            // contents.
            panContents.Items.Add(steak.gameObject);
            if (build != null) build();
        });
    }

    [Fact]
    public void APanOnALitStoveHeatsUpAndHeatsTheFoodInIt()
    {
        LoadCooking();
        Pick(fryTool);
        TurnKnob();
        Host.Seconds(0.5f);

        // One knob turn gives heat 3, which the pan takes as its HeatIntensity. After 0.5 s the
        // pan's temperature is expected to have reached 1.
        Assert.Equal(3f, pan.HeatIntensity.Value);
        Assert.Same(pan, steak.Heater.Value);
        Assert.Equal(1f, panTemperature.Temperature.Value, 3);
    }

    [Fact]
    public void LiftedOrTurnedOffThePanStopsHeatingAndCools()
    {
        LoadCooking();
        Pick(fryTool);
        TurnKnob();
        Host.Seconds(0.5f);

        // Raising the pan by 1 unit takes it off the stove, so its intensity is 0 after one frame
        // and the steak's FriedPercent stops rising.
        pan.transform.position = new Vector3(0, 1, 0);
        Host.Frame();
        Assert.Equal(0f, pan.HeatIntensity.Value);
        var fried = steak.FriedPercent.Value;
        Host.Seconds(0.5f);
        Assert.Equal(fried, steak.FriedPercent.Value);
        // Cooling is gradual: half a second after lifting, the temperature lies between 0.1 and
        // 0.9, and 5 s after lifting it is back at 0.
        Assert.InRange(panTemperature.Temperature.Value, 0.1f, 0.9f);

        Host.Seconds(4.5f);
        Assert.Equal(0f, panTemperature.Temperature.Value);
    }

    /// <summary>
    /// Reads _Curing from the renderer's property block rather than from the material.
    /// </summary>
    static float Curing(Component food)
    {
        var block = new MaterialPropertyBlock();
        food.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        return block.GetFloat("_Curing");
    }

    [Fact]
    public void FryingBrownsTheVerticesNearTheHeatThenBurnsThemAndTintsTheFood()
    {
        LoadCooking();
        Pick(fryTool);
        TurnKnob();
        Host.Seconds(0.5f);

        var colors = steak.GetComponent<MeshFilter>().mesh.colors;
        // Vertex 0, on the heat plane, is fully browned while vertex 1 is untouched, so one of the
        // two vertices gives a FriedPercent of 0.5.
        Assert.Equal(1f, colors[0].g);
        Assert.Equal(0f, colors[1].g);
        Assert.Equal(0.5f, steak.FriedPercent.Value, 4);
        Assert.InRange(steak.BurntPercent.Value, 0.01f, 0.49f);
        Assert.Equal(0f, steak.GrilledPercent.Value);
        // CookedPercent is expected to be 0.25 + 0.5 × burnt and _Curing twice that, clamped to
        // 0..1. For example, burnt 0.2 gives cooked 0.35 and curing 0.7.
        Assert.Equal(0.25f + 0.5f * steak.BurntPercent.Value, steak.CookedPercent.Value, 4);
        Assert.Equal(Mathf.Clamp01(2 * steak.CookedPercent.Value), Curing(steak), 4);
        var overlay = steak.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_Overlay");
        // The overlay is copied from the ColorComponent's base colour and must not stay clear.
        Assert.Equal(steak.GetComponent<ColorComponent>().BaseColor.Value, overlay);
        Assert.NotEqual(Color.clear, overlay);
    }

    [Fact]
    public void BoilingWaitsForTheWaterToWarm()
    {
        HeatableComponent pasta = null;
        LoadCooking(() =>
        {
            var water = new GameObject("Water").AddComponent<PotWaterComponent>();
            water.transform.SetParent(pot.transform);
            water.Temperature = pot.gameObject.AddComponent<TemperatureComponent>();
            // A HeatingSpeed of 0.1 warms the water slowly, so boiling is still 0 right after the
            // knob turn and only partly done after 2 s.
            water.Temperature.HeatingSpeed = 0.1f;
            var contents = new GameObject("Contents").AddComponent<AbsorberComponent>();
            contents.transform.SetParent(pot.transform);
            pasta = Food("Penne", FoodType.Penne, Vector3.zero);
            contents.Items.Add(pasta.gameObject);
        });

        Pick(boilTool);
        TurnKnob();
        Assert.Equal(0f, pasta.BoiledPercent.Value);
        Host.Seconds(2f);
        Assert.InRange(pasta.BoiledPercent.Value, 0.03f, 0.6f);
        // Boiled food is expected to count for half of CookedPercent.
        Assert.Equal(0.5f * pasta.BoiledPercent.Value, pasta.CookedPercent.Value, 4);
    }

    [Fact]
    public void APieceGetsItsOwnTintedMaterialAndARecoveredOneIsTintedAgain()
    {
        HeatableComponent piece = null;
        Material shared = null;
        LoadCooking(() =>
        {
            piece = Food("Piece", FoodType.Piece, Vector3.zero);
            shared = piece.GetComponent<MeshRenderer>().sharedMaterial;
            panContents.Items.Add(piece.gameObject);
        });
        Pick(fryTool);
        TurnKnob();
        Host.Seconds(0.5f);

        var renderer = piece.GetComponent<MeshRenderer>();
        // The piece's renderer receives its own material, and the shared material stays untinted.
        Assert.NotSame(shared, renderer.sharedMaterial);
        Assert.Equal(Color.clear, shared.GetColor("_Overlay"));
        // Wiping the overlay and the property block removes the tint. Publishing
        // RecoverIngredientEvent for the piece's entity is then expected to restore both with no
        // frame in between.
        renderer.sharedMaterial.SetColor("_Overlay", Color.clear);
        renderer.SetPropertyBlock(new MaterialPropertyBlock());
        var entity = piece.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
        ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>().Publish(new RecoverIngredientEvent(entity));
        Assert.Equal(piece.GetComponent<ColorComponent>().BaseColor.Value, renderer.sharedMaterial.GetColor("_Overlay"));
        Assert.Equal(Mathf.Clamp01(2 * piece.CookedPercent.Value), Curing(piece), 4);
    }

    DeformableSauceComponent wokSauce;
    StageToggle stagePanel, overviewPanel, ricePlate;
    CondimentTarget rice;

    static StageToggle Toggle(string path)
    {
        Transform parent = null;
        // Builds a chain of GameObjects from the slash-separated path, each one parented to the
        // one before. The StageToggle goes on the last one, so the names and nesting match paths
        // such as Canvas/StagePanel.
        foreach (var name in path.Split('/'))
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent);
            parent = t;
        }
        return parent.gameObject.AddComponent<StageToggle>();
    }

    /// <summary>The stove with a wok sauce on it, the heat-sauce and wok stage systems, the wok's panels and the rice target.</summary>
    void LoadWok()
    {
        LoadStove(() =>
        {
            new GameObject("HeatSauceSystem").AddComponent<HeatSauceSystem>();
            new GameObject("WokStageSystem").AddComponent<WokStageSystem>();
            wokSauce = new GameObject("WokSauce").AddComponent<DeformableSauceComponent>();
            wokSauce.gameObject.AddComponent<HeatableComponent>();
            stagePanel = Toggle("Canvas/StagePanel");
            overviewPanel = Toggle("Canvas/OverviewPanel");
            ricePlate = Toggle("RicePlate/MoveToOrigin");
            rice = new GameObject("RiceTarget").AddComponent<CondimentTarget>();
            rice.Type = ContainerType.Rice;
        });
    }

    [Fact]
    public void TheLitStoveCooksTheSauceByItsHeat()
    {
        LoadWok();
        var heatable = wokSauce.GetComponent<HeatableComponent>();

        TurnKnob();
        TurnKnob();
        // The first two turns spend 0.2 s at heat 3 and 0.2 s at heat 6, and the next two spend
        // 0.2 s at heat 9 and 0.2 s off. Both pairs total 1.8 in heat × seconds and each adds
        // 0.09, consistent with cooking in proportion to heat and time.
        Assert.Equal(0.09f, heatable.CookedPercent.Value, 4);
        TurnKnob();
        TurnKnob();
        Assert.Equal(0.18f, heatable.CookedPercent.Value, 4);
    }

    [Fact]
    public void TheWokStagePanelWaitsForTheSauceToCookThenForTheRice()
    {
        LoadWok();
        SauceTests.Progress(Step.Step1, Stage.Stage1, RecipeType.Wok);
        TurnKnob();
        // In Step1 the stage panel stays off while the stove is lit. It opens only once the sauce
        // is Completed and another knob turn follows.
        Assert.False(stagePanel.IsOn);
        wokSauce.State.Value = SauceState.Completed;
        TurnKnob();
        Assert.True(stagePanel.IsOn);

        SauceTests.Progress(Step.Step3, Stage.Stage1, RecipeType.Wok);
        Assert.False(stagePanel.IsOn);
        var bowl = new GameObject("RiceBowl");
        // In Step3 the stage panel and the rice plate wait for a condiment to be placed on the
        // rice target.
        rice.Condiment.Value = bowl;
        Assert.True(stagePanel.IsOn);
        Assert.True(ricePlate.IsOn);

        // Publishing the sauce's entity as restarted and faded is expected to destroy the rice
        // bowl by the next frame.
        CameraTests.Streams.RecipeRestartedAndFaded.Value = wokSauce.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
        Host.Frame();
        Assert.True(bowl == null);
    }

    [Fact]
    public void AToolNoHeaterTakesLeavesTheStoveEmptyAndTheOthersStillWork()
    {
        SwitchPanComponent grillTool = null;
        LoadStoveUser(() => grillTool = Tool(HeatType.Grill));

        Pick(grillTool);
        // No heater supports Grill, so picking that tool leaves the stove empty, and a later pick
        // still works.
        Assert.Null(stoveUser.CurrentHeater.Value);
        Pick(fryTool);
        Assert.Same(pan, stoveUser.CurrentHeater.Value);
    }

    [Fact]
    public void ATiltedPanHeatsAlongItsTiltedPlane()
    {
        LoadCooking();
        Pick(fryTool);
        TurnKnob();
        Host.Seconds(0.5f);

        // Rotating the pan 90° about z tilts its heat plane, which is expected to start browning
        // vertex 1 as well.
        pan.transform.rotation = Quaternion.Euler(0, 0, 90);
        Host.Seconds(0.5f);
        Assert.InRange(steak.GetComponent<MeshFilter>().mesh.colors[1].g, 0.1f, 1f);
    }
}
