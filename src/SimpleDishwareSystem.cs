/*
 * Waits for the camera entity from StreamSystem, then handles each simple dish carrying dirt. When
 * it stops being dirty its vertex colours go back to gray; the player can press it, drag it across
 * a horizontal plane when a bucket is active, and release it. On release the plate tweens into a
 * bucket found below it, or back to where the press began. Press, drag and release handlers share
 * per-plate closure flags.
 */
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using AlphaECS;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

public class SimpleDishwareSystem : SystemBehaviour
{
    [Inject]
    private StreamSystem StreamSystem { get; set; }
    /// <summary>
    /// Set once the camera is ready; every pointer handler uses it, which is why they are only
    /// subscribed in DependenciesLoaded.
    /// </summary>
    private Camera MainCamera;
    private IGroup characters;
    private IGroup simpleDishware;
    private IGroup buckets;
    
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        characters = CreateGroup(new[] {typeof(CharacterComponent)});
        simpleDishware = CreateGroup(new[] {typeof(SimpleDishwareComponent), typeof(DirtComponent)});
        buckets = CreateGroup(new[] { typeof(BucketComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault takes just the first camera entity, so DependenciesLoaded runs once.
        StreamSystem.CameraReady.FirstOrDefault().Subscribe(delegate (IEntity entity)
                        {
                            MainCamera = entity.GetComponent<Camera>();
                            DependenciesLoaded();
                        }).AddTo(Disposer);
    }

    private void DependenciesLoaded()
    {
        characters.OnAdd().Subscribe(delegate(IEntity entity)
               {
                   var character = entity.GetComponent<CharacterComponent>();
                   var view = entity.GetComponent<ViewComponent>();
               }).AddTo(Disposer);
               
        simpleDishware.OnAdd().Subscribe(delegate (IEntity entity)
               {
                   var simpleDishwareComponent = entity.GetComponent<SimpleDishwareComponent>();
                   DirtComponent dirty = entity.GetComponent<DirtComponent>();

                   var view = entity.GetComponent<ViewComponent>();
                   Transform plateTransform = view.Transforms[0];
                   // Only a change to not dirty resets the colours, with gray marking untouched
                   // vertices as in DishwareSystem.
                   dirty.IsDirty.DistinctUntilChanged().Where(b => !b && simpleDishwareComponent.MeshFilter != null)
                        .Subscribe(delegate(bool b)
                                  {
                                      Color[] colors = new Color[simpleDishwareComponent.MeshFilter.mesh.vertices.Length];
                                      for (int i = 0; i < colors.Length; i++)
                                      {
                                          colors[i] = Color.gray;
                                      }
                                      simpleDishwareComponent.MeshFilter.mesh.colors = colors;
                                  }).AddTo(Disposer)
                        .AddTo(view.Disposer);

                   // touchable blocks a new press until the return or drop tween completes, and
                   // pressed lets only an accepted press drag the plate and start a tween.
                   bool touchable = true; Vector2 offset = Vector2.zero; Vector3 origin = plateTransform.position; Plane plane = default(Plane); bool draggable = true; bool pressed = false;
                   plateTransform.OnPointerDownAsObservable().Where(a => touchable)
                    .Subscribe(delegate (PointerEventData e)
                    {
                        //Calculate offset position between the dish and pointer
                        Vector3 plateScreenPosition = MainCamera.WorldToScreenPoint(plateTransform.position);
                        // Keeps the grab point; e.g. plate at screen (400,300) and pointer at
                        // (410,290) give offset (-10,10), and later pointer positions plus this
                        // offset stay on the plate's centre.
                        offset = new Vector2(plateScreenPosition.x, plateScreenPosition.y) - e.position;
                        origin = plateTransform.position;
                        // The drag plane is horizontal at the plate's height at press time, so the
                        // lift added while dragging does not build up.
                        plane = new Plane(Vector3.up, plateTransform.position);

                        touchable = false;
                        pressed = true;
                        // Only the first bucket entity decides; with no bucket or an inactive one
                        // the plate cannot be dragged, but release still starts a tween.
                        BucketComponent bucket = buckets.Entities.Select(en => en.GetComponent<BucketComponent>()).FirstOrDefault();
                        if (bucket != null && bucket.IsActive.Value)
                        {
                            draggable = true;
                        }
                        else
                        {
                            draggable = false;
                        }
                    }).AddTo(Disposer).AddTo(view.Disposer);

                   plateTransform.OnDragAsObservable().Where(a => pressed && draggable)
                    .Subscribe(delegate (PointerEventData e)
                    {
                        Vector2 position = e.position + offset;
                        Ray ray = MainCamera.ScreenPointToRay(new Vector3(position.x, position.y, MainCamera.nearClipPlane));
                        float enter = 0.0f;
                        if (plane.Raycast(ray, out enter))
                        {
                            // The plate sits 0.3 units above the point where the pointer ray meets
                            // the plane.
                            plateTransform.position = ray.origin + enter * ray.direction + new Vector3(0 ,0.3f, 0);
                        }
                    }).AddTo(Disposer).AddTo(view.Disposer);

                   plateTransform.OnPointerUpAsObservable().Where(a => pressed)
                    .Subscribe(delegate (PointerEventData e)
                    {
                        pressed = false;
                        Vector3 position = origin;
                        // A downward ray of up to 10 units against kitchenware finds a bucket only
                        // if the hit transform itself carries a BucketComponent.
                        Ray ray = new Ray(plateTransform.position, Vector3.down);
                        BucketComponent bucket = null;
                        RaycastHit hitInfo;
                        if (Physics.Raycast(ray, out hitInfo, 10.0f, LayerMaskUtilities.KitchenwareMask))
                        {
                            bucket = hitInfo.transform.GetComponent<BucketComponent>();
                        }

                        if (bucket != null)
                        {
                            position = bucket.InputAnchor.position;
                        }

                        // Speed is 2 units per second; e.g. 3 units away gives a 1.5 s tween, and
                        // an undragged plate already at its origin gets a zero-length one.
                        var duration = Vector3.Distance(position, plateTransform.position) / 2;
                        // touchable is only restored, and the plate only added to the bucket's
                        // Dishware, once the tween completes.
                        plateTransform.DOMove(position, duration).OnComplete(() =>
                                                                             {
                                                                                 touchable = true;
                                                                                 if (bucket != null)
                                                                                 {
                                                                                     bucket.Dishware.Add(plateTransform);
                                                                                 }
                                                                             });
                    }).AddTo(Disposer).AddTo(view.Disposer);

               }).AddTo(Disposer);
    }
}
