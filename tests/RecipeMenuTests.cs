/*
 * Exercises the kitchen's recipe menu and the recipe flow around it. This covers page turning and
 * bookmarks, level unlocks, selecting and ordering a recipe, and moving the menu and camera for an
 * ordering customer. It also covers loading scenes, items and condiment boxes when a recipe
 * starts, restarts or completes, and the two-press reset and exit buttons. The internal static
 * helpers are shared with other test classes. Most tests start the host, build objects inside the
 * scene-load callback, then drive streams, events or clicks and advance Host frames or seconds
 * before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class RecipeMenuTests
{
    const string Kitchen = "Assets/Scenes/Kitchen.unity";

    /// <summary>
    /// The controller always has an "Idle" state plus the named ones, so Play and IsName checks on
    /// those names resolve; the new Animator is added to the owner.
    /// </summary>
    internal static Animator MakeAnimator(GameObject owner, params string[] states)
    {
        var controller = new RuntimeAnimatorController();
        controller.BaseLayer.AddState("Idle");
        foreach (var state in states) controller.BaseLayer.AddState(state);
        var animator = owner.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    [Fact]
    public void TheMenuOpensOnItsFirstPageAndTheButtonsAndBookmarksTurnItTwoRecipesAtATime()
    {
        GameHost.Start();
        Animator menu = null, next = null, back = null;
        var recipes = new List<RecipeContainerComponent>();
        BookmarkComponent bookmark = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("RecipeLayoutSystem").AddComponent<RecipeLayoutSystem>();
            menu = MakeAnimator(new GameObject("FoodMenu"), "IdleOpen");
            menu.gameObject.AddComponent<FoodMenuComponent>();
            // Anchor index 0 ends up at x 0 and index 1 at x 1 (i = 0 gives index 1 at x 1).
            // Recipes on the open spread take those x values, and the rest are parked at x 10.
            for (var i = 0; i < 2; i++)
            {
                var anchor = new GameObject("Anchor").AddComponent<RecipeAnchorComponent>();
                anchor.Index = new IntReactiveProperty(1 - i);
                anchor.transform.position = new Vector3(1 - i, 1, 0);
            }
            // Five recipes with indexes 0 to 4 give three spreads of two: 0–1, 2–3 and 4 alone.
            for (var i = 0; i < 5; i++)
            {
                recipes.Add(new GameObject("Recipe" + i).AddComponent<RecipeContainerComponent>());
                recipes[i].Index = i;
            }
            next = MakeAnimator(new GameObject("Next"), "Enabling", "Disabling");
            next.gameObject.AddComponent<FoodMenuTurnPageButton>().PagesToTurn = 1;
            back = MakeAnimator(new GameObject("Back"), "Enabling", "Disabling");
            back.gameObject.AddComponent<FoodMenuTurnPageButton>().PagesToTurn = -1;
            bookmark = new GameObject("Bookmark").AddComponent<BookmarkComponent>();
            bookmark.transform.localPosition = new Vector3(2, 0, 0);
            // The bookmark points at recipe 3 and starts at local x 2.
            bookmark.TargetRecipe = recipes[3];
        });
        var turned = 0;
        StationPanelTests.Events.OnEvent<FoodMenuPageTurnedEvent>().Subscribe(_ => turned++);

        // Publishing the menu's IdleOpen animator state opens the menu on its first spread, with
        // ordering on.
        StationPanelTests.Events.Publish(new AnimatorStateEvent(menu, AnimatorState.State, FoodMenuHashes.IdleOpen));
        Host.Frame();
        Assert.True(menu.GetComponent<FoodMenuComponent>().IsOrdering.Value);
        Assert.Equal(new[] { 0f, 1f, 10f, 10f, 10f }, recipes.Select(r => r.transform.position.x));

        PointerInput.Click(next.gameObject);
        // Next shows spread 2–3, and the back button plays Enabling since there is now a page
        // behind.
        Assert.Equal(new[] { 10f, 10f, 0f, 1f, 10f }, recipes.Select(r => r.transform.position.x));
        Assert.True(back.GetCurrentAnimatorStateInfo(0).IsName("Enabling"));
        PointerInput.Click(next.gameObject);
        // The second Next reaches the last spread, where recipe 4 is alone at x 0. Next plays
        // Disabling, and the bookmark, whose recipe is now behind, moves to x -2.
        Assert.Equal(0f, recipes[4].transform.position.x);
        Assert.True(next.GetCurrentAnimatorStateInfo(0).IsName("Disabling"));
        Assert.Equal(-2f, bookmark.transform.localPosition.x);
        // Three page-turned events are counted, one for the opening and one for each click.
        Assert.Equal(3, turned);

        // A bookmark opens the spread ending at its recipe; with an odd count the last spread may start there.
        PointerInput.Click(bookmark.gameObject);
        Assert.Equal(new[] { 10f, 10f, 0f, 1f, 10f }, recipes.Select(r => r.transform.position.x));
        Assert.Equal(2f, bookmark.transform.localPosition.x);

        // Ending ordering parks every recipe at x 10.
        menu.GetComponent<FoodMenuComponent>().IsOrdering.Value = false;
        Assert.All(recipes, r => Assert.Equal(10f, r.transform.position.x));
    }

    [Fact]
    public void RecipesUnlockAndBecomeTappableAtTheirLevel()
    {
        GameHost.Start();
        GameDataSystem gameData = null;
        UnlockableComponent pizza = null;
        GameHost.Load(Kitchen, () =>
        {
            gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            new GameObject("RecipeProgressionSystem").AddComponent<RecipeProgressionSystem>();
            // The recipe object carries the level and player data. The pizza item is matched to it
            // by the Pizza tag and needs level 3.
            var recipe = new GameObject("Pizza", typeof(LevelUpComponent), typeof(PlayerDataComponent));
            recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pizza;
            pizza = new GameObject("PizzaItem", typeof(InteractableComponent)).AddComponent<UnlockableComponent>();
            pizza.gameObject.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pizza;
            pizza.gameObject.AddComponent<LevelRequirementComponent>().RequiredLevel = 3;
        });
        // One frame lets the systems subscribe before the locked state is checked.
        Host.Frame();
        var interactable = pizza.GetComponent<InteractableComponent>().IsInteractable;
        Assert.False(pizza.IsUnlocked.Value);
        Assert.False(interactable.Value);

        // Interactability follows the player level both ways: level 3 unlocks and enables the
        // item, and dropping to 2 disables it again.
        gameData.PlayerLevel.Value = 3;
        Assert.True(pizza.IsUnlocked.Value);
        Assert.True(interactable.Value);
        gameData.PlayerLevel.Value = 2;
        Assert.False(interactable.Value);
    }

    internal static StageNavigationComponent Recipe(RecipeType type)
    {
        // The preference has two stages, Step.None then Step1; ordering the recipe is expected to
        // move it to Step1.
        var navigation = new GameObject(type.ToString()).AddComponent<StageNavigationComponent>();
        navigation.gameObject.AddComponent<RecipeTagComponent>().RecipeName = type;
        navigation.Preference = ScriptableObject.CreateInstance<StagePreference>();
        navigation.Preference.Stages.Add(new StagePreference.StageStep(Step.None, Stage.Stage1));
        navigation.Preference.Stages.Add(new StagePreference.StageStep(Step.Step1, Stage.Stage1));
        return navigation;
    }

    internal static void Tap(Component target)
    {
        // Four frames let handlers that wait after the click finish before a test asserts.
        PointerInput.Click(target);
        Host.Frames(4);
    }

    /// <summary>The recipe selection system and the order it makes each ordered dish for.</summary>
    internal static FoodOrderComponent Ordering()
    {
        var selection = new GameObject("RecipeSelectionSystem").AddComponent<RecipeSelectionSystem>();
        var order = new GameObject("Order").AddComponent<FoodOrderComponent>();
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var dish = new GameObject("Dish");
        dish.transform.SetParent(prefabs.transform);
        dish.AddComponent<DishComponent>();
        order.DishPrefab = dish;
        // The order component is put into the selection system's "FoodOrderComponent" field by
        // GameHost.SetField, since it is not linked otherwise here. The dish prefab sits under an
        // inactive parent, so only spawned dishes are active.
        GameHost.SetField(selection, "FoodOrderComponent", order);
        return order;
    }

    [Fact]
    public void TappingARecipeSelectsIt_TappingItAgainOrdersItsDishForTheCustomer()
    {
        GameHost.Start();
        StageNavigationComponent pasta = null, salad = null;
        FoodOrderComponent order = null;
        Animator menu = null;
        GameHost.Load(Kitchen, () =>
        {
            new GameObject("StreamSystem").AddComponent<StreamSystem>();
            order = Ordering();
            pasta = Recipe(RecipeType.Pasta);
            salad = Recipe(RecipeType.Salad);
            menu = MakeAnimator(new GameObject("FoodMenu"), "Closing");
            menu.gameObject.AddComponent<FoodMenuComponent>();
        });
        var customer = new GameObject("Customer").AddComponent<EntityBehaviour>().Entity;
        // The customer set on the order is the one each spawned dish must carry.
        order.Customer.Value = customer;
        var selected = new List<Transform>();
        var ordered = new List<RecipeOrderedEvent>();
        StationPanelTests.Events.OnEvent<RecipeSelectedEvent>().Subscribe(e => selected.Add(e.SelectedRecipe));
        StationPanelTests.Events.OnEvent<RecipeOrderedEvent>().Subscribe(ordered.Add);

        // The first tap on a recipe only selects it, so two different taps give two selections.
        Tap(pasta);
        Tap(salad);
        Assert.Equal(new[] { pasta.transform, salad.transform }, selected);
        // Tapping the already selected salad orders it. The salad moves to Step1 and a dish for
        // Salad and this customer is spawned as the order's first child, and the ordered event
        // names that dish.
        Tap(salad);
        Assert.Equal(Step.Step1, salad.CurrentStage.Value.Step);
        var dish = order.transform.GetChild(0).GetComponent<DishComponent>();
        Assert.Equal(RecipeType.Salad, dish.Recipe);
        Assert.Same(customer, dish.Customer);
        Assert.Same(dish.transform, ordered.Single().Dish);

        // Once a recipe is under way another cannot be picked over it, and a closing menu takes no taps.
        Tap(salad);
        Tap(pasta);
        Assert.Equal(3, selected.Count);
        menu.Play("Closing");
        Host.Frame();
        // Putting the salad back at Step.None frees the selection, yet the tap is still ignored
        // because the menu is playing Closing.
        salad.CurrentStage.Value = new StepStage(Step.None, Stage.Stage1);
        Tap(pasta);
        Assert.Equal(3, selected.Count);
    }

    [Fact]
    public void AnOrderingCustomerBringsTheMenuAndCameraToThem_SittingPutsThemBack()
    {
        GameHost.Start();
        CameraTarget table = null, menuView = null;
        FoodMenuComponent menu = null;
        CharacterComponent customer = null;
        CameraTests.Load(Kitchen, () =>
        {
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero);
            menuView = CameraTests.Target(CameraTargetTag.Recipe, new Vector3(0, 0, 5));
            menu = new GameObject("FoodMenu").AddComponent<FoodMenuComponent>();
            menu.Root = menu.transform;
            menu.Offset = new Vector3(0, 0, 1);
            // The camera must end on menuView, the third entry, not on the target at z 50.
            menu.CameraTargets = new[] { null, CameraTests.Target(CameraTargetTag.Recipe, new Vector3(0, 0, 50)), menuView };
            customer = new GameObject("Customer").AddComponent<CharacterComponent>();
            customer.transform.position = new Vector3(0, 0, 4);
            // The customer's animator gets an "Agree" bool so the ordering system can set it when
            // a recipe is chosen.
            MakeAnimator(customer.gameObject).runtimeAnimatorController.AddParameter("Agree", false);
            new GameObject("CustomerOrderingSystem").AddComponent<CustomerOrderingSystem>();
        });
        menu.IsOrdering.Value = true;

        customer.State.Value = CharacterState.Ordering;
        Assert.Same(menuView, CameraTests.Rig.CameraTarget.Value);
        Assert.False(menu.IsClosed.Value);
        // After 1.4 s the menu rests at the camera target plus its offset: z 5 + 1 = 6.
        Host.Seconds(1.4f);
        Assert.Equal(new Vector3(0, 0, 6), menu.transform.position);
        StationPanelTests.Events.Publish(new RecipeSelectedEvent(menu.transform));
        Assert.True(customer.GetComponent<Animator>().GetBool(AnimatorParameters.Agree));

        // Sitting ends ordering and returns the camera to the table; after 1.9 s the menu is back
        // at the origin and closed.
        customer.State.Value = CharacterState.Sitting;
        Assert.False(menu.IsOrdering.Value);
        Assert.Same(table, CameraTests.Rig.CameraTarget.Value);
        Host.Seconds(1.9f);
        Assert.Equal(Vector3.zero, menu.transform.position);
        Assert.True(menu.IsClosed.Value);
    }

    [Fact]
    public void ACustomerWhoOrdersAgainSoonAfterWaitingKeepsTheMenuOpen()
    {
        GameHost.Start();
        FoodMenuComponent menu = null;
        CharacterComponent customer = null;
        CameraTests.Load(Kitchen, () =>
        {
            CameraTests.Target(CameraTargetTag.Table, Vector3.zero);
            menu = new GameObject("FoodMenu").AddComponent<FoodMenuComponent>();
            menu.Root = menu.transform;
            menu.Offset = new Vector3(0, 0, 1);
            menu.CameraTargets = new[] { CameraTests.Target(CameraTargetTag.Recipe, new Vector3(0, 0, 5)) };
            customer = new GameObject("Customer").AddComponent<CharacterComponent>();
            MakeAnimator(customer.gameObject);
            new GameObject("CustomerOrderingSystem").AddComponent<CustomerOrderingSystem>();
        });
        customer.State.Value = CharacterState.Ordering;
        Host.Seconds(1.4f);
        // Ordering again only 0.5 s after waiting keeps the menu where it was: still at z 5 + 1 =
        // 6 and not closed.
        customer.State.Value = CharacterState.Waiting;
        Host.Seconds(0.5f);
        customer.State.Value = CharacterState.Ordering;
        Host.Seconds(1.4f);
        Assert.Equal(new Vector3(0, 0, 6), menu.transform.position);
        Assert.False(menu.IsClosed.Value);
    }

    internal static MultiSceneSetup Setup(params string[] paths)
    {
        // Each path is registered as an empty scene so SceneManager can load it. The setup lists
        // the paths in the given order, and the first one counts as the first core scene.
        foreach (var path in paths) SceneManager.RegisterScene(path, () => { });
        var setup = ScriptableObject.CreateInstance<MultiSceneSetup>();
        setup.Setups = paths.Select(path => new Utilities.SceneSetup { path = path }).ToArray();
        return setup;
    }

    internal static bool Loaded(string path) { return SceneManager.GetSceneByPath(path).isLoaded; }

    [Fact]
    public void AStartedRecipeLoadsItsStationScenesAndARestartUnloadsAllButTheFirstCoreSceneWhichTheNextKeeps()
    {
        GameHost.Start();
        StreamSystem streams = null;
        // An empty setup for the stations this test does not load.
        var empty = Setup();
        GameHost.Load(Kitchen, () =>
        {
            streams = new GameObject("StreamSystem").AddComponent<StreamSystem>();
            new GameObject("SceneLoadingSystem").AddComponent<SceneLoadingSystem>();
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            var loading = new GameObject("Loading").AddComponent<RecipeSceneDependencyLoadingSystem>();
            // The core setup lists Debug before Core, so Debug is the scene a restart keeps.
            loading.RecipeCoreSetup = Setup("Debug", "Core");
            loading.FridgeSetup = Setup("Fridge");
            loading.StoveSetup = loading.OvenSetup = loading.BBQSetup = loading.CuttingBoardSetup = empty;
        });
        var recipe = new GameObject("Recipe").AddComponent<EntityBehaviour>().Entity;

        streams.RecipeStartedAndFaded.Value = recipe;
        // 1.1 s lets the fade and the loads finish.
        Host.Seconds(1.1f);
        Assert.True(Loaded("Debug") && Loaded("Core") && Loaded("Fridge"));

        // A restart unloads every loaded scene except Debug.
        streams.RecipeRestartedAndFaded.Value = recipe;
        Host.Seconds(1.1f);
        Assert.True(Loaded("Debug"));
        Assert.False(Loaded("Core") || Loaded("Fridge"));

        // The next recipe does not load the kept scene again.
        streams.RecipeStartedAndFaded.SetValueAndForceNotify(recipe);
        Host.Seconds(1.1f);
        Assert.True(Loaded("Core") && Loaded("Fridge"));
        // Debug must appear exactly once among the loaded scenes.
        Assert.Single(Enumerable.Range(0, SceneManager.sceneCount), i => SceneManager.GetSceneAt(i).path == "Debug");
    }

    [Fact]
    public void AStartedRecipeSpawnsItsItemsAndCondimentBoxes_ARestartOrCompletionClearsThem()
    {
        GameHost.Start();
        StreamSystem streams = null;
        RecipeItemLoadingSystem items = null;
        RecipeCustomCondimentsLoadingSystem condiments = null;
        GameHost.Load(Kitchen, () =>
        {
            streams = new GameObject("StreamSystem").AddComponent<StreamSystem>();
            items = new GameObject("Items").AddComponent<RecipeItemLoadingSystem>();
            var knife = new GameObject("Knife");
            knife.AddComponent<TransformDataComponent>().DefaultPosition = new Vector3(1, 2, 3);
            // The knife is an inactive template whose spawned copy is placed at its default
            // position (1, 2, 3).
            knife.SetActive(false);
            var set = ScriptableObject.CreateInstance<ItemSet>();
            set.Items = new List<GameObject> { knife, new GameObject("Bowl") };
            items.SmoothieItems.Add(set);
            condiments = new GameObject("Condiments").AddComponent<RecipeCustomCondimentsLoadingSystem>();
            condiments.SmoothieItems.Add(new GameObject("Straws"));
        });
        var recipe = Recipe(RecipeType.Smoothie).GetComponent<EntityBehaviour>().Entity;
        // The current stage says a Smoothie is at Step1, and the ordered event names the recipe;
        // the loading systems read these.
        ProjectInstaller.Container.Resolve<StageNavigationEntities>().CurrentStageEvent = new StageNavigationEvent(new StepStage(Step.Step1, Stage.Stage1), RecipeType.Smoothie, CameraState.Idle, null, CameraTargetTag.Table);
        StationPanelTests.Events.Publish(new RecipeOrderedEvent { Recipe = recipe });

        // Start, clear, start again: afterwards there is still one set of two items and a single
        // box.
        streams.RecipeStartedAndFaded.Value = recipe;
        streams.RecipeStartedAndFaded.Value = null;
        streams.RecipeStartedAndFaded.Value = recipe;
        Assert.Equal(2, items.transform.childCount);
        Assert.Equal(new Vector3(1, 2, 3), items.transform.GetChild(0).position);
        Assert.Equal("CondimentsBox(Clone)", condiments.transform.GetChild(0).name);
        Assert.Equal(1, condiments.transform.childCount);

        // Completion removes the condiment box within a frame but keeps the items; a restart then
        // removes the items too.
        streams.RecipeCompletedAndFaded.Value = recipe;
        Host.Frame();
        Assert.Equal(0, condiments.transform.childCount);
        Assert.Equal(2, items.transform.childCount);
        streams.RecipeRestartedAndFaded.Value = recipe;
        Host.Frame();
        Assert.Equal(0, items.transform.childCount);
    }

    static ConfirmableButtonComponent ConfirmButton(string name)
    {
        var button = new GameObject(name).AddComponent<ConfirmableButtonComponent>();
        // The toggle that confirms the button sits on the button's own object.
        button.ConfirmableToggle = button.gameObject.AddComponent<StageToggle>();
        return button;
    }

    [Fact]
    public void ResetIsOfferedAtTheOverviewDuringARecipeAndTakesTwoPresses()
    {
        GameHost.Start();
        CameraTarget overview = null;
        StageToggle panel = null;
        ConfirmableButtonComponent button = null;
        StageNavigationComponent pasta = null;
        CameraTests.Load(Kitchen, () =>
        {
            var reset = new GameObject("ResetRecipeSystem").AddComponent<ResetRecipeSystem>();
            reset.ResetRecipeButtonPanelToggle = panel = new GameObject("Panel").AddComponent<StageToggle>();
            reset.ResetRecipeButton = button = ConfirmButton("Reset");
            overview = CameraTests.Target(CameraTargetTag.Overview, Vector3.zero);
            pasta = Recipe(RecipeType.Pasta);
        });

        // At the overview with no recipe under way the panel stays off.
        CameraTests.Rig.CameraTarget.Value = overview;
        Host.Frame();
        Assert.False(panel.IsOn);
        pasta.CurrentStage.Value = new StepStage(Step.Step2, Stage.Stage1);
        // A different overview target is assigned so the camera target actually changes while the
        // pasta is at Step2; the panel then turns on.
        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Overview, Vector3.one);
        Host.Frame();
        Assert.True(panel.IsOn);

        // The first press only arms the button: it is confirming and the stage is unchanged. The
        // second press resets the pasta to Step.None, disarms the button and hides the panel.
        PointerInput.Click(button);
        Host.Frame();
        Assert.True(button.IsConfirming.Value);
        Assert.Equal(Step.Step2, pasta.CurrentStage.Value.Step);
        PointerInput.Click(button);
        Assert.Equal(Step.None, pasta.CurrentStage.Value.Step);
        Assert.False(button.IsConfirming.Value);
        Assert.False(panel.IsOn);

        // Opening the food menu resets too.
        pasta.CurrentStage.Value = new StepStage(Step.Step3, Stage.Stage1);
        var open = ScriptableObject.CreateInstance<EnablerPreference>();
        open.Enablables = new List<EnablableCommand> { new EnablableCommand(EnablableType.FoodMenu, AnimatorCommands.Maximizing, Vector2.zero) };
        StationPanelTests.Events.Publish(new EnablerPreferenceChangedEvent(new EnablerPreferenceReactiveProperty(open)));
        Assert.Equal(Step.None, pasta.CurrentStage.Value.Step);
    }

    [Fact]
    public void ADisabledResetSystemLeavesThePanelAlone_ReenabledItFollowsTheCameraAgain()
    {
        GameHost.Start();
        CameraTarget overview = null;
        StageToggle panel = null;
        ResetRecipeSystem reset = null;
        StageNavigationComponent pasta = null;
        CameraTests.Load(Kitchen, () =>
        {
            reset = new GameObject("ResetRecipeSystem").AddComponent<ResetRecipeSystem>();
            reset.ResetRecipeButtonPanelToggle = panel = new GameObject("Panel").AddComponent<StageToggle>();
            reset.ResetRecipeButton = ConfirmButton("Reset");
            overview = CameraTests.Target(CameraTargetTag.Overview, Vector3.zero);
            pasta = Recipe(RecipeType.Pasta);
        });
        pasta.CurrentStage.Value = new StepStage(Step.Step2, Stage.Stage1);

        // While disabled, the system ignores the camera moving to the overview. Once re-enabled it
        // picks up the current target on the next frame.
        reset.enabled = false;
        CameraTests.Rig.CameraTarget.Value = overview;
        Host.Frame();
        Assert.False(panel.IsOn);
        reset.enabled = true;
        Host.Frame();
        Assert.True(panel.IsOn);

        // A stage with no camera target hides it.
        CameraTests.Rig.CameraTarget.Value = null;
        Host.Frame();
        Assert.False(panel.IsOn);
    }

    [Fact]
    public void LeavingFromTheTableTakesTwoPressesAndSwapsTheRestaurantScenesForTheIntro()
    {
        GameHost.Start();
        var restaurant = Setup("Core", "Restaurant");
        var recipe = Setup("Core", "Fridge");
        var intro = Setup("Intro", "Core");
        CameraTarget table = null;
        StageToggle panel = null;
        ConfirmableButtonComponent button = null;
        // Restaurant and Fridge are loaded beforehand, so the test starts as if play were under
        // way in the restaurant.
        SceneManager.LoadScene("Restaurant", LoadSceneMode.Additive);
        SceneManager.LoadScene("Fridge", LoadSceneMode.Additive);
        CameraTests.Load(Kitchen, () =>
        {
            new GameObject("SceneLoadingSystem").AddComponent<SceneLoadingSystem>();
            var exit = new GameObject("ExitRestaurantSystem").AddComponent<ExitRestaurantSystem>();
            exit.ExitButtonPanelToggle = panel = new GameObject("Panel").AddComponent<StageToggle>();
            exit.ExitButton = button = ConfirmButton("Exit");
            exit.IntroSetup = intro;
            exit.OpenKitchenSetup = restaurant;
            exit.RecipeSetup = recipe;
            CameraTests.Rig.CameraTarget.Value = table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero);
        });
        // The panel shows at the table, hides at the stove, and shows again back at the table.
        Host.Frame();
        Assert.True(panel.IsOn);
        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Stove, Vector3.zero);
        Host.Frame();
        Assert.False(panel.IsOn);
        CameraTests.Rig.CameraTarget.Value = table;
        Host.Frame();
        Assert.True(panel.IsOn);
        // A completed recipe is set so the exit can be seen to clear it.
        CameraTests.Streams.RecipeCompletedAndFaded.Value = new GameObject("Recipe").AddComponent<EntityBehaviour>().Entity;

        // The first press alone does not leave: Restaurant is still loaded 1.1 s later.
        PointerInput.Click(button);
        Host.Seconds(1.1f);
        Assert.True(Loaded("Restaurant"));
        // Turning the toggle on confirms the exit, and the completed recipe is cleared at once.
        // After 1.1 s Restaurant and Fridge are unloaded, Intro is loaded and the toggle is off
        // again.
        button.ConfirmableToggle.IsOn = true;
        Assert.Null(CameraTests.Streams.RecipeCompletedAndFaded.Value);
        Host.Seconds(1.1f);
        Assert.False(Loaded("Restaurant") || Loaded("Fridge"));
        Assert.True(Loaded("Intro"));
        Assert.False(button.ConfirmableToggle.IsOn);
    }

    [Fact]
    public void AStartOutsideAnyRecipeSpawnsNoCondimentBoxes()
    {
        GameHost.Start();
        StreamSystem streams = null;
        RecipeCustomCondimentsLoadingSystem condiments = null;
        GameHost.Load(Kitchen, () =>
        {
            streams = new GameObject("StreamSystem").AddComponent<StreamSystem>();
            condiments = new GameObject("Condiments").AddComponent<RecipeCustomCondimentsLoadingSystem>();
            condiments.NormalItems.Add(new GameObject("Ketchup"));
        });
        // The current stage names RecipeType.None, so starting a Pizza spawns no box even though
        // normal items are configured.
        ProjectInstaller.Container.Resolve<StageNavigationEntities>().CurrentStageEvent = new StageNavigationEvent(new StepStage(Step.Step1, Stage.Stage1), RecipeType.None, CameraState.Idle, null, CameraTargetTag.Table);

        streams.RecipeStartedAndFaded.Value = Recipe(RecipeType.Pizza).GetComponent<EntityBehaviour>().Entity;
        Assert.Equal(0, condiments.transform.childCount);
    }
}
