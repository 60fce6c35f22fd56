/*
 * Turns entities with a DragComponent and a ViewComponent into draggable objects: pointer events
 * move a target object along camera raycasts, and letting go either drops it over a release
 * surface or tweens it back to where the press began. Initialize builds the entity groups and cuts
 * every physics collision of the ignore layer. OnEnable waits for the first camera entity, and
 * only then does OnDependenciesLoaded start wiring each draggable. For each draggable, one closure
 * holds the grabbed rigidbodies, the renderer and collider objects with their saved layers, and
 * the grab offset, and the subscriptions below share and reset that state. A non-null Target
 * starts a drag, a false Dragging value ends it, and Target going back to null closes it.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace AlphaECS.Unity
{
	/// <summary>
	/// Each draggable entity gets its own set of subscriptions. They are tied both to this system's
	/// Disposer and to the component's Disposer, so disposing either one stops them.
	/// </summary>
	public class DragSystem : SystemBehaviour
	{
		/// <summary>
		/// Taken from the first entity in the camera group. All screen-to-world rays and viewport
		/// math below depend on it, so nothing draggable is wired before it is set.
		/// </summary>
		private Camera Camera;
		
		private IGroup Draggables;
		private IGroup Cameras;
		
		public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
		{
			base.Initialize (eventSystem, poolManager, groupFactory);
			
			Draggables = CreateGroup (new HashSet<System.Type> { typeof(DragComponent), typeof(ViewComponent) });
			Cameras = CreateGroup(new HashSet<System.Type> { typeof(Camera), typeof(CameraComponent) });

			// Unity has 32 layers, so this loop turns off collisions between the ignore layer and
			// every layer, itself included. Objects moved onto that layer during a drag therefore
			// push nothing and are pushed by nothing.
			for (int i = 0; i < 32; i++)
			{
				Physics.IgnoreLayerCollision(LayerUtilities.IgnorePhysicsLayer, i, true);
			}
		}
		
		public override void OnEnable()
		{
			base.OnEnable ();
			// FirstOrDefault takes only the first camera entity that is added. Later camera
			// entities do not replace Camera or wire the draggables a second time within one
			// subscription.
			Cameras
				.OnAdd()
				.FirstOrDefault()
				.Subscribe(entity =>
				{
					Camera = entity.GetComponent<Camera>();
					OnDependenciesLoaded();
				})
				.AddTo (Disposer); // make sure we dont add subscriptions after system is disabled
		}

		/// <summary>
		/// A shared buffer for the tap raycast, used by every draggable. A tap records at most 100
		/// hits.
		/// </summary>
		RaycastHit[] raycastHits = new RaycastHit[100];

		private void OnDependenciesLoaded()
		{
			// DelayFrame(1) runs the setup one frame after the entity joins the group, not in the
			// same frame.
			Draggables
				.OnAdd()
				.DelayFrame(1)
				.Subscribe(entity =>
				{
					var viewComponent = entity.GetComponent<ViewComponent>();
					var dragComponent = entity.GetComponent<DragComponent>();

					// These locals are captured per entity. targets and layers are parallel lists:
					// layers[i] holds the layer targets[i] had before the drag. hitInfo is shared
					// by the press and drag raycasts.
					List<Rigidbody> rigidbodies = new List<Rigidbody>();
					List<GameObject> targets = new List<GameObject>();
					RaycastHit hitInfo = new RaycastHit();
					List<int> layers = new List<int>();

					var dragOffset = Vector3.zero;
					bool dragAdjusted = false;
					
					// Registering with the group lets the release step below clear Release on the
					// group's other members.
					if (dragComponent.Group != null)
					{
						dragComponent.Group.DragComponents.Add(dragComponent);
					}
					
					Tweener tweener = null;
					dragComponent.Release = false;
					dragComponent.Renderers = dragComponent.GetComponentsInChildren<Renderer>().ToList();
					dragComponent.Colliders = dragComponent.GetComponentsInChildren<Collider>().ToList();

					if (entity.HasComponent<InteractableComponent>())
					{
						var interactableComponent = entity.GetComponent<InteractableComponent>();
						// Each event stream merges the events of every touch area, so a press on
						// any of them acts as a press on this draggable.
						foreach (var touchArea in interactableComponent.TouchAreas)
						{
							dragComponent.OnPointerDown = dragComponent.OnPointerDown != null ? dragComponent.OnPointerDown.Merge(touchArea.OnPointerDownAsObservable()) : touchArea.OnPointerDownAsObservable();
							dragComponent.OnBeginDrag = dragComponent.OnBeginDrag != null ? dragComponent.OnBeginDrag.Merge(touchArea.OnBeginDragAsObservable()) : touchArea.OnBeginDragAsObservable();
							dragComponent.OnDrag = dragComponent.OnDrag != null ? dragComponent.OnDrag.Merge(touchArea.OnDragAsObservable()) : touchArea.OnDragAsObservable();
							dragComponent.OnEndDrag = dragComponent.OnEndDrag != null ? dragComponent.OnEndDrag.Merge(touchArea.OnEndDragAsObservable()) : touchArea.OnEndDragAsObservable();
							dragComponent.OnPointerUp = dragComponent.OnPointerUp != null ? dragComponent.OnPointerUp.Merge(touchArea.OnPointerUpAsObservable()) : touchArea.OnPointerUpAsObservable();
							dragComponent.OnDisable = dragComponent.OnDisable != null ? dragComponent.OnDisable.Merge(touchArea.OnDisableAsObservable()) : touchArea.OnDisableAsObservable();
						}

						// Whenever either value changes, Activate is overwritten with
						// IsInteractable. IsInteractable therefore wins, even if something sets
						// Activate directly.
						Observable.Merge(
							dragComponent.Activate.DistinctUntilChanged(),
							interactableComponent.IsInteractable.DistinctUntilChanged())
							.Subscribe(value => { dragComponent.Activate.Value = interactableComponent.IsInteractable.Value; })
							.AddTo(Disposer)
							.AddTo(dragComponent.Disposer);
					}
					
					// This fallback applies when there is no InteractableComponent or it has no
					// touch areas. The component's own pointer events are used instead.
					if(dragComponent.OnPointerDown == null)
						dragComponent.OnPointerDown = dragComponent.OnPointerDownAsObservable();
					
					if(dragComponent.OnBeginDrag == null)
						dragComponent.OnBeginDrag = dragComponent.OnBeginDragAsObservable();
					
					if(dragComponent.OnDrag == null)
						dragComponent.OnDrag = dragComponent.OnDragAsObservable();
					
					if(dragComponent.OnEndDrag == null)
						dragComponent.OnEndDrag = dragComponent.OnEndDragAsObservable();
					
					if(dragComponent.OnPointerUp == null)
						dragComponent.OnPointerUp = dragComponent.OnPointerUpAsObservable();
					
					if(dragComponent.OnDisable == null)
						dragComponent.OnDisable = dragComponent.OnDisableAsObservable();
					
					// make sure we do not drag and raycast on the ignore physics layer
					if (dragComponent.draggerMask.Contains(LayerUtilities.IgnorePhysicsLayer))
					{
						// Clearing this bit keeps the drag ray from hitting the dragged object's
						// own parts, which are moved onto the ignore layer while held.
						dragComponent.draggerMask = (int)dragComponent.draggerMask & ~(1 << LayerUtilities.IgnorePhysicsLayer);
					}

					// raycast for Drag & Release at the same time
					var dragAndReleaseMask = (LayerMask) ((int) dragComponent.draggerMask | (int) dragComponent.releaseMask);
					
					Transform tweenTarget = null;
					InputAnchorComponent inputAnchor = null;
					
					// Remembers the hovered object while it carries an InputAnchorComponent and
					// the target has children. Any other hovered object clears the remembered
					// anchor.
					dragComponent.HitObject
						.DistinctUntilChanged()
						.Where(hit => dragComponent.Target.Value != null && dragComponent.Target.Value.transform.childCount > 0 && hit != null)
						.Subscribe(hit =>
						{
							if (hit.transform.GetComponent<InputAnchorComponent>() != null)
							{
								tweenTarget = dragComponent.Target.Value.transform;
								inputAnchor = hit.transform.GetComponent<InputAnchorComponent>();
							}
							else
							{
								tweenTarget = null;
								inputAnchor = null;
							}
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					// When the target is dropped (set to null) while over a remembered anchor,
					// that anchor's action runs on the last target transform.
					dragComponent.Target
						.DistinctUntilChanged()
						.Where(go => go == null && tweenTarget != null && inputAnchor != null)
						.Subscribe(_ =>
						{
							if (inputAnchor.InputAction != null)
							{
								inputAnchor.InputAction.Execute(inputAnchor, tweenTarget, 0.2f);
							}

							tweenTarget = null;
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					dragComponent.Activate
						.DistinctUntilChanged()
						.Subscribe(isActive =>
						{
							// A locked unlockable ignores activation changes completely, so
							// renderers and the current target stay as they are.
							var unlockableComponent = entity.GetComponent<UnlockableComponent>();
							if (unlockableComponent != null && unlockableComponent.IsUnlocked.Value == false)
							{
								return;
							}
							
							if (isActive)
							{
								foreach (var renderer in dragComponent.Renderers)
								{
									renderer.enabled = true;
								}

								// Forcing Dragging to false goes through the end-of-drag handler
								// below whenever a target is still held.
								dragComponent.Dragging.Value = false;
							}
							else
							{
								if (dragComponent.RenderTouchObjectWhileDragging == false)
								{
									foreach (var renderer in dragComponent.Renderers)
									{
										renderer.enabled = false;
									}
								}

								// Deactivating drops the current target, first putting back the
								// layers and rigidbodies that the drag changed.
								if (dragComponent.Target.Value != null)
								{
									for (int i = 0; i < targets.Count; i++)
									{
										if (targets[i] == null)
											continue;

										targets[i].layer = layers[i];
									}

									for (int i = 0; i < rigidbodies.Count; i++)
									{
										if (rigidbodies[i] == null)
											continue;

										rigidbodies[i].isKinematic = false;
									}
								}

								dragComponent.Target.Value = null;
								targets.Clear();
								layers.Clear();
							}
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					/// 드래그 시작
					dragComponent.Target
						.DistinctUntilChanged()
						.Where(g => g != null)
						.Subscribe(g =>
						{
							// Starts a drag. It collects every child rigidbody, and the objects
							// holding renderers plus any objects holding only colliders, without
							// duplicates. The rigidbodies become kinematic so physics does not
							// fight the manual positioning.
							rigidbodies = g.GetComponentsInChildren<Rigidbody>().ToList();
							targets = g.GetComponentsInChildren<Renderer>().Select(y => y.gameObject).ToList();
							targets.AddRange(g.GetComponentsInChildren<Collider>().Select(y => y.gameObject).Where(y => !targets.Contains(y)));

							// apply drag mask layer
							for (int i = 0; i < rigidbodies.Count; i++)
							{
								rigidbodies[i].isKinematic = true;
							}
							for (int i = 0; i < targets.Count; i++)
							{
								// The old layer is recorded before it is overwritten, so layers
								// stays index-aligned with targets for the restore loops.
								layers.Add(targets[i].layer);
								targets[i].layer = LayerUtilities.IgnorePhysicsLayer; // IMPORTANT : so we can drag and release at the same time
							}
							
							if (dragComponent.RenderTouchObjectWhileDragging == false)
							{
								foreach (var renderer in dragComponent.Renderers)
								{
									renderer.enabled = false;
								}
							}
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					// There is no DistinctUntilChanged here, so every false notification ends the
					// drag of a held target. That includes the forced notify at the end of the
					// pointer-up handler.
					dragComponent.Dragging
						.Where(b => b == false && dragComponent.Target.Value != null)
						.Subscribe(unused =>
						{
							// prevents more than 1 inventory item to be purchasable when releasing
							if (dragComponent.Release && dragComponent.Group != null)
							{
								// Only this component keeps Release true, so at most one member of
								// the group counts as released.
								foreach (var d in dragComponent.Group.DragComponents)
								{
									if (d != dragComponent)
									{
										d.Release = false;
									}
								}
							}
							
							/// 드래그 끝
							var target = dragComponent.Target.Value;

							// A target goes back to StartPosition when it was not released, or
							// when BackToOriginAfterReleaseTrue is set. Without a TouchObject the
							// cleanup runs at once in the else branch.
							if ((dragComponent.BackToOriginAfterReleaseTrue ||
								dragComponent.Release == false) &&
								dragComponent.TouchObject != null)
							{
								// A running return tween is killed first so two tweens never move
								// the same transform.
								if (tweener != null)
								{
									tweener.Kill();
									tweener = null;
								}
								
								tweener = target.transform
									.DOMove(dragComponent.StartPosition, dragComponent.Duration)
									.SetEase(Ease.OutExpo);

								// If the target is destroyed mid-tween, the tween is killed
								// instead of driving a destroyed transform.
								target
									.OnDestroyAsObservable()
									.Where(_ => tweener != null)
									.Subscribe(_ =>
									{
										tweener.Kill();
										tweener = null;
									})
									.AddTo(Disposer);
								
								// The cleanup waits for the tween's Duration. Until then Target
								// stays set and the target keeps its ignore layer and kinematic
								// bodies.
								Observable.Timer(System.TimeSpan.FromSeconds(dragComponent.Duration))
									.Subscribe(_ =>
									{
										if (tweener != null)
										{
											tweener.Kill();
											tweener = null;
										}
										
										if (dragComponent.TouchObject != null && dragComponent.PunchScaleWhenGoBack)
										{
											var originalScale = dragComponent.TouchObject.transform.localScale;
											// The punch scales by 0.4 with 10 vibrations over 0.2
											// seconds. The scale saved before it is restored both
											// on completion and on kill, so an interrupted punch
											// leaves no leftover scale.
											tweener = dragComponent.TouchObject.transform.DOPunchScale(0.4f * Vector3.one, 0.2f, 10);
											tweener.OnComplete(() => {
												dragComponent.TouchObject.transform.localScale = originalScale;
											});
											
											// 끝까지 실행해야함
											tweener.OnKill(() => {
												dragComponent.TouchObject.transform.localScale = originalScale;
											});
										}
			
										// A destroyed target skips the layer restore. Otherwise it
										// may be hidden, and the saved layers go back onto each
										// surviving object.
										if (dragComponent.DestroyTargetAfterReleaseFalse &&
											dragComponent.Release == false)
										{
											Object.Destroy(target);
										}
										else
										{
											if (dragComponent.InactiveTargetAfterReleaseFalse &&
												dragComponent.Release == false &&
												target != null)
											{	
												target.SetActive(false);
											}
											
											for (int i = 0; i < targets.Count; i++)
											{
												if (targets[i] == null)
													continue;
									
												targets[i].layer = layers[i];

												if (Debug.isDebugBuild)
												{
													Debug.LogWarning("RESETTING LAYER FOR " + targets[i].name);
												}
											}
										}
			
										// The touch object's renderers come back only while the
										// component is still active. An inactive one stays hidden.
										if (dragComponent.RenderTouchObjectWhileDragging == false && dragComponent.Activate.Value)
										{
											foreach (var renderer in dragComponent.Renderers)
											{
												renderer.enabled = true;
											}
										}
			
										for (int i = 0; i < rigidbodies.Count; i++)
										{
											if (rigidbodies[i] == null)
												continue;
											
											rigidbodies[i].isKinematic = false;
										}

										// Setting Target to null fires the anchor handler above,
										// and clearing the lists prepares them for the next drag.
										dragComponent.Target.Value = null;
										targets.Clear();
										layers.Clear();
									})
									.AddTo(Disposer)
									.AddTo(dragComponent.Disposer);
							}
							else
							{
								// Immediate cleanup without a tween. Physics comes back first,
								// then the target is destroyed, hidden or restored according to
								// the Release flag and the component's options.
								for (int i = 0; i < rigidbodies.Count; i++)
								{
									if (rigidbodies[i] == null)
										continue;
                                    
									rigidbodies[i].isKinematic = false;
								}
								
								if (dragComponent.DestroyTargetAfterReleaseFalse &&
							   dragComponent.Release == false)
								{
									Object.Destroy(dragComponent.Target.Value);
								}
								else if (dragComponent.DestroyTargetAfterReleaseTrue &&
										 dragComponent.Release)
								{
									Object.Destroy(dragComponent.Target.Value);
								}
								else
								{
									if (dragComponent.InactiveTargetAfterReleaseFalse &&
										dragComponent.Release == false)
									{
										dragComponent.Target.Value.SetActive(false);
									}

									for (int i = 0; i < targets.Count; i++)
									{
										if (targets[i] == null)
											continue;

										targets[i].layer = layers[i];
									}
								}
							
								if (dragComponent.RenderTouchObjectWhileDragging == false && dragComponent.Activate.Value)
								{
									foreach (var renderer in dragComponent.Renderers)
									{
										renderer.enabled = true;
									}
								}
								
								dragComponent.Target.Value = null;
								targets.Clear();
								layers.Clear();
							}
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);
					
					// 실제 드래그 순간
					dragComponent.OnPointerDown
						.Where(a => dragComponent.Activate.Value)
						.Subscribe(e =>
						{
							// The ray starts at the camera and passes through the near-plane point
							// under the pointer. A hit sets Position; on a miss StartPosition
							// takes the previous Position.
							var origin = Camera.ScreenToWorldPoint(new Vector3 (e.position.x, e.position.y, Camera.nearClipPlane));
							var ray = new Ray (Camera.transform.position, Vector3.Normalize(origin - Camera.transform.position));

							if (Physics.Raycast(ray, out hitInfo, dragComponent.MaxDistance, dragAndReleaseMask))
							{
								dragComponent.Position = hitInfo.point + dragOffset;
							}

							dragComponent.StartPosition = dragComponent.Position;							
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					dragComponent.OnBeginDrag
						.Where(a => dragComponent.Activate.Value)
						.Subscribe(e =>
						{
							// The press start and its time are recorded for the tap test in the
							// pointer-up handler.
							dragComponent.StartDragPosition = e.position;
							dragComponent.StartDragTime = Time.time;
							dragComponent.MaxDragDistance = 0f;

							// check vertical drag
							var angle = Mathf.Abs(Mathf.Rad2Deg*Mathf.Asin(Vector2.Dot(e.delta.normalized, Vector2.up)));

							if (angle >= dragComponent.Angle.MinValue && angle <= dragComponent.Angle.MaxValue)
							{
								dragComponent.TouchObject = e.pointerDrag;
								dragComponent.Dragging.Value = true;
								dragComponent.HitObject.Value = null;
								dragComponent.Release = false;
							}

							dragAdjusted = false;
							dragOffset = Vector3.zero;
						}).AddTo(Disposer).AddTo(dragComponent.Disposer);
					
					/// 실제 드래그 루틴 - DRAGGING
					dragComponent.OnDrag
						.Where(a => dragComponent.Target.Value != null && dragComponent.Activate.Value)
						.Subscribe(e =>
						{
							var origin = Camera.ScreenToWorldPoint(new Vector3 (e.position.x, e.position.y, Camera.nearClipPlane));
							var ray = new Ray (Camera.transform.position, Vector3.Normalize(origin - Camera.transform.position));
							// Tracks the farthest the pointer has moved from the drag start in
							// screen pixels. The tap test compares this against 15.
							dragComponent.MaxDragDistance = Mathf.Max(Vector2.Distance(dragComponent.StartDragPosition, e.position), dragComponent.MaxDragDistance);
							
							if (Physics.Raycast(ray, out hitInfo, dragComponent.MaxDistance, dragAndReleaseMask))
							{
								dragComponent.Position = hitInfo.point + dragOffset;

								// Over a release surface the position takes ReleaseOffset.
								// Anywhere else it takes DragOffset and Release is cleared.
								if (dragComponent.releaseMask.Contains(hitInfo.collider.gameObject.layer))
								{
									dragComponent.Position += dragComponent.ReleaseOffset;

									if (dragComponent.VerticleCheckRelease)
									{
										// With the vertical check, Release holds only if a
										// release-mask surface lies straight below the new
										// position.
										ray = new Ray(dragComponent.Position, Vector3.down);
										if (Physics.Raycast(ray, dragComponent.MaxDistance, dragComponent.releaseMask))
										{
											dragComponent.Release = true;
										}
										else
										{
											dragComponent.Release = false;
										}
									}
									else
									{
										dragComponent.Release = true;										
									}
								}
								else
								{
									dragComponent.Position += dragComponent.DragOffset;
									dragComponent.Release = false;
								}

								dragComponent.HitObject.Value = hitInfo.collider.gameObject;

								// Runs once per drag, on the first hit, because dragAdjusted is
								// reset in OnBeginDrag. It computes dragOffset so a chosen point
								// of the object, not its pivot, sits on the hit point.
								if (dragAdjusted == false && dragComponent.Target.Value != null)
								{									
									dragAdjusted = true;

									var target = dragComponent.Target.Value.transform;
									var renderer = target.GetComponent<Renderer>();
									// Particle renderers are left out so effects do not enlarge
									// the bounds.
									var renderers = target.GetComponentsInChildren<Renderer>().Where(r => r.GetType() != typeof(ParticleSystemRenderer)).ToArray();

									// The bounds come from the root renderer when there is one.
									// Otherwise they are built from the averaged child centers.
									// With no renderer at all they stay a zero-size box at the
									// world origin.
									var bounds = new Bounds();

									if (renderer != null)
									{
										bounds.center = renderer.bounds.center;
										bounds.size = renderer.bounds.size;
									}
									else if (renderers.Length > 0)
									{
										bounds.center = new Vector3(
											renderers.Average(r => r.bounds.center.x),
											renderers.Average(r => r.bounds.center.y),
											renderers.Average(r => r.bounds.center.z));

										renderers.Select(r => r.bounds).ForEachRun(b => bounds.Encapsulate(b));
									}
									
									var center = bounds.center;

									if (dragComponent.DragScreenOffset != Vector2.zero)
									{
										var viewportPercentageToMove = new Vector3[8];
										viewportPercentageToMove[0] = Camera.WorldToViewportPoint(bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y, -bounds.extents.z));
										viewportPercentageToMove[1] = Camera.WorldToViewportPoint(bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, -bounds.extents.z));
										viewportPercentageToMove[2] = Camera.WorldToViewportPoint(bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y, bounds.extents.z));
										viewportPercentageToMove[3] = Camera.WorldToViewportPoint(bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, bounds.extents.z));
										viewportPercentageToMove[4] = Camera.WorldToViewportPoint(bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, -bounds.extents.z));
										viewportPercentageToMove[5] = Camera.WorldToViewportPoint(bounds.center + new Vector3(bounds.extents.x, bounds.extents.y, -bounds.extents.z));
										viewportPercentageToMove[6] = Camera.WorldToViewportPoint(bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, bounds.extents.z));
										viewportPercentageToMove[7] = Camera.WorldToViewportPoint(bounds.center + new Vector3(bounds.extents.x, bounds.extents.y, bounds.extents.z));
										// After sorting by x, then y, the first and last corners
										// are the leftmost and rightmost projected corners. Half
										// their viewport difference scales DragScreenOffset. A 0.2
										// x-span gives a factor of 0.1, so an x offset of 1 shifts
										// the point by 0.1 of the viewport.
										viewportPercentageToMove = viewportPercentageToMove.OrderBy(v => v.x).ThenBy(v => v.y).ToArray();
										
										var offsetFactor = new Vector2(
								            viewportPercentageToMove.LastOrDefault().x - viewportPercentageToMove.FirstOrDefault().x,
											viewportPercentageToMove.LastOrDefault().y - viewportPercentageToMove.FirstOrDefault().y) * 0.5f;
										
										var v = Camera.WorldToViewportPoint(bounds.center);
										v += new Vector3(dragComponent.DragScreenOffset.x * offsetFactor.x,
											dragComponent.DragScreenOffset.y * offsetFactor.y, 0f);
										center = Camera.ViewportToWorldPoint(v);
									}
									
									// The shifted point, not the bounds center, is placed under
									// the hit. The object's center therefore appears opposite the
									// DragScreenOffset direction.
									dragOffset = target.position - center;

									dragComponent.Position = hitInfo.point + dragOffset;
								}
							}

							if (dragComponent.Target.Value != null)
							{
								// The target follows Position on every drag event. When the ray
								// misses, it stays at the last hit position.
								dragComponent.Target.Value.transform.position = dragComponent.Position;
							}
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					// 실제 드래그 종료
					Observable.Merge(
						// 드래그 포인터 기준
							dragComponent.OnEndDrag.Select(_ => true),
							Observable.EveryApplicationPause().Select(_ => false))
						.Merge(dragComponent.OnDisable.Select(_ => false))
						.Subscribe(shouldRelease =>
						{
							// An application pause or disable counts as a non-release. It clears
							// Release only while the component's GameObject is still active.
							if (shouldRelease == false && dragComponent.gameObject.activeSelf)
							{
								dragComponent.Release = false;
							}
							
							dragComponent.Dragging.Value = false;
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);

					// A release counts as a tap when no drag was under way, or when the drag
					// stayed under 15 pixels and lasted at most one second. Disabling the first
					// view transform ends the drag as a non-tap.
					Observable.Merge(
						// 드래그 포인터 기준
						dragComponent.OnPointerUp
							.Select(e =>
								!e.dragging ||
								(e.dragging &&
								 dragComponent.MaxDragDistance < 15f &&
								 Time.time - dragComponent.StartDragTime <= 1f)),
						// 뷰어 기준
						viewComponent.Transforms[0]
							.OnDisableAsObservable()
							.Select(_ => false))
						.Where(tapping => dragComponent.Target.Value != null && dragComponent.Activate.Value)
						.Subscribe(tapping =>
						{
							dragComponent.Position = dragComponent.StartPosition;
							dragComponent.StartPosition = dragComponent.Position;

							if (dragComponent.UseTap)
							{
								if (tapping)
								{
									// 강제 터치 포지션임
									var origin = Camera.ScreenToWorldPoint(new Vector3 (0.5f * Screen.width, 0.5f * Screen.height, Camera.nearClipPlane));
									var ray = new Ray (Camera.transform.position, Vector3.Normalize(origin - Camera.transform.position));
									
									// The ray hits the release layers plus the input-anchor layer.
									// Shift binds tighter than |, so only the anchor layer's bit
									// is added.
									var hitCount = Physics.RaycastNonAlloc(ray, raycastHits, dragComponent.MaxDistance, dragComponent.releaseMask | 1 << LayerUtilities.InputAnchorLayer);
									
									if (dragComponent.releaseMask.value != 0 && hitCount > 0)
									{
										// The first input anchor found takes over and stops the
										// loop. Until then, each release hit moves the target to
										// its point, so the last hit seen before an anchor decides
										// the final position.
										for (int i = 0; i < hitCount; i++)
										{
											// inputAnchors now take precedence before releaseMask
											var inputAnchor = raycastHits[i].collider.GetComponent<InputAnchorComponent>();
											if (inputAnchor != null)
											{
												if (inputAnchor.InputAction != null)
												{
													inputAnchor.InputAction.Execute(inputAnchor, dragComponent.Target.Value.transform, 0);
												}
												dragComponent.Release = true;
												
												break;
											}

											dragComponent.Target.Value.transform.position = raycastHits[i].point;
											dragComponent.Release = true;
										}
									}
									else
									{
										dragComponent.Release = false;
									}
								}
							}
							
							// Forcing the notification ends the drag even if Dragging was already
							// false. That matters for a tap, where no drag ever began.
							dragComponent.Dragging.SetValueAndForceNotify(false);
						})
						.AddTo(Disposer)
						.AddTo(dragComponent.Disposer);
					
					// Set only after every subscription above exists, so observers of IsReady can
					// rely on the component being fully wired.
					dragComponent.IsReady.Value = true;
				})
				.AddTo (Disposer);
		}
	}
}
