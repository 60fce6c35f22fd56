/*
 * Makes chopped pieces look as if they are spun in a blender and feeds their colours to blender
 * entities. Each piece gets a clipping material, and every time its transform is enabled it joins
 * a list shared by all blenders. While its component is enabled, it is moved every frame. A
 * blender uses that list to pick particle colours about once a second. From the third item on it
 * fades in its processed liquid. When its animator is switched off, the blender clears the list
 * and its liquid.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class SimulateBlenderCuttingSystem : SystemBehaviour
{
    public Transform Center;
    public Transform ClipPlane;
    /// <summary>
    /// Pool of materials; every chopped piece gets one picked at random each time a cutting piece
    /// is enabled.
    /// </summary>
    public MeshRenderer[] MeshRenderers;
    public Color TargetColor;
    public Color[] ItemColors;

    IGroup SimulateBlenderCuttingEntities;
    IGroup ChoppedEntities;
    IGroup BlenderEntities;

    /// <summary>
    /// Shader property names for the clip toggle and the clip plane's position and normal.
    /// </summary>
    private const string Clip = "_Clip";
    private const string Position = "_Position";
    private const string Normal = "_Normal";

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        SimulateBlenderCuttingEntities = CreateGroup(typeof(SimulateBlenderCuttingComponent), typeof(Rigidbody), typeof(ViewComponent), typeof(MeshRenderer));
        ChoppedEntities = CreateGroup(typeof(ChoppedComponent), typeof(ColorComponent));
        BlenderEntities = CreateGroup(typeof(BlenderComponent), typeof(Animator), typeof(ProcessedLiquidComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Created once per enable and captured by both subscriptions below, so cutting pieces and
        // every blender share this list.
        var items = new ReactiveCollection<Transform>();
        var bufferTime = System.TimeSpan.FromSeconds(1);
        SimulateBlenderCuttingEntities.OnAdd()
            .Subscribe(entity =>
                {
                    var simulateBlenderCuttingComponent = entity.GetComponent<SimulateBlenderCuttingComponent>();
                    var meshRenderer = entity.GetComponent<MeshRenderer>();
                    var viewComponent = entity.GetComponent<ViewComponent>();
                    var rigid = entity.GetComponent<Rigidbody>();
                    var direction = 1f;
                    System.IDisposable disposable = null;
                    // The clip plane sits at ClipPlane's position and faces down. The plane is set
                    // once, when the entity is added, not on each enable.
                    meshRenderer.material.SetFloat(Clip, 1f);
                    meshRenderer.material.SetVector(Position, ClipPlane.position);
                    meshRenderer.material.SetVector(Normal, Vector3.down);
                    viewComponent.Transforms[0].OnEnableAsObservable()
                        .Subscribe(unused =>
                        {
                            viewComponent.Transforms[0].localPosition = Vector3.zero;
                            simulateBlenderCuttingComponent.IsEnabled = false;
                            foreach (var choppedRenderer in ChoppedEntities.Entities.Select(e => e.GetComponent<MeshRenderer>()))
                            {
                                var rand = Random.Range(0, MeshRenderers.Length);
                                choppedRenderer.material = MeshRenderers[rand].material;
                            }
                            // Each enable starts a new loop, and the disable handler below
                            // disposes only the latest one held in this variable.
                            disposable = Observable.EveryUpdate().Subscribe(_ =>
                                {
                                    if (simulateBlenderCuttingComponent.IsEnabled)
                                    {
                                        rigid.isKinematic = true;
                                        // Direction flips every frame. The first frame moves away
                                        // from Center at half speed, the next moves toward it at
                                        // full speed, so over two frames a piece drifts inward.
                                        direction *= -1;
                                        var dir = Center.position - viewComponent.Transforms[0].position;
                                        var rotDir = direction * Vector3.Normalize(dir);
                                        var radialSpeed = (direction != -1 ? 1 : 0.5f) * simulateBlenderCuttingComponent.Speed;
                                        var vertical = radialSpeed * rotDir * Time.deltaTime;
                                        var projectedDir = Vector3.ProjectOnPlane(dir, Vector3.up);
                                        // This step is not scaled by deltaTime. With a Speed of 2
                                        // and a horizontal offset of 5 from Center, the piece
                                        // moves 2 units sideways per frame.
                                        var horizontal = Vector3.ClampMagnitude(projectedDir, simulateBlenderCuttingComponent.Speed);
                                        viewComponent.Transforms[0].Translate(vertical + horizontal, Space.World);
                                    }
                                    else
                                    {
                                        // Leaving the component disabled hands the piece back to
                                        // physics.
                                        rigid.isKinematic = false;
                                    }
                                }).AddTo(simulateBlenderCuttingComponent.Disposer).AddTo(Disposer);
                            // Each enable adds the transform again, so the list can hold it more
                            // than once until a blender clears it.
                            items.Add(viewComponent.Transforms[0]);
                        }).AddTo(viewComponent.Disposer).AddTo(Disposer);

                    // The null check covers a disable that comes before any enable, when no loop
                    // exists yet.
                    viewComponent.Transforms[0].OnDisableAsObservable().Where(_ => disposable != null).Subscribe(_ => { disposable.Dispose(); }).AddTo(viewComponent.Disposer).AddTo(Disposer);
                })
            .AddTo(Disposer);

        BlenderEntities.OnAdd()
            .Subscribe(entity =>
            {
                var blenderComponent = entity.GetComponent<BlenderComponent>();
                var animator = entity.GetComponent<Animator>();
                var liquidComponent = entity.GetComponent<ProcessedLiquidComponent>();
                // Passing true also includes particle systems under inactive children.
                var particleSystems = blenderComponent.Particles.GetComponentsInChildren<ParticleSystem>(true);
                // Holds only this blender's per-item colour loop. Clearing it on each new item
                // keeps a single loop running per blender.
                var disposer = new CompositeDisposable();
                var percent = 0f;
                Tweener tweener = null;

                items.ObserveAdd().Select(e => e.Value).Subscribe(t =>
                    {
                        var color = t.GetComponent<ColorComponent>().BlenderColor.Value;
                        disposer.Clear();
                        liquidComponent.ItemColors.Clear();
                        liquidComponent.ItemColors.AddRange(ItemColors);
                        liquidComponent.TargetColor.Value = TargetColor;
                        // The fill starts with the third item. Every later item kills the running
                        // tween and restarts it from zero.
                        if (items.Count >= 3)
                        {
                            if (tweener != null)
                            {
                                tweener.Kill();
                            }
                            // After a 1.5 second delay, percent rises from 0 to 1 over 2 seconds.
                            // Halfway through, the liquid is the target colour at half alpha.
                            tweener = DOTween.To(() => 0f, setter => { percent = setter; }, 1f, 2)
                                .SetDelay(1.5f)
                                .OnUpdate(() =>
                                {
                                    animator.SetFloat(AnimatorParameters.ProcessedPercentage, percent);
                                    liquidComponent.CurrentColor.Value = Color.Lerp(Color.clear, TargetColor, percent);
                                });
                            
                        }
                        // Buffering every frame into one second windows makes this body run about
                        // once a second.
                        Observable.EveryUpdate().Buffer(bufferTime).Subscribe(_ =>
                        {
                            // Items are empty here once another blender switched off and
                            // cleared the shared list; the colours are then left as they are.
                            if (items.Count > 0)
                            {
                                var currantTransform = items[Random.Range(0, items.Count)];
                                var currantColor = currantTransform.GetComponent<ColorComponent>().BlenderColor.Value;
                                foreach (var system in particleSystems)
                                {
                                    var main = system.main;
                                    var colorOverLifetime = system.colorOverLifetime;
                                    var colorBySpeed = system.colorBySpeed;
                                    // Both ends use the same colour, and alpha fades from opaque
                                    // to clear across the particle's life.
                                    var gradient = new Gradient {colorKeys = new[] {new GradientColorKey(currantColor, 0), new GradientColorKey(currantColor, 1)}, alphaKeys = new[] {new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1)}};
                                    main.startColor = gradient;
                                    colorOverLifetime.color = gradient;
                                    colorBySpeed.color = gradient;
                                }
                            }

                            // Once the animator is off, everything goes back to empty, including
                            // the shared list. Clearing the disposer ends this loop as well.
                            if (!animator.GetBool(AnimatorParameters.IsOn))
                            {
                                percent = 0;
                                items.Clear();
                                if (tweener != null)
                                {
                                    tweener.Kill();
                                }
                                liquidComponent.ItemColors.Clear();
                                liquidComponent.TargetColor.Value = Color.clear;
                                liquidComponent.CurrentColor.Value = Color.clear;
                                animator.SetFloat(AnimatorParameters.ProcessedPercentage, percent);
                                disposer.Clear();
                            }
                        }).AddTo(Disposer).AddTo(blenderComponent.Disposer).AddTo(disposer);
                    }).AddTo(Disposer).AddTo(blenderComponent.Disposer);
            }
            )
        .AddTo(Disposer);
    }
}
