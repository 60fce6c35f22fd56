/*
 * Throws dragged items when the pointer is released. OnEnable waits for the first entity with both
 * a Camera and a CameraComponent and stores them. Only then does it start watching entities with
 * touch and drag components. On a pointer-up from a pointer still in an entity's drag table, it
 * turns the last drag movement into an impulse on the held rigidbody and removes that pointer's
 * entry. With no constrain area but a constrain mask, the thrown collider passes through
 * everything outside the mask until it first touches a masked layer.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using AlphaECS;
using AlphaECS.Unity;

public class ThrowItemSystem : SystemBehaviour {
    Camera Camera;
    CameraComponent CameraComponent;

    IGroup Cameras;
    IGroup DragItemEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        DragItemEntities = CreateGroup(new[] {
            typeof(TouchItemComponent),
            typeof(DragItemComponent),
        });

        Cameras = CreateGroup(new[] {
            typeof(Camera),
            typeof(CameraComponent),
        });
    }

    public override void OnEnable() {
        base.OnEnable();

        // FirstOrDefault takes only the first camera entity, so OnDependenciesLoaded runs once and
        // later cameras are ignored.
        Cameras.OnAdd()
            .FirstOrDefault()
            .Subscribe(entity => {
                Camera = entity.GetComponent<Camera>();
                CameraComponent = entity.GetComponent<CameraComponent>();
                OnDependenciesLoaded();
            })
            .AddTo(Disposer);
    }

    void OnDependenciesLoaded() {
        // TakeWhile ends this subscription the first time a drag entity is added while the stored
        // Camera is null, and no later entities are handled.
        DragItemEntities.OnAdd()
            .TakeWhile(_ => Camera != null)
            .Subscribe(entity => {
                ViewComponent viewComponent = entity.GetComponent<ViewComponent>();
                TouchItemComponent touchItemComponent = entity.GetComponent<TouchItemComponent>();
                DragItemComponent dragItem = entity.GetComponent<DragItemComponent>();

                touchItemComponent.OnPointerUp
                    .Where(eventData => dragItem.DragItemTable.ContainsKey(eventData.pointerId))
                    .Subscribe(eventData => {

                        // If the flip table also lists this pointer, the release returns early, so
                        // the item is not thrown and its drag entry stays.
                        if (entity.HasComponent<FlipItemComponent>()) {
                            FlipItemComponent flipItem = entity.GetComponent<FlipItemComponent>();
                            if (flipItem.FlipItemTable.ContainsKey(eventData.pointerId)) {
                                return; // We don't want to throw if this is also being flipped
                            }
                        }

                        DragItemData dragItemData = dragItem.DragItemTable[eventData.pointerId];
                        Rigidbody rigidbody = dragItemData.Rigidbody;
                        Collider collider = dragItemData.Collider;
                        rigidbody.isKinematic = false;
                        // The drag delta divided by frame time gives a velocity capped at length
                        // 3. For example, a delta of (0.1, 0, 0) over 0.02 s gives (5, 0, 0),
                        // which is clamped to (3, 0, 0).
                        Vector3 velocity = Vector3.ClampMagnitude(dragItemData.Delta / Time.deltaTime, 3f);
                        rigidbody.AddForce(velocity, ForceMode.Impulse);

                        if (dragItem.ConstrainArea == null && dragItem.ConstrainMask != 0) {

                            // unity seems to prefer not to collide things sometimes, so force it to collide (don't render) when throwing.
                            System.IDisposable disposer = null;
                            List<Collider> ignoredColliders = new List<Collider>();
                            // disposer is assigned before any collision can arrive, so the handler
                            // can dispose of itself. A null or destroyed collider also ends it.
                            disposer = rigidbody.OnCollisionEnterAsObservable()
                                .TakeWhile(_ => collider != null)
                                .Subscribe(collision => {
                                    // Touching a masked layer ends the pass-through and re-enables
                                    // collisions with every collider ignored so far. Any other
                                    // contact is ignored from then on.
                                    if (dragItem.ConstrainMask.Contains(collision.gameObject.layer)) {
                                        disposer.Dispose();
                                        foreach (Collider ignoredCollider in ignoredColliders) {
                                            if (ignoredCollider != null) {
                                                Physics.IgnoreCollision(collider, ignoredCollider, false);
                                            }
                                        }
                                    } else {
                                        Physics.IgnoreCollision(collider, collision.collider, true);
                                        ignoredColliders.Add(collision.collider);
                                    }
                                })
                                .AddTo(Disposer)
                                .AddTo(viewComponent.Disposer)
                                .AddTo(rigidbody);
                        }

                        // Once the entry is removed, the Where filter drops later pointer-ups with
                        // this id until a new drag adds it again.
                        if (dragItem.DragItemTable.ContainsKey(eventData.pointerId)) {
                            dragItem.DragItemTable.Remove(eventData.pointerId);
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(viewComponent.Disposer);
            })
            .AddTo(Disposer);
    }
}
