/*
 * Lets a player drag items out of inventory entities into the scene as a group of loose pieces,
 * and settles those pieces when the drag ends. Nothing is wired until the first entity carrying
 * both camera components arrives. Its components are then cached and three streams are hooked up:
 * camera changes clear outside food, a started recipe hides and pools outside food, and each added
 * inventory entity gets its own drag handling. Within one inventory entity, the outsideFood,
 * outsideFoodComponent and disableDisposer locals are captured by several subscriptions and shared
 * between them. Pointer down fills and targets a temporary parent, and the handler watching the
 * target settles the pieces once the target becomes null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// A scene system whose subscriptions are all collected in Disposer, so they end together with the
/// system.
/// </summary>
public class DragOutsideSystem : SystemBehaviour
{
    /// <summary>
    /// Instantiated both to top up the pool of hidden ingredient holders and to create a fresh
    /// holder at pointer down. It must carry an OutsideFoodComponent, because the pointer-down
    /// handler reads one from it.
    /// </summary>
    [SerializeField] GameObject ingredientPrefab;

    [Inject]
    StreamSystem StreamSystem { get; set; }

    [Inject]
    public InventoryEntities InventoryEntities { get; set; }

    /// <summary>
    /// Assigned once from the first camera entity. The drag handlers read these fields, which is
    /// why every subscription that uses them is created only in OnDependenciesLoaded.
    /// </summary>
    CameraComponent cameraComponent;
    NestedCamera nestedCamera;
    
    /// <summary>
    /// Entities with an OutsideFoodComponent. They double as a pool: inactive ones are reactivated
    /// at pointer down before any new holder is instantiated.
    /// </summary>
    IGroup OutsideFoodEntities;
    IGroup CameraGroup;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // Both groups are built here, before OnEnable subscribes to CameraGroup.
        OutsideFoodEntities = CreateGroup(new HashSet<Type> { typeof(OutsideFoodComponent) });
        CameraGroup = CreateGroup(new HashSet<Type> { typeof(CameraComponent), typeof(NestedCamera) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault keeps only the first camera entity added; any later camera entity is
        // ignored.
        CameraGroup
            .OnAdd()
            .FirstOrDefault()
            .Subscribe(entity =>
                       {
                           cameraComponent = entity.GetComponent<CameraComponent>();
                           nestedCamera = entity.GetComponent<NestedCamera>();

                           // Runs only after both fields are cached, so the handlers below never
                           // see them unset. Each call to OnDependenciesLoaded adds another full
                           // set of subscriptions.
                           OnDependenciesLoaded();
                       })
            .AddTo(Disposer);
    }

    public void OnDependenciesLoaded()
    {
        StreamSystem.CameraStream
            .Subscribe(cc =>
            {
                // Reacts only when the camera targets the cleaning view and is idle; any other
                // target or state returns without doing anything.
                if (cc.CameraTarget.Value.Type != CameraTargetTag.Cleaning ||
                    cc.State.Value != CameraState.Idle)
                {
                    return;
                }

                // ToList takes a snapshot of every outside food object before the coroutine
                // starts, so destroying objects cannot change the list mid-iteration. Each entity
                // is expected to have a ViewComponent with at least one transform.
                StartCoroutine(DestroyUtilities.Destroy(OutsideFoodEntities.Entities
                    .Select(x => x.GetComponent<ViewComponent>().Transforms[0].gameObject).ToList()));
            })
            .AddTo(Disposer);

        StreamSystem.RecipeStartedAndFaded
            .Where(e => e != null)
            .Subscribe(_ =>
            {
                // Lazy query; it is evaluated by the foreach below.
                var foodViews = OutsideFoodEntities.Entities.Select(e => e.GetComponent<ViewComponent>());
                var instanceIndex = 0;
                
                foreach (var foodView in foodViews)
                {
                    // Only views with a live first transform are hidden and counted.
                    if (foodView == null || foodView.Transforms[0] == null) continue;
                    
                    foodView.Transforms[0].gameObject.SetActive(false);
                    instanceIndex += 1;
                }

                // Tops the pool up to at least three hidden holders. For example, two counted
                // views lead to one new inactive instance; three or more lead to none.
                for (var i = instanceIndex; i < 3; i++)
                {
                    PrefabFactory.Instantiate(ingredientPrefab).SetActive(false);
                }

                // Destroys the objects that an ended drag parked under this system's transform.
                // Unity's Destroy takes effect at the end of the frame, so iterating the children
                // while destroying them does not skip any.
                foreach (var item in transform)
                {
                    Destroy((item as Transform).gameObject);
                }
            })
            .AddTo(Disposer);

        InventoryEntities
            .OnAdd()
            .Subscribe(entity =>
            {
                // The inventory entity is expected to carry all four of these components.
                // outsideFood holds the temporary drag parent and the entities under it.
                // outsideFoodComponent is the scene holder picked at pointer down. Both persist
                // across drags of this entity.
                var dragOutsideComponent = entity.GetComponent<DragOutsideComponent>();
                var inventoryComponent = entity.GetComponent<InventoryComponent>();
                var dragComponent = entity.GetComponent<DragComponent>();
                var animator = entity.GetComponent<Animator>();

                var outsideFood = new OutsideFood();
                OutsideFoodComponent outsideFoodComponent = null;

                // Each distinct non-null prefab yields a fresh copy of its first child renderer's
                // shared material, which later tints the dragged pieces. A prefab with no renderer
                // or no material leaves the previous ItemMaterial in place.
                inventoryComponent
                    .ItemPrefab
                    .DistinctUntilChanged()
                    .Where(item => item != null)
                    .Subscribe(item =>
                               {
                                   var itemRenderer = item.GetComponentInChildren<Renderer>();

                                   if (itemRenderer == null) return;
                                   var itemRendererMaterial = itemRenderer.sharedMaterial;
                                   if (itemRendererMaterial == null) return;

                                   inventoryComponent.ItemMaterial = new Material(itemRendererMaterial);
                               })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer);

                // Fires one frame after the drag target changes, and only when it changed to null,
                // which means the drag ended. DistinctUntilChanged drops repeated nulls.
                dragComponent
                    .Target
                    .DistinctUntilChanged()
                    .DelayFrame(1)
                    .Where(x => x == null)
                    .Subscribe(_ =>
                               {
                                   // Released pieces are detached and recorded into the holder.
                                   // The loop always removes index 0, so it ends even when a piece
                                   // is null or has no view.
                                   if (dragComponent.Release)
                                   {
                                       while (outsideFood.Pieces.Count > 0)
                                       {
                                           var piece = outsideFood.Pieces[0];
                                           if (piece != null && piece.HasComponent<ViewComponent>())
                                           {
                                               var ingredientView = piece.GetComponent<ViewComponent>();
                                               var ingredientTransform = ingredientView.Transforms[0];

                                               // Only pieces still under the drag parent are
                                               // unparented. A piece moved elsewhere during the
                                               // drag keeps its new parent.
                                               if (ingredientTransform != null && ingredientTransform.IsChildOf(outsideFood.Parent))
                                               {
                                                   ingredientTransform.SetParent(null);
                                               }

                                               // A piece destroyed during the drag has no object left to record.
                                               if (ingredientTransform != null)
                                               {
                                                   EventSystem.Publish(new RecordIngredientAdd(outsideFoodComponent, outsideFood.Pieces[0],
                                                                                               ingredientTransform.gameObject));
                                               }
                                           }

                                           outsideFood.Pieces.RemoveAt(0);
                                       }

                                       // Published only after every surviving piece has been
                                       // recorded, and before DragOutsideEnd.
                                       EventSystem.Publish(new OutsideFoodComponentAdded(outsideFoodComponent));
                                       EventSystem.Publish(new DragOutsideEnd(entity));
                                   }
                                   else if (outsideFoodComponent != null && outsideFood.Pieces.Count > 0)
                                   {
                                       if (inventoryComponent.ItemPrefab.Value == null || outsideFoodComponent.Prefab == inventoryComponent.ItemPrefab.Value)
                                       {
                                           EventSystem.Publish(new ItemReturnedToInventoryEvent(outsideFoodComponent, outsideFood.Pieces.ToArray()));
                                       }
                                       else if (inventoryComponent.ItemContainer.Value != null)
                                       {
                                           foreach (var piece in inventoryComponent.ItemContainer.Value.Pieces)
                                           {
                                               if (piece == null) continue;
                                               
                                               var ingredientView = piece.GetComponent<ViewComponent>();

                                               if (ingredientView == null || ingredientView.Transforms[0] == null) continue;
                                               
                                               EventSystem.Publish(new DestroyIngredientEvent(ingredientView.Transforms[0].gameObject));
                                           }

                                           inventoryComponent.ItemContainer.Value.gameObject.SetActive(false);
                                           inventoryComponent.ItemContainer.Value = null;
                                       }
                                   }

                                   // Both branches end here. Whatever is still under the drag
                                   // parent is hidden and parked under this system until the next
                                   // recipe start. GetChild(0) is read each time because SetParent
                                   // removes that child from the parent.
                                   if (outsideFood.Parent != null)
                                   {
                                       while (outsideFood.Parent.childCount > 0)
                                       {
                                           var child = outsideFood.Parent.GetChild(0);
                                           child.gameObject.SetActive(false);
                                           child.SetParent(transform);
                                       }

                                       // The field is not cleared. Unity makes a destroyed object
                                       // compare equal to null, which lets the pointer-down filter
                                       // accept the next drag.
                                       Destroy(outsideFood.Parent.gameObject);
                                   }
                               })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer);

                // Holds the subscriptions made during one enabled period. Clearing it on disable,
                // or once the animator is switched on, keeps repeated enables from stacking
                // duplicate watchers.
                var disableDisposer = new CompositeDisposable();
                
                inventoryComponent
                    .OnEnableAsObservable()
                    .Subscribe(useless =>
                               {
                                   // Watches for Intact turning false in two cases: the slice
                                   // view, or the blender view when the item entities are empty or
                                   // include a Piece food. These cases match the ones in which
                                   // pointer down refuses to start a drag.
                                   inventoryComponent.Intact
                                       .DistinctUntilChanged()
                                       .Where(b => !b
                                                   && (cameraComponent.CameraTarget.Value.Type == CameraTargetTag.Slice
                                                       || (cameraComponent.CameraTarget.Value.Type == CameraTargetTag.Blender
                                                           && (inventoryComponent.ItemEntities.Count == 0 || inventoryComponent.ItemEntities.Count > 0
                                                               && inventoryComponent.ItemEntities.Any(e => e.HasComponent<FoodTypeComponent>() && e.GetComponent<FoodTypeComponent>().Type == FoodType.Piece)))))
                                       .Subscribe(unused =>
                                       {
                                           // After such a change, waits for the container to
                                           // become null while a prefab remains. It then turns the
                                           // animator's IsOn on.
                                           inventoryComponent.ItemContainer
                                                             .DistinctUntilChanged()
                                                             .Where(i => i == null && inventoryComponent.ItemPrefab.Value != null)
                                                             .Subscribe(_ =>
                                                             {
                                                                 animator.SetBool(AnimatorParameters.IsOn, true);
                                                                 // Disposes this subscription and its parent.
                                                                 // Watching starts again on the next enable.
                                                                 disableDisposer.Clear();
                                                             })
                                                             .AddTo(Disposer)
                                                             .AddTo(inventoryComponent.Disposer)
                                                             .AddTo(disableDisposer);
                                       })
                                       .AddTo(Disposer)
                                       .AddTo(inventoryComponent.Disposer)
                                       .AddTo(disableDisposer);
                               })
                    .AddTo(Disposer)
                    .AddTo(inventoryComponent.Disposer);
                
                inventoryComponent
                    .OnDisableAsObservable()
                    .Subscribe(_ => { disableDisposer.Clear(); })
                    .AddTo(Disposer)
                    .AddTo(inventoryComponent.Disposer);

                // Pointer handling is attached only once, at the first moment IsReady becomes
                // true.
                dragComponent
                    .IsReady
                    .DistinctUntilChanged()
                    .Where(b => b)
                    .FirstOrDefault()
                    .Subscribe(unused =>
                               {
                                   // A drag starts only when the inventory has a prefab and no
                                   // drag parent exists.
                                   dragComponent
                                       .OnPointerDown
                                       .Where(_ => inventoryComponent.ItemPrefab.Value != null && outsideFood.Parent == null)
                                       .Subscribe(delegate(PointerEventData e)
                                                  {
                                                      // A non-intact item cannot be dragged in the slice
                                                      // view.
                                                      if (cameraComponent.CameraTarget.Value.Type == CameraTargetTag.Slice
                                                          && !inventoryComponent.Intact.Value)
                                                      {
                                                          return;
                                                      }

                                                      // In the blender view, a non-intact item cannot be
                                                      // dragged while any item entity is a Piece food.
                                                      if (cameraComponent.CameraTarget.Value.Type == CameraTargetTag.Blender
                                                          && !inventoryComponent.Intact.Value && inventoryComponent.ItemEntities.Count > 0)
                                                      {
                                                          if (inventoryComponent.ItemEntities.Any(ie => ie.HasComponent<FoodTypeComponent>()
                                                                                                        && ie.GetComponent<FoodTypeComponent>().Type == FoodType.Piece)) return;
                                                      }

                                                      // The first choice is an active holder that already
                                                      // shows this prefab and is named after this
                                                      // inventory. For example, an inventory named Tomato
                                                      // looks for TomatoIngredient.
                                                      outsideFoodComponent = OutsideFoodEntities.Entities
                                                                                                .Select(x => x.GetComponent<OutsideFoodComponent>())
                                                                                                .Where(x => x.gameObject.activeSelf
                                                                                                            && x.Prefab == inventoryComponent.ItemPrefab.Value
                                                                                                            && x.name.Equals(string.Format("{0}Ingredient", inventoryComponent.name)))
                                                                                                .FirstOrDefault();

                                                      outsideFood.Parent = new GameObject(inventoryComponent.ItemPrefab.Value.name).transform;

                                                      var cameraForward =
                                                          Vector3.Normalize(Vector3.ProjectOnPlane(nestedCamera.ZoomTransform.forward, Vector3.up));

                                                      // Failing that, an inactive pooled holder is reused;
                                                      // only when there is none is a new one instantiated.
                                                      // Either way it is renamed and rebound to the
                                                      // current prefab.
                                                      if (outsideFoodComponent == null)
                                                      {
                                                          outsideFoodComponent = OutsideFoodEntities.Entities
                                                                                                    .Select(x => x.GetComponent<OutsideFoodComponent>())
                                                                                                    .Where(x => !x.gameObject.activeSelf)
                                                                                                    .FirstOrDefault();

                                                          if (outsideFoodComponent == null)
                                                          {
                                                              outsideFoodComponent = PrefabFactory.Instantiate(ingredientPrefab).GetComponent<OutsideFoodComponent>();
                                                          }
                                                          else
                                                          {
                                                              // Leftover pieces from the holder's previous use are
                                                              // dropped before it is reactivated.
                                                              outsideFoodComponent.Pieces.Clear();
                                                              outsideFoodComponent.gameObject.SetActive(true);
                                                          }

                                                          outsideFoodComponent.name = string.Format("{0}Ingredient", inventoryComponent.name);
                                                          outsideFoodComponent.Prefab = inventoryComponent.ItemPrefab.Value;
                                                      }

                                                      var gameObjects = new ReactiveCollection<GameObject>();

                                                      outsideFood.Parent.position = dragComponent.Position;

                                                      // Serialized items are taken in groups. The first
                                                      // GroupsSize entry is consumed and raised to at
                                                      // least one. For example, [3, 2] gives a group of
                                                      // three and leaves [2]; an empty list gives one.
                                                      if (inventoryComponent.SerializedItems.Count > 0)
                                                      {
                                                          var amount = dragOutsideComponent.GroupsSize.FirstOrDefault();

                                                          if (dragOutsideComponent.GroupsSize.Count > 0)
                                                              dragOutsideComponent.GroupsSize.RemoveAt(0);

                                                          amount = Mathf.Max(1, amount);

                                                          // The blender view takes every serialized item in
                                                          // one drag and discards the remaining group sizes.
                                                          if (cameraComponent.CameraTarget.Value.Type == CameraTargetTag.Blender
                                                              && inventoryComponent.SerializedItems.Count > 0)
                                                          {
                                                              amount = inventoryComponent.SerializedItems.Count;
                                                              dragOutsideComponent.GroupsSize.Clear();
                                                          }

                                                          for (var i = 0; i < inventoryComponent.SerializedItems.Count; i++)
                                                          {
                                                              GameObject p = null;

                                                              var serializedItem = inventoryComponent.SerializedItems[i];

                                                              // A serialized item that already has a live entity
                                                              // reuses that object, whose entry is then dropped so an
                                                              // equal item finds the next one; otherwise a fresh one is
                                                              // instantiated and deserialized below.
                                                              if (inventoryComponent.ItemData.Contains(inventoryComponent.SerializedItems[i]))
                                                              {
                                                                  var index = inventoryComponent.ItemData.IndexOf(serializedItem);

                                                                  var itemView = inventoryComponent.ItemEntities[index].GetComponent<ViewComponent>();
                                                                  inventoryComponent.ItemData.RemoveAt(index);
                                                                  inventoryComponent.ItemEntities.RemoveAt(index);

                                                                  if (itemView != null && itemView.Transforms[0] != null)
                                                                  {
                                                                      p = itemView.Transforms[0].gameObject;
                                                                  }
                                                              }

                                                              // A reused live object has its tween stopped and its
                                                              // physics freed, is made visible on the food layer
                                                              // and moved under the drag parent. Its stored scale
                                                              // is restored unless that scale is zero.
                                                              if (p != null)
                                                              {
                                                                  var itemEntity = p.GetComponent<EntityBehaviour>().Entity;

                                                                  var sliceComponent = itemEntity.GetComponent<SliceComponent>();
                                                                  if (sliceComponent != null)
                                                                  {
                                                                      sliceComponent.IsTweening = false;
                                                                  }

                                                                  var rigidbody = itemEntity.GetComponent<Rigidbody>();
                                                                  if (rigidbody != null)
                                                                  {
                                                                      rigidbody.drag = 0f;
                                                                      rigidbody.isKinematic = false;
                                                                      rigidbody.constraints = RigidbodyConstraints.None;
                                                                  }


                                                                  p.SetActive(true);
                                                                  p.layer = LayerUtilities.FoodLayer;
                                                                  p.transform.SetParent(outsideFood.Parent);

                                                                  var data = itemEntity.GetComponent<TransformDataComponent>();
                                                                  if (data != null && data.LocalScale != Vector3.zero)
                                                                  {
                                                                      p.transform.localScale = data.LocalScale;
                                                                  }

                                                                  // Only non-Piece foods get the inventory material
                                                                  // here; fresh instances below are tinted regardless
                                                                  // of food type.
                                                                  if (itemEntity.HasComponent<FoodTypeComponent>() && itemEntity.GetComponent<FoodTypeComponent>().Type != FoodType.Piece)
                                                                  {
                                                                      var r = p.GetComponentInChildren<Renderer>();
                                                                      if (r != null && inventoryComponent.ItemMaterial != null)
                                                                      {
                                                                          r.sharedMaterial = inventoryComponent.ItemMaterial;
                                                                      }
                                                                  }

                                                                  EventSystem.Publish(new DragOutsideStartNonInstantiate(itemEntity));
                                                              }
                                                              else
                                                              {
                                                                  // With no live object to reuse, a new instance is
                                                                  // created under the parent and its state is restored
                                                                  // from the serialized data.
                                                                  p = PrefabFactory.Instantiate(inventoryComponent.ItemPrefab.Value, outsideFood.Parent);

                                                                  var itemEntity = p.GetComponent<EntityBehaviour>().Entity;
                                                                  itemEntity.Deserialize(serializedItem);

                                                                  if (itemEntity.HasComponent<TransformDataComponent>())
                                                                  {
                                                                      var data = itemEntity.GetComponent<TransformDataComponent>();
                                                                      if (data.LocalScale != Vector3.zero)
                                                                      {
                                                                          p.transform.localScale = data.LocalScale;
                                                                      }
                                                                  }

                                                                  var r = p.GetComponentInChildren<Renderer>();
                                                                  if (r != null && inventoryComponent.ItemMaterial != null)
                                                                  {
                                                                      r.sharedMaterial = inventoryComponent.ItemMaterial;
                                                                  }

                                                                  EventSystem.Publish(new DragOutsideStart(itemEntity));
                                                              }

                                                              // Pieces are laid out in rings around the drag
                                                              // point. Ring k holds indices k² to (k+1)²−1, that
                                                              // is 2k+1 pieces, spaced 360/(2k+1) degrees apart.
                                                              // For example, i=0 sits at the centre; i=1..3 lie on
                                                              // ring 1 at 120, 240 and 360 degrees with a 0.005
                                                              // offset.
                                                              var mod = Mathf.FloorToInt(Mathf.Sqrt(i));

                                                              var offset = 0.005f * mod;
                                                              p.transform.position = dragComponent.Position + new Vector3(offset, -offset, 0);
                                                              p.transform.RotateAround(dragComponent.Position, Vector3.up,
                                                                                       (360f / ((Mathf.Pow(mod + 1, 2) - Mathf.Pow(mod, 2)))) * i);

                                                              gameObjects.Add(p);

                                                              // Stops once the group size is reached. For example,
                                                              // an amount of 3 with five serialized items takes
                                                              // indices 0 to 2 and leaves two for later drags.
                                                              if (i >= amount - 1) break;
                                                          }

                                                          // Only the objects of this drag are added to the
                                                          // holder's pieces.
                                                          gameObjects.Select(x => x.GetComponent<EntityBehaviour>().Entity).ForEachRun(i => { outsideFoodComponent.Pieces.Add(i); });
                                                      }
                                                      else
                                                      {
                                                          // With no serialized data, a single fresh instance
                                                          // is placed at the parent's origin, unrotated.
                                                          var p = PrefabFactory.Instantiate(inventoryComponent.ItemPrefab.Value, outsideFood.Parent);

                                                          var r = p.GetComponentInChildren<Renderer>();
                                                          if (r != null && inventoryComponent.ItemMaterial != null)
                                                          {
                                                              r.sharedMaterial = inventoryComponent.ItemMaterial;
                                                          }

                                                          p.transform.localPosition = Vector3.zero;
                                                          p.transform.rotation = Quaternion.identity;

                                                          var data = p.GetComponent<TransformDataComponent>();
                                                          if (data != null && data.LocalScale != Vector3.zero)
                                                          {
                                                              p.transform.localScale = data.LocalScale;
                                                          }

                                                          var itemEntity = p.GetComponent<EntityBehaviour>().Entity;
                                                          outsideFoodComponent.Pieces.Add(itemEntity);

                                                          EventSystem.Publish(new DragOutsideStart(itemEntity));
                                                      }

                                                      // Rebuilt from the parent's actual children, so the
                                                      // list matches what will be dragged. Every child
                                                      // needs an EntityBehaviour.
                                                      outsideFood.Pieces.Clear();

                                                      for (var i = 0; i < outsideFood.Parent.childCount; i++)
                                                      {
                                                          outsideFood.Pieces.Add(outsideFood.Parent.GetChild(i).GetComponent<EntityBehaviour>().Entity);
                                                      }

                                                      dragComponent.Target.Value = outsideFood.Parent.gameObject;

                                                      if (inventoryComponent.SerializedItems.Count > 0)
                                                      {
                                                          // Removes from the front exactly as many entries as
                                                          // objects were produced, matching the loop that read
                                                          // from index 0.
                                                          inventoryComponent.SerializedItems.RemoveRange(0, gameObjects.Count());
                                                      }

                                                      // An emptied inventory loses its prefab. The
                                                      // end-of-drag handler then returns the pieces
                                                      // instead of destroying the container.
                                                      if (inventoryComponent.SerializedItems.Count == 0)
                                                      {
                                                          inventoryComponent.ItemPrefab.Value = null;
                                                      }

                                                      inventoryComponent.ItemContainer.Value = outsideFoodComponent;

                                                      // Includes inactive children. Each piece with
                                                      // transform data and a view is first turned to face
                                                      // the flattened camera direction, then rotated by
                                                      // its own default rotation.
                                                      foreach (var entityBehaviour in outsideFood.Parent.GetComponentsInChildren<EntityBehaviour>(true))
                                                      {
                                                          var tdc = entityBehaviour.Entity.GetComponent<TransformDataComponent>();
                                                          if (tdc == null) continue;

                                                          var componentView = entityBehaviour.Entity.GetComponent<ViewComponent>();
                                                          if (componentView == null) continue;

                                                          componentView.Transforms[0].forward = cameraForward;

                                                          componentView.Transforms[0].Rotate(tdc.DefaultRotation);
                                                      }
                                                  })
                                       .AddTo(Disposer)
                                       .AddTo(inventoryComponent.Disposer);
                               })
                    .AddTo(Disposer);
            })
            .AddTo(Disposer);
    }
}
