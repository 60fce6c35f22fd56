/*
 * Lets the user stir with a stirrer object. Pressing its touch area selects it, dragging moves its
 * collider onto kitchenware under the pointer, and releasing deselects it and turns the collider
 * off. While enabled, the collider makes bodies it hits on the chosen layers non-kinematic, except
 * the one currently being dragged. Setup waits for the first camera from StreamSystem, and a
 * shared local tracks the dragged rigidbody across all drag items.
 */
using System;
using System.Linq;
using AlphaECS.Unity;
using AlphaECS;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class DryStirringSystem : SystemBehaviour
{
	Camera MainCamera;

    [Inject]
    StreamSystem StreamSystem {get;set;}

	IGroup Stirrers;
	IGroup DragItemEntities;

	Ray Ray;
	RaycastHit HitInfo;
	const float RayDistance = 1f;

	#region SystemBehaviour

	public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);

		Stirrers = CreateGroup(typeof(InteractableComponent), typeof(StirrerComponent), typeof(StageToggle));
		DragItemEntities = CreateGroup(typeof(DragItemComponent));
	}

	public override void OnEnable()
	{
		base.OnEnable();

		StreamSystem.CameraReady.FirstOrDefault().Subscribe(entity =>
		{
			MainCamera = entity.GetComponent<Camera>();

			DependenciesLoaded();
		}).AddTo(Disposer);
    }

	void DependenciesLoaded()
	{
		// Captured by every handler below and shared by all drag items, so it reflects whichever
		// item's Dragging changed last.
		UnityEngine.Rigidbody dragedRigidbody = null;
		DragItemEntities.OnAdd().Subscribe(entity =>
		{
			var dragItem = entity.GetComponent<DragItemComponent>();
			var viewComponent = entity.GetComponent<ViewComponent> ();

			// On each Dragging change, takes the first non-null rigidbody in the table, or null
			// when the table is empty.
			dragItem.Dragging.DistinctUntilChanged().Subscribe(_ =>
			{
				if (dragItem.DragItemTable.Count > 0)
				{
					foreach (var item in dragItem.DragItemTable)
					{
						dragedRigidbody = item.Value.Rigidbody;

						if (dragedRigidbody != null)
						{
							break;
						}
					}
				}
				else
				{
					dragedRigidbody = null;
				}
			}).AddTo(Disposer).AddTo(viewComponent.Disposer);
		}).AddTo(Disposer);

		// Stirrers
		Stirrers.OnAdd().DelayFrame(1).Subscribe(entity =>
		{
			// Processed one frame after joining; stirrers that also carry WaterComponent are left
			// out.
			if (entity.HasComponent<WaterComponent>()) return;

			var toggle = entity.GetComponent<StageToggle>();
			var stirComponent = entity.GetComponent<StirrerComponent>();
			var interactableComponent = entity.GetComponent<InteractableComponent>();

			var touchableArea = interactableComponent.TouchAreas.Where(t => t != null).FirstOrDefault();

			// Kept off until a drag, so the stirrer collides only while being moved.
			stirComponent.Collider.enabled = false;

			// Collision with water

			stirComponent.Collider.OnCollisionEnterAsObservable().Subscribe(collision =>
			{
				if(!stirComponent.LayerMask.Contains(collision.gameObject.layer))
                {
					return;
				}
                // The body being dragged stays kinematic so it keeps following the pointer.
                if(collision.collider.attachedRigidbody == dragedRigidbody) {
                    return;
                }

				collision.collider.attachedRigidbody.isKinematic = false;

				EventSystem.Publish(new DraggedIngredientEvent());
			}).AddTo(Disposer).AddTo(stirComponent.Disposer);

			// Rotation dragging

			touchableArea.OnPointerDownAsObservable().Where(_ => toggle.IsOn).Subscribe(e =>
			{
                interactableComponent.IsSelected.Value = true;

			}).AddTo(Disposer).AddTo(interactableComponent.Disposer);
                
			touchableArea.OnDragAsObservable().Where(_ => interactableComponent.IsSelected.Value).Subscribe(e =>
			{
				stirComponent.Collider.enabled = true;

                Ray = MainCamera.ScreenPointToRay(e.position);
                // Moves only when kitchenware lies within one unit of the camera along the ray; on
                // a miss the collider stays enabled where it was.
                if (!Physics.Raycast(Ray, out HitInfo, RayDistance, LayerMaskUtilities.KitchenwareMask))
                {
					return;
                }


                stirComponent.Collider.transform.position = new Vector3(HitInfo.point.x, HitInfo.point.y, HitInfo.point.z);

			}).AddTo(Disposer).AddTo(interactableComponent.Disposer);

			// ThrottleFirst lets through at most one StirrerDraggedEvent per half second.
			touchableArea.OnDragAsObservable().Where(_ => interactableComponent.IsSelected.Value).ThrottleFirst(TimeSpan.FromSeconds(.5f)).Subscribe(e =>
			{
                EventSystem.Publish(new StirrerDraggedEvent());

			}).AddTo(Disposer).AddTo(interactableComponent.Disposer);

			touchableArea.OnPointerUpAsObservable().Where(_ => interactableComponent.IsSelected.Value).Subscribe(e =>
			{
                interactableComponent.IsSelected.Value = false;

				stirComponent.Collider.enabled = false;

			}).AddTo(Disposer).AddTo(interactableComponent.Disposer);
		}).AddTo(Disposer);
	}
	#endregion
}
