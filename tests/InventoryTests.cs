/*
 * Play-mode tests for the fridge inventory. They cover dragging a food out of a slot onto a board,
 * the slot's icon and amount badge, undo and clearing, and the fridge layouts that follow
 * purchased packs and the veggie setting. Most tests call LoadFridge, which builds the slot, board
 * and prefab templates with the drag, drag-outside, inventory UI, clear and removed-from-inventory
 * systems. A test then sets slot.ItemPrefab and drives input through DragToBoard. Event recorders
 * are created before the action, so everything published during it can be asserted afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InventoryTests
{
    /// <summary>
    /// These four fields are filled inside LoadFridge's build callback, so they are only valid
    /// after LoadFridge returns.
    /// </summary>
    internal InventoryComponent slot;
    DragOutsideComponent dragOutside;
    internal InputAnchorComponent board;
    internal GameObject tomato;

    /// <summary>
    /// The new object is parented under the prefab root, which is inactive, so it stays inactive in
    /// the hierarchy and serves only as a template.
    /// </summary>
    static T Prefab<T>(string name, Transform prefabs) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(prefabs);
        return go.AddComponent<T>();
    }

    /// <summary>A fridge slot holding tomatoes with its icon, a board with an input anchor, the camera on the table.</summary>
    internal void LoadFridge(System.Action build = null)
    {
        // Declared outside the callback because the Table target is built inside it and only made
        // the camera's target after Load returns.
        CameraTarget table = null;
        WorktopTests.Load(() =>
        {
            var prefabs = new GameObject("Prefabs").transform;
            // The root is deactivated before any template is added, so the tomato, icon and
            // ingredient templates never run as live objects in the scene.
            prefabs.gameObject.SetActive(false);
            tomato = WorktopTests.Box<Rigidbody>("Tomato", Vector3.zero, LayerUtilities.FoodLayer).gameObject;
            tomato.transform.SetParent(prefabs);
            tomato.AddComponent<FoodTypeComponent>().Type = FoodType.Tomato;
            var icon = Prefab<FoodTypeComponent>("TomatoIcon", prefabs);
            icon.Type = FoodType.Tomato;
            // The icon gets a "Whole" image and a "Pieces" group holding one "Piece" image; the
            // icon tests toggle and read these by name.
            new GameObject("Whole", typeof(Image)).transform.SetParent(icon.transform);
            var pieces = new GameObject("Pieces").transform;
            pieces.SetParent(icon.transform);
            new GameObject("Piece", typeof(Image)).transform.SetParent(pieces);
            // The ingredient template's object name ends up in the dragged-out container's name,
            // which the first test checks as "Fridge1Ingredient".
            GameHost.SetField(WorktopTests.Systems[1], "ingredientPrefab", Prefab<OutsideFoodComponent>("Ingredient", prefabs).gameObject);
            GameHost.SetField(WorktopTests.Systems[2], "UIPrefabs", new List<GameObject> { icon.gameObject });

            table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            // The slot sits at (0, -1, 5) and the board at (1.5, -1, 5), so a drag between them is
            // a short move to the right on screen.
            slot = WorktopTests.Box<InventoryComponent>("Fridge1", new Vector3(0, -1, 5));
            slot.gameObject.AddComponent<Animator>();
            // The mask has only the input-anchor layer bit set, matching the layer the board is
            // given below, so a release counts only over such objects.
            slot.gameObject.AddComponent<DragComponent>().releaseMask = 1 << LayerUtilities.InputAnchorLayer;
            dragOutside = slot.gameObject.AddComponent<DragOutsideComponent>();
            // Starts empty; the sliced-food tests add group sizes later to drive the badge.
            dragOutside.GroupsSize = new List<int>();
            dragOutside.IconParent = new GameObject("Icon").transform;
            dragOutside.IconParent.SetParent(slot.transform);
            // The Amount/Text child is the badge that the sliced tests find by name and read.
            var amount = new GameObject("Amount", typeof(RectTransform)).transform;
            amount.SetParent(slot.transform);
            new GameObject("Text", typeof(Text)).transform.SetParent(amount);
            board = WorktopTests.Box<InputAnchorComponent>("Board", new Vector3(1.5f, -1, 5), LayerUtilities.InputAnchorLayer);
            // The board anchors to its own transform, so a laid piece is expected exactly at the
            // board's position.
            board.InputAnchor = board.transform;
            board.InputAction = ScriptableObject.CreateInstance<InputAnchorAction>();
            GameHost.SetField(board.InputAction, "config", new InputAnchorConfig());
            // Runs last inside the load callback, so anything it adds, such as an extra system, is
            // built along with the rest of the scene.
            if (build != null) build();
        }, typeof(AlphaECS.Unity.DragSystem), typeof(DragOutsideSystem), typeof(InventoryUISystem),
           typeof(Systems.Unity.ClearInventorySystem), typeof(RemovedFromInventorySystem));
        // Points the camera at the table, then lets 0.2 seconds of frames pass before the test
        // acts.
        CameraTests.Rig.CameraTarget.Value = table;
        Host.Seconds(0.2f);
    }

    /// <summary>Drags from the slot to the board and lets go.</summary>
    internal static void DragToBoard(GameObject slot, GameObject board)
    {
        // Presses at the slot's screen point, then moves a quarter of the way to the board each
        // frame: i = 1 gives 25% and i = 4 lands on the board. The board's screen point is
        // recomputed every step.
        var from = PointerInput.ScreenPointOf(slot);
        PointerInput.Down(slot, from);
        for (var i = 1; i <= 4; i++)
        {
            // A frame passes before each move, so the press is seen before the pointer starts
            // moving.
            Host.Frame();
            PointerInput.MoveAt(Vector2.Lerp(from, PointerInput.ScreenPointOf(board), i / 4f));
        }
        PointerInput.UpAt(PointerInput.ScreenPointOf(board));
        // Half a second passes after the release so the drop handling finishes before asserts run.
        Host.Seconds(0.5f);
    }

    [Fact]
    public void DraggingATomatoOutOfTheFridgeLaysItOnTheBoardAndTheCleaningClearsIt()
    {
        LoadFridge();
        // The recorders are created before ItemPrefab is set, so no event from the drag is missed.
        var started = WorktopTests.Record<DragOutsideStart>();
        var added = WorktopTests.Record<OutsideFoodComponentAdded>();
        var ended = WorktopTests.Record<DragOutsideEnd>();
        slot.ItemPrefab.Value = tomato;

        DragToBoard(slot.gameObject, board.gameObject);
        Assert.Single(started);
        var piece = started[0].Entity.GetComponent<AlphaECS.Unity.ViewComponent>().Transforms[0];
        // A laid piece is detached from the slot and placed at the board's anchor on the food
        // layer.
        Assert.Null(piece.parent);
        Assert.Equal(board.InputAnchor.position, piece.position);
        Assert.Equal(LayerUtilities.FoodLayer, piece.gameObject.layer);
        var food = added[0].OutsideFoodComponent;
        // The container's name joins the slot name "Fridge1" with the ingredient template name
        // "Ingredient".
        Assert.Equal("Fridge1Ingredient", food.name);
        Assert.Equal(new[] { started[0].Entity }, food.Pieces);
        Assert.Same(WorktopTests.Entity(slot), ended[0].Inventory);

        // Moving the camera to a Cleaning target clears the laid food. Unity's == null is true for
        // a destroyed object, which is why the check below uses == rather than Assert.Null.
        CameraTests.Rig.CameraTarget.Value = CameraTests.Target(CameraTargetTag.Cleaning, Vector3.zero, 0.1f);
        Host.Seconds(0.3f);
        Assert.True(food == null);
    }

    [Fact]
    public void FoodLetGoAwayFromABoardGoesBackToItsSlotAndTheNextDragBringsTheSamePieceOut()
    {
        // Adds AddPieceToInventorySystem through the build callback, so it is built together with
        // the other systems.
        LoadFridge(() => new GameObject("AddPieceToInventorySystem").AddComponent<AddPieceToInventorySystem>());
        var started = WorktopTests.Record<DragOutsideStart>();
        slot.ItemPrefab.Value = tomato;
        // This flag is cleared before the first drag, and the test then expects the piece to be
        // kept and reused rather than rebuilt.
        slot.GetComponent<DragComponent>().DestroyTargetAfterReleaseFalse = false;
        // "Nowhere" sits 1.5 to the left of the slot, mirroring the board, but has no input-anchor
        // collider, so the release misses.
        var nowhere = new GameObject("Nowhere");
        nowhere.transform.position = new Vector3(-1.5f, -1, 5);

        DragToBoard(slot.gameObject, nowhere);
        var piece = started.Single().Entity;
        Assert.Same(tomato, slot.ItemPrefab.Value);
        // After a missed drop the slot again holds one item with its icon, and the piece's view is
        // hidden.
        Assert.Equal(1, dragOutside.Count.Value);
        Assert.Equal("TomatoIcon(Clone)", dragOutside.IconParent.GetChild(0).name);
        Assert.False(piece.GetComponent<AlphaECS.Unity.ViewComponent>().Transforms[0].gameObject.activeInHierarchy);

        // The second drag must publish the non-instantiating start for the same entity, while
        // DragOutsideStart stays at one.
        var reused = WorktopTests.Record<DragOutsideStartNonInstantiate>();
        DragToBoard(slot.gameObject, board.gameObject);
        Assert.Same(piece, reused.Single().Entity);
        Assert.Single(started);
        Assert.Equal(board.InputAnchor.position, piece.GetComponent<AlphaECS.Unity.ViewComponent>().Transforms[0].position);
        // Taking out the only stored piece leaves the slot without a prefab.
        Assert.Null(slot.ItemPrefab.Value);
    }

    [Fact]
    public void TheSlotIconFollowsTheHeldFoodAndASlicedOneShowsHowManyGroupsItFills()
    {
        LoadFridge();
        slot.ItemPrefab.Value = tomato;
        Host.Frames(2);
        var icon = dragOutside.IconParent.GetChild(0);
        Assert.Equal("TomatoIcon(Clone)", icon.name);
        Assert.True(icon.Find("Whole").gameObject.activeSelf);

        // Intact = false marks the held food as sliced. With groups of two and four items, Count
        // reads 4 and the badge reads "2", the number of groups filled.
        slot.Intact.Value = false;
        dragOutside.GroupsSize.AddRange(new[] { 2, 2, 2 });
        slot.SerializedItems.AddRange(new[] { "a", "b", "c", "d" });
        Host.Frames(3);
        Assert.Equal(4, dragOutside.Count.Value);
        Assert.False(icon.Find("Whole").gameObject.activeSelf);
        Assert.True(icon.Find("Pieces").gameObject.activeSelf);
        Assert.Equal("2", slot.transform.Find("Amount").GetComponentInChildren<Text>().text);

        // Clearing the prefab removes the icon child entirely.
        slot.ItemPrefab.Value = null;
        Host.Frames(2);
        Assert.Equal(0, dragOutside.IconParent.childCount);
    }

    [Fact]
    public void SlicedFoodPutInTheSlotShowsItsCountAndBadgeAtOnce()
    {
        LoadFridge();
        // The sliced state and items are set before the food arrives, so the badge must appear as
        // soon as ItemPrefab changes.
        slot.Intact.Value = false;
        dragOutside.GroupsSize.AddRange(new[] { 2, 2 });
        slot.SerializedItems.AddRange(new[] { "a", "b", "c", "d" });
        Host.Frames(2);

        slot.ItemPrefab.Value = tomato;
        Host.Frames(2);
        Assert.Equal(4, dragOutside.Count.Value);
        Assert.True(slot.transform.Find("Amount").gameObject.activeSelf);
    }

    [Fact]
    public void AfterUndosAFoodChangeBuildsTheSlotIconOnce()
    {
        LoadFridge();
        // Three undo events come before any food is set. There is no frame between the change and
        // the assert, so the icon must be built synchronously, and only once.
        for (var i = 0; i < 3; i++)
            ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new UndoInventoryEvent(slot));

        slot.ItemPrefab.Value = tomato;
        Assert.Single(Object.FindObjectsOfType<FoodTypeComponent>(), f => f.name == "TomatoIcon(Clone)");
    }

    [Fact]
    public void APieceDestroyedDuringTheDragIsLeftOutOfTheRecordsWhenItIsLetGo()
    {
        LoadFridge();
        var recorded = WorktopTests.Record<RecordIngredientAdd>();
        var ended = WorktopTests.Record<DragOutsideEnd>();
        // The subscriber destroys the piece's view as soon as the drag starts. Object.Destroy
        // takes effect at the end of that frame, so the piece is gone by release; no ingredient is
        // recorded, but the drag still ends once.
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<DragOutsideStart>()
            .Subscribe(e => Object.Destroy(e.Entity.GetComponent<AlphaECS.Unity.ViewComponent>().Transforms[0].gameObject));
        slot.ItemPrefab.Value = tomato;

        DragToBoard(slot.gameObject, board.gameObject);
        Assert.Empty(recorded);
        Assert.Single(ended);
    }

    [Fact]
    public void UsingAStoredPieceEmptiesItsSlotAndTheEndOfTheRecipeEmptiesEverySlot()
    {
        LoadFridge();
        slot.ItemPrefab.Value = tomato;
        DragToBoard(slot.gameObject, board.gameObject);
        var container = Object.FindObjectOfType<OutsideFoodComponent>();
        var piece = container.Pieces[0].GetComponent<AlphaECS.Unity.ViewComponent>().Transforms[0];
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();

        // Linking the laid container to the slot and then trashing its piece empties the slot's
        // container and hides the container object.
        slot.ItemContainer.Value = container;
        events.Publish(new ItemAddedToTrashCan(new[] { piece }));
        Assert.Null(slot.ItemContainer.Value);
        Assert.False(container.gameObject.activeSelf);

        // The slot is refilled, then the stage changes to Stage1 with Step.None, which clears the
        // prefab and items and destroys both the container and the piece. Destroyed objects
        // compare equal to null.
        slot.SerializedItems.Add("a");
        container.gameObject.SetActive(true);
        container.Prefab = tomato;
        slot.ItemContainer.Value = container;
        events.Publish(new StepStageChangedEvent(new StepStage(Step.None, Stage.Stage1)));
        Host.Frames(2);
        Assert.Null(slot.ItemPrefab.Value);
        Assert.Empty(slot.SerializedItems);
        Assert.True(container == null && piece == null);
    }

    [Fact]
    public void TheFridgeShowsTheContentsOfThePurchasedPacksAndTheVeggieMode()
    {
        FridgeInventorySystem fridge = null;
        var sets = new Dictionary<string, GlobalInventoryPreference>();
        var bundles = IAPListener.CompositeDataProxies.Where(dp => dp.Id == Id.ingredients_bundle01 || dp.Id == Id.ingredients_bundle02).ToList();
        WorktopTests.Load(() =>
        {
            // The cast fails if the first loaded system is not a FridgeInventorySystem.
            fridge = (FridgeInventorySystem)WorktopTests.Systems[0];
            fridge.IngredientsBundle = bundles[0];
            fridge.SmoothieBundle = bundles[1];
            fridge.VegetarianMode = ScriptableObject.CreateInstance<DataProxy>();
            fridge.VegetarianMode.HasUnlocked = new BoolReactiveProperty();
            fridge.FoodInventoryLayout = new GameObject("Fridge").AddComponent<InventoryLayoutComponent>();
            fridge.ShelvesInventoryLayout = new GameObject("Shelves").AddComponent<InventoryLayoutComponent>();
            // Every public GlobalInventoryReactiveProperty field gets a fresh preference, stored
            // in sets under the field's name. The asserts can then tell by identity which
            // preference a layout shows.
            foreach (var field in typeof(FridgeInventorySystem).GetFields())
                if (field.FieldType == typeof(GlobalInventoryReactiveProperty))
                    field.SetValue(fridge, new GlobalInventoryReactiveProperty(sets[field.Name] = ScriptableObject.CreateInstance<GlobalInventoryPreference>()));
            // Each layout gets its own property, which the system fills from the fields above.
            fridge.FoodInventoryLayout.Inventory = new GlobalInventoryReactiveProperty();
            fridge.ShelvesInventoryLayout.Inventory = new GlobalInventoryReactiveProperty();
        }, typeof(FridgeInventorySystem));
        var food = fridge.FoodInventoryLayout.Inventory;
        var shelves = fridge.ShelvesInventoryLayout.Inventory;
        // Buying sets HasUnlocked on shared proxies; the finally block resets both even if an
        // assert fails.
        try
        {
            Assert.Same(sets["AllFoodLockedOmnivorous"], food.Value);
            Assert.Same(sets["ShelvesFoodLocked"], shelves.Value);

            // The veggie setting switches the locked food set from omnivorous to vegetarian. The
            // first bundle unlocks ingredients only, and the second unlocks all food and the
            // shelves.
            ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new SettingsDataChangedEvent(DRATEREX.Base.GameSettings.DPGameSettingsModuleType.VeggieMode, true));
            Assert.Same(sets["AllFoodLockedVegetarian"], food.Value);
            new IAPListener().DoItemBought(IAPListener.DPIAPItemIDPrefix + "ingredients_bundle01");
            Assert.Same(sets["IngredientsUnlockedVegetarian"], food.Value);
            Assert.Same(sets["ShelvesFoodLocked"], shelves.Value);
            new IAPListener().DoItemBought(IAPListener.DPIAPItemIDPrefix + "ingredients_bundle02");
            Assert.Same(sets["AllFoodUnlockedVegetarian"], food.Value);
            Assert.Same(sets["ShelvesAllFoodUnlocked"], shelves.Value);
        }
        finally
        {
            bundles.ForEach(dp => dp.HasUnlocked.Value = false);
        }
    }
}
