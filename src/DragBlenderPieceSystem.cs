/*
 * Lets the player drag a blender's finished contents out as a group of new piece objects and drop
 * them on an inventory slot, and empties the blender when the camera leaves it. For each blender
 * and piece entity that appears, nested subscriptions tie the piece's drag state to three
 * handlers. Drag start builds or reuses a shared "Pieces" parent from GetPieces and zeroes the
 * processor's amounts. Pointer enter and exit over inventories track the hovered slot. Drag end
 * either publishes AddPieceToInventory or restores the saved amounts. A separate chain reacts to
 * the camera moving off the blender by sending its contents to the first empty inventory and
 * resetting the blender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Zenject;


public class DragBlenderPieceSystem : SystemBehaviour {

    /// <summary>
    /// Prefab cloned once per active blender piece in GetPieces; drag start and drag end both do
    /// nothing while it is null.
    /// </summary>
    public GameObject BlenderPiecePrefab;

    [Inject] public CameraEntities CameraEntities { get; set; }
    [Inject] public InventoryEntities InventoryEntities { get; set; }
    [Inject] public QualitySettingsSystem QualitySettingsSystem { get; set; }

    /// <summary>
    /// Entities that have a BlenderComponent, a FoodProcessorComponent and an Animator.
    /// </summary>
    private IGroup blenders;
    /// <summary>
    /// Draggable entities: those with a PieceComponent, a DragComponent and a ViewComponent. Each
    /// one gets its own drag handlers for every blender.
    /// </summary>
    private IGroup pieceEntities;
    /// <summary>
    /// Reused for every renderer in GetPieces. GetPropertyBlock overwrites its contents before each
    /// use, so no values carry over from one renderer to the next.
    /// </summary>
    private MaterialPropertyBlock propertyBlock;
    /// <summary>
    /// Name given to the parent object that gathers the dragged pieces.
    /// </summary>
    private const string Pieces = "Pieces";
    /// <summary>
    /// Shader float property set to 0 on each new piece.
    /// </summary>
    private const string Clip = "_Clip";

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        blenders = CreateGroup(new HashSet<System.Type> { typeof(BlenderComponent), typeof(FoodProcessorComponent), typeof(Animator) });
        pieceEntities = CreateGroup(new HashSet<System.Type> { typeof(PieceComponent), typeof(DragComponent), typeof(ViewComponent) });
        propertyBlock = new MaterialPropertyBlock();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Shared by every closure below, across all blenders and pieces. After Unity destroys the
        // object, Unity's overloaded null check treats it as null, so the next drag start builds a
        // new group.
        GameObject pieces = null;

        blenders.OnAdd()
            .Subscribe(blenderEntity => {
                // Processed amount saved at drag start so that a failed drop can put it back.
                float processedAmount = 0f;
                BlenderComponent blenderComponent = blenderEntity.GetComponent<BlenderComponent>();
                FoodProcessorComponent foodProcessor = blenderEntity.GetComponent<FoodProcessorComponent>();
                // Inventory entity the dragged piece is hovering over, or null. Pointer enter sets
                // it, and pointer exit, drag start and a successful drop clear it.
                ReactiveProperty<IEntity> inventoryEntity = new ReactiveProperty<IEntity>();
                // Ingredient entities from the last build of pieces. Drag end passes them on to
                // the inventory.
                List<IEntity> ingredientList = new List<IEntity>();

                pieceEntities.OnAdd()
                    .Subscribe(entity =>
                    {
                        var viewComponent = entity.GetComponent<ViewComponent>();
                        PieceComponent pieceComponent = entity.GetComponent<PieceComponent>();
                        DragComponent dragComponent = entity.GetComponent<DragComponent>();
                        // True from a successful drag start until drag end has run. It stops drag
                        // end from firing for drags that never started.
                        bool isDragging = false;
                        // A drag counts only when Dragging turns true, the processor has finished
                        // (ProcessedAmount at least 1) and the blender is switched off (Power 0 or
                        // less).
                        IObservable<bool> dragBegin = dragComponent.Dragging
                            .DistinctUntilChanged()
                            .Where(b => b && BlenderPiecePrefab != null && (
                                foodProcessor.ProcessedAmount.Value >= 1f && blenderComponent.Power.Value <= 0f
                            ));
                        // The drag ends when the piece is let go or when the blender's power rises
                        // above 0 mid-drag, but only if this piece's drag actually began.
                        IObservable<bool> dragEnd = Observable.Merge(dragComponent.Dragging.DistinctUntilChanged().Where(b => !b).Select(_ => true), blenderComponent.Power.DistinctUntilChanged().Where(p => p > 0f).Select(_ => true))
                            .Where(_ => BlenderPiecePrefab != null && isDragging);

                        inventoryEntity.DistinctUntilChanged()
                            .Subscribe(e =>
                            {
                                // Release is set only while the piece has a drag target and an
                                // inventory is being hovered, so the drag component learns whether
                                // letting go now lands on a slot.
                                dragComponent.Release = (dragComponent.Target.Value != null && e != null);
                            })
                            .AddTo(Disposer).AddTo(pieceComponent.Disposer).AddTo(blenderComponent.Disposer);

                        dragBegin
                            .Subscribe(_ =>
                            {
                                // Create pieces
                                if(pieces == null)
                                {
                                    // Builds one new entity per active blender piece. With none to
                                    // show, the drag start is dropped and nothing else changes.
                                    ingredientList = GetPieces(blenderEntity);
                                    if (ingredientList.Count == 0) return;

                                    pieces = new GameObject(Pieces);
                                    pieces.transform.position = dragComponent.Position;

                                    for (int i = 0; i < ingredientList.Count; i++)
                                    {
                                        ViewComponent viewComponentIngredient = ingredientList[i].GetComponent<ViewComponent>();
                                        // y is the ring index. Ring y holds indices y² to
                                        // (y+1)²−1, which is 2y+1 items. For example, i = 2 gives
                                        // y = 1, an offset of 0.005 and a turn of 360/3·2 = 240°
                                        // about the drag point. Index 0 stays at the centre.
                                        int y = Mathf.FloorToInt(Mathf.Sqrt(i));
                                        // Each outer ring sits a little further out and a little
                                        // lower than the one inside it.
                                        float offset = 0.005f * y;
                                        viewComponentIngredient.Transforms[0].position = dragComponent.Position + new Vector3(offset, -offset, 0);
                                        viewComponentIngredient.Transforms[0].RotateAround(dragComponent.Position, Vector3.up, (360f / (Mathf.Pow(y + 1, 2) - Mathf.Pow(y, 2))) * i);

                                        // Parenting the ingredients to the group lets a single
                                        // move of the parent, or a single SetActive call, handle
                                        // them all.
                                        viewComponentIngredient.Transforms[0].SetParent(pieces.transform);
                                    }
                                }
                                else
                                {
                                    pieces.transform.position = dragComponent.Position;
                                }
                                // Sets what the drag component carries. Release, in the inventory
                                // subscription above, depends on this being non-null.
                                dragComponent.Target.Value = pieces;

                                if (!pieces.activeSelf)
                                {
                                    pieces.SetActive(true);
                                }

                                processedAmount = foodProcessor.ProcessedAmount.Value;
                                // The contents now count as carried, so the processor reads as
                                // empty until drag end puts the amounts back or hands the pieces
                                // to an inventory.
                                foodProcessor.ProcessedAmount.Value = 0;
                                foodProcessor.CurrentAmount.Value = 0;
                                inventoryEntity.Value = null;
                                isDragging = true;
                            })
                            .AddTo(Disposer).AddTo(pieceComponent.Disposer).AddTo(blenderComponent.Disposer);

                        dragEnd
                            .Subscribe(_ =>
                            {
                                // Destroy pieces
                                if (pieces == null || inventoryEntity.Value == null || foodProcessor.Absorber == null || (inventoryEntity.Value != null && (inventoryEntity.Value.GetComponent<InventoryComponent>().ItemContainer.Value != null || inventoryEntity.Value.GetComponent<InventoryComponent>().ItemPrefab.Value != null)))
                                {
                                    if(pieces != null)
                                    {
                                        pieces.SetActive(false);
                                    }
                                    // Restores the current amount from what the absorber still
                                    // holds, and the processed amount from the value saved at drag
                                    // start.
                                    foodProcessor.CurrentAmount.Value = foodProcessor.Absorber != null ? foodProcessor.Absorber.Items.Count : 0;
                                    foodProcessor.ProcessedAmount.Value = processedAmount;
                                }
                                else
                                {
                                    // Matching absorber items are gathered first and removed
                                    // afterwards, so Items does not change while the index loop
                                    // walks it.
                                    List<GameObject> garbage = new List<GameObject>();
                                    for (int i = 0; i < foodProcessor.Absorber.Items.Count; i++)
                                    {
                                        // An absorber item is kept if any inventory's item
                                        // container already holds it as one of its pieces. Every
                                        // other item is destroyed.
                                        if (!InventoryEntities.Entities.Select(e => e.GetComponent<InventoryComponent>()).Any(e => e.ItemContainer.Value != null && e.ItemContainer.Value.Pieces.Any(p => p.GetComponent<ViewComponent>().Transforms[0].gameObject == foodProcessor.Absorber.Items[i])))
                                        {
                                            garbage.Add(foodProcessor.Absorber.Items[i].gameObject);
                                        }
                                    }
                                    foreach (GameObject garbageObject in garbage)
                                    {
                                        UnityEngine.Object.Destroy(garbageObject);
                                        foodProcessor.Absorber.Items.Remove(garbageObject);
                                    }

                                    // Hands the hovered inventory the ingredients that were built
                                    // at drag start, together with the prefab.
                                    EventSystem.Publish(new AddPieceToInventory(inventoryEntity.Value, ingredientList.ToArray(), BlenderPiecePrefab));
                                    inventoryEntity.Value = null;
                                }
                                // Runs on both outcomes. The group goes away after 0.1 s, and the
                                // next drag rebuilds it.
                                UnityEngine.Object.Destroy(pieces, 0.1f);
                                dragComponent.Target.Value = null;
                                isDragging = false;
                            })
                            .AddTo(Disposer).AddTo(pieceComponent.Disposer).AddTo(blenderComponent.Disposer);

                        // Each inventory that appears gets hover tracking for this particular
                        // piece.
                        InventoryEntities.OnAdd()
                            .Subscribe(ie =>
                            {
                                var inventory = ie.GetComponent<InventoryComponent>();

                                inventory.OnPointerEnterAsObservable()
                                    .Where(e => pieces != null && e.pointerDrag != null && e.pointerDrag.transform == viewComponent.Transforms[0])
                                    .Subscribe(_ =>
                                    {
                                        inventoryEntity.Value = ie;
                                    })
                                    .AddTo(Disposer).AddTo(inventory.Disposer).AddTo(blenderComponent.Disposer);

                                inventory.OnPointerExitAsObservable()
                                    .Where(_ => pieces != null && pieces.transform.childCount > 0 && inventoryEntity.Value != null && inventoryEntity.Value.GetComponent<InventoryComponent>() == inventory)
                                    .Subscribe(_ =>
                                    {
                                        inventoryEntity.Value = null;
                                    })
                                    .AddTo(Disposer).AddTo(inventory.Disposer).AddTo(blenderComponent.Disposer);
                            })
                            .AddTo(Disposer).AddTo(blenderComponent.Disposer);
                    }).AddTo(Disposer).AddTo(blenderComponent.Disposer);
            }).AddTo(Disposer);

        // CombineLatest runs the selector once all three streams have emitted, then runs it again
        // on each new camera, blender or piece. Each run adds another camera-target subscription.
        CameraEntities
            .OnAdd()
            .CombineLatest(blenders.OnAdd(), pieceEntities.OnAdd(), (cameraEntity, blenderEntity, pieceEntity) => {
                CameraComponent cameraComponent = cameraEntity.GetComponent<CameraComponent>();
                BlenderComponent blenderComponent = blenderEntity.GetComponent<BlenderComponent>();
                Animator animator = blenderEntity.GetComponent<Animator>();
                FoodProcessorComponent foodProcessor = blenderEntity.GetComponent<FoodProcessorComponent>();
                cameraComponent.CameraTarget
                    .Pairwise()
                    .DistinctUntilChanged()
                    .Where(pair => cameraComponent.State.Value == CameraState.Transitioning && pair.Previous.Type == CameraTargetTag.Blender && pair.Current.Type != CameraTargetTag.Blender)
                    .Subscribe(_ => {
                        // Picks the first inventory that is fully empty, with no container, no
                        // prefab and no serialized items.
                        var inventoryEntity = InventoryEntities.Entities.Where(y => y.GetComponent<InventoryComponent>().ItemContainer.Value == null && y.GetComponent<InventoryComponent>().ItemPrefab.Value == null && !(y.GetComponent<InventoryComponent>().SerializedItems.Count > 0)).FirstOrDefault();

                        if (inventoryEntity != null && foodProcessor.CurrentAmount.Value > 0) {
                            var inventory = inventoryEntity.GetComponent<InventoryComponent>();
                            inventory.Intact.Value = true;
                            // Builds fresh pieces from the blender's current contents and sends
                            // them to the chosen inventory.
                            EventSystem.Publish(new ExitBlenderEvent(inventoryEntity, GetPieces(blenderEntity).ToArray(), BlenderPiecePrefab));
                            // Drains the absorber from the front. Items still held by some
                            // inventory's container are only removed from the list, and all others
                            // are also destroyed.
                            while (foodProcessor.Absorber.Items.Count > 0)
                            {
                                if (!InventoryEntities.Entities.Any(e => 
                                        e.GetComponent<InventoryComponent>().ItemContainer.Value != null &&
                                        e.GetComponent<InventoryComponent>().ItemContainer.Value.Pieces.Select(p => p.GetComponent<ViewComponent>().Transforms[0]).Contains(foodProcessor.Absorber.Items[0].transform)))
                                {
                                    UnityEngine.Object.Destroy(foodProcessor.Absorber.Items[0].gameObject);
                                }
                                foodProcessor.Absorber.Items.RemoveAt(0);
                            }
                        }    
                        // These resets run whenever the camera leaves the blender, even if no
                        // empty inventory was found or the blender was empty.
                        blenderComponent.Power.Value = 0;
                        foodProcessor.CurrentAmount.Value = 0;
                        foodProcessor.ProcessedAmount.Value = 0;
                        UnityEngine.Object.Destroy(pieces);
                        animator.SetBool(AnimatorParameters.IsOpen, false);
                    }).AddTo(Disposer).AddTo(cameraComponent.Disposer);
                // The returned value is never used. The empty Subscribe below only starts the
                // chain.
                return true;
            })    
            .Subscribe().AddTo(Disposer);
    }

    /// <summary>
    /// Creates one entity from BlenderPiecePrefab for each active child of PiecesTransform. Each
    /// copies the child's color, heat data, mesh and material, and takes a share of the processor's
    /// current amount. The quality setting caps how many are made.
    /// </summary>
    private List<IEntity> GetPieces(IEntity blenderEntity) {
        BlenderComponent blender = blenderEntity.GetComponent<BlenderComponent>();
        FoodProcessorComponent foodProcessor = blenderEntity.GetComponent<FoodProcessorComponent>();
        // This query is deferred, so it reads the absorber container's food types, inactive ones
        // included, again for each piece.
        var foodTypesInside = foodProcessor.Absorber.Container.Value.GetComponentsInChildren<FoodTypeComponent>(true).Select(ftc => ftc.Type);
        List<IEntity> pieces = new List<IEntity>();

        // The number of active children is counted up front because it sets both each piece's
        // volume share and the cap on the loop.
        int activePieces = 0;
        for (int i = 0; i < blender.PiecesTransform.childCount; i++)
        {
            if (blender.PiecesTransform.GetChild(i).gameObject.activeSelf)
            {
                activePieces++;
            }
        }

        for (int i = 0; i < blender.PiecesTransform.childCount; i++) {
            var go = blender.PiecesTransform.GetChild(i).gameObject;
            if (go.activeSelf) {
                GameObject newPiece = PrefabFactory.Instantiate(BlenderPiecePrefab, transform, true);
                IEntity pieceEntity = newPiece.GetComponent<EntityBehaviour>().Entity;
                Color bColor = go.GetComponent<ColorComponent>().BlenderColor.Value;

                SliceComponent sliceComponent = pieceEntity.GetComponent<SliceComponent>();
                VolumeComponent volumeComponent = pieceEntity.GetComponent<VolumeComponent>();
                FoodTypeCollectionComponent foodTypeCollectionComponent = pieceEntity.GetComponent<FoodTypeCollectionComponent>();
                HeatableComponent heatableComponent = pieceEntity.GetComponent<HeatableComponent>();

                foodTypesInside.ForEachRun(type => {
                    foodTypeCollectionComponent.FoodTypes.Add(type);
                });

                MeshFilter originalMeshFilter = go.GetComponent<MeshFilter>();
                MeshRenderer originalMeshRenderer = go.GetComponent<MeshRenderer>();

                MeshFilter targetMeshFilter = pieceEntity.GetComponent<MeshFilter>();
                MeshRenderer targetMeshRenderer = pieceEntity.GetComponent<MeshRenderer>();

                // The source's HeatableComponent is copied into the new piece's HeatableComponent
                // through a JSON round trip.
                string json = JsonUtility.ToJson(go.GetComponent<HeatableComponent>());
                Color avgColor = Color.white;

                // Averages the source mesh's vertex colors channel by channel. It stays white if
                // the mesh has no vertex colors.
                if (originalMeshFilter.mesh.colors.Length > 0)
                {
                    avgColor = new Color(originalMeshFilter.mesh.colors.Select(c => c.r).Average(), originalMeshFilter.mesh.colors.Select(c => c.g).Average(), originalMeshFilter.mesh.colors.Select(c => c.b).Average());
                }
                for (int j = 0; j < targetMeshFilter.mesh.colors.Length; j++)
                {
                    targetMeshFilter.mesh.colors[j] = avgColor;
                }
                
                JsonUtility.FromJsonOverwrite(json, heatableComponent);
                // The new piece's mesh and material are replaced with the source's, and the Clip
                // property is set to 0 on the new renderer's property block.
                targetMeshFilter.mesh = originalMeshFilter.mesh;
                targetMeshRenderer.material = go.GetComponent<MeshRenderer>().material;
                targetMeshRenderer.GetPropertyBlock(propertyBlock);

                propertyBlock.SetFloat(Clip, 0f);
                targetMeshRenderer.SetPropertyBlock(propertyBlock);

                // Splits the current amount evenly across the active pieces. This line only runs
                // for an active child, so activePieces is at least 1 here.
                volumeComponent.MaxVolume = foodProcessor.CurrentAmount.Value / activePieces;
                sliceComponent.Volume.Value = sliceComponent.StartingVolume;
                newPiece.GetComponent<ColorComponent>().BlenderColor.Value = bColor;
                pieces.Add(pieceEntity);
                newPiece.SetActive(true);
            }
            // The cap is checked after every child. For example, with 10 active pieces and Low
            // performance the limit is 4, so the loop stops once 5 pieces exist. At a multiplier
            // of 1 the count can never exceed the active total.
            if (pieces.Count > pieceMultiplier * activePieces)
            {
                break;
            }
        }
        return pieces;
    }

    /// <summary>
    /// Fraction of active blender pieces turned into entities: 0.4 at Low or below, 0.75 at Medium
    /// and 1 otherwise.
    /// </summary>
    private float pieceMultiplier
    {
        get
        {
            if (QualitySettingsSystem.Performance.Value <= DevicePerformance.Low)
            {
                return 0.4f;
            }
            else if (QualitySettingsSystem.Performance.Value == DevicePerformance.Medium)
            {
                return 0.75f;
            }
            return 1f;
        }
    }
}
