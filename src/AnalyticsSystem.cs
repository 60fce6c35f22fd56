/*
 * Reports gameplay milestones to Flurry through DPAnalytics by subscribing, in OnEnable, to
 * streams exposed by the injected StreamSystem. Camera events produce a workstation event. Tool
 * changes produce one event per station, but only while the tracked progression step is Step2.
 * Recipe start, restart and completion each produce an event naming the recipe. Two local
 * variables captured by the lambdas carry state between emissions: the last idle camera target and
 * the current progression step.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Collections.Generic;
using UniRx;
using Zenject;
using DRATEREX.Base;

public class AnalyticsSystem : SystemBehaviour
{
	[Inject] StreamSystem StreamSystem { get; set; }

    public override void OnEnable()
    {
        base.OnEnable();

        // Captured by the camera subscription and updated on every idle emission, so it holds the
        // target the camera last settled on.
        var previousTarget = CameraTargetTag.None;

        StreamSystem.CameraStream
            .Where(cc => cc.State.Value == CameraState.Idle)
            .Subscribe(camera =>
            {
                CameraTargetTag t = camera.CameraTarget.Value.Type;
                // A workstation is logged only when the camera settles on it straight after
                // resting at None. For example, None then Stove logs Stove, but Stove then Oven
                // logs nothing, and Oven is logged only after a return to None.
                if (previousTarget == CameraTargetTag.None)
                {
                    if (t == CameraTargetTag.Fridge || t == CameraTargetTag.Stove
                        || t == CameraTargetTag.Slice || t == CameraTargetTag.Oven
                        || t == CameraTargetTag.Barbecue || t == CameraTargetTag.Blender
                        || t == CameraTargetTag.TrashBin)
                    {
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add(WORKSTATION_NAME, CameraTargetUtilities.AsString(t));
                        DPAnalytics.LogEventFlurry(WORKSTATION_USED, parameters);
                    }
                }
                // Updated for every idle target, including targets that are not workstations, so
                // any non-None target in between also suppresses the next workstation log.
                previousTarget = camera.CameraTarget.Value.Type;
            })
			.AddTo(Disposer);

        // Starts at None, so tool events that arrive before the first progression emission fail
        // the Step2 checks below and are dropped.
        Step currentStep = Step.None;

        StreamSystem.ProgressionStream
            .Subscribe(e =>
            {
                // Only records the step; the tool filters read it when each tool event arrives, so
                // a step change applies to the very next event.
                currentStep = e.State.Step;
            })
            .AddTo(Disposer);

        // The four tool subscriptions share one pattern: drop the None type, require Step2, then
        // send the type's string form under TOOLUSED with a per-station event name.
        StreamSystem.KnifeChangingStream
            .Where(e => e.Type != KnifeType.None && currentStep == Step.Step2)
            .Subscribe(e =>
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(TOOLUSED, KnifeTypeUtilites.AsString(e.Type));
                DPAnalytics.LogEventFlurry(CUTTINGBOARD_TOOLS, parameters);
            })
            .AddTo(Disposer);
        
        StreamSystem.OvenToolStream
            .Where(e => e.Type != OvenToolType.None && currentStep == Step.Step2)
            .Subscribe(e =>
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(TOOLUSED, OvenToolUtilities.AsString(e.Type));
                DPAnalytics.LogEventFlurry(OVEN_TOOLS, parameters);
            })
            .AddTo(Disposer);

        StreamSystem.BBQToolStream
            .Where(e => e.ToolType != BarbecueToolType.None && currentStep == Step.Step2)
            .Subscribe(e =>
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(TOOLUSED, BarbecueToolUtilities.AsString(e.ToolType));
                DPAnalytics.LogEventFlurry(BBQ_TOOLS, parameters);
            })
            .AddTo(Disposer);

        StreamSystem.CookerUnitStream
            .Where(e => e.HeatType != HeatType.None && currentStep == Step.Step2)
            .Subscribe(e =>
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(TOOLUSED, HeatTypeUtilities.AsString(e.HeatType));
                DPAnalytics.LogEventFlurry(STOVE_TOOLS, parameters);
            })
            .AddTo(Disposer);

        // The three recipe subscriptions differ only in event name; each drops null entities,
        // reads the name from RecipeTagComponent and sends it under RECIPE_NAME.
        StreamSystem.RecipeStartedAndFaded
            .Where(e => { return e != null; })
            .Subscribe(e =>
            {
                RecipeTagComponent recipeTag = e.GetComponent<RecipeTagComponent>();

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(RECIPE_NAME, RecipeUtilities.AsString(recipeTag.RecipeName));
                DPAnalytics.LogEventFlurry(RECIPE_CHOSEN, parameters);
            })
            .AddTo(Disposer);

        StreamSystem.RecipeRestartedAndFaded
            .Where(e => { return e != null; })
            .Subscribe(e =>
            {
                RecipeTagComponent recipeTag = e.GetComponent<RecipeTagComponent>();

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(RECIPE_NAME, RecipeUtilities.AsString(recipeTag.RecipeName));
                DPAnalytics.LogEventFlurry(RECIPE_RESTARTED, parameters);
            })
            .AddTo(Disposer);

        StreamSystem.RecipeCompletedAndFaded
            .Where(e => { return e != null; })
            .Subscribe(e =>
            {
                RecipeTagComponent recipeTag = e.GetComponent<RecipeTagComponent>();

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(RECIPE_NAME, RecipeUtilities.AsString(recipeTag.RecipeName));
                DPAnalytics.LogEventFlurry(RECIPE_COMPLETED, parameters);
            })
            .AddTo(Disposer);
    }

    /// <summary>
    /// Names such as WORKSTATION_USED, CUTTINGBOARD_TOOLS and RECIPE_CHOSEN identify events, while
    /// WORKSTATION_NAME, TOOLUSED and RECIPE_NAME are the single key in each event's parameters.
    /// </summary>
    public const string WORKSTATION_USED = "WorkStation_Used"; //Which work stations are used the most
    public const string WORKSTATION_NAME = "WorkStation_Name"; //Which work stations are used the most

    public const string CUTTINGBOARD_TOOLS = "CuttingBoard_Tools"; //Which tools are picked up the most
    public const string OVEN_TOOLS = "Oven_Tools"; //Which tools are picked up the most
    public const string BBQ_TOOLS = "BBQ_Tools"; //Which tools are picked up the most
    public const string STOVE_TOOLS = "Stove_Tools"; //Which tools are picked up the most
    /// <summary>
    /// Shared by all four tool events, so only the event name tells which station a tool belongs
    /// to.
    /// </summary>
    public const string TOOLUSED = "ToolUsed"; //Which tools are picked up the most

    public const string RECIPE_CHOSEN = "Recipe_Chosen";    //What recipe is picked and played
    public const string RECIPE_RESTARTED = "Recipe_Restarted";    //What recipe is picked and played
    public const string RECIPE_COMPLETED = "Recipe_Completed";    //What recipe is finished and how many times
    public const string RECIPE_NAME = "Recipe_Name";    //Name of the recipe
}
