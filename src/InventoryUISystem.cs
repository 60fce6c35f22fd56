/*
 * Keeps each inventory slot's icon and count badge in step with its contents. When an inventory
 * entity appears, one set of streams rebuilds the icon from the item prefab's food type. A second
 * set recomputes the shared count on many game events, and a third marks the item as no longer
 * intact once one of its pieces is sliced. A frame-delayed handler on that count then switches
 * between whole and sliced artwork, textures and reveals the pieces, and sets the group badge. The
 * rebuild and that handler share the found Whole and Pieces transforms through captured locals,
 * and subscriptions are tied to this system's and the inventory's disposers.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SubjectNerd.Utilities;
using Zenject;

public class InventoryUISystem : SystemBehaviour {

    const string IconPath = "UI/Ingredients/";
    const string MushWhole = "Mush_Whole";
    const string Amount = "Amount";
    const string Mush = "Mush";
    const string Empty = "X";

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    [Inject]
    public InventoryEntities InventoryEntities { get; set; }
    
    Dictionary<string, List<GameObject>> Pool = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Caches the Image of each icon part by transform, shared by all inventories this system
    /// handles, so GetComponent runs once per part.
    /// </summary>
    Dictionary<Transform, Image> Icons = new Dictionary<Transform, Image>();
    /// <summary>
    /// Icon prefabs are chosen by matching their FoodTypeComponent type against the item prefab's
    /// type; the first match in list order wins.
    /// </summary>
    [SerializeField][Reorderable] List<GameObject> UIPrefabs = new List<GameObject>();
    CompositeDisposable IconDisposer = new CompositeDisposable();

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        
    }

    public override void OnEnable() {
        base.OnEnable();
        
        InventoryEntities.OnAdd().Subscribe(entity => {
            var dragOutside = entity.GetComponent<DragOutsideComponent>();
            var inventory = entity.GetComponent<InventoryComponent>();

            // The Amount child is the group badge; its text shows how many groups are filled, and
            // the display handler hides or shows it.
            var numberTarget = inventory.transform.Find(Amount) as RectTransform;
            var numberText = numberTarget.GetComponentInChildren<Text>();
            var originalPosition = numberTarget.anchoredPosition3D;
            
            // Set by the icon rebuild and read by the display handler; both stay null until the
            // first icon is built, which is why the handler checks them.
            Transform wholePiece = null;
            Transform pieces = null;
            // Holds the current ItemPrefab subscription, so each trigger replaces the last one.
            var iconDisposer = new CompositeDisposable().AddTo(Disposer).AddTo(inventory.Disposer);
            
            // Triggers a rebuild one frame after the inventory is added, and again on an undo or
            // an added piece aimed at this same inventory; events for other inventories are
            // filtered out.
            Observable.Merge(
                Observable.Merge(
                    Observable.NextFrame(FrameCountType.Update).Select(_ => inventory),
                    EventSystem.OnEvent<UndoInventoryEvent>().Where(e => e.inventoryComponent == inventory).Select(_ => inventory)
                ),
                EventSystem.OnEvent<AddPieceToInventory>().Where(e => e.Inventory.GetComponent<InventoryComponent>() == inventory).Select(_ => inventory)
            ).Subscribe(_ => {
                // Each trigger drops the previous ItemPrefab subscription before adding its own.
                iconDisposer.Clear();
                inventory.ItemPrefab.DistinctUntilChanged().Subscribe(prefab => {
                    // Each child is detached before Destroy because Destroy only takes effect at
                    // the end of the frame, so without SetParent(null) childCount would never drop
                    // and the loop would not end.
                    while(dragOutside.IconParent.childCount > 0 ) {
                        var child = dragOutside.IconParent.GetChild(0);
                        child.SetParent(null);
                        Object.Destroy(child.gameObject);
                    }

                    // Resetting to 0 drives the count display, hiding pieces and the badge until
                    // the recount at the end of the rebuild.
                    dragOutside.Count.Value = 0;
                    if (prefab == null)
                        return;
                    
                    var foodType = prefab.GetComponent<FoodTypeComponent>().Type;
                    inventory.IconPrefab.Value = UIPrefabs.Where(go => go.GetComponent<FoodTypeComponent>().Type == foodType).FirstOrDefault();
                    
                    var icon = Object.Instantiate(inventory.IconPrefab.Value, dragOutside.IconParent);

                    wholePiece = icon.transform.Find("Whole");
                    pieces = icon.transform.Find("Pieces");
                    
                    for (int i = 0; i < pieces.childCount; i++) {
                        var t = pieces.GetChild(i);
                        if (!Icons.ContainsKey(t))
                            Icons.Add(t, t.GetComponent<Image>());

                        // Materials other than the default are copied per piece, so the per-piece
                        // SetTexture in the display handler changes only that Image and not every
                        // icon sharing the asset.
                        if (Icons[t].material != null && Icons[t].material != Icons[t].defaultMaterial)
                            Icons[t].material = new Material(Icons[t].material);
                    }

                    // The recount subscribed earlier has already run for this change, so the count
                    // is restored here for the new icon.
                    dragOutside.Count.Value = Mathf.Clamp(inventory.SerializedItems.Count, 1, int.MaxValue);
                }).AddTo(iconDisposer);
                    
            }).AddTo(Disposer).AddTo(inventory.Disposer);

            // Recounts on any of these sources; apart from this inventory's own ItemPrefab,
            // ItemContainer and item count, the events are not filtered by inventory, so every
            // slot recounts whenever one fires. ObserveEveryValueChanged polls
            // SerializedItems.Count each frame.
            Observable.Merge(
                Observable.Merge(
                    Observable.Merge(
                        Observable.Merge(
                            Observable.Merge(
                                Observable.Merge(
                                    Observable.Merge(
                                        Observable.Merge(
                                            Observable.Merge(
                                                Observable.Merge(
                                                    Observable.Merge(
                                                        Observable.Merge(
                                                            Observable.Merge(
                                                                Observable.Merge(
                                                                    Observable.Select(EventSystem.OnEvent<AddIngredientFromFridgeToInventory>(), _ => false), 
                                                                    Observable.Select(inventory.ItemPrefab.DistinctUntilChanged(), _ => false)
                                                                ), 
                                                                Observable.Select(inventory.ItemContainer.DistinctUntilChanged(), _ => false)
                                                            ), 
                                                            Observable.Select(inventory.SerializedItems.ObserveEveryValueChanged(x => x.Count), _ => false)
                                                        ), 
                                                        Observable.Select(EventSystem.OnEvent<AcceptButtonClicked>(), _ => false)
                                                    ), 
                                                    Observable.Select(EventSystem.OnEvent<AddToInventoryWhenExitingToOverview>(), _ => false)
                                                ), 
                                                Observable.Select(EventSystem.OnEvent<CookerUnitChangedEvent>(), _ => false)
                                            ), 
                                            Observable.Select(EventSystem.OnEvent<OvenToolChangedEvent>(),_ => false)
                                        ), 
                                        Observable.Select(EventSystem.OnEvent<BBQToolChanged>(), _ => false)
                                    ), 
                                    Observable.Select(EventSystem.OnEvent<ItemReturnedToInventoryEvent>(), _ => false)
                                ), 
                                Observable.Select(EventSystem.OnEvent<CutToTheLimit>(), _ => false)
                            ), 
                            Observable.Select(EventSystem.OnEvent<UndoInventoryEvent>(), _ => false)
                        ), 
                        Observable.Select(EventSystem.OnEvent<UndoIngredientEvent>(), _ => false)
                    ), 
                    Observable.Select(EventSystem.OnEvent<RecordIngredientAdd>(), _ => false)
                ), 
                Observable.Select(EventSystem.OnEvent<AddPieceToInventory>(), _ => false)
            )
            .Subscribe(force => {
                    // The floor depends on whether a prefab is set: with none and no items the
                    // count is 0, with a prefab and no items it is 1, and with 4 items it is 4
                    // either way.
                    if (force)
                        dragOutside.Count.SetValueAndForceNotify(Mathf.Clamp(inventory.SerializedItems.Count, inventory.ItemPrefab.Value == null ? 0 : 1, int.MaxValue));
                    else
                        dragOutside.Count.Value = Mathf.Clamp(inventory.SerializedItems.Count, inventory.ItemPrefab.Value == null ? 0 : 1, int.MaxValue);
                }
            )
            .AddTo(Disposer)
            .AddTo(inventory.Disposer)
            .AddTo(dragOutside.Disposer);

            // The first slice of any piece held in this inventory's ItemContainer flips Intact to
            // false; the filter stops later slices from writing it again.
            Observable.Merge(EventSystem.OnEvent<FixedSliceCompleted>().Select(e => e.Entity), EventSystem.OnEvent<IngredientSliced>().Select(e => e.Entity))
                .Where(pieceEntity => inventory.Intact.Value && inventory.ItemContainer.Value != null && inventory.ItemContainer.Value.Pieces.Any(e => e == pieceEntity))
                .Subscribe(_ => { inventory.Intact.Value = false; }).AddTo(Disposer)
                .AddTo(inventory.Disposer);
            
            // Reacts to each count value one frame after it is set, so the display reads Intact
            // and the current icon parts as they stand then.
            dragOutside.Count.DelayFrame(1).Subscribe(count => {
                if (wholePiece != null) {
                    if (!Icons.ContainsKey(wholePiece))
                        Icons.Add(wholePiece, wholePiece.GetComponent<Image>());
                
                    // Whole and Pieces are shown one at a time: the whole artwork while intact,
                    // the pieces once it has been sliced.
                    wholePiece.gameObject.SetActive(inventory.Intact.Value);
                }
                
                if (pieces != null) {
                    pieces.gameObject.SetActive(!inventory.Intact.Value);
                    if (!inventory.Intact.Value && inventory.ItemTextures.Count > 0) {
                        for (int i = 0; i < pieces.childCount; i++) {
                            var t = pieces.GetChild(i);
                            if (!Icons.ContainsKey(t))
                                Icons.Add(t, t.GetComponent<Image>());

                            // Textures repeat in order across pieces, so with 3 textures piece 4
                            // gets texture 1; only the first count pieces are shown, e.g. count 2
                            // shows pieces 0 and 1.
                            var textureIndex = i % inventory.ItemTextures.Count;
                            Icons[t].material.SetTexture("_Base", inventory.ItemTextures[textureIndex]);
                        
                            t.gameObject.SetActive(i < count);
                        }
                    }
                }
                
                // size ends as the number of leading groups fully covered by count, capped at the
                // group count; with GroupsSize [3, 2], count 2 gives 0, count 4 gives 1, and 5 or
                // more gives 2. A count of 0 or an empty GroupsSize leaves it at 0.
                var size = 0;

                if (count == 0) { }
                else if (dragOutside.GroupsSize.Count > 0) {
                    int accumulate = dragOutside.GroupsSize[size];
                    while (count >= accumulate) {
                        size++;
                        // Stops before indexing past the list once every group is covered.
                        if (size >= dragOutside.GroupsSize.Count) {
                            size = dragOutside.GroupsSize.Count;
                            break;
                        }
                    
                        accumulate += dragOutside.GroupsSize[size];
                    }
                }

                // The badge only appears for a sliced item that fills at least one group;
                // otherwise it is hidden, though its text is still updated.
                if (count > 0 && size > 0 && !inventory.Intact.Value)
                    numberTarget.gameObject.SetActive(true);
                else
                    numberTarget.gameObject.SetActive(false);
                
                numberText.text = size.AsString();

            }).AddTo(Disposer)
              .AddTo(dragOutside.Disposer);
        }).AddTo(Disposer);
    }

}
