/*
 * Connects each stove entity to a camera entity so that touching the stove's knob steps its heat
 * level, and every heat change updates the knob rotation, the light material, the animator state
 * and two published events. The CombineLatest selector does all per-stove setup. Each subscription
 * it makes is added to both the system's Disposer and the stove view's Disposer. Heat moves in
 * steps of maxHeat / 3 and wraps back to zero after reaching maxHeat. Steps only happen while the
 * camera is idle on the stove, and heat resets to zero when the camera settles idle on another
 * target.
 */
using System;
using System.Linq;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Fabric;
using Zenject;
using DG.Tweening;
using UnityEngine.EventSystems;
using AlphaECS;

public class StoveSystem : AlphaECS.Unity.SystemBehaviour
{
	[Inject] public CameraEntities CameraGroup;
	private IGroup stoveGroup;
	private EventManager FabricManager
	{
		get
		{
			return EventManager.Instance;
		}
	}

	public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);
		// Only entities that carry all four of these types take part, so the Animator and the view
		// used below are always present on a stove.
		this.stoveGroup = CreateGroup(new Type[]
		{
			typeof(InteractableComponent),
			typeof(StoveComponent),
			typeof(ViewComponent),
			typeof(Animator)
		});
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// The selector runs for each pairing of a camera with a stove, so no stove is set up until
		// a camera has been added; its returned value is dropped by the empty Subscribe.
		this.CameraGroup
			.OnAdd()
			.CombineLatest(this.stoveGroup.OnAdd(), (cameraEntity, entity) =>
			{
				var interatbleComponent = entity.GetComponent<InteractableComponent>();
				var viewComponent = entity.GetComponent<ViewComponent>();
				var stoveComponent = entity.GetComponent<StoveComponent>();
				var animator = entity.GetComponent<Animator>();
				var camera = cameraEntity.GetComponent<CameraComponent>();
                var mainCamera = cameraEntity.GetComponent<Camera>();

                // Starts the animator in the off state, matching a heat of zero.
                animator.SetInteger(AnimatorParameters.BBQState, 0);

                // DistinctUntilChanged makes the reset fire once when the camera enters Idle, not
                // on every repeated Idle value.
                camera.State
                      .DistinctUntilChanged()
                      .Where(e => e == CameraState.Idle && !(camera.CameraTarget.Value.Type == CameraTargetTag.Stove))
                      .Subscribe(_ =>
                      {
                          stoveComponent.stoveHeat.Value = 0;
                      })
                      .AddTo(Disposer)
                      .AddTo(viewComponent.Disposer);

                // Shared by the pointer-down handler, which records the press point, and the
                // pointer-up handler, which measures the turn from that point.
                var startPosition = Vector3.zero;

                interatbleComponent.TouchAreas.Where(t => t != null)
                             .FirstOrDefault()
                             .OnPointerDownAsObservable()
                             .Subscribe(e =>
                             {
                                 startPosition = e.position;
                             })
                             .AddTo(Disposer)
                             .AddTo(viewComponent.Disposer);

                // A click always counts as one step; a release counts only if the press-to-release
                // drag turned the knob far enough.
                interatbleComponent.TouchAreas.Where(t => t != null)
                             .FirstOrDefault()
                             .OnPointerClickAsObservable()
                             .Select(_ => true)
                             .Merge(
                                    interatbleComponent.TouchAreas.Where(t => t != null)
                                                            .FirstOrDefault()
                                                            .OnPointerUpAsObservable()
                                                            .Select(e =>
                                                                    {
                                                                        // Both drag vectors take the knob's screen depth so
                                                                        // the angle depends only on screen x and y. Example:
                                                                        // knob at (100,100), press at (200,100), release at
                                                                        // (100,200) gives vectors (100,0) and (0,100), an
                                                                        // angle of 90 and a cross z of 10000, so it counts
                                                                        // if TuningAngle is below 90.
                                                                        var knobScreenPoint = mainCamera.WorldToScreenPoint(stoveComponent.Button.position);
                                                                        var delta1 = new Vector3(startPosition.x, startPosition.y, knobScreenPoint.z) - knobScreenPoint;
                                                                        var delta2 = new Vector3(e.position.x, e.position.y, knobScreenPoint.z) - knobScreenPoint;
                                                                        var angle = Vector3.Angle(delta1, delta2);
                                                                        if (angle > stoveComponent.TuningAngle)
                                                                        {
                                                                            if (Vector3.Cross(delta1, delta2).z > 0)
                                                                                return true;
                                                                        }
                                                                        return false;
                                                                    })
                                   )
                             .Where(b => b && camera.CameraTarget.Value.Type == CameraTargetTag.Stove && camera.State.Value == CameraState.Idle)
                             .Throttle(TimeSpan.FromSeconds(0.1f))
                             .Subscribe(_ =>
                             {
                                 var heat = stoveComponent.stoveHeat.Value;
                                 // Approximately allows for float rounding after repeated thirds.
                                 // With maxHeat 9 the steps are 0, 3, 6, 9 and then 0 again.
                                 if (Mathf.Approximately(heat, stoveComponent.maxHeat)) { heat = 0; }
                                 else { heat += stoveComponent.maxHeat / 3; }
                                 stoveComponent.stoveHeat.Value = heat;
                             })
                             .AddTo(Disposer)
                             .AddTo(viewComponent.Disposer);

                var targetTransform = viewComponent.Transforms[0];
                var heatStrength = 0f;
                // Heat changes are ignored while the stove's first view transform is inactive.
                stoveComponent.stoveHeat.DistinctUntilChanged()
                      .Where(x => targetTransform.gameObject.activeSelf)
                      .Subscribe(heat =>
                      {
                          var gasHeat = stoveComponent.maxHeat / 3;

                          // Turns heat into a gear from 0 to 3; with maxHeat 9, a heat of 6 gives
                          // 6 / 3 = gear 2.
                          var gears = Mathf.FloorToInt(heat / gasHeat);

                          // The knob's Y rotation is the gear number times TuningAngle.
                          stoveComponent.Button.localEulerAngles = new Vector3(0f, gears * stoveComponent.TuningAngle, 0f);

                          var lightMaterial = stoveComponent.Light.GetComponent<MeshRenderer>().material;

                          this.EventSystem.Publish(new StoveButtonClickedEvent(heat));
                          animator.SetInteger(AnimatorParameters.BBQState, gears);
                          // LightMaterials[0] is the lit material and LightMaterials[1] the unlit
                          // one.
                          if (gears > 0) { lightMaterial = stoveComponent.LightMaterials[0]; }
                          else { lightMaterial = stoveComponent.LightMaterials[1]; }
                          stoveComponent.Light.GetComponent<MeshRenderer>().material = lightMaterial;
                          // heatStrength lives outside the subscription, so a gear outside 0 to 3
                          // republishes the previous strength.
                          switch (gears)
                          {
                              case 0:
                                  heatStrength = 0f;
                                  break;
                              case 1:
                                  heatStrength = 0.5f;
                                  break;
                              case 2:
                                  heatStrength = 1.5f;
                                  break;
                              case 3:
                                  heatStrength = 2.5f;
                                  break;
                          }
                          this.EventSystem.Publish(new StoveHeatChangedEvent(heatStrength));

                      })
                      .AddTo(Disposer)
                      .AddTo(viewComponent.Disposer);
                return true;
			})
			.Subscribe()
			.AddTo(Disposer);
	}
}
