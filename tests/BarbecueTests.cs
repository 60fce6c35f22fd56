/*
 * Tests the barbecue station. LoadBarbecue builds the barbecue with heater, grill absorber,
 * animator, smoke and oil effects, the move panel, two tool buttons with prefabs under an inactive
 * parent, and a recipe at Step1. It then points the camera rig at the barbecue and waits 0.3 s.
 * Tap clicks a tool's button and runs a frame. The tests check the spawned tool, heat type and
 * depth, smoke shape, animator values set by the grill's contents, and that tools are destroyed at
 * the cleaning station.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BarbecueTests
{
    BarbecueComponent barbecue;
    HeaterComponent heater;
    AbsorberComponent grill;
    Animator barbecueAnimator, oilAnimator;
    ParticleSystem smoke;
    StageToggle movePanel;
    BarbecueToolComponent grillTool, skewerTool;
    CameraTarget barbecueTarget;
    StageNavigationComponent navigation;
    /// <summary>
    /// Filled by the subscription in LoadBarbecue, in publish order.
    /// </summary>
    readonly List<BarbecueToolType> changed = new List<BarbecueToolType>();

    /// <summary>
    /// Each tool gets its own prefab under the shared parent, plus a toggle, a collider and a UI
    /// button so a pointer click reaches it.
    /// </summary>
    static BarbecueToolComponent Tool(BarbecueToolType type, Transform prefabs)
    {
        var tool = new GameObject(type + "Tool").AddComponent<BarbecueToolComponent>();
        tool.ToolType = type;
        tool.ToolPrefab = new GameObject(type.ToString());
        tool.ToolPrefab.transform.SetParent(prefabs);
        tool.gameObject.AddComponent<StageToggle>();
        tool.gameObject.AddComponent<BoxCollider>();
        tool.gameObject.AddComponent<UnityEngine.UI.Button>();
        return tool;
    }

    /// <summary>The barbecue (heater, grill absorber, fire), its smoke and oil effects, the tool buttons and the move panel; a recipe started at the barbecue.</summary>
    void LoadBarbecue()
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("SwitchBarbequeToolSystem").AddComponent<SwitchBarbequeToolSystem>();
            new GameObject("BarbecueVFXSystem").AddComponent<BarbecueVFXSystem>();
            barbecueTarget = CameraTests.Target(CameraTargetTag.Barbecue, new Vector3(3, 1, 0), 0.1f);
            var go = new GameObject("Barbecue");
            barbecue = go.AddComponent<BarbecueComponent>();
            barbecue.FireParticlePrefab = new GameObject("Fire");
            heater = go.AddComponent<HeaterComponent>();
            // None is the only supported heat at first, so the tests can see the grill tool
            // overwrite it with Grill.
            heater.SupportedHeatTypes = new[] { HeatType.None };
            heater.HeatDepth = 0.1f;
            heater.HeatConductivity = 0.5f;
            go.AddComponent<StageToggle>();
            barbecueAnimator = go.AddComponent<Animator>();
            grill = new GameObject("Grill").AddComponent<AbsorberComponent>();
            grill.transform.SetParent(go.transform);
            var vfx = new GameObject("BarbecueVFX").AddComponent<BarbecueVFXComponent>();
            smoke = vfx.SmokeParticle = new GameObject("Smoke").AddComponent<ParticleSystem>();
            oilAnimator = vfx.gameObject.AddComponent<Animator>();
            movePanel = new GameObject("Container").AddComponent<StageToggle>();
            movePanel.transform.SetParent(new GameObject("BarbecuePanel").transform);
            var prefabs = new GameObject("Prefabs").transform;
            // The parent is inactive, so the prefabs under it are inactive too; the spawned copies
            // are expected to be active.
            prefabs.gameObject.SetActive(false);
            grillTool = Tool(BarbecueToolType.Grill, prefabs);
            skewerTool = Tool(BarbecueToolType.Skewer, prefabs);
            var recipe = new GameObject("Skewers");
            recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Wok;
            navigation = recipe.AddComponent<StageNavigationComponent>();
        });
        navigation.CurrentStage.Value = new StepStage(Step.Step1, global::Stage.Stage1);
        // Subscribes after the load, so only tool changes made by the tests are recorded.
        ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>().OnEvent<BBQToolChangedEvent>().Subscribe(e => changed.Add(e.ToolType));
        // Moving to the barbecue target and waiting 0.3 s lets the camera settle; the move panel
        // is then expected to be on.
        CameraTests.Rig.CameraTarget.Value = barbecueTarget;
        Host.Seconds(0.3f);
    }

    void Tap(Component tool)
    {
        PointerInput.Click(tool.gameObject);
        Host.Frame();
    }

    [Fact]
    public void TappingAToolPutsItOnTheBarbecueAndSetsItsHeat()
    {
        LoadBarbecue();
        Assert.True(movePanel.IsOn);

        Tap(grillTool);

        var tool = barbecue.CurrentTool.Value;
        // The instance is a clone of the Grill prefab, and the tool change is published once.
        Assert.Equal("Grill(Clone)", tool.name);
        Assert.True(tool.activeSelf);
        Assert.Equal(HeatType.Grill, heater.HeatType.Value);
        Assert.Equal(HeatType.Grill, heater.SupportedHeatTypes[0]);
        Assert.Equal(new[] { BarbecueToolType.Grill }, changed);
        // The grill tool also sets the smoke to a box shape of the expected scale.
        Assert.Equal(ParticleSystemShapeType.Box, smoke.shape.shapeType);
        Assert.Equal(new Vector3(0.25f, 0.35f, 0f), smoke.shape.scale);
    }

    [Fact]
    public void ASkewerFriesDeeperAndDripsOilByHowFullItIs()
    {
        LoadBarbecue();
        Tap(grillTool);
        var grillInstance = barbecue.CurrentTool.Value;

        Tap(skewerTool);
        // Switching tools deactivates the previous instance rather than destroying it. The skewer
        // sets Fry and a heat depth of 0.3, where setup gave 0.1.
        Assert.False(grillInstance.activeSelf);
        Assert.Equal(HeatType.Fry, heater.HeatType.Value);
        Assert.Equal(0.3f, heater.HeatDepth, 4);

        grill.Items.Add(new GameObject("Lamb"));
        grill.Items.Add(new GameObject("Pepper"));
        grill.Items.Add(new GameObject("Onion"));
        // With three items on the grill and intensity 1.2, the animator state is expected to be 3
        // and the oil fall ratio 0.5; clearing the items brings the ratio back to 0.
        heater.HeatIntensity.Value = 1.2f;
        Assert.Equal(3, barbecueAnimator.GetInteger(AnimatorParameters.BBQState));
        Assert.Equal(0.5f, oilAnimator.GetFloat(AnimatorParameters.FallOilRatio));
        grill.Items.Clear();
        Assert.Equal(0f, oilAnimator.GetFloat(AnimatorParameters.FallOilRatio));
    }

    [Fact]
    public void AtTheCleaningThePooledToolsAreDestroyed()
    {
        LoadBarbecue();
        var pool = Object.FindObjectOfType<SwitchBarbequeToolSystem>().transform;
        // Right after loading, both tool prefabs are pooled as children of the tool system's
        // object.
        Assert.Equal(2, pool.childCount);

        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Cleaning, Vector3.zero, 0.1f);
        Host.Seconds(0.3f);
        // Settling at the cleaning station is expected to empty the pool.
        Assert.Equal(0, pool.childCount);
    }

    [Fact]
    public void AtTheCleaningTheToolInUseIsDestroyedToo()
    {
        LoadBarbecue();
        Tap(grillTool);
        var pool = Object.FindObjectOfType<SwitchBarbequeToolSystem>().transform;

        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Cleaning, Vector3.zero, 0.1f);
        Host.Seconds(0.3f);
        // The pool also ends empty when a tool is in use. Tapping a tool after that must still
        // complete without an exception.
        Assert.Equal(0, pool.childCount);
        Tap(skewerTool);
    }
}
