/*
 * Lets the user drag physics objects with touch or mouse pointers, keeping one entry per pointer
 * id in each drag item's DragItemTable. Nothing is wired until the first camera entity appears;
 * then every drag item entity gets handlers for press, begin drag, drag and release. A press
 * raycasts to pick a rigidbody carrying DraggableComponent. Begin drag records a drag plane and
 * offsets and makes the body kinematic. Each drag projects the pointer onto that plane, clamps the
 * point to an area or lifts it onto surfaces below, then moves the transform. Release, or an
 * ObjectRetrievalStarted event, clears the entries and the Dragging flag.
 */
using AlphaECS.Unity;
using AlphaECS;
using UniRx;
using UnityEngine;

public class DragItemSystem : SystemBehaviour
{
    /// <summary>
    /// Set once from the first camera entity; every raycast and screen projection below goes
    /// through it.
    /// </summary>
    Camera Camera;

    CameraComponent CameraComponent;

    IGroup Cameras;
    IGroup DragItemEntities;

    /// <summary>
    /// Reach in world units of both the press raycast and the downward box cast.
    /// </summary>
    const float maxDistance = 10f;
    /// <summary>
    /// Shared hit buffer for BoxCastNonAlloc, reused on every drag so no array is allocated per
    /// event; it holds at most 100 hits.
    /// </summary>
    RaycastHit[] raycastHits = new RaycastHit[100];

    public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

