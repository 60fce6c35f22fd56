/*
 * Checks how the pasta system drives a pasta through a pasta recipe. A pasta is spawned from the
 * prefab at the first stage and its state advances with each later step. It is removed two frames
 * after it is served by deactivation, but it survives while a different recipe progresses. It is
 * cleared when another recipe starts. LoadPasta builds the system, the prefab, a stove user and a
 * boiling pot inside the kitchen scene callback, and build lets a test add more before play.
 */
using UniRx;
using UnityEngine;
using Xunit;

public class PastaTests
{
    PastaSystem pastaSystem;
    StoveUserComponent stoveUser;
    HeaterComponent pot;

    /// <summary>The pasta system with its pasta prefab, the stove user and a pot set to boil.</summary>
    void LoadPasta(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            pastaSystem = new GameObject("PastaSystem").AddComponent<PastaSystem>();
            var prefabs = new GameObject("Prefabs");
            // The prefab sits under an inactive parent, so it is inactive in the hierarchy;
            // Pasta's FindObjectOfType skips inactive objects and finds only a spawned copy.
            prefabs.SetActive(false);
            pastaSystem.PastaPrefab = new GameObject("Pasta");
            pastaSystem.PastaPrefab.transform.SetParent(prefabs.transform);
            pastaSystem.PastaPrefab.AddComponent<PastaComponent>();
            stoveUser = new GameObject("StoveUser").AddComponent<StoveUserComponent>();
            pot = new GameObject("Pot").AddComponent<HeaterComponent>();
            pot.HeatType = new HeatTypeReactiveProperty(HeatType.Boil);
            if (build != null) build();
        });
    }

    static void Progress(Step step, Stage stage, RecipeType recipe = RecipeType.Pasta)
    {
        // Steps are advanced through SauceTests.Progress, so both recipe tests drive stages the
        // same way.
        SauceTests.Progress(step, stage, recipe);
    }

    static PastaComponent Pasta()
    {
        // Returns the first active PastaComponent, or null when no spawned pasta is active.
        return Object.FindObjectOfType<PastaComponent>();
    }

    [Fact]
    public void ThePastaFollowsTheRecipeAndGoesOnceServed()
    {
        LoadPasta();

        Progress(Step.Step1, Stage.Stage1);
        var pasta = Pasta();
        Assert.Equal(PastaState.Raw, pasta.State.Value);
        Assert.Same(pot, stoveUser.CurrentHeater.Value);

        // Six further steps; after the i-th the state must be PastaState value i + 1. For example,
        // i = 2 (Step3, Stage1) expects state 3.
        var steps = new[] { (Step.Step1, Stage.Stage2), (Step.Step1, Stage.Stage3), (Step.Step3, Stage.Stage1), (Step.Step3, Stage.Stage2), (Step.Step3, Stage.Stage3), (Step.Step4, Stage.Stage1) };
        for (int i = 0; i < steps.Length; i++)
        {
            Progress(steps[i].Item1, steps[i].Item2);
            Assert.Equal((PastaState)(i + 1), pasta.State.Value);
        }

        // Deactivating the pasta counts as serving it; two frames later it is destroyed, which
        // Unity's overloaded == reports as null.
        pasta.gameObject.SetActive(false);
        Host.Frames(2);
        Assert.True(pasta == null);
    }

    [Fact]
    public void OnePastaIsKeptUntilServedAndAnotherRecipeClearsIt()
    {
        LoadPasta();
        Progress(Step.Step1, Stage.Stage1);
        var pasta = Pasta();
        Progress(Step.Step1, Stage.Stage2);
        // A Salad step does not move the pasta, which stays at AddedPastas from the step before.
        Progress(Step.Step2, Stage.Stage1, RecipeType.Salad);
        Assert.Equal(PastaState.AddedPastas, pasta.State.Value);

        pasta.gameObject.SetActive(false);
        Host.Frames(2);
        // This time it is not destroyed, because the recipe did not reach the served stage.
        // Reactivating it and going back to Step1 Stage1 reuses the same pasta and resets it to
        // Raw.
        Assert.True(pasta != null);
        pasta.gameObject.SetActive(true);
        Progress(Step.Step1, Stage.Stage1);
        Assert.Same(pasta, Pasta());
        Assert.Equal(PastaState.Raw, pasta.State.Value);

        var recipe = new GameObject("Salad");
        recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Salad;
        // Starting a different recipe through the shared stream clears the kept pasta within one
        // frame.
        CameraTests.Streams.RecipeStartedAndFaded.Value = recipe.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
        Host.Frame();
        Assert.True(pasta == null);
    }
}
