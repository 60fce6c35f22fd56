/*
 * Makes a touched, dragged item flip into the air when a pointer is released without dragging.
 * After the first camera entity arrives, each flip entity subscribes to pointer-up. The release's
 * pointer id must be in the drag table and not already in the flip table. The body is made
 * kinematic and lifted by a tween while a delayed 180-degree rotation runs. When the lift
 * completes, the body is handed back to physics and the pointer's drag and flip entries are
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;


public class FlipItemSystem : SystemBehaviour {

    private IGroup FlipItemEntities;
    private IGroup Cameras;
    private Camera Camera;
    private CameraComponent CameraComponent;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        FlipItemEntities = CreateGroup(typeof(TouchItemComponent), typeof(DragItemComponent), typeof(FlipItemComponent));
        Cameras = CreateGroup(typeof(Camera), typeof(CameraComponent));
    }

    public override void OnEnable() {
        base.OnEnable();

        Cameras.OnAdd().FirstOrDefault().Subscribe((entity) => {
            Camera = entity.GetComponent<Camera>();
            CameraComponent = entity.GetComponent<CameraComponent>();
            OnDependenciesLoaded();
        }).AddTo(Disposer);
    }

    void OnDependenciesLoaded() {
        // TakeWhile ends this subscription at the first entity added while Camera is null. Items
        // that are already subscribed keep working.
        FlipItemEntities.OnAdd().TakeWhile((_) => Camera != null).Subscribe((entity) => {
            var itemView = entity.GetComponent<ViewComponent>();
            var touchItem = entity.GetComponent<TouchItemComponent>();
            var dragItem = entity.GetComponent<DragItemComponent>();
            var flipItem = entity.GetComponent<FlipItemComponent>();

            touchItem.OnPointerUp.Where (eventData =>
                    !eventData.dragging
                    && dragItem.DragItemTable.ContainsKey(eventData.pointerId)
                    && !flipItem.FlipItemTable.ContainsKey(eventData.pointerId)
                ).Subscribe(eventData => {

                    var dragItemData = dragItem.DragItemTable[eventData.pointerId];

                    var rigidbody = dragItemData.Rigidbody;
                    var collider = dragItemData.Collider;

                    var rigidbodyTransform = rigidbody.transform;
                    rigidbody.isKinematic = true;
                    // This entry blocks a second flip from the same pointer until the lift tween
                    // completes.
                    flipItem.FlipItemTable.Add(eventData.pointerId, rigidbodyTransform);


                    // Hacky way of animating flip
                    var originalCenter = collider.bounds.center;
                    var center = originalCenter;

                    var radialAxis = Vector3.right;

                    float height = flipItem.Power;

                    // Radius is the largest half-extent of the collider bounds. The height is then
                    // raised to at least 1.5 times this radius.
                    var radius = Mathf.Max(collider.bounds.extents.x, Mathf.Max(collider.bounds.extents.y, collider.bounds.extents.z));

                    // Ensures the object has space to flip vertically
                    height = Mathf.Max(radius * 1.5f, height);

                    // If a ceiling exists, limit the flip height based on the ceiling.
                    if (flipItem.Ceiling != null) {

                        // Underside of the ceiling. The item's centre may rise only until its
                        // radius touches it. For example, with ceiling bottom 3, radius 0.5 and
                        // centre 1, maxHeight is 3 - 0.5 - 1 = 1.5, so a height of 2 becomes 1.5.
                        // Negative room clamps to 0, meaning no lift, which overrides the
                        // 1.5-radius minimum.
                        var ceilingWorldHeight = flipItem.Ceiling.bounds.center.y - flipItem.Ceiling.bounds.extents.y;
                        var departureHeight = ceilingWorldHeight - radius;

                        var maxHeight = departureHeight - originalCenter.y;
                        maxHeight = Mathf.Max(maxHeight, 0);

                        height = Mathf.Clamp(height, 0, maxHeight);

                    }

                    // Pick flip direction
                    if (UnityEngine.Random.Range(0, 2) == 1) {
                        // The axis is right or forward with equal chance and is then negated half
                        // the time, which gives four flip directions.
                        radialAxis = Vector3.forward;
                    }
                    // Pick forward or backward flip
                    radialAxis = radialAxis * (UnityEngine.Random.Range(0, 2) == 1 ? -1 : 1);


                    // Tweens the bounds centre from its start up by height over Duration. Position
                    // is set so the bounds centre lands on the tweened point, which stops
                    // off-centre colliders from drifting. The tween only rises. Clearing
                    // isKinematic on completion hands the item back to physics.
                    DOTween.To(() => originalCenter, point => {

                        center = point;
                        // Adjust for asymmetric bounding box
                        var offset = rigidbody.transform.position - collider.bounds.center;
                        rigidbody.transform.position = center + offset;

                    }, originalCenter + new Vector3(0, height, 0), flipItem.Duration).OnComplete(() => {
                        rigidbody.isKinematic = false;

                        if (flipItem.FlipItemTable.ContainsKey(eventData.pointerId)) {
                            flipItem.FlipItemTable.Remove(eventData.pointerId);
                        }
                        if (dragItem.DragItemTable.ContainsKey(eventData.pointerId)) {
                            dragItem.DragItemTable.Remove(eventData.pointerId);
                        }

                    });


                    // The rotation runs for 75% of Duration after a 12.5% delay, so it ends at
                    // 87.5%, before the lift completes. For example, with Duration 1 s it turns
                    // from 0.125 s to 0.875 s. Each update re-pins the bounds centre to the lift's
                    // current point, because rotating moves the bounds.
                    rigidbody.transform.DORotate(rigidbody.transform.eulerAngles + (180f * radialAxis), .75f * flipItem.Duration, RotateMode.Fast)
                        .SetDelay(.125f * flipItem.Duration)
                        .OnUpdate(
                        () => {
                            var offset = rigidbody.transform.position - collider.bounds.center;
                            rigidbody.transform.position = center + offset;
                        }
                    );

                }).AddTo(Disposer).AddTo(itemView.Disposer);
        }).AddTo(Disposer);
    }
}
