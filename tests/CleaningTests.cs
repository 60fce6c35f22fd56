/*
 * Covers the dishware and cleaning flows: choosing a glass by holding it, staining and retiring a
 * served dish, dragging plates into the wash bucket, and staining a tablecloth then wiping it with
 * a sponge. Each flow has a builder (Glass, Plate, LoadTable, LoadWashing, LoadTablecloth) that
 * creates components inside a scene load and keeps them in fields for the facts to drive. Input
 * goes through PointerInput and the project's IEventSystem, and time goes through Host.Seconds and
 * Host.Frame. The washing and tablecloth builders sit on CameraTests.Load, so Screen can turn
 * world points into drag positions through the rig's camera.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CleaningTests
{
    /// <summary>
    /// The prefab may be null when a fact checks only selection. The returned proxy is a glass
    /// portion whose animator IsSelected parameter the facts read back.
    /// </summary>
    static DishwareProxyComponent Glass(string name, GameObject prefab)
    {
        var glass = new GameObject(name);
        glass.AddComponent<InteractableComponent>();
        glass.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        var proxy = glass.AddComponent<DishwareProxyComponent>();
        proxy.DishwareType = DishwareType.GlassPortion;
        proxy.SimpleDishwarePrefab = prefab;
        proxy.MeshFilter = glass.AddComponent<MeshFilter>();
        // Starting at local x 1 lets a fact see the chosen glass return to local zero.
        glass.transform.localPosition = new Vector3(1, 0, 0);
        return proxy;
    }

    [Fact]
    public void ClickingAGlassSelectsItAloneHandsItsPrefabToTheDishwareAndPutsTheOthersAway()
    {
        GameHost.Start();
        DishwareProxyComponent a = null, b = null;
        DishwareComponent dish = null, other = null;
        GameHost.Load("Assets/Scenes/Glasses.unity", () =>
        {
            new GameObject("DishwareSelectionSystem").AddComponent<DishwareSelectionSystem>();
            a = Glass("A", new GameObject("SimpleA"));
            b = Glass("B", new GameObject("SimpleB"));
            dish = new GameObject("Dish").AddComponent<DishwareComponent>();
            dish.DishwareType = DishwareType.GlassPortion;
            other = new GameObject("Bowl").AddComponent<DishwareComponent>();
        });
        var chosen = new List<IEntity>();
        // Collects the entity of every SelectedGlassesEvent, so the fact can check that exactly
        // one glass was chosen.
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<SelectedGlassesEvent>().Subscribe(e => chosen.Add(e.Entity));

        PointerInput.Click(b);
        // b is held for only 1 s before a is clicked, so b never reaches the 3 s hold and clicking
        // a deselects it.
        Host.Seconds(1);
        PointerInput.Click(a);
        Assert.False(b.IsSelected.Value);
        Assert.False(b.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        Assert.True(a.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        // The dish with the matching GlassPortion type takes a's prefab and mesh filter. The Bowl,
        // left with its default type, receives nothing.
        Assert.Same(a.SimpleDishwarePrefab, dish.SimpleDishwarePrefab.Value);
        Assert.Same(a.MeshFilter, dish.MeshFilter);
        Assert.Null(other.SimpleDishwarePrefab.Value);

        // 3.1 s after a's click passes the 3 s hold, so a alone is chosen. One further second puts
        // a back at local zero, clears its animator flag and deactivates b.
        Host.Seconds(3.1f);
        Assert.Equal(new[] { a.GetComponent<EntityBehaviour>().Entity }, chosen);
        Host.Seconds(1);
        Assert.Equal(Vector3.zero, a.transform.localPosition);
        Assert.False(a.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        Assert.False(b.gameObject.activeSelf);
    }

    static Mesh Mesh(params Vector3[] vertices)
    {
        // Only vertices are set; the code under test writes the colors, so color arrays have one
        // entry per vertex.
        return new Mesh { vertices = vertices };
    }

    static GameObject Plate(string name, Transform parent)
    {
        var plate = new GameObject(name);
        plate.transform.SetParent(parent);
        var simple = plate.AddComponent<SimpleDishwareComponent>();
        simple.MeshFilter = plate.AddComponent<MeshFilter>();
        // Three vertices, so a plate's colors array always has three entries.
        simple.MeshFilter.sharedMesh = Mesh(Vector3.zero, Vector3.zero, Vector3.right);
        simple.MeshRenderer = plate.AddComponent<MeshRenderer>();
        simple.MeshRenderer.sharedMaterial = new Material(Shader.Create("Plate", "_Color"));
        plate.AddComponent<DirtComponent>();
        return plate;
    }

    /// <summary>
    /// xUnit builds a new instance for every fact, so these fields hold only the current fact's
    /// objects.
    /// </summary>
    DishwareComponent dish;
    DishPartComponent food;
    StageToggle dishToggle;
    DishwareSystem dishwareSystem;

    /// <summary>A served dish on a seat's plate anchor, holding a food part, and the dishware system with an inactive plate prefab.</summary>
    void LoadTable(System.Action build = null)
    {
        GameHost.Start();
        GameHost.Load("Assets/Scenes/Table.unity", () =>
        {
            dishwareSystem = new GameObject("DishwareSystem").AddComponent<DishwareSystem>();
            var prefabs = new GameObject("Prefabs");
            // Inactive parent, so the plate prefab kept beneath it is never active itself.
            prefabs.SetActive(false);
            var seat = new GameObject("Seat").AddComponent<SeatComponent>();
            var anchor = new GameObject("PlateAnchor").AddComponent<MovableTargetComponent>();
            anchor.transform.SetParent(seat.transform);
            anchor.TargetTransform = anchor.transform;

            dish = new GameObject("Dish").AddComponent<DishwareComponent>();
            dish.transform.position = new Vector3(2, 1, 0);
            // Targeting the seat's plate anchor marks the dish as having reached a seat. The last
            // table fact clears this target to reach the other branch.
            dish.gameObject.AddComponent<MovableComponent>().MovableTarget.Value = anchor;
            dishToggle = dish.gameObject.AddComponent<StageToggle>();
            dish.MeshFilter = dish.gameObject.AddComponent<MeshFilter>();
            dish.MeshFilter.sharedMesh = Mesh(Vector3.up, Vector3.up, Vector3.up);
            dish.MeshRenderer = dish.gameObject.AddComponent<MeshRenderer>();
            // Blue, so a copy's material can be seen to carry this color.
            dish.MeshRenderer.sharedMaterial = new Material(Shader.Create("Plate", "_Color")) { color = Color.blue };
            dish.SimpleDishwarePrefab.Value = Plate("Plate", prefabs.transform);
            food = new GameObject("Food").AddComponent<DishPartComponent>();
            food.transform.SetParent(dish.transform);
            food.Color = Color.red;
            if (build != null) build();
        });
        // Set outside the load callback, once the whole table has been built.
        dishToggle.IsOn = true;
    }

    [Fact]
    public void FoodEatenStainsTheDishAndTheRecipesEndSetsOutADirtyCopyAtTheSeat()
    {
        LoadTable();
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        Assert.All(dish.MeshFilter.mesh.colors, c => Assert.Equal(Color.gray, c));

        events.Publish(new FoodEatenEvent(null, food));
        // Eating the red food writes its RGB with zero alpha into every vertex color of the dish.
        Assert.All(dish.MeshFilter.mesh.colors, c => Assert.Equal(new Color(1, 0, 0, 0), c));

        // A change to Step.None retires the dish. It is hidden and two simple dishwares exist: the
        // first is an active copy under the dishware system at the dish's position (2, 1, 0), with
        // the same colors and blue material, and it is the only entity in DirtyDishware.
        events.Publish(new StepStageChangedEvent(new StepStage(Step.None, Stage.Stage1)));
        Assert.False(dish.gameObject.activeSelf);
        Assert.Equal(2, dish.SimpleDishwares.Count);
        var copy = dish.SimpleDishwares[0];
        Assert.True(copy.gameObject.activeSelf);
        Assert.False(dish.SimpleDishwares[1].gameObject.activeSelf);
        Assert.Same(dishwareSystem.transform, copy.transform.parent);
        Assert.Equal(new Vector3(2, 1, 0), copy.transform.position);
        Assert.Equal(dish.MeshFilter.mesh.colors, copy.MeshFilter.mesh.colors);
        Assert.Equal(Color.blue, copy.MeshRenderer.material.color);
        Assert.Equal(new[] { copy.GetComponent<EntityBehaviour>().Entity }, ProjectInstaller.Container.Resolve<DirtyDishware>().Entities);
    }

    SimpleDishwareComponent plate;
    BucketComponent bucket;

    /// <summary>The washing station: the camera, a dirty plate and the wash bucket (kitchenware) below and beside it.</summary>
    void LoadWashing(System.Action build = null)
    {
        GameHost.Start();
        // Built on the camera rig, so Screen can project the plate and bucket positions.
        CameraTests.Load("Assets/Scenes/Washing.unity", () =>
        {
            new GameObject("SimpleDishwareSystem").AddComponent<SimpleDishwareSystem>();
            plate = Plate("Plate", null).GetComponent<SimpleDishwareComponent>();
            // The plate sits at (0, -2, 5). The bucket is at (2, -3, 5) and its input anchor at
            // (2, -2.5, 5), where a handed-over plate comes to rest.
            plate.transform.position = new Vector3(0, -2, 5);
            bucket = new GameObject("Bucket").AddComponent<BucketComponent>();
            bucket.transform.position = new Vector3(2, -3, 5);
            bucket.gameObject.AddComponent<BoxCollider>();
            bucket.gameObject.layer = 11;
            bucket.InputAnchor = new GameObject("Input").transform;
            bucket.InputAnchor.position = new Vector3(2, -2.5f, 5);
            if (build != null) build();
        });
        // Activated and dirtied after loading, so the plate may be dragged to the bucket.
        bucket.IsActive.Value = true;
        plate.GetComponent<DirtComponent>().IsDirty.Value = true;
    }

    static Vector2 Screen(Vector3 world)
    {
        // The Vector3 screen point is implicitly narrowed to Vector2, which drops its depth.
        return CameraTests.Rig.GetComponent<Camera>().WorldToScreenPoint(world);
    }

    [Fact]
    public void ADirtyPlateDraggedOverTheBucketSettlesInItAndIsHandedOver()
    {
        LoadWashing();
        PointerInput.DragObject(plate.gameObject, Screen(plate.transform.position), Screen(new Vector3(2, -2, 5)));
        // Unity's Vector3 == compares approximately, which tolerates float error that Assert.Equal
        // would not. Right after the drag, the plate hangs at y -1.7, 0.3 above the drop point,
        // and is not yet handed over.
        Assert.True(plate.transform.position == new Vector3(2, -1.7f, 5));
        Assert.Empty(bucket.Dishware);

        Host.Seconds(0.5f);
        // After 0.5 s it has settled at the input anchor and is listed in Dishware.
        Assert.True(plate.transform.position == new Vector3(2, -2.5f, 5));
        Assert.Equal(new[] { plate.transform }, bucket.Dishware);
    }

    [Fact]
    public void PressingAndReleasingAPlateOnItsWayToTheBucketHandsItOverOnce()
    {
        LoadWashing();
        PointerInput.DragObject(plate.gameObject, Screen(plate.transform.position), Screen(new Vector3(2, -2, 5)));
        Host.Seconds(0.2f);
        // Pressing and releasing while the plate travels must not start a second hand-over:
        // Dishware ends with a single entry.
        PointerInput.Down(plate.gameObject);
        PointerInput.Up();
        Host.Seconds(1f);
        Assert.True(plate.transform.position == new Vector3(2, -2.5f, 5));
        Assert.Equal(new[] { plate.transform }, bucket.Dishware);
    }

    TableclothComponent cloth;
    SpongeComponent sponge;
    IEntity customer;
    TableclothSystem tableclothSystem;

    /// <summary>The table seen by the camera: a cloth (layer 14) with a dirt spot prefab (sprite layer 15), a customer, and the sponge on the cloth.</summary>
    void LoadTablecloth(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Tablecloth.unity", () =>
        {
            tableclothSystem = new GameObject("TableclothSystem").AddComponent<TableclothSystem>();
            new GameObject("SpongeSystem").AddComponent<SpongeSystem>();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var spot = new GameObject("Spot", typeof(SpriteRenderer), typeof(DirtSpotComponent));
            // The spot prefab is a flat 0.5 by 0.5 collider on LayerUtilities.SpriteLayer, kept
            // under the inactive prefab parent.
            spot.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f);
            spot.layer = LayerUtilities.SpriteLayer;
            spot.transform.SetParent(prefabs.transform);

            cloth = new GameObject("Tablecloth", typeof(DirtComponent)).AddComponent<TableclothComponent>();
            cloth.transform.position = new Vector3(0, -2.5f, 5);
            cloth.gameObject.layer = 14;
            cloth.ConstrainArea = cloth.gameObject.AddComponent<BoxCollider>();
            cloth.ConstrainArea.size = new Vector3(4, 1, 4);
            cloth.CleanUpParticle = new GameObject("Puff").AddComponent<ParticleSystem>();
            cloth.DirtySpotPrefabs = new[] { spot };
            // Two raycasts match the pool of two spots that the first tablecloth fact expects.
            cloth.RaycastNum = 2;

            sponge = new GameObject("Sponge").AddComponent<SpongeComponent>();
            sponge.transform.position = new Vector3(0, -2, 4);
            sponge.IsActive = true;
            var guest = new GameObject("Customer").AddComponent<EntityBehaviour>();
            guest.transform.position = new Vector3(0, -2, 9);
            customer = guest.Entity;
            food = new GameObject("Food").AddComponent<DishPartComponent>();
            // The food is placed over the cloth, away from the customer at z 9. A stain is
            // expected at the food's x and z.
            food.transform.position = new Vector3(0, -2, 6);
            food.Color = new Color(1, 0, 0, 0.1f);
            if (build != null) build();
        });
    }

    [Fact]
    public void EatingStainsTheClothAndTheSpongeWipesItClean()
    {
        LoadTablecloth();
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        var sounds = new List<string>();
        events.OnEvent<AudioEvent>().Subscribe(e => sounds.Add(e.EventName));
        // Navigating to Step4 at the table fills the pool with two spots, all inactive.
        events.Publish(new StageNavigationEvent(new StepStage(Step.Step4, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, null, CameraTargetTag.Table));
        Assert.Equal(2, cloth.DirtySpotsPool.Count);
        Assert.All(cloth.DirtySpotsPool, g => Assert.False(g.activeSelf));

        events.Publish(new FoodEatenEvent(customer, food));
        var stain = Assert.Single(cloth.DirtySpotsPool, g => g.activeSelf);
        // The cloth's collider is centered at y -2.5 with height 1, so its top is at -2. The stain
        // is expected at y -1.985, just above it, beneath the food.
        Assert.True(stain.transform.position == new Vector3(0, -1.985f, 6));
        Assert.Equal(new Color(1, 0, 0, 0.3f), stain.GetComponent<SpriteRenderer>().color);
        Assert.True(cloth.GetComponent<DirtComponent>().IsDirty.Value);

        // Dragging the sponge onto the stain deactivates it, cleans the cloth, plays the puff
        // particle and raises one success sound.
        PointerInput.DragObject(sponge.gameObject, Screen(sponge.transform.position), Screen(new Vector3(0, -2, 6)));
        Assert.False(stain.activeSelf);
        Assert.False(cloth.GetComponent<DirtComponent>().IsDirty.Value);
        Assert.True(cloth.CleanUpParticle.isPlaying);
        Assert.Equal(new[] { "cleaning/success" }, sounds);
        Host.Frame();
        // After a frame the pooled spots are destroyed; Unity's overloaded != treats destroyed
        // objects as null, and the system has no children left.
        Assert.Empty(cloth.DirtySpotsPool.FindAll(g => g != null));
        Assert.Equal(0, tableclothSystem.transform.childCount);
    }

    [Fact]
    public void WipingTheClothCleanAfterAMealUnloadsTheRecipesScenesOnceTheCameraIsBackAtTheTable()
    {
        LoadTablecloth(() =>
        {
            new GameObject("SceneLoadingSystem").AddComponent<SceneLoadingSystem>();
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            var loading = new GameObject("Loading").AddComponent<RecipeSceneDependencyLoadingSystem>();
            loading.RecipeCoreSetup = RecipeMenuTests.Setup("Core");
            loading.FridgeSetup = loading.StoveSetup = loading.OvenSetup = loading.BBQSetup = loading.CuttingBoardSetup = RecipeMenuTests.Setup();
        });
        // Core is loaded additively here, so its unload can be observed later.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Core", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        var cleaning = new List<bool>();
        events.OnEvent<CleaningEvent>().Subscribe(e => cleaning.Add(e.IsFinished));
        events.Publish(new StageNavigationEvent(new StepStage(Step.Step4, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, null, CameraTargetTag.Table));
        events.Publish(new FoodEatenEvent(customer, food));
        events.Publish(new FinishedEatingMealEvent());

        PointerInput.DragObject(sponge.gameObject, Screen(sponge.transform.position), Screen(new Vector3(0, -2, 6)));
        // The wipe yields exactly two CleaningEvents: first unfinished, then finished.
        Assert.Equal(new[] { false, true }, cleaning);
        Host.Seconds(1.1f);
        // Cleaning alone does not unload Core. Only after the camera looks at a table target with
        // a 0.1 s move, and a further 1.1 s passes, is it gone.
        Assert.True(RecipeMenuTests.Loaded("Core"));
        CustomerTests.LookAt(CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f));
        Host.Seconds(1.1f);
        Assert.False(RecipeMenuTests.Loaded("Core"));
    }

    [Fact]
    public void CleaningPlaysThePickApplyAndSpongeSounds()
    {
        GameObject sponge = null;
        LoadWashing(() =>
        {
            new GameObject("CleaningAudioSystem").AddComponent<CleaningAudioSystem>();
            // The sponge object is not positioned; the fact drags it by screen positions only.
            sponge = new GameObject("Sponge", typeof(SpongeComponent));
        });
        var sounds = new List<string>();
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<AudioEvent>().Subscribe(e => sounds.Add(e.EventName + " " + e.Options.PlayType));

        // Picking the plate and releasing it gives the plate pick and apply sounds. The plate is
        // then made clean, so the sponge drag that follows is the only other source.
        PointerInput.BeginDrag(plate.gameObject, Vector2.zero);
        PointerInput.Up();
        plate.GetComponent<DirtComponent>().IsDirty.Value = false;
        for (var i = 0; i < 30; i++)
        {
            // Thirty one-pixel drags over thirty frames must produce a single sponge Play, not one
            // for each frame.
            PointerInput.Drag(sponge, new Vector2(i, 0));
            Host.Frame();
        }
        PointerInput.Up();
        Assert.Equal(new[] { "cleaning/pick/plate Play", "cleaning/apply/plate Play", "cleaning/apply/sponge Play" }, sounds);
        Host.Seconds(0.6f);
        // 0.6 s after the sponge is released, a Stop follows as the fourth entry.
        Assert.Equal("cleaning/apply/sponge Stop", sounds[3]);
    }

    [Fact]
    public void AGlassLetGoWithinThreeSecondsOrNotInteractableIsNotChosen()
    {
        GameHost.Start();
        DishwareProxyComponent a = null, b = null;
        GameHost.Load("Assets/Scenes/Glasses.unity", () =>
        {
            new GameObject("DishwareSelectionSystem").AddComponent<DishwareSelectionSystem>();
            a = Glass("A", null);
            b = Glass("B", null);
        });
        var chosen = 0;
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<SelectedGlassesEvent>().Subscribe(_ => chosen++);
        // A non-interactable glass ignores the click and stays unselected.
        b.GetComponent<InteractableComponent>().IsInteractable.Value = false;

        PointerInput.Click(b);
        Assert.False(b.IsSelected.Value);
        PointerInput.Click(a);
        Host.Seconds(2);
        // a is deselected after 2 s, short of the 3 s hold. Even at 4 s no glass has been chosen
        // and b is still active.
        a.IsSelected.Value = false;
        Host.Seconds(2);
        Assert.Equal(0, chosen);
        Assert.True(b.gameObject.activeSelf);
    }

    [Fact]
    public void ADishThatNeverReachedASeatIsPutAwayWithoutADirtyCopyAndPouringTintsIt()
    {
        LiquidComponent liquid = null;
        LoadTable(() =>
        {
            liquid = new GameObject("Juice", typeof(ColorComponent)).AddComponent<LiquidComponent>();
            liquid.Percent = new FloatReactiveProperty(0.5f);
            liquid.GetComponent<ColorComponent>().BlenderColor.Value = Color.green;
        });
        // Without a seat target, the dish counts as never served.
        dish.GetComponent<MovableComponent>().MovableTarget.Value = null;
        liquid.Percent.Value = 0.2f;
        Assert.All(dish.MeshFilter.mesh.colors, c => Assert.Equal(Color.gray, c));
        liquid.Percent.Value = 0.8f;
        // At 0.2 the pour leaves the dish gray. At 0.8 it takes the blender's green with zero
        // alpha.
        Assert.All(dish.MeshFilter.mesh.colors, c => Assert.Equal(new Color(0, 1, 0, 0), c));

        ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new StepStageChangedEvent(new StepStage(Step.None, Stage.Stage1)));
        Assert.False(dish.gameObject.activeSelf);
        // Retiring an unserved dish hides it and leaves every simple dishware inactive, so no
        // dirty copy appears.
        Assert.All(dish.SimpleDishwares, p => Assert.False(p.gameObject.activeSelf));
    }

    [Fact]
    public void APlateDroppedAwayFromTheBucketSlidesBackAndOneWithTheBucketOffDoesNotMove()
    {
        LoadWashing();
        var start = plate.transform.position;
        // A drop at (-1, -2, 5) is away from the bucket. After 1 s the plate is back at its start
        // and the bucket is still empty.
        PointerInput.DragObject(plate.gameObject, Screen(start), Screen(new Vector3(-1, -2, 5)));
        Host.Seconds(1);
        Assert.True(plate.transform.position == start);
        Assert.Empty(bucket.Dishware);

        bucket.IsActive.Value = false;
        PointerInput.DragObject(plate.gameObject, Screen(start), Screen(new Vector3(2, -2, 5)));
        // With the bucket off, the plate is not moved even right after the drag.
        Assert.True(plate.transform.position == start);

        plate.MeshFilter.mesh.colors = new[] { Color.red, Color.red, Color.red };
        plate.GetComponent<DirtComponent>().IsDirty.Value = false;
        // Clearing IsDirty resets every vertex color to gray, whatever it was painted.
        Assert.All(plate.MeshFilter.mesh.colors, c => Assert.Equal(Color.gray, c));
    }

    [Fact]
    public void TheClothStaysDirtyWhileSpotsShowAndAnIdleSpongeOrAMostlyEatenDishDoNothing()
    {
        LoadTablecloth();
        // With six raycasts, one meal leaves three active stains.
        cloth.RaycastNum = 6;
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        events.Publish(new StageNavigationEvent(new StepStage(Step.Step4, Stage.Stage1), RecipeType.Pasta, CameraState.Idle, null, CameraTargetTag.Table));
        events.Publish(new FoodEatenEvent(customer, food));
        var stains = cloth.DirtySpotsPool.FindAll(g => g.activeSelf);
        Assert.Equal(3, stains.Count);
        // Two stains are moved away from the wipe point (0, -2, 6), so only the first lies under
        // the sponge.
        stains[1].transform.position = new Vector3(1, -2, 7);
        stains[2].transform.position = new Vector3(-1, -2, 3);

        sponge.IsActive = false;
        var start = sponge.transform.position;
        PointerInput.DragObject(sponge.gameObject, Screen(start), Screen(new Vector3(0, -2, 6)));
        // An inactive sponge stays where it was after a drag.
        Assert.True(sponge.transform.position == start);
        sponge.IsActive = true;
        PointerInput.DragObject(sponge.gameObject, Screen(start), Screen(new Vector3(0, -2, 6)));
        Assert.Equal(new[] { stains[1], stains[2] }, cloth.DirtySpotsPool.FindAll(g => g.activeSelf));
        // Only stains[0] is wiped. Two stains still show, so the cloth stays dirty.
        Assert.True(cloth.GetComponent<DirtComponent>().IsDirty.Value);

        for (var i = 0; i < 3; i++)
            new GameObject("Part").AddComponent<DishPartComponent>().gameObject.SetActive(false);
        events.Publish(new FoodEatenEvent(customer, food));
        Assert.Equal(2, cloth.DirtySpotsPool.FindAll(g => g.activeSelf).Count);
    }
}
