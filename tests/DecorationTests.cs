/*
 * These xUnit tests check the restaurant decoration shop. LoadRestaurant starts the host, seeds
 * PlayerPrefs and builds the scene. LoadShop and LoadTable add shop entries, seats and a
 * decoration group on top of it, and LoadPanel builds a separate scene for the panel tests. Each
 * test then acts through PointerInput and the shared IEventSystem, lets simulated time pass with
 * Host.Frames or Host.Seconds, and asserts on components, coins, shaders and animator state. The
 * setup helpers write shared fields such as gameData, coins, shop, items, leftGroup and panel, so
 * a test must call its loader before it reads them.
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

public class DecorationTests
{
    /// <summary>
    /// Assigned inside the scene-load callback of LoadRestaurant or LoadPanel, so it stays null
    /// until one of those has run.
    /// </summary>
    GameDataSystem gameData;
    /// <summary>
    /// The player's coin component. It is created after build runs, with the amount passed to
    /// LoadRestaurant.
    /// </summary>
    CoinComponent coins;
    /// <summary>
    /// Parent for the Install components. It must exist before build runs, because Install parents
    /// every entry under it.
    /// </summary>
    Transform shop;

    /// <summary>A shop entry prefab: icon, price text, three stars, a drag handle with an animator, greyed by its shader.</summary>
    static GameObject EntryPrefab(Transform prefabs)
    {
        var entry = new GameObject("Entry", typeof(DragComponent), typeof(DesaturatedShaderComponent));
        entry.transform.SetParent(prefabs);
        // The controller has a second layer, Feedback, with a Confirming state, so a refused drag
        // can be checked through GetCurrentAnimatorStateInfo(1).
        var controller = new RuntimeAnimatorController();
        controller.BaseLayer.AddState("Idle");
        controller.AddLayer("Feedback").AddState("Idle");
        controller.layers[1].AddState("Confirming");
        entry.AddComponent<Animator>().runtimeAnimatorController = controller;
        var frame = new GameObject("Frame").AddComponent<MeshRenderer>();
        frame.transform.SetParent(entry.transform);
        // A MeshRenderer child whose shader name Grey reads back, which shows whether the
        // desaturation system swapped the mesh shader too.
        frame.sharedMaterial = new Material(Shader.Create("Default"));
        var item = entry.AddComponent<DecorationItemComponent>();
        item.ItemIcon = new GameObject("Icon").AddComponent<Image>();
        item.ItemIcon.transform.SetParent(entry.transform);
        var shader = entry.GetComponent<DesaturatedShaderComponent>();
        // Only the icon is registered as a graphic to grey, and Grey checks its material name
        // against the UI materials.
        shader.Graphics.Add(item.ItemIcon);
        shader.DefaultShader = Shader.Create("Default");
        shader.DesaturatedShader = Shader.Create("Desaturated");
        item.CoinPrice = new GameObject("Price").AddComponent<Text>();
        item.CoinPrice.transform.SetParent(entry.transform);
        item.Stars = new GameObject[3];
        for (var i = 0; i < 3; i++)
        {
            item.Stars[i] = new GameObject("Star" + i);
            item.Stars[i].transform.SetParent(entry.transform);
            // Stars are spaced one unit apart at x = 0, 1, 2, so the test can see any re-centring
            // of the visible stars.
            item.Stars[i].transform.localPosition = new Vector3(i, 0, 0);
        }
        return entry;
    }

    /// <summary>
    /// Builds an install spec under shop: which entry prefab to spawn, which decoration it stands
    /// for, its level and price, and a 4x4 sprite as the icon. The object name ends in the price,
    /// so two specs with the same price share a name.
    /// </summary>
    static InstallDecorationItemComponent Install(Transform shop, GameObject entry, GameObject item, int level, int price)
    {
        var install = new GameObject("Install" + price).AddComponent<InstallDecorationItemComponent>();
        install.transform.SetParent(shop);
        install.InstallPrefab = entry;
        install.ItemPrefab = item;
        install.ItemLevel = level;
        install.Price = price;
        install.IconSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        return install;
    }

    /// <summary>The restaurant with the player's coins, game data at the given level and the decoration systems; build adds the rest.</summary>
    void LoadRestaurant(int coinAmount, int level, System.Action<Transform> build)
    {
        // The host must be started before PlayerPrefs are written and the scene is loaded. The
        // Level and IsFirstMeal values seeded here are the ones gameData will find.
        GameHost.Start();
        PlayerPrefs.SetInt(PlayerKeys.IsFirstMeal, 1);
        PlayerPrefs.SetInt(PlayerKeys.Level, level);
        CameraTests.Load("Assets/Scenes/Restaurant.unity", () =>
        {
            gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            // Sets the field inventoryPath on the new game data component to "Inventories".
            GameHost.SetField(gameData, "inventoryPath", "Inventories");
            new GameObject("InstallDecorationItemSystem").AddComponent<InstallDecorationItemSystem>();
            var prefabs = new GameObject("Prefabs");
            // The prefab root is inactive, so entry and decoration templates parented under it
            // stay dormant until they are cloned.
            prefabs.SetActive(false);
            shop = new GameObject("Shop").transform;
            build(prefabs.transform);
            // Created after build, so the coin component comes last among the objects made in this
            // callback.
            coins = new GameObject("Player", typeof(PlayerDataComponent)).AddComponent<CoinComponent>();
            coins.Amount.Value = coinAmount;
        });
    }

    [Fact]
    public void TheShopShowsEachEntrysPriceIconAndTheStarsOfALevelNotReached()
    {
        // Captured by the lambda and assigned only when the scene callback runs. After
        // LoadRestaurant returns they refer to the installed specs.
        InstallDecorationItemComponent vase = null, cloth = null, lamp = null;
        LoadRestaurant(50, 1, prefabs =>
        {
            var entry = EntryPrefab(prefabs);
            vase = Install(shop, entry, new GameObject("Vase"), 1, 30);
            cloth = Install(shop, entry, new GameObject("Cloth"), 2, 80);
            lamp = Install(shop, entry, new GameObject("Lamp"), 3, 120);
        });
        // Each install holds the spawned entry as a child, so GetComponentInChildren finds the
        // DecorationItemComponent it filled in.
        var items = new[] { vase, cloth, lamp }.Select(i => i.GetComponentInChildren<DecorationItemComponent>()).ToArray();

        Assert.Equal("30", items[0].CoinPrice.text);
        Assert.Same(vase.IconSprite, items[0].ItemIcon.sprite);
        Assert.Same(vase.ItemPrefab, items[0].ItemPrefab);
        Assert.Equal(new[] { 1, 2, 3 }, items.Select(i => i.ItemLevel));
        // At player level 1, the level 1 vase shows no stars.
        Assert.All(items[0].Stars, s => Assert.False(s.activeSelf));
        // The level 2 cloth shows stars 0 and 1. The asserted x values of 0.5 and 1.5 differ from
        // the authored 0 and 1, so the visible stars were moved.
        Assert.Equal(new[] { true, true, false }, items[1].Stars.Select(s => s.activeSelf));
        Assert.Equal(new[] { 0.5f, 1.5f }, items[1].Stars.Take(2).Select(s => s.transform.localPosition.x));
        Assert.All(items[2].Stars, s => Assert.True(s.activeSelf));

        // Raising the level to 2 must update existing entries reactively: the cloth now shows no
        // stars, while the lamp at level 3 keeps all three.
        gameData.PlayerLevel.Value = 2;
        Assert.All(items[1].Stars, s => Assert.False(s.activeSelf));
        Assert.All(items[2].Stars, s => Assert.True(s.activeSelf));
    }

    DecorationItemComponent[] items;
    GameObject vase, bowl;

    /// <summary>The shop with three entries for the player at level 1 with 50 coins: a vase (level 1, 30 coins), a lamp (level 3, 20) and a cloth (level 1, 80); the drag and decoration systems.</summary>
    void LoadShop(System.Action<Transform> build = null)
    {
        // Filled inside the callback. It has four specs in this order: vase (level 1, 30), lamp
        // (3, 20), cloth (1, 80) and bowl (1, 10), which line up with items[0..3].
        InstallDecorationItemComponent[] installs = null;
        LoadRestaurant(50, 1, prefabs =>
        {
            new GameObject("DragSystem").AddComponent<DragSystem>();
            new GameObject("DragDecorationSystem").AddComponent<DragDecorationSystem>();
            var entry = EntryPrefab(prefabs);
            vase = new GameObject("Vase", typeof(DecorationObjectComponent));
            vase.transform.SetParent(prefabs);
            bowl = new GameObject("Bowl", typeof(DecorationObjectComponent));
            bowl.transform.SetParent(prefabs);
            installs = new[] { Install(shop, entry, vase, 1, 30), Install(shop, entry, new GameObject("Lamp"), 3, 20), Install(shop, entry, new GameObject("Cloth"), 1, 80), Install(shop, entry, bowl, 1, 10) };
            if (build != null) build(prefabs);
        });
        // Two frames pass so the systems can spawn the entries before items is read from the
        // installs.
        Host.Frames(2);
        items = installs.Select(i => i.GetComponentInChildren<DecorationItemComponent>()).ToArray();
    }

    static void Pull(DecorationItemComponent item, Vector2 to)
    {
        // The press always starts at (900, 100). Only the drag position differs between calls.
        PointerInput.Down(item.gameObject, new Vector2(900, 100));
        PointerInput.BeginDrag(item.gameObject, to);
    }

    [Fact]
    public void DraggingAnAffordableEntryHandsOutAPooledDecorationAndTheOthersAreRefused()
    {
        LoadShop();
        // Target on the drag component holds the decoration object handed out while a drag is
        // active.
        var drag = items[0].GetComponent<DragComponent>();
        Pull(items[0], new Vector2(1100, 300));
        var target = drag.Target.Value;
        Assert.Equal("Vase(Clone)", target.name);
        Assert.Equal("DragDecorationSystem", target.transform.parent.name);
        Assert.True(target.activeSelf);
        // The spawned clone is parented under the drag system's object and scaled to 1.25 on x.
        Assert.Equal(1.25f, target.transform.localScale.x);
        PointerInput.Up();
        // After release and one second, Target is cleared and the clone is deactivated rather than
        // destroyed.
        Host.Seconds(1);
        Assert.Null(drag.Target.Value);
        Assert.False(target.activeSelf);

        Pull(items[0], new Vector2(1100, 300));
        // A second drag of the same entry reuses the same clone instance, which shows it is
        // pooled.
        Assert.Same(target, drag.Target.Value);
        PointerInput.Up();

        // Lamp (level 3 > 1) and cloth (80 > 50 coins) are refused. No target is handed out, and
        // the Feedback layer plays Confirming instead.
        foreach (var refused in items.Skip(1).Take(2))
        {
            Pull(refused, new Vector2(1100, 300));
            PointerInput.Up();
            Assert.Null(refused.GetComponent<DragComponent>().Target.Value);
            Assert.Equal(Animator.StringToHash("Confirming"), refused.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).shortNameHash);
        }
    }

    DecorationGroupComponent leftGroup;
    SeatComponent leftSeat, rightSeat;

    static SeatComponent Seat(int index)
    {
        var seat = new GameObject("Seat" + index).AddComponent<SeatComponent>();
        seat.Index = index;
        return seat;
    }

    /// <summary>The shop, the seats (a customer on the left one) and a left-side group that takes the vase; the placing systems.</summary>
    void LoadTable(System.Action build = null)
    {
        // A seat's Index is set right after AddComponent, so any setup that reads Index on
        // creation sees the default first. The loader makes two seats and a left group that
        // accepts vase and bowl; only the left seat gets a customer.
        LoadShop(prefabs =>
        {
            new GameObject("PlaceDecorationSystem").AddComponent<PlaceDecorationSystem>();
            if (build != null) build();
            leftSeat = Seat(0);
            rightSeat = Seat(1);
            leftGroup = new GameObject("LeftVase").AddComponent<DecorationGroupComponent>();
            leftGroup.Point = DecorationPoint.Left;
            leftGroup.ItemPrefabs = new[] { vase, bowl };
        });
        // This runs after the scene callback, so the seats already exist when the customer
        // transform is set.
        leftSeat.CustomerTransform.Value = new GameObject("Customer").transform;
    }

    static void Drop(DecorationItemComponent item, Vector2 at)
    {
        Pull(item, at);
        PointerInput.Up();
        // One second lets the drop be handled before the caller asserts.
        Host.Seconds(1);
    }

    [Fact]
    public void ADecorationDroppedOnTheSeatedCustomersSideIsPlacedInItsGroup()
    {
        LoadTable();
        // The group pre-creates one child per entry in ItemPrefabs, named after the prefab and
        // inactive, in NormalHint state, linked back to the group and its Left point.
        var placed = leftGroup.transform.GetChild(0).GetComponent<DecorationObjectComponent>();
        Assert.Equal("Vase", placed.name);
        Assert.False(placed.gameObject.activeSelf);
        Assert.Equal(DecorationState.NormalHint, placed.State.Value);
        Assert.Same(leftGroup, placed.Group);
        Assert.Equal(DecorationPoint.Left, placed.Point);

        // Dropping the vase entry at (400, 500), on the seated customer's left side, activates the
        // matching child as Released and records its price of 30.
        Drop(items[0], new Vector2(400, 500));
        Assert.True(placed.gameObject.activeSelf);
        Assert.Equal(DecorationState.Released, placed.State.Value);
        Assert.Same(placed, leftGroup.ReleasedObject.Value);
        Assert.Equal(30, placed.Price);
    }

    static bool Grey(DecorationItemComponent item)
    {
        var shader = item.GetComponent<DesaturatedShaderComponent>();
        // An entry counts as grey when DesaturationLevel is above 0. It then also asserts that the
        // mesh shader and the icon material agree with that state.
        var grey = shader.DesaturationLevel.Value > 0;
        Assert.Equal(grey ? "Desaturated" : "Default", item.GetComponentInChildren<MeshRenderer>().sharedMaterial.shader.name);
        Assert.Equal(grey ? "Grey" : "Colour", item.ItemIcon.material.name);
        return grey;
    }

    [Fact]
    public void PlacingPaysTheDecorationsPricePuffsAndGreysWhatCanNoLongerBeBoughtUntilCustomersPay()
    {
        DecorationParticleComponent puff = null;
        LoadTable(() =>
        {
            new GameObject("DeductCoinsAfterPlacedDecorationSystem").AddComponent<DeductCoinsAfterPlacedDecorationSystem>();
            var desaturation = new GameObject("DesaturatedShaderSystem").AddComponent<DesaturatedShaderSystem>();
            desaturation.DefaultUIMaterial = new Material(Shader.Create("UI")) { name = "Colour" };
            desaturation.DesaturatedUIMaterial = new Material(Shader.Create("UI")) { name = "Grey" };
            new GameObject("DecorationPanel").AddComponent<StageToggle>();
            puff = new GameObject("Puff").AddComponent<DecorationParticleComponent>();
            puff.puffParticles = new[] { new GameObject("Smoke") };
            puff.puffParticles[0].SetActive(false);
        });
        // The subscription records the name of every AudioEvent published after this point, so the
        // later assertion expects exactly one sound.
        var sounds = new List<string>();
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        events.OnEvent<AudioEvent>().Subscribe(e => sounds.Add(e.EventName));
        Host.Seconds(1.1f);
        // After 1.1 seconds, at 50 coins: the vase is coloured, the lamp is grey (level 3), and
        // the cloth is grey (80 > 50).
        Assert.Equal(new[] { false, true, true }, items.Take(3).Select(Grey));

        leftGroup.transform.position = new Vector3(1, 2, 3);
        // Placing the vase costs 30, so 50 - 30 = 20. The puff moves to the group's position and
        // is active for less than two seconds, and now the vase is grey too, because 30 > 20.
        Drop(items[0], new Vector2(400, 500));
        Assert.Equal(20, coins.Amount.Value);
        Assert.Equal(new[] { "decorationBar/Positive" }, sounds);
        Assert.True(puff.puffParticles[0].activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), puff.transform.position);
        Assert.Equal(new[] { true, true, true }, items.Take(3).Select(Grey));
        Host.Seconds(2);
        Assert.False(puff.puffParticles[0].activeSelf);

        // A coins-collected event adds 10, giving 30. That makes the 30-coin vase affordable
        // again, so it loses its grey.
        events.Publish(new CoinsCollectedEvent(10, 0.2f, 0f));
        Assert.Equal(30, coins.Amount.Value);
        Assert.Equal(new[] { false, true, true }, items.Take(3).Select(Grey));
    }

    ShowDecorationPanelSystem panelSystem;
    StageToggle panel, tray;

    /// <summary>
    /// Unlike LoadRestaurant, this seeds no PlayerPrefs and loads through GameHost.Load. The tray
    /// is a child of the panel, and the panel carries the animator that Hinting reads.
    /// </summary>
    void LoadPanel()
    {
        GameHost.Start();
        GameHost.Load("Assets/Scenes/Restaurant.unity", () =>
        {
            gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            GameHost.SetField(gameData, "inventoryPath", "Inventories");
            panelSystem = new GameObject("ShowDecorationPanelSystem").AddComponent<ShowDecorationPanelSystem>();
            panelSystem.RayWall = new GameObject("RayWall");
            panelSystem.UISmokeParticle = new GameObject("Smoke");
            panel = new GameObject("DecorationPanel", typeof(Animator)).AddComponent<StageToggle>();
            tray = new GameObject("Tray").AddComponent<StageToggle>();
            tray.transform.SetParent(panel.transform);
        });
    }

    bool Hinting { get { return panel.GetComponent<Animator>().GetBool(AnimatorParameters.IsHinting); } }

    [Fact]
    public void ThePanelPopsUpFromTheSecondMealWithOneTrayDemoAndClosesWhenARecipeIsOrdered()
    {
        LoadPanel();
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        // Before any meal, the ray wall is off and hinting is on, and ReadyToOrder does not open
        // the panel.
        Assert.False(panelSystem.RayWall.activeSelf);
        Assert.True(Hinting);
        events.Publish(new ReadyToOrderEvent());
        Assert.False(panel.IsOn);

        // While the meal event's IsBlocked is true, IsFirstMeal stays true. Clearing IsBlocked is
        // what flips it to false.
        var meal = new FinishedEatingMealEvent();
        meal.IsBlocked.Value = true;
        events.Publish(meal);
        Assert.True(gameData.IsFirstMeal.Value);
        meal.IsBlocked.Value = false;
        Assert.False(gameData.IsFirstMeal.Value);

        // From the second meal on, ReadyToOrder opens the panel, ray wall and smoke. After about
        // 2.05 seconds the tray demo is on with hinting off, and 1.5 seconds later it is off again
        // with hinting back on.
        events.Publish(new ReadyToOrderEvent());
        Assert.True(panel.IsOn);
        Assert.True(panelSystem.RayWall.activeSelf);
        Assert.True(panelSystem.UISmokeParticle.activeSelf);
        Host.Seconds(2.05f);
        Assert.True(tray.IsOn);
        Assert.False(Hinting);
        Host.Seconds(1.5f);
        Assert.False(tray.IsOn);
        Assert.True(Hinting);

        // Ordering a recipe turns off the ray wall and smoke at once, but the panel closes only
        // after about 0.55 seconds.
        events.Publish(new RecipeOrderedEvent());
        Assert.False(panelSystem.RayWall.activeSelf);
        Assert.False(panelSystem.UISmokeParticle.activeSelf);
        Assert.True(panel.IsOn);
        Host.Seconds(0.55f);
        Assert.False(panel.IsOn);

        // A later ReadyToOrder shows neither the smoke nor the tray demo, so the demo runs once.
        events.Publish(new ReadyToOrderEvent());
        Assert.False(panelSystem.UISmokeParticle.activeSelf);
        Host.Seconds(2.05f);
        Assert.False(tray.IsOn);
    }

    [Fact]
    public void ADropTooLowOrOnAnEmptySeatsSideIsIgnoredAndAReplacementRefundsThePreviousPrice()
    {
        LoadTable(() =>
        {
            new GameObject("DeductCoinsAfterPlacedDecorationSystem").AddComponent<DeductCoinsAfterPlacedDecorationSystem>();
            new GameObject("DecorationPanel").AddComponent<StageToggle>();
        });
        var vaseObject = leftGroup.transform.GetChild(0).GetComponent<DecorationObjectComponent>();
        var bowlObject = leftGroup.transform.GetChild(1).GetComponent<DecorationObjectComponent>();
        // Dropping at (400, 150) is too low, and dropping at (1500, 500) lands on the side of the
        // seat with no customer. Neither releases anything or charges coins.
        Drop(items[0], new Vector2(400, 150));
        Drop(items[0], new Vector2(1500, 500));
        Assert.Null(leftGroup.ReleasedObject.Value);
        Assert.Equal(50, coins.Amount.Value);

        // The vase costs 30 (50 → 20). The bowl then replaces it: the vase is refunded and hidden
        // back to NormalHint, and 10 is charged, giving 20 + 30 - 10 = 40.
        Drop(items[0], new Vector2(400, 500));
        Drop(items[3], new Vector2(400, 500));
        Assert.Same(bowlObject, leftGroup.ReleasedObject.Value);
        Assert.False(vaseObject.gameObject.activeSelf);
        Assert.Equal(DecorationState.NormalHint, vaseObject.State.Value);
        Assert.Equal(40, coins.Amount.Value);
    }

    [Fact]
    public void TheCameraRestingOnTheCleaningStationDismissesPlacedDecorations()
    {
        CameraTarget cleaning = null;
        // The cleaning camera target is created inside the table build, before the seats and group
        // exist.
        LoadTable(() => cleaning = CameraTests.Target(CameraTargetTag.Cleaning, Vector3.zero, 0.1f));
        var dismissed = new List<DecorationObjectComponent>();
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<DismissDecorationEvent>().Subscribe(e => dismissed.Add(e.Target));
        Drop(items[0], new Vector2(400, 500));
        var placed = leftGroup.ReleasedObject.Value;

        // Moving the camera onto the cleaning target and waiting 0.2 seconds publishes one
        // DismissDecorationEvent for the placed vase. The vase then returns to hidden NormalHint
        // and the group's released slot is cleared.
        CameraTests.Rig.CameraTarget.Value = cleaning;
        Host.Seconds(0.2f);
        Assert.Equal(new[] { placed }, dismissed);
        Assert.False(placed.gameObject.activeSelf);
        Assert.Equal(DecorationState.NormalHint, placed.State.Value);
        Assert.Null(leftGroup.ReleasedObject.Value);
    }

    [Fact]
    public void OpeningTheFoodMenuClosesThePanelAndClosingItReopensIt()
    {
        LoadPanel();
        // IsFirstMeal is cleared directly, skipping the meal events, so the panel can open here.
        gameData.IsFirstMeal.Value = false;
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        var preference = ScriptableObject.CreateInstance<EnablerPreference>();
        // A Minimizing command on the FoodMenu enablable opens the panel and smoke straight away.
        preference.Enablables = new List<EnablableCommand> { new EnablableCommand(EnablableType.FoodMenu, AnimatorCommands.Minimizing, Vector2.zero) };
        events.Publish(new EnablerPreferenceChangedEvent(new EnablerPreferenceReactiveProperty(preference)));
        Assert.True(panel.IsOn);
        Assert.True(panelSystem.UISmokeParticle.activeSelf);

        // The same preference object is mutated to Maximizing and republished, and the panel
        // closes after about 0.55 seconds.
        preference.Enablables[0].Command = AnimatorCommands.Maximizing;
        events.Publish(new EnablerPreferenceChangedEvent(new EnablerPreferenceReactiveProperty(preference)));
        Host.Seconds(0.55f);
        Assert.False(panel.IsOn);
    }
}