		DragItemEntities = CreateGroup(typeof(TouchItemComponent), typeof(DragItemComponent));
        Cameras = CreateGroup (typeof(Camera), typeof(CameraComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault takes only the first camera entity added, so later cameras are ignored
        // and OnDependenciesLoaded runs at most once.
        Cameras.OnAdd().FirstOrDefault().Subscribe(entity =>
        {
            Camera = entity.GetComponent<Camera>();
            CameraComponent = entity.GetComponent<CameraComponent>();

            OnDependenciesLoaded();
        }).AddTo(Disposer);
    }

    void OnDependenciesLoaded()
    {
        // TakeWhile ends the whole subscription the first time an entity is added while Camera is
        // null, and no later drag items are wired after that.
        DragItemEntities.OnAdd().TakeWhile(_ => Camera != null).Subscribe(entity =>
        {
            // Handlers below are added to both the system's Disposer and the view's, so they end
            // when either is disposed.
            var itemView = entity.GetComponent<ViewComponent>();
            var touchItem = entity.GetComponent<TouchItemComponent>();
            var dragItem = entity.GetComponent<DragItemComponent>();

			// Waits one frame so an InteractableComponent added after the entity joined the group
			// is still found; entities without one never mirror selection.
			Observable.TimerFrame(1)
                .Where(_ => entity.HasComponent<InteractableComponent>())
                .Subscribe(_ =>
			{
				var interactable = entity.GetComponent<InteractableComponent>();

				// IsSelected follows Dragging, skipping repeated values, so the item shows as
				// selected exactly while a drag is active.
				dragItem.Dragging.DistinctUntilChanged().Subscribe(b =>
				{
					interactable.IsSelected.Value = b;
				}).AddTo(Disposer).AddTo(dragItem.Disposer).AddTo(interactable.Disposer);
			}).AddTo(Disposer).AddTo(dragItem.Disposer);

            // Raycast on Press
            touchItem.OnPointerDown.Where(_ => touchItem.Interactable.Value).Subscribe(eventData =>
            {
                var worldRay = Camera.ScreenPointToRay(eventData.position);
                var hitInfo = new RaycastHit();

				// Only colliders on dragItem.LayerMask within maxDistance count; a hit with no
				// rigidbody, or whose rigidbody's object lacks DraggableComponent, leaves the
				// table unchanged.
				if(Physics.Raycast(worldRay, out hitInfo, maxDistance, (int)dragItem.LayerMask))
                {
                    // Check for null refs
                    if(hitInfo.rigidbody == null) return;
                    if(hitInfo.rigidbody.transform.GetComponent<DraggableComponent>() == null) return;

                    // Check if we already have a drag item; overwrite it if so
                    if (dragItem.DragItemTable.ContainsKey(eventData.pointerId))
                    {
                        // Reads, edits and writes the entry back, which keeps the change whether
                        // DragItemData is a class or a struct.
                        var item = dragItem.DragItemTable[eventData.pointerId];
                        item.Rigidbody = hitInfo.rigidbody;
                        item.Collider = hitInfo.collider;
                        dragItem.DragItemTable[eventData.pointerId] = item;
                    }
                    // Create a new entry on the table
                    else
                    {
                        dragItem.DragItemTable.Add(eventData.pointerId, new DragItemData { Rigidbody = hitInfo.rigidbody, Collider = hitInfo.collider });
                    }
                }
            }).AddTo(Disposer).AddTo(itemView.Disposer);

            // Prepare dragging
            touchItem.OnBeginDrag.Where(eventData =>
            {
                // Only a pointer that picked a body on press may start a drag; the Count test just
                // short-cuts the key lookup.
                return touchItem.Interactable.Value 
                    && dragItem.DragItemTable.Count > 0 
                    && dragItem.DragItemTable.ContainsKey(eventData.pointerId);
            }).Subscribe(eventData =>
            {
                var data = dragItem.DragItemTable[eventData.pointerId];

                Vector3 planeNormal = Vector3.up;
                Rigidbody hitRigidbody = data.Rigidbody;
                Transform hitTransform = hitRigidbody.transform;
                Collider hitCollider = data.Collider;

                // Horizontal drags use a plane with an upward normal; Vertical flattens the
                // camera's forward onto the ground and negates it, so the plane stands upright
                // facing the camera.
                if (dragItem.DragPlane == DragPlane.Vertical)
                {
                    // Vertical plane looking at camera
                    planeNormal = Vector3.Normalize(-Vector3.ProjectOnPlane(Camera.transform.forward, Vector3.up));
                }

                // The plane passes through the collider's bounds centre, so that centre stays on
                // it while dragging.
                data.Plane = new Plane(planeNormal, hitCollider.bounds.center);

                Vector2 centerScreenPoint = Camera.WorldToScreenPoint(hitCollider.bounds.center);
                // Screen offset from pointer to centre: pointer at (100, 200) with the centre
                // drawn at (110, 190) gives (10, -10), so the object keeps its grab point instead
                // of jumping under the finger.
                data.Offset = new Vector2(centerScreenPoint.x, centerScreenPoint.y) - eventData.position;
                // Stored in local space so the pivot to centre offset survives rotation; it is
                // added back in world space on each drag.
                data.CenterOffset = hitTransform.InverseTransformVector(hitTransform.position - hitCollider.bounds.center);
                // World-space bounds of the first MeshRenderer under the body; its extents are the
                // margins used when clamping and when lifting onto surfaces.
                data.Bounds = hitTransform.GetComponentInChildren<MeshRenderer>().bounds;
                    
                // Kinematic so physics does not fight the direct position writes made on each
                // drag.
                hitRigidbody.isKinematic = true;

                dragItem.Dragging.Value = true;

                // Stores the filled-in plane, offsets and bounds under the pointer id for the drag
                // handler.
                dragItem.DragItemTable[eventData.pointerId] = data;
            }).AddTo(Disposer).AddTo(itemView.Disposer);

            // Dragging
            touchItem.OnDrag.Where(eventData => 
            {
                return touchItem.Interactable.Value
                       && dragItem.DragItemTable.Count > 0
                       && dragItem.DragItemTable.ContainsKey(eventData.pointerId);
            }).Subscribe(eventData =>
            {
                var data = dragItem.DragItemTable[eventData.pointerId];
                Rigidbody hitRigidbody = data.Rigidbody;
                Transform hitTransform = hitRigidbody.transform;

                // Re-applies the grab offset, so with offset (10, -10) a pointer at (300, 400)
                // casts its ray through (310, 390).
                var screenPos = eventData.position + data.Offset;
                var cameraRay = Camera.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, Camera.nearClipPlane));

                float enter = 0.0f;
                // enter is the distance along the ray to the plane; if the ray misses the plane
                // the object stays put, but the event below is still published.
                if (data.Plane.Raycast(cameraRay, out enter))
                {
                    Vector3 hitPoint = cameraRay.origin + enter * cameraRay.direction;

                    // Constrain in an area
                    var constrainArea = dragItem.ConstrainArea;
                    if (constrainArea != null)
                    {
                        // Clamping works in the area's local space, against its bounds extents
                        // less the item's extents, so the item stays inside: an area x-extent of 2
                        // and an item x-extent of 0.5 allow x from -1.5 to 1.5.
                        hitPoint = constrainArea.transform.InverseTransformPoint(hitPoint);

                        var clampedX = hitPoint.x;
                        var clampedY = hitPoint.y;
                        var clampedZ = hitPoint.z;

                        // Vertical drags always clamp height plus one horizontal axis; horizontal
                        // drags clamp x and z and leave y at the plane's height.
                        if (dragItem.DragPlane == DragPlane.Vertical)
                        {
                            // Test Y, and X or Z, for vertical objects
                            clampedY = Mathf.Clamp(hitPoint.y, -constrainArea.bounds.extents.y + data.Bounds.extents.y,
                                        constrainArea.bounds.extents.y - data.Bounds.extents.y);

                            // x is clamped when the item is wider in x than the area is deep in z;
                            // otherwise z is clamped and x is left as projected.
                            if (data.Bounds.extents.x > constrainArea.bounds.extents.z)
                            {
                                clampedX = Mathf.Clamp(hitPoint.x, -constrainArea.bounds.extents.x + data.Bounds.extents.x,
                                                         constrainArea.bounds.extents.x - data.Bounds.extents.x);
                            }
                            else
                            {
                                clampedZ = Mathf.Clamp(hitPoint.z, -constrainArea.bounds.extents.z + data.Bounds.extents.z,
                                                          constrainArea.bounds.extents.z - data.Bounds.extents.z);
                            }
                        }
                        else
                        {
                            // Test X and Z for horizontal
                            clampedX = Mathf.Clamp(hitPoint.x, -constrainArea.bounds.extents.x + data.Bounds.extents.x,
                                constrainArea.bounds.extents.x - data.Bounds.extents.x);
                            clampedZ = Mathf.Clamp(hitPoint.z, -constrainArea.bounds.extents.z + data.Bounds.extents.z,
                                constrainArea.bounds.extents.z - data.Bounds.extents.z);
                        }
                            
                        hitPoint = new Vector3(clampedX, clampedY, clampedZ);
                        // Back to world space before the pivot offset is added.
                        hitPoint = constrainArea.transform.TransformPoint(hitPoint);
                    }
                    // Constrain to mask
                    else if ((int)dragItem.ConstrainMask != 0)
                    {
                        // The box, sized to the dragged collider, starts one unit above its centre
                        // and sweeps down up to maxDistance against ConstrainMask.
                        int raycastResult = Physics.BoxCastNonAlloc(data.Collider.bounds.center + Vector3.up, data.Collider.bounds.extents, Vector3.down, raycastHits,
                                                Quaternion.identity, maxDistance, (int)dragItem.ConstrainMask);

                        // With fewer than two hits nothing is lifted and the point stays on the
                        // drag plane.
                        if (raycastResult >= 2)
                        {
                            // Starts at negative infinity so any accepted hit replaces it; if
                            // every hit is skipped it stays there and the lift below does not
                            // happen.
                            var highestPoint = float.NegativeInfinity;

                            for (var i = 0; i < raycastResult; i++)
                            {
                                // Bypass the hit if it belongs to any drag item
                                if (dragItem.DragItemTable.Count > 0)
                                {
                                    // Hits on any body held by a pointer in this item's table, the
                                    // dragged one included, are skipped so the item does not stack
                                    // on itself.
                                    var dragParent = false;

                                    foreach (var kp in dragItem.DragItemTable)
                                    {
                                        if (kp.Value.Rigidbody == raycastHits[i].rigidbody)
                                        {
                                            dragParent = true;
                                            break;
                                        }
                                    }

                                    if (dragParent) continue;
                                }

                                if (raycastHits[i].rigidbody != data.Rigidbody)
                                {
                                    if (highestPoint < raycastHits[i].point.y)
                                    {
                                        highestPoint = raycastHits[i].point.y;
                                    }
                                }
                            }

                            // Only surfaces above world height zero lift the item; it is then
                            // placed its bounds half-height above the highest hit, resting on top.
                            if (highestPoint > 0)
                            {
                                hitPoint.y = highestPoint + data.Bounds.extents.y;
                            }
                        }
                    }

                    // Converts from bounds centre back to pivot using the stored local offset, so
                    // the centre, not the pivot, lands on the computed point.
                    hitPoint += hitTransform.TransformVector(data.CenterOffset);

                    data.Delta = hitPoint - hitTransform.position;

                    hitTransform.position = hitPoint;
                }

                // Published on every drag event of a tracked pointer, even when the plane was
                // missed.
                EventSystem.Publish(new DraggedIngredientEvent());
            }).AddTo(Disposer).AddTo(itemView.Disposer);

            // Release dragging when a release has been done
            touchItem.OnPointerUp.Where(eventData => dragItem.DragItemTable.Count > 0 && dragItem.DragItemTable.ContainsKey(eventData.pointerId)).DelayFrame(1).Subscribe(eventData =>
            {
				// Runs one frame after release, so handlers in the release frame still see the
				// entry and Dragging as true.
				dragItem.DragItemTable.Remove(eventData.pointerId);
                dragItem.Dragging.Value = false;

            }).AddTo(Disposer);

            // Reset everything 
            EventSystem.OnEvent<ObjectRetrievalStarted>().Subscribe(_ =>
            {
                // Drops every pointer's entry at once when object retrieval starts, whatever drag
                // is in progress.
                dragItem.DragItemTable.Clear();
                dragItem.Dragging.Value = false;
            }).AddTo(Disposer).AddTo(itemView.Disposer);
        }).AddTo(Disposer);
    }
}
