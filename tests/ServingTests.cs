/*
 * Covers serving. DivideDishSystem splits a dish into parts when its toggle turns on, and
 * DishPartSelectionSystem drags ready parts after the pointer. In the feed, eat and score chain, a
 * seated customer catches a selected part through animator states, eats it, and earns affection
 * hearts, score, level and saved awards. Later tests cover drinks turning toward lips with straws
 * following, the chef's hats following the star count, and garnish effects at step 4. LoadTable
 * builds a seated diner, a one-egg dish and a part, then calls FoodReady, which moves to Step4
 * Stage1 and looks at the table. The fields set by LoadTable and Diner are read by each feeding
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ServingTests
{
    /// <summary>
    /// Reads the ECS entity behind a component's EntityBehaviour, so it is only valid after Load
    /// has built the scene.
    /// </summary>
    static IEntity Entity(Component c) { return c.GetComponent<EntityBehaviour>().Entity; }
    static IEventSystem Events { get { return ProjectInstaller.Container.Resolve<IEventSystem>(); } }

    /// <summary>
    /// Sets the current step and stage to Step4 Stage1 and turns the camera to the table; the drag
    /// test shows a ready part cannot be selected before this.
    /// </summary>
    static void FoodReady()
    {
        ProjectInstaller.Container.Resolve<StageNavigationEntities>().CurrentStepStage.Value = new StepStage(Step.Step4, Stage.Stage1);
        CustomerTests.LookAt(CustomerTests.Table);
    }

    /// <summary>
    /// A part starts whole, with PercentageRemaining 1, and with consumable bounds of a 0.2 cube; a
    /// null parent leaves it at the scene root.
    /// </summary>
    static DishPartComponent Part(string name, Vector3 position, Transform parent = null)
    {
        var part = new GameObject(name, typeof(InteractableComponent)).AddComponent<DishPartComponent>();
        part.transform.SetParent(parent);
        part.transform.position = position;
        part.PercentageRemaining = new FloatReactiveProperty(1);
        part.ConsumableBounds = new Bounds(Vector3.zero, Vector3.one * 0.2f);
        return part;
    }

    static Transform Piece(string name, Vector3 position, FoodType type)
    {
        var piece = new GameObject(name, typeof(BoxCollider)).AddComponent<FoodTypeComponent>();
        piece.Type = type;
        piece.transform.position = position;
        return piece.transform;
    }

    /// <summary>
    /// The ingredient list is copied as given, null entries included; the divide test passes one to
    /// show such gaps are skipped.
    /// </summary>
    static DishComponent Dish(params Transform[] ingredients)
    {
        var dish = new GameObject("Dish").AddComponent<DishComponent>();
        dish.Ingredients = ingredients.ToList();
        return dish;
    }

    // ---- divide and drag ----

    [Fact]
    public void TurningTheToggleOnSplitsTheDishIntoPartsByTheAngleOfEachPiece()
    {
        DishComponent dish = null;
        StageToggle toggle = null;
        Transform a = null, b = null, c = null;
        CustomerTests.Load(() =>
        {
            new GameObject("Divide").AddComponent<DivideDishSystem>();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var divide = new GameObject("Divider").AddComponent<DivideDishComponent>();
            divide.DishPartPrefab = Part("DishPart", Vector3.zero, prefabs.transform).gameObject;
            divide.Center = divide.Container = divide.transform;
            // Two parts around the divider's own transform, which serves as both centre and
            // container.
            divide.Count = 2;
            toggle = divide.gameObject.AddComponent<StageToggle>();
            // Measured in the x-z plane from +x, A lies at about 5.7 degrees, C at 45 degrees and
            // B at about 185.7 degrees; the expected grouping puts A and C in the first part and B
            // in the second.
            dish = Dish(a = Piece("A", new Vector3(1, 0, 0.1f), FoodType.Egg), null,
                b = Piece("B", new Vector3(-1, 0, -0.1f), FoodType.Egg), c = Piece("C", new Vector3(0.5f, 0, 0.5f), FoodType.Egg));
        });
        // Turning the toggle on splits the dish at once; the test expects both parts to be ready,
        // linked back to the dish, and the toggle switched off again within two frames.
        toggle.IsOn = true;
        Assert.Equal(2, dish.DishParts.Count);
        Assert.Equal(new[] { a, c }, dish.DishParts[0].Pieces);
        Assert.Same(dish.DishParts[1].transform, b.parent);
        Assert.All(dish.DishParts, p => Assert.True(p.IsReady.Value));
        Assert.Same(dish, dish.DishParts[0].ParentDish);
        Host.Frames(2);
        Assert.False(toggle.IsOn);
    }

    [Fact]
    public void WithAPartForEachPieceEmptyPartsGoAndALiquidShrinksWithWhatIsLeft()
    {
        DishComponent dish = null;
        StageToggle toggle = null;
        Transform hidden = null;
        CustomerTests.Load(() =>
        {
            new GameObject("Divide").AddComponent<DivideDishSystem>();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var prefab = Part("DishPart", Vector3.zero, prefabs.transform);
            var liquid = new GameObject("Juice").AddComponent<LiquidComponent>();
            liquid.transform.SetParent(prefab.transform);
            liquid.Percent = new FloatReactiveProperty(0.8f);
            var divide = new GameObject("Divider").AddComponent<DivideDishComponent>();
            divide.DishPartPrefab = prefab.gameObject;
            divide.Center = divide.Container = divide.transform;
            // Three parts for one active piece and one inactive piece; the inactive piece is not
            // expected to keep a part of its own.
            divide.Count = 3;
            toggle = divide.gameObject.AddComponent<StageToggle>();
            hidden = Piece("Hidden", new Vector3(0, 0, 1), FoodType.Egg);
            hidden.gameObject.SetActive(false);
            dish = Dish(Piece("Glass", new Vector3(2, 0, 0), FoodType.Milk), hidden);
        });
        toggle.IsOn = true;
        // The first part is expected at the glass's position (2,0,0). After a frame the empty
        // parts are destroyed, leaving one non-null entry.
        Assert.Equal(new Vector3(2, 0, 0), dish.DishParts[0].transform.position);
        Host.Frame();
        var parts = dish.DishParts.Where(p => p != null).ToList();
        Assert.Single(parts);

        parts[0].PercentageRemaining.Value = 0.5f;
        // The liquid's 0.8 is scaled by what is left: 0.8 * 0.5 = 0.4.
        Assert.Equal(0.4f, parts[0].GetComponentInChildren<LiquidComponent>().Percent.Value, 4);
    }

    [Fact]
    public void APartIsDraggedAfterThePointerOnlyWhenTheFoodIsReadyAndGoesBackWhenReleased()
    {
        DishPartComponent part = null;
        CustomerTests.Load(() =>
        {
            new GameObject("Selection").AddComponent<DishPartSelectionSystem>();
            part = Part("Part", new Vector3(0, 0, 2));
        });
        var interactable = part.GetComponent<InteractableComponent>();
        Host.Frame();
        part.IsReady.Value = true;

        // The part is ready but FoodReady has not run, so pressing on it must not select it.
        PointerInput.Down(part.gameObject);
        Assert.False(interactable.IsSelected.Value);
        PointerInput.Up();

        FoodReady();
        PointerInput.Down(part.gameObject);
        Assert.True(interactable.IsSelected.Value);
        // The drag moves 300 px right and 300 px down from the part's screen point. After 2 s the
        // part must be past x 0.5 while its height stays at 0 to three decimals.
        PointerInput.Drag(part.gameObject, PointerInput.ScreenPointOf(part.gameObject) + new Vector2(300, -300));
        Host.Seconds(2f);
        Assert.True(part.transform.position.x > 0.5f);
        Assert.Equal(0f, part.transform.position.y, 3);

        // Releasing deselects the part, and after 2 s it must be back at its start (0,0,2).
        PointerInput.Up();
        Assert.False(interactable.IsSelected.Value);
        Host.Seconds(2f);
        Assert.Equal(new Vector3(0, 0, 2), part.transform.position);
    }

    [Fact]
    public void APartsVisibleBoundsStartFromThePieceNearestItWhenNoneHoldsIt()
    {
        DishPartComponent part = null;
        CustomerTests.Load(() =>
        {
            new GameObject("Selection").AddComponent<DishPartSelectionSystem>();
            part = Part("Part", new Vector3(0, 0, 2));
            // Neither piece sits at the part's own position: the piece at (0.3,0,2) is 0.3 away,
            // nearer than the one at (0,0,1.5), which is 0.5 away.
            foreach (var at in new[] { new Vector3(0.3f, 0, 2), new Vector3(0, 0, 1.5f) })
            {
                var piece = new GameObject("Piece").AddComponent<MeshRenderer>();
                piece.transform.SetParent(part.transform);
                piece.transform.position = at;
            }
        });
        Host.Frame();
        part.IsReady.Value = true;
        // A size of 0.3 along x and 0 along z means the bounds reach the nearer piece and leave
        // out the piece at z 1.5.
        Assert.Equal(0.3f, part.VisibleBounds.size.x, 3);
        Assert.Equal(0f, part.VisibleBounds.size.z, 3);
    }

    [Fact]
    public void APartReadiedSeveralTimesIsDraggedAsOneReadiedOnce()
    {
        DishPartComponent once = null, thrice = null;
        CustomerTests.Load(() =>
        {
            new GameObject("Selection").AddComponent<DishPartSelectionSystem>();
            once = Part("Once", new Vector3(-1, 0, 2));
            thrice = Part("Thrice", new Vector3(1, 0, 2));
        });
        Host.Frame();
        once.IsReady.Value = true;
        // Thrice ends ready after five toggles; both parts then get the same unit VisibleBounds
        // and SmoothTime so their drags can be compared.
        foreach (var ready in new[] { true, false, true, false, true }) thrice.IsReady.Value = ready;
        FoodReady();
        var heights = new List<float>();
        foreach (var part in new[] { once, thrice })
        {
            part.VisibleBounds = new Bounds(Vector3.zero, Vector3.one);
            part.SmoothTime = 0.05f;
            PointerInput.Down(part.gameObject);
            PointerInput.Drag(part.gameObject, PointerInput.ScreenPointOf(part.gameObject) + new Vector2(0, -300));
            Host.Seconds(1f);
            heights.Add(part.transform.position.y);
            PointerInput.Up();
        }
        // The first height shows the drag lifted the part at all, and the equal second height
        // shows the repeated readying changed nothing.
        Assert.True(heights[0] > 0.1f);
        Assert.Equal(heights[0], heights[1], 4);
    }

    // ---- feed, eat, score ----

    CharacterComponent bip;
    SeatComponent seat;
    DishComponent dish;
    DishPartComponent part;
    GameDataSystem gameData;

    /// <summary>
    /// Builds the eater's animator. SitIdle sits on the base layer, and the Body layer carries the
    /// state behaviour. None moves to EatCatch on CatchFood, and EatCatch runs TryCatchFood and is
    /// set up with 0.2 to lead on to Consume. Consume runs the consume action, whose FinishAction
    /// field is set to the finish action. Consume moves to Swallow on Swallow, and Swallow is set
    /// up to lead back to None.
    /// </summary>
    static RuntimeAnimatorController EaterController()
    {
        var controller = new RuntimeAnimatorController();
        controller.BaseLayer.AddState("SitIdle");
        var body = controller.AddLayer("Body");
        body.AddBehaviour(ScriptableObject.CreateInstance<AnimatorStateBehaviour>());
        body.AddState("None").AddTransition("EatCatch", new AnimatorCondition("CatchFood", AnimatorConditionMode.If));
        body.AddState("EatCatch", 0.2f, "Consume").AddBehaviour<DelegateActionBehaviour>().Action = ScriptableObject.CreateInstance<TryCatchFood>();
        var consume = ScriptableObject.CreateInstance<ConsumeDishPartAction>();
        GameHost.SetField(consume, "FinishAction", ScriptableObject.CreateInstance<FinishEatingDishPartAction>());
        var state = body.AddState("Consume");
        state.AddBehaviour<DelegateActionBehaviour>().Action = consume;
        state.AddTransition("Swallow", new AnimatorCondition("Swallow", AnimatorConditionMode.If));
        body.AddState("Swallow", 0.2f, "None");
        return controller;
    }

    /// <summary>A seat with its hearts and Bip, who likes egg, eats with the eater's animator and bites.</summary>
    void Diner(Vector3 seatPosition, Vector3 position, CharacterState state)
    {
        seat = CustomerTests.Seat(seatPosition);
        seat.HeartParticles = new GameObject("Hearts").AddComponent<ParticleSystem>();
        bip = CustomerTests.Customer("Bip", position, state);
        bip.FoodLikes.Add(FoodType.Egg);
        bip.GetComponent<Animator>().runtimeAnimatorController = EaterController();
        var eater = bip.GetComponent<EaterComponent>();
        eater.Mouth = eater.Lips = bip.transform;
        eater.XEatRange = eater.YEatRange = new RangedFloat(0.5f, 2f);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        eater.BiteParticle = new GameObject("Bite", typeof(ParticleColorComponent));
        eater.BiteParticle.transform.SetParent(prefabs.transform);
    }

    /// <summary>
    /// first runs inside Load before anything else is created, which lets a test seed PlayerPrefs
    /// or add another customer before Bip; build runs after the dish and part exist.
    /// </summary>
    void LoadTable(System.Action build = null, System.Action first = null)
    {
        CustomerTests.Load(() =>
        {
            if (first != null) first();
            gameData = new GameObject("GameData").AddComponent<GameDataSystem>();
            GameHost.SetField(gameData, "inventoryPath", "Inventories");
            new GameObject("Serving", typeof(CustomerSystem), typeof(FeedingSystem), typeof(EatingSystem)).AddComponent<ScoringSystem>();
            Diner(new Vector3(0, 0, 3), new Vector3(0, 0, 3), CharacterState.Feeding);
            dish = Dish(Piece("Egg", Vector3.zero, FoodType.Egg));
            part = Part("Part", new Vector3(0, 0, 3));
            part.ParentDish = dish;
            part.Color = Color.yellow;
            if (build != null) build();
        });
        // These links need entities, so they come after Load: the seat gets Bip, the dish is
        // assigned to Bip's entity, the part joins the dish, and FoodReady enables selection.
        seat.CustomerTransform.Value = bip.transform;
        dish.Customer = Entity(bip);
        dish.DishParts.Add(part);
        FoodReady();
    }

    [Fact]
    public void ASelectedPartIsCaughtEatenAndScoredAndTheCustomerLeavesAfterTheMeal()
    {
        LoadTable();
        var eater = bip.GetComponent<EaterComponent>();
        var selections = new List<DishPartSelectedEvent>();
        var eaten = new List<FoodEatenEvent>();
        Events.OnEvent<DishPartSelectedEvent>().Subscribe(selections.Add);
        Events.OnEvent<FoodEatenEvent>().Subscribe(eaten.Add);
        var catches = new List<TryCatchFoodEvent>();
        Events.OnEvent<TryCatchFoodEvent>().Subscribe(catches.Add);
        Host.Frame();

        // Selecting the part must raise exactly one selection event, set the eater's SelectedFood
        // and turn on FollowFood right away.
        part.GetComponent<InteractableComponent>().IsSelected.Value = true;
        Assert.Single(selections);
        Assert.Same(part, eater.SelectedFood.Value);
        Assert.True(bip.GetComponent<Animator>().GetBool(AnimatorParameters.FollowFood));

        // Within 0.5 s Bip must have tried to catch, and the part must have been eaten. The
        // current affection reads 2 because Bip likes egg, and the part is hidden.
        Host.Seconds(0.5f);
        Assert.Same(Entity(bip), catches.Single().Entity);
        Assert.Same(part, eaten.Single().Food);
        Assert.Equal(2, eater.CurrentAffectionLevel.Value);
        Assert.False(part.gameObject.activeSelf);
        // Three more frames let the meal finish. Total affection 2 is expected to give a burst of
        // 3 hearts, score 8, level 1 and a saved score of 8, and Bip must be leaving.
        Host.Frames(3);
        Assert.Equal(2, eater.TotalAffectionLevel.Value);
        Assert.Equal(3, seat.HeartParticles.emission.burstCount);
        Assert.Equal(8, gameData.Score.Value);
        Assert.Equal(1, gameData.PlayerLevel.Value);
        Assert.Equal(8, PlayerPrefs.GetInt(PlayerKeys.Score));
        Assert.Equal(CharacterState.Leaving, bip.State.Value);
    }

    [Fact]
    public void ADrinkSelectedBeforeTheEaterIsReadyIsFollowedAsADrinkOnceReady()
    {
        LoadTable(() =>
        {
            var controller = new RuntimeAnimatorController();
            controller.BaseLayer.AddState("SitIdle");
            var body = controller.AddLayer("Body");
            body.AddBehaviour(ScriptableObject.CreateInstance<AnimatorStateBehaviour>());
            // This controller has only Sit, lasting 1 s before None, and no catch states, so the
            // selection lands while Bip is still sitting down.
            body.AddState("Sit", 1f, "None");
            body.AddState("None");
            bip.GetComponent<Animator>().runtimeAnimatorController = controller;
            part.Affordance = FoodAffordance.Drink;
        });
        var animator = bip.GetComponent<Animator>();
        part.GetComponent<InteractableComponent>().IsSelected.Value = true;
        // FollowFood must stay off while Bip is in Sit, then come on after 1 s with the Drink
        // affordance as the animator integer.
        Assert.False(animator.GetBool(AnimatorParameters.FollowFood));
        Host.Seconds(1f);
        Assert.True(animator.GetBool(AnimatorParameters.FollowFood));
        Assert.Equal((int)FoodAffordance.Drink, animator.GetInteger(AnimatorParameters.FoodAffordance));
    }

    [Fact]
    public void TheCustomerWhoSitsDownOrdersFromTheMenuAndTheirEatenMealIsScored()
    {
        EnablerComponent menuButton = null;
        StageNavigationComponent recipe = null;
        FoodOrderComponent order = null;
        CustomerTests.Load(() =>
        {
            gameData = new GameObject("GameData").AddComponent<GameDataSystem>();
            GameHost.SetField(gameData, "inventoryPath", "Inventories");
            new GameObject("Customers", typeof(CharacterSystem), typeof(WalkerSystem), typeof(CustomerSystem), typeof(FeedingSystem), typeof(EatingSystem)).AddComponent<ScoringSystem>();
            new GameObject("Kitchen", typeof(EnableDisableSystem), typeof(StageNavigationSystem), typeof(DivideDishSystem)).AddComponent<DishPartSelectionSystem>();
            // Bip starts patrolling at (0,0,4) at speed 5; the entry path leads to the seat at
            // (1,0,0), and 2.5 s is enough for the test to expect Bip seated.
            Diner(new Vector3(1, 0, 0), new Vector3(0, 0, 4), CharacterState.Patrolling);
            bip.GetComponent<WalkerComponent>().MovementSpeed = 5;
            var queue = new GameObject("Queue").AddComponent<QueueingSystem>();
            GameHost.SetField(queue, "entryPaths", new List<PathComponent> { CustomerTests.Path("Entry", new Vector3(0, 0, 5), seat.gameObject) });
            GameHost.SetField(queue, "exitPaths", new List<PathComponent> { CustomerTests.Path("Exit", new Vector3(0, 0, 9)) });

            menuButton = new GameObject("MenuButton").AddComponent<EnablerComponent>();
            menuButton.Preference = StationPanelTests.Command(EnablableType.FoodMenu, AnimatorCommands.Maximizing);
            order = RecipeMenuTests.Ordering();
            var egg = Piece("Egg", new Vector3(1, 0, 0.5f), FoodType.Egg);
            egg.SetParent(order.DishPrefab.transform);
            order.DishPrefab.GetComponent<DishComponent>().Ingredients = new List<Transform> { egg };
            recipe = RecipeMenuTests.Recipe(RecipeType.Pasta);
            // At Step4 with the camera idle on the table, the stage turns on the custom toggle
            // named Divider, the same name as the divider object built below.
            recipe.Preference.Stages[1] = StageNavigationTests.Stage(Step.Step4, CameraTargetTag.Table, StageNavigationTests.When(CameraState.Idle,
                new StagePreference.StageElement { Name = PanelTag.Custom, customName = "Divider", isOn = true }));
            new GameObject("StagePanel").AddComponent<StageToggle>();
            var divider = new GameObject("Divider", typeof(StageToggle)).AddComponent<DivideDishComponent>();
            divider.DishPartPrefab = Part("DishPart", Vector3.zero, order.DishPrefab.transform.parent).gameObject;
            divider.Center = divider.Container = divider.transform;
            divider.Count = 1;
        });
        Host.Seconds(2.5f);
        Assert.Equal(CharacterState.Sitting, bip.State.Value);

        PointerInput.Click(menuButton);
        Assert.Equal(CharacterState.Ordering, bip.State.Value);
        // The recipe is tapped twice. The ordered dish then appears as the order's first child and
        // must belong to Bip's entity.
        RecipeMenuTests.Tap(recipe);
        RecipeMenuTests.Tap(recipe);
        var dish = order.transform.GetChild(0).GetComponent<DishComponent>();
        Assert.Same(Entity(bip), dish.Customer);

        // After 1.1 s the single divided part is pressed, and the same 3 hearts, score 8 and
        // leaving state as the direct meal test are expected.
        Host.Seconds(1.1f);
        Assert.Equal(CharacterState.Feeding, bip.State.Value);
        PointerInput.Down(dish.DishParts.Single().gameObject);
        Host.Seconds(0.5f);
        Host.Frames(3);
        Assert.Equal(3, seat.HeartParticles.emission.burstCount);
        Assert.Equal(8, gameData.Score.Value);
        Assert.Equal(CharacterState.Leaving, bip.State.Value);
    }

    [Fact]
    public void ABurntDislikedDishEarnsOneHeartAndTheScoreAndItsBarStopAtTheLastLevel()
    {
        HeatableComponent heatable = null;
        MichelinStarComponent stars = null;
        AffectionSystem affection = null;
        LoadTable(() =>
        {
            // Bip dislikes milk and the dish now holds milk; the egg is half burnt and the dish
            // saltiness is 8.
            bip.FoodDislikes.Add(FoodType.Milk);
            dish.Ingredients.Add(Piece("Milk", Vector3.zero, FoodType.Milk));
            heatable = dish.Ingredients[0].gameObject.AddComponent<HeatableComponent>();
            heatable.BurntPercent = new FloatReactiveProperty(0.5f);
            dish.SaltyLevel.Value = 8;
            stars = new GameObject("Stars").AddComponent<MichelinStarComponent>();
            stars.Amount = new IntReactiveProperty();
            stars.FXTrigger = AwardProgress.UIExplosion;
            affection = new GameObject("Affection").AddComponent<AffectionSystem>();
            affection.AffectionSlider = new GameObject("Slider").AddComponent<Slider>();
            affection.AffectionBarTransform = new GameObject("Bar").AddComponent<RectTransform>();
            affection.ScoreText = new GameObject("Score").AddComponent<Text>();
            affection.ScoreText.text = "";
        });
        // The slider's maximum starts at 1, and setting the score to 148 must put the star count
        // at 2.
        Assert.Equal(1f, affection.AffectionSlider.maxValue);
        gameData.Score.Value = 148;
        Assert.Equal(2, stars.Amount.Value);
        var eater = bip.GetComponent<EaterComponent>();
        // Publishing the eaten event directly must give current affection -2 and copy the dish
        // saltiness of 8 onto the eater.
        Events.Publish(new FoodEatenEvent(Entity(bip), part));
        Assert.Equal(-2, eater.CurrentAffectionLevel.Value);
        Assert.Equal(8, eater.SaltyLevel);

        // Finishing the dish must fix total affection at -2, burst 1 heart, raise the score by 3
        // to 151 and the star count to 3.
        Events.Publish(new FinishedEatingDishEvent(dish));
        Assert.Equal(-2, eater.TotalAffectionLevel.Value);
        Assert.Equal(1, seat.HeartParticles.emission.burstCount);
        Assert.Equal(151, gameData.Score.Value);
        Assert.Equal(3, stars.Amount.Value);

        // The bar's maximum follows the new score, and after 8 s both the score text and the
        // slider value must read 151.
        Assert.Equal(151f, affection.AffectionSlider.maxValue);
        Host.Seconds(8f);
        Assert.Equal("151", affection.ScoreText.text);
        Assert.Equal(151f, affection.AffectionSlider.value);
    }

    // ---- drinks ----

    [Fact]
    public void ASelectedDrinkTurnsToTheNearestLipsAndItsStrawFollowsTheSeatedDrinker()
    {
        DishPartComponent drink = null;
        StrawComponent straw = null;
        LoadTable(() =>
        {
            new GameObject("Drinks", typeof(RotateDrinkToMouthSystem)).AddComponent<StrawSystem>();
            // Bip is at (3,0,3) and the drink at (3.3,0,2.7), so the direction from drink to Bip
            // is (-0.3,0,0.3), along (-1,0,1). The passer-by is created first so the drink has
            // another customer to pass over.
            bip.transform.position = new Vector3(3, 0, 3);
            drink = Part("Drink", new Vector3(3.3f, 0, 2.7f));
            drink.Affordance = FoodAffordance.Drink;
            straw = new GameObject("Straw", typeof(Animator)).AddComponent<StrawComponent>();
            straw.transform.SetParent(drink.transform);
            straw.Target = new GameObject("Tip").transform;
            straw.Target.SetParent(straw.transform);
            var drinking = new RuntimeAnimatorController();
            drinking.BaseLayer.AddState("SitIdle");
            var body = drinking.AddLayer("Body");
            body.AddState("None").AddTransition("DrinkCatch", new AnimatorCondition("CatchFood", AnimatorConditionMode.If));
            body.AddState("DrinkCatch");
            bip.GetComponent<Animator>().runtimeAnimatorController = drinking;
        }, () => CustomerTests.Customer("Passer-by", Vector3.zero));
        drink.GetComponent<InteractableComponent>().IsSelected.Value = true;
        Host.Seconds(3f);
        // After 3 s the drink must face along that direction, Bip's eater must hold it as caught
        // food, and the straw tip must be within 0.01 of Bip.
        Assert.Equal(0f, Vector3.Angle(drink.transform.forward, new Vector3(-1, 0, 1)), 0);
        Assert.Same(drink, bip.GetComponent<EaterComponent>().CaughtFood);
        Assert.True((straw.Target.position - bip.transform.position).magnitude < 0.01f);
    }

    [Fact]
    public void DrinkSystemsTurnedOffAndOnAgainFollowOnlyTheCustomersSeatedNow()
    {
        GameObject drinks = null;
        DishPartComponent drink = null;
        CharacterComponent moo = null;
        LoadTable(() =>
        {
            drinks = new GameObject("Drinks", typeof(RotateDrinkToMouthSystem), typeof(StrawSystem));
            moo = CustomerTests.Customer("Moo", new Vector3(6, 0, 3));
            moo.GetComponent<EaterComponent>().Lips = moo.transform;
            drink = Part("Drink", new Vector3(0.3f, 0, 2.7f));
            drink.Affordance = FoodAffordance.Drink;
            var straw = new GameObject("Straw", typeof(Animator)).AddComponent<StrawComponent>();
            straw.transform.SetParent(Part("Juice", new Vector3(6.3f, 0, 2.7f)).transform, false);
            straw.Target = straw.transform;
        });
        // The drink systems are turned off for a frame and back on. Then Moo sits and Bip leaves,
        // so Moo is the only seated customer when the drink is selected.
        drinks.SetActive(false);
        Host.Frame();
        drinks.SetActive(true);
        moo.State.Value = CharacterState.Sitting;
        bip.State.Value = CharacterState.Leaving;
        drink.GetComponent<InteractableComponent>().IsSelected.Value = true;
        Host.Seconds(3f);
        // From the drink at (0.3,0,2.7) to Moo at (6,0,3) the direction is (5.7,0,0.3), so the
        // drink must turn toward Moo and not toward Bip.
        Assert.Equal(0f, Vector3.Angle(drink.transform.forward, new Vector3(5.7f, 0, 0.3f)), 0);
    }

    // ---- uniform and garnish ----

    [Fact]
    public void TheChefDressesOneLevelBelowAnUnseenAwardAndUpgradesOnTheAnimationsEvents()
    {
        UniformComponent uniform = null;
        CustomerTests.Load(() =>
        {
            var data = new GameObject("GameData").AddComponent<GameDataSystem>();
            GameHost.SetField(data, "inventoryPath", "Inventories");
            new GameObject("Uniform").AddComponent<MichelinStarUniformSystem>();
            uniform = new GameObject("Panda", typeof(Animator), typeof(AnimationEvents)).AddComponent<UniformComponent>();
            // With 2 stars and three hats, only the middle hat is expected active at load.
            uniform.gameObject.AddComponent<MichelinStarComponent>().Amount = new IntReactiveProperty(2);
            for (var i = 0; i < 3; i++)
                uniform.Hats.Add(new GameObject("Hat" + i).transform);
            var controller = new RuntimeAnimatorController();
            controller.BaseLayer.AddState("Upgrade", 1f).AddEvent(0.5f, "Proxy", "UpgradeHat");
            uniform.GetComponent<Animator>().runtimeAnimatorController = controller;
        });
        var animator = uniform.GetComponent<Animator>();
        Assert.Equal(new[] { false, true, false }, uniform.Hats.Select(h => h.gameObject.activeSelf));

        // The award event must set IsUpgrading and pass 2 stars to the animator. The Upgrade state
        // fires UpgradeHat at 0.5 of its 1 s, so after 0.6 s only the last hat is active.
        Events.Publish(new MichelinStarAwardEvent(AwardProgress.UpgradingPanda));
        Assert.True(animator.GetBool(ZenleTixParameters.IsUpgrading));
        Assert.Equal(2, animator.GetInteger(AnimatorParameters.Stars));
        Host.Seconds(0.6f);
        Assert.Equal(new[] { false, false, true }, uniform.Hats.Select(h => h.gameObject.activeSelf));
    }

    [Fact]
    public void AMealThatRaisesTheLevelUpgradesTheChefAndSavesTheAwardWhileASeenCountSetsNothingOff()
    {
        UniformComponent uniform = null;
        LoadTable(null, () =>
        {
            // Saved values are seeded in the first step, before LoadTable creates the game data
            // system: level 1, score 48 and awards already holding 1.
            PlayerPrefs.SetInt(PlayerKeys.Level, 1);
            PlayerPrefs.SetInt(PlayerKeys.Score, 48);
            PlayerPrefs.SetString(PlayerKeys.Awards, JsonHelper.ToJson(new[] { 1 }));
            new GameObject("Uniform").AddComponent<MichelinStarUniformSystem>();
            uniform = new GameObject("Panda", typeof(Animator)).AddComponent<UniformComponent>();
            uniform.gameObject.AddComponent<MichelinStarComponent>().Amount = new IntReactiveProperty(1);
        });
        var animator = uniform.GetComponent<Animator>();
        // With award 1 already in the saved list, loading must not start an upgrade.
        Assert.False(animator.GetBool(ZenleTixParameters.IsUpgrading));

        part.GetComponent<InteractableComponent>().IsSelected.Value = true;
        Host.Seconds(0.5f);
        Host.Frames(3);
        // The meal adds 8 to the saved 48; the level must reach 2, the upgrade must start with 2
        // stars, and the saved awards must become 1 and 2.
        Assert.Equal(2, gameData.PlayerLevel.Value);
        Assert.True(animator.GetBool(ZenleTixParameters.IsUpgrading));
        Assert.Equal(2, animator.GetInteger(AnimatorParameters.Stars));
        Assert.Equal(JsonHelper.ToJson(new[] { 1, 2 }), PlayerPrefs.GetString(PlayerKeys.Awards));
    }

    [Fact]
    public void AShownGarnishPlaysItsFeedingEffectWhenTheRecipeReachesStep4()
    {
        EnablerComponent shown = null, hidden = null;
        StageNavigationComponent navigation = null;
        CustomerTests.Load(() =>
        {
            new GameObject("Garnish").AddComponent<GarnishFeedingFXAnimationSystem>();
            navigation = new GameObject("Recipe").AddComponent<StageNavigationComponent>();
            shown = new GameObject("Shown", typeof(AnimatableGarnish)).AddComponent<EnablerComponent>();
            hidden = new GameObject("Hidden", typeof(AnimatableGarnish)).AddComponent<EnablerComponent>();
            shown.Preference = new EnablerPreferenceReactiveProperty();
            hidden.Preference = new EnablerPreferenceReactiveProperty();
        });
        // The hidden garnish is deactivated after load, so only the shown one may publish its
        // preference.
        hidden.gameObject.SetActive(false);
        var published = new List<EnablerPreferenceReactiveProperty>();
        Events.OnEvent<EnablerPreferenceChangedEvent>().Subscribe(e => published.Add(e.Preference));

        // Step3 must publish nothing, and Step4 must publish exactly the shown garnish's
        // preference.
        navigation.CurrentStage.Value = new StepStage(Step.Step3, Stage.Stage1);
        Assert.Empty(published);
        navigation.CurrentStage.Value = new StepStage(Step.Step4, Stage.Stage1);
        Assert.Equal(new[] { shown.Preference }, published);
    }
}
