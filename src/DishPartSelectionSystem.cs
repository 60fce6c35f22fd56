using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using AlphaECS;
using DG.Tweening;
using Zenject;

/// <summary>
/// Lets the player drag a dish part in its own Z plane and tweens it back to origin on release.
/// </summary>
public class DishPartSelectionSystem : SystemBehaviour
{
	private IGroup dishParts;

	CameraComponent CameraComponent;
	public float BackSpeed = 3.0f;
	[Inject] StreamSystem StreamSystem { get; set; }
	[Inject] CameraEntities CameraEntities { get; set; }
	Camera MainCamera;

	public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);

		dishParts = CreateGroup(new HashSet<System.Type>
		{
			typeof(ViewComponent),
			typeof(DishPartComponent),
			typeof(InteractableComponent)
			}
		);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// Only the first camera entity is taken. Dish part handlers read CameraComponent and
		// MainCamera, so a camera must be added first.
		CameraEntities.OnAdd()
			.First()
			.Subscribe(entity =>
		{
			MainCamera = entity.GetComponent<Camera>();
			CameraComponent = entity.GetComponent<CameraComponent>();
		}).AddTo(Disposer);

		// Waits one frame after the add so the part's transform has its starting position before
		// origin is read.
		dishParts.OnAdd()
			.DelayFrame(1)
			.Where(entity => entity.HasComponent<ViewComponent>())
			.Subscribe(entity =>
			{
				ViewComponent view = entity.GetComponent<ViewComponent>();
				DishPartComponent dishPart = entity.GetComponent<DishPartComponent>();
				InteractableComponent interactableComponent = entity.GetComponent<InteractableComponent>();

				Vector3 origin = view.Transforms[0].position;
				Vector3 targetPosition = origin;
				Vector3 velocity = Vector3.zero;
				float offsetVelocity = 0f;

				Tweener tweener = null;

				// Any change to camera state, camera target or readiness re-reads origin. It only
				// does so while the part is ready, the camera is idle and the target is Feeding.
				CameraComponent.State.DistinctUntilChanged().Select(_ => true)
					.Merge(CameraComponent.CameraTarget.DistinctUntilChanged().Select(_ => true))
					.Merge(dishPart.IsReady.DistinctUntilChanged().Select(_ => true))
					.Where(_ => dishPart.IsReady.Value && CameraComponent.State.Value == CameraState.Idle &&
								CameraComponent.CameraTarget.Value.Type == CameraTargetTag.Feeding)
					.Subscribe(_ =>
					{
						origin = dishPart.transform.position;
					})
					.AddTo(Disposer)
					.AddTo(dishPart.Disposer);

				// The pointer wiring below runs each time IsReady turns true; the handlers of the
				// previous time are disposed first, so they do not pile up.
				CompositeDisposable pointerWiring = new CompositeDisposable().AddTo(Disposer).AddTo(dishPart.Disposer);
				dishPart.IsReady.DistinctUntilChanged().Where(b => b)
				.Subscribe(unused =>
				{
					pointerWiring.Clear();
					float offset = 0f;

					// Make all piece bodies kinematic by default, prevents jumping
					for (int i = 0; i < dishPart.Pieces.Count; i++)
					{
						if (dishPart.Pieces[i] == null) continue;
						Rigidbody rb = dishPart.Pieces[i].GetComponentInChildren<Rigidbody>();
						if (rb != null) rb.isKinematic = true;
					}


					// From https://github.com/neuecc/UniRx#ireactivecommand-and-asyncreactivecommand
					// Creates an observable that pushes an event any time that there is pointerdown or pointerup event on itself or one of its child colliders
					IObservable<PointerEventData> onPointerDown = dishPart.OnPointerDownAsObservable();
					IObservable<PointerEventData> onPointerUp = dishPart.OnPointerUpAsObservable();
					IObservable<PointerEventData> onDrag = dishPart.OnDragAsObservable();

					// This loop looks for any child collider that gets the same functionality
					// Because Unity messages are sent to any object on the same collider, it wouldnt break anything if any PointerHandler is on the same game object,
					//   outside of the foodparts children this may cause unintended effects
					foreach (ObservablePointerDownTrigger trigger in dishPart.GetComponentsInChildren<ObservablePointerDownTrigger>().Where(trigger => trigger.transform.IsChildOf(dishPart.transform)))
					{
						onPointerDown = Observable.Merge(onPointerDown, trigger.OnPointerDownAsObservable());
					}

					// A drag ending counts as a release, the same as a pointer up.
					onPointerUp = Observable.Merge(onPointerUp, dishPart.OnEndDragAsObservable());
					foreach (ObservablePointerUpTrigger trigger in dishPart.GetComponentsInChildren<ObservablePointerUpTrigger>().Where(trigger => trigger.transform.IsChildOf(dishPart.transform)))
					{
						onPointerUp = Observable.Merge(onPointerUp, trigger.OnPointerUpAsObservable());
					}

					foreach (ObservableEndDragTrigger trigger in dishPart.GetComponentsInChildren<ObservableEndDragTrigger>().Where(trigger => trigger.transform.IsChildOf(dishPart.transform)))
					{
						onPointerUp = Observable.Merge(onPointerUp, trigger.OnEndDragAsObservable());
					}

					foreach (ObservableDragTrigger trigger in dishPart.GetComponentsInChildren<ObservableDragTrigger>().Where(trigger => trigger.transform.IsChildOf(dishPart.transform)))
					{
						onDrag = Observable.Merge(onDrag, trigger.OnDragAsObservable());
					}

					// This creates a bounds that shows how large the piece should be, the renderers consist of pieces as well as a possible tray.
					List<MeshRenderer> meshRenderers = dishPart.GetComponentsInChildren<MeshRenderer>(true).ToList();
					Bounds newBounds = view.Transforms[0].GetBounds(meshRenderers, true);
					// The bounds centre is stored in the part's local space, so it stays valid as
					// the part moves.
					dishPart.VisibleBounds = new Bounds(dishPart.transform.InverseTransformPoint(newBounds.center), newBounds.size);

					onPointerDown
						.Subscribe(_ =>
						{
							if (!StreamSystem.FoodReady)
							{
								return;
							}

							if (!interactableComponent.IsInteractable.Value)
							{
								return;
							}

							interactableComponent.IsSelected.Value = true;
							// This restarts the height offset smoothing for a new drag.
							offset = 0f;

							if (tweener != null)
							{
								// Killing a running return tween stops it fighting the SmoothDamp
								// in the update loop.
								tweener.Kill();
								tweener = null;
							}

							targetPosition = dishPart.transform.position;
						}).AddTo(pointerWiring);

					onDrag.Where(_ => interactableComponent.IsSelected.Value)
						.Subscribe(e =>
						{
							if (!StreamSystem.FoodReady)
							{
								return;
							}

							// Converts mouse to world position and sets the dishpart position to the same XY
							targetPosition = MainCamera.ScreenToWorldPoint(new Vector3(e.position.x, e.position.y, dishPart.transform.position.z));
							targetPosition.z = dishPart.transform.position.z;
							offset = Mathf.SmoothDamp(offset, view.Transforms[0].GetOffset(dishPart.VisibleBounds), ref offsetVelocity, dishPart.SmoothTime);
							targetPosition = view.Transforms[0].GetClampedHeight(dishPart.ConstraintMask, dishPart.VisibleBounds, targetPosition, offset);
						}).AddTo(pointerWiring);

					// Either stop dragging or disabled during drag
					onPointerUp
						.Where(_ => interactableComponent.IsSelected.Value)
						.Select(_ =>true) // Turn into boolean readable by the next observable so that we can use .Merge
						.Merge(interactableComponent.IsInteractable.DistinctUntilChanged().Where(isInteractable => !isInteractable && interactableComponent.IsSelected.Value).Select(_ => true))
						.Subscribe(_ =>
						{
						if (!StreamSystem.FoodReady)
						{
							return;
						}

						interactableComponent.IsSelected.Value = false;

						// Move food back to its origin when the player lets go, this add more personality to the interactions.
						float duration = Vector3.Distance(dishPart.transform.position, origin) / BackSpeed;
						// While this tween runs, IsSelected is false, so the update loop does not
						// move the part. Updating targetPosition here only seeds the next drag.
						tweener = dishPart.transform.DOMove(origin, duration)
							.SetEase(Ease.Linear)
							.OnUpdate(() =>
								{
									offset = Mathf.SmoothDamp(offset, view.Transforms[0].GetOffset(dishPart.VisibleBounds), ref offsetVelocity, dishPart.SmoothTime);
									targetPosition = view.Transforms[0].GetClampedHeight(dishPart.ConstraintMask, dishPart.VisibleBounds, dishPart.transform.position, offset);
								})
							.OnComplete(() => 
								{
									// Readjust in case or position changes from last frame to now so that it always returns to the same position regardless of changes while disabled
									duration = Vector3.Distance(dishPart.transform.position, origin) / BackSpeed;
									// This second tween is not kept in tweener, so a new press
									// cannot kill it.
									dishPart.transform.DOMove(origin, duration).SetEase(Ease.Linear);
								});
						})
						.AddTo(pointerWiring);

					// A part disabled mid-drag has IsSelected cleared one frame later.
					dishPart.OnDisableAsObservable()
						.DelayFrame(1)
						.Subscribe(_ =>
						{
							interactableComponent.IsSelected.Value = false;
						})
						.AddTo(pointerWiring);
				}).AddTo(Disposer).AddTo(dishPart.Disposer);

				// Position is only driven here while selected. The offset smoothing keeps its own
				// offsetVelocity.
				Observable.EveryUpdate().Subscribe(_ =>
				{
					if (interactableComponent.IsSelected.Value)
					{
						// Step closer to the targetPosition
						dishPart.transform.position = Vector3.SmoothDamp(dishPart.transform.position, targetPosition, ref velocity, dishPart.SmoothTime);
					}
				}).AddTo(Disposer).AddTo(dishPart.Disposer);
			}).AddTo(Disposer);
	}
}
