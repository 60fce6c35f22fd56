/*
 * Checks that gameplay events reach the analytics log. LoadKitchen builds a kitchen with the
 * stream and analytics systems, a camera and a Salad recipe, and must run first because it fills
 * the fields the helpers use. The tests then drive camera moves, stage changes and tool events
 * through the shared event system. They compare the log, flattened to strings, with the expected
 * entries in order.
 */
using System.Linq;
using AlphaECS;
using DRATEREX.Base;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
    IEventSystem events;
    CameraComponent camera;
    StageNavigationComponent recipe;

    void LoadKitchen()
    {
        GameHost.Start();
        GameHost.Load("Assets/Kitchen.unity", () =>
        {
            new GameObject("Systems", typeof(StreamSystem), typeof(AnalyticsSystem));
            camera = new GameObject("Camera", typeof(Camera)).AddComponent<CameraComponent>();
            recipe = new GameObject("Salad", typeof(RecipeTagComponent)).AddComponent<StageNavigationComponent>();
            recipe.GetComponent<RecipeTagComponent>().RecipeName = RecipeType.Salad;
        });
        events = ProjectInstaller.Container.Resolve<IEventSystem>();
    }

    /// <summary>The camera moves to the station and settles there, as the camera system does.</summary>
    void MoveCamera(CameraTargetTag station)
    {
        // Setting the target between Transitioning and Idle puts the new target in place before
        // the Idle value arrives.
        var target = new GameObject(station.ToString()).AddComponent<CameraTarget>();
        target.Type = station;
        camera.State.Value = CameraState.Transitioning;
        camera.CameraTarget.Value = target;
        camera.State.Value = CameraState.Idle;
    }

    void AtStep(Step step)
    {
        // Publishes Stage1 of the given step for Salad, with the camera idle at Slice and no
        // target object.
        events.Publish(new StageNavigationEvent(new StepStage(step, Stage.Stage1), RecipeType.Salad, CameraState.Idle, null, CameraTargetTag.Slice));
    }

    /// <summary>
    /// Each entry becomes its key, a space, then its parameters as name=value joined by commas,
    /// e.g. "Oven_Tools ToolUsed=Skewer".
    /// </summary>
    string[] Logged { get { return DPAnalytics.Logged.Select(e => e.Key + " " + string.Join(",", e.Value.Select(p => p.Key + "=" + p.Value))).ToArray(); } }

    [Fact]
    public void StationsToolsAndRecipesAreSentToAnalytics()
    {
        LoadKitchen();
        MoveCamera(CameraTargetTag.Stove);
        recipe.CurrentStage.Value = new StepStage(Step.Step2, Stage.Stage1);
        MoveCamera(CameraTargetTag.Slice);
        AtStep(Step.Step2);
        events.Publish(new KnifeChangedEvent(KnifeType.Cleaver));
        events.Publish(new CookerUnitChangedEvent(HeatType.Fry));

        // Only one station entry is expected, for Stove, although the camera also settles at Slice
        // after the recipe reaches Step2.
        Assert.Equal(new[]
        {
            "WorkStation_Used WorkStation_Name=Stove",
            "Recipe_Chosen Recipe_Name=Salad",
            "CuttingBoard_Tools ToolUsed=Cleaver",
            "Stove_Tools ToolUsed=Fry",
        }, Logged);
    }

    [Fact]
    public void ToolsCountOnlyWhenPickedDuringStep2()
    {
        LoadKitchen();
        // This Grill pick comes before any Step2 event, and the None picks carry no tool, so
        // Skewer is the only expected entry. The Cleaver pick after Step3 is not logged either.
        events.Publish(new OvenToolChangedEvent(OvenToolType.Grill));
        AtStep(Step.Step2);
        events.Publish(new OvenToolChangedEvent(OvenToolType.None));
        events.Publish(new BBQToolChangedEvent(BarbecueToolType.None));
        events.Publish(new OvenToolChangedEvent(OvenToolType.Skewer));
        AtStep(Step.Step3);
        events.Publish(new KnifeChangedEvent(KnifeType.Cleaver));

        Assert.Equal(new[] { "Oven_Tools ToolUsed=Skewer" }, Logged);
    }
}
