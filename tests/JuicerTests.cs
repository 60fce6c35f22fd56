/*
 * Play-mode tests for the juicer: pieces dropped into the jar, the power button, processing that
 * fills a glass with the blended colour, draining, and emptying when the player leaves the
 * station. LoadJuicer builds everything inside the Smoothie scene, including two coloured pieces
 * added to a fruit container held by an inventory, and a dish with a glass absorber and a drink.
 * It also records speed-start and completion events as strings. Drop and Press are the inputs; the
 * tests then advance time and read component state.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class JuicerTests
{
    JuicerComponent juicer;
    FoodProcessorComponent processor;
    ProcessedLiquidComponent liquid;
    PowerSelectorComponent button;
    AbsorberComponent jar, glassAbsorber;
    DishComponent dish;
    LiquidComponent drink;
    ParticleSystem spray;
    CameraTarget juicerTarget, overview;
    readonly List<GameObject> pieces = new List<GameObject>();
    /// <summary>
    /// Events are stored as strings such as "Started 2", so their order and payloads can be checked
    /// with one equality assert.
    /// </summary>
    readonly List<string> events = new List<string>();

    /// <summary>The juicer (jar, blades at y 0, pieces and clip plane at y 0.3, one power button, liquid, spray), an orange and a kiwi piece held in an inventory, a dish with a glass and its drink, and the juicer systems.</summary>
    void LoadJuicer()
    {
        // Each of the six juicer systems is placed on its own object inside the load callback.
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Smoothie.unity", () =>
        {
            foreach (var type in new[] { typeof(JuicerSystem), typeof(FoodProcessingSystem), typeof(JuicerParticlesSystem), typeof(LiquidColorSystem), typeof(FinishJuicingSystem), typeof(ExitJuicerSystem) })
                new GameObject(type.Name).AddComponent(type);
            var go = new GameObject("Juicer");
            go.AddComponent<Animator>();
            go.AddComponent<StageToggle>();
            juicer = go.AddComponent<JuicerComponent>();
            processor = go.AddComponent<FoodProcessorComponent>();
            liquid = go.AddComponent<ProcessedLiquidComponent>();
            jar = new GameObject("Jar").AddComponent<AbsorberComponent>();
            jar.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // One trigger jar is shared by the juicer, processor and liquid, so a single trigger
            // enter reaches all three.
            juicer.Absorber = processor.Absorber = liquid.Absorber = jar;
            processor.ItemTarget = processor.Center = go.transform;
            processor.ClipPlane = new GameObject("ClipPlane").transform;
            // The clip plane sits at y 0.3, the same height the pieces start at.
            processor.ClipPlane.position = new Vector3(0, 0.3f, 0);
            liquid.LiquidRenderers = new Renderer[] { new GameObject("Liquid").AddComponent<MeshRenderer>() };
            liquid.TargetColor = new ColorReactiveProperty();
            liquid.CurrentColor = new ColorReactiveProperty();
            button = new GameObject("Power").AddComponent<PowerSelectorComponent>();
            button.gameObject.AddComponent<StageToggle>();
            button.Power = 1;
            juicer.PowerButtons = new[] { button };
            juicer.Particles = new GameObject("Particles").transform;
            spray = new GameObject("Spray").AddComponent<ParticleSystem>();
            spray.transform.SetParent(juicer.Particles);

            var fruit = new GameObject("Fruit").AddComponent<OutsideFoodComponent>();
            // The fruit container is held by an inventory; the pieces are added to it after Load,
            // once each piece's entity can be read.
            new GameObject("Inventory").AddComponent<InventoryComponent>().ItemContainer.Value = fruit;
            foreach (var color in new[] { Color.red, Color.yellow })
            {
                var piece = new GameObject("Piece");
                piece.transform.position = new Vector3(0, 0.3f, 0);
                piece.AddComponent<FoodTypeComponent>().Type = FoodType.Piece;
                piece.AddComponent<Rigidbody>();
                piece.AddComponent<BoxCollider>();
                piece.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Food"));
                // The first piece is red and the second yellow, and the target colour and spray
                // are checked against these two.
                piece.AddComponent<ColorComponent>().BlenderColor.Value = color;
                var slice = piece.AddComponent<SliceComponent>();
                // Each piece starts at volume 10, with StartingVolume and the current volume
                // equal.
                slice.StartingVolume = slice.Volume.Value = 10f;
                pieces.Add(piece);
            }

            dish = new GameObject("Dish").AddComponent<DishComponent>();
            dish.Ingredients = new List<Transform>();
            var glass = new GameObject("Glass").AddComponent<DishwareComponent>();
            glass.DishwareType = DishwareType.GlassPortion;
            glassAbsorber = new GameObject("GlassAbsorber").AddComponent<AbsorberComponent>();
            glassAbsorber.transform.SetParent(glass.transform);
            // The glass's container and interaction area are both its own absorber transform.
            glassAbsorber.Container.Value = glassAbsorber.InteractionArea.Value = glassAbsorber.transform;
            drink = new GameObject("Drink").AddComponent<LiquidComponent>();
            drink.gameObject.AddComponent<ColorComponent>();
            drink.Percent = new FloatReactiveProperty();

            juicerTarget = CameraTests.Target(CameraTargetTag.Blender, Vector3.zero, 0.1f);
            overview = CameraTests.Target(CameraTargetTag.Overview, Vector3.one, 0.1f);
            CameraTests.Rig.CameraTarget.Value = juicerTarget;
        });
        var fruitPieces = Object.FindObjectOfType<OutsideFoodComponent>().Pieces;
        foreach (var piece in pieces)
            fruitPieces.Add(piece.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity);
        var eventSystem = CameraTests.Streams.EventSystem;
        eventSystem.OnEvent<BlenderSpeedChangedAboveZeroEvent>().Subscribe(e => events.Add("Started " + e.Ingredients.Length));
        eventSystem.OnEvent<FoodProcessingCompleted>().Subscribe(e => events.Add("Completed " + e.Amount));
        Host.Seconds(0.2f);
    }

    void Drop(int count)
    {
        for (int i = 0; i < count; i++)
            Physics.SendTriggerEnter(jar.GetComponent<Collider>(), pieces[i].GetComponent<Collider>());
    }

    void Press()
    {
        // A press then release on the power button acts as one click.
        PointerInput.Down(button.gameObject);
        PointerInput.Up();
    }

    [Fact]
    public void JuicingEveryPieceFillsTheGlassWithTheirBlendedColourAndDrains()
    {
        LoadJuicer();
        Drop(2);
        var target = liquid.TargetColor.Value;
        // The target colour is the even mix of both piece colours, and both pieces are tracked.
        Assert.Equal(Color.Lerp(Color.red, Color.yellow, 0.5f), target);
        Assert.Equal(2, liquid.ItemColors.Count);

        Press();
        Assert.Equal(1f, juicer.Power.Value);
        // At power 1 the processing speed is 0.2, compared to four decimals; 3.5 seconds is then
        // enough to finish.
        Assert.Equal(0.2f, processor.CurrentProcessingSpeed.Value, 4);
        Host.Seconds(3.5f);

        Assert.Equal(0f, juicer.Power.Value);
        Assert.False(button.GetComponent<StageToggle>().IsOn);
        // After juicing, the power button is off, and the spray takes one of the piece colours.
        // The pieces have moved from the jar to the glass and are hidden, and the drink shows the
        // target colour at 100%.
        Assert.Contains(spray.main.startColor.Evaluate(0f, 0f), new[] { Color.red, Color.yellow });
        Assert.Empty(jar.Items);
        Assert.Equal(pieces, glassAbsorber.Items);
        Assert.Equal(2, dish.Ingredients.Count);
        Assert.All(pieces, p => Assert.False(p.activeSelf));
        Assert.Equal(target, drink.GetComponent<ColorComponent>().BlenderColor.Value);
        Assert.Equal(1f, drink.Percent.Value);
        // The order is exactly one start with two ingredients, then one completion with amount 1.
        Assert.Equal(new[] { "Started 2", "Completed 1" }, events);

        // The juicer's animator is set to emptying, and 3.1 seconds later the processed amount is
        // back to 0.
        Assert.True(juicer.GetComponent<Animator>().GetBool(AnimatorParameters.IsEmptying));
        Host.Seconds(3.1f);
        Assert.Equal(0f, processor.ProcessedAmount.Value);
    }

    [Fact]
    public void PowerWaitsForEveryPieceAndLeavingForTheOverviewEmptiesTheJuicer()
    {
        LoadJuicer();
        Drop(1);
        // With only one of the two pieces in the jar, pressing leaves the power at 0.
        Press();
        Assert.Equal(0f, juicer.Power.Value);

        Drop(2);
        Press();
        Host.Seconds(1f);
        Assert.Equal(1f, juicer.Power.Value);
        Assert.True(processor.ProcessedAmount.Value > 0f);

        // Switching to the overview target resets power, amounts and the button at once, with no
        // frame in between.
        CameraTests.Rig.CameraTarget.Value = overview;
        Assert.Equal(0f, juicer.Power.Value);
        Assert.Equal(0f, processor.CurrentAmount.Value);
        Assert.Equal(0f, processor.ProcessedAmount.Value);
        Assert.False(button.GetComponent<StageToggle>().IsOn);
    }
}
