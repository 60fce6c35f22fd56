/*
 * Handles stick-style decorations: a dragged stick copy snaps into a matching active stick point
 * when released, and each stick group keeps only one placed stick at a time. A float local to
 * OnEnable mirrors the latest cream Percent reported by any cream entity and decides which points
 * are allowed. On release, the stick subscription parents the copy under the point and sets the
 * point's Target. Setting Target synchronously runs the group subscription, which destroys any
 * earlier copy in the same group and makes its source stick draggable and visible again. The point
 * fields Target, Entity, PreviousTarget and PreviousEntity are the state these two subscriptions
 * share.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

    public class SmoothieDecorationsSystem : SystemBehaviour
    {
        private IGroup SticksEntities;
        private IGroup StickGroupEntities;
        private IGroup StickPointEntities;
        private IGroup CreamEntities;

        public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            base.Initialize(eventSystem, poolManager, groupFactory);

            SticksEntities = CreateGroup(new HashSet<System.Type>()
            {
                typeof(DragComponent),
                typeof(StickDecorationComponent),
                typeof(CondimentComponent),
                typeof(ViewComponent),
                typeof(BoxCollider),
                typeof(MeshRenderer)
            });

            StickPointEntities = CreateGroup(new HashSet<System.Type>()
            {
                typeof(StickPointComponent),
                typeof(ViewComponent),
            });

            StickGroupEntities = CreateGroup(new HashSet<System.Type>()
            {
                typeof(StickGroupComponent),
            });

            CreamEntities = CreateGroup(new HashSet<System.Type>()
            {
                typeof(CreamComponent),
            });
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Shared by the cream and stick subscriptions below. It starts at 0, so the no-cream
            // point rules apply until a cream reports; with several creams, the last one to change
            // wins.
            var creamPercent = new FloatReactiveProperty(0f);

            StickGroupEntities.OnAdd().Subscribe(entity =>
            {
                var groupComponent = entity.GetComponent<StickGroupComponent>();
                foreach (var pointComponent in groupComponent.Points)
                {
                    // Null targets are skipped, so only a placement, not a clearing, evicts
                    // earlier sticks.
                    pointComponent.Target.DistinctUntilChanged().Where(t => t != null).Subscribe(t =>
                    {
                        {
                            foreach (var pc in groupComponent.Points)
                            {
                                // Any point in the group that holds a different stick, including
                                // this point with an older stick, has that stick removed: the
                                // source entity's drag is reactivated, its view shown, its
                                // collider enabled, and the placed copy destroyed.
                                if (pc.PreviousTarget != null && pc.PreviousTarget != t)
                                {
                                    var viewComponent = pc.PreviousEntity.GetComponent<ViewComponent>();
                                    var dragComponent = pc.PreviousEntity.GetComponent<DragComponent>();

                                    var boxCollider = pc.PreviousEntity.GetComponent<BoxCollider>();
                                    dragComponent.Activate.Value = true;
                                    viewComponent.Transforms[0].gameObject.SetActive(true);
                                    boxCollider.enabled = true;
                                    pc.Entity = null;
                                    pc.PreviousEntity = null;
                                    GameObject.Destroy(pc.PreviousTarget.gameObject);
                                }
                            }
                            pointComponent.PreviousTarget = t;
                            // The stick subscription sets Target before Entity, so at this moment
                            // Entity still holds the old occupant, or null on first use; the stick
                            // code fills PreviousEntity in afterwards when it is null.
                            pointComponent.PreviousEntity = pointComponent.Entity;
                        }
                    }).AddTo(Disposer).AddTo(groupComponent.Disposer).AddTo(pointComponent.Disposer);
                }
            }).AddTo(Disposer);

            CreamEntities.OnAdd().Subscribe(entity =>
            {
                var creamComponent = entity.GetComponent<CreamComponent>();
                creamComponent.Percent.DistinctUntilChanged().Subscribe(p =>
                {
                    creamPercent.Value = p;
                }).AddTo(Disposer).AddTo(creamComponent.Disposer);
            }).AddTo(Disposer);

            SticksEntities.OnAdd().Subscribe(entity =>
            {
                var dragComponent = entity.GetComponent<DragComponent>();
                var meshRenderer = entity.GetComponent<MeshRenderer>();
                var condimentComponent = entity.GetComponent<CondimentComponent>();

                System.IDisposable disposable = null;
                // Each new non-null drag target is the object being dragged for this stick; the
                // earlier frame watcher is disposed so only one release check runs.
                dragComponent.Target.DistinctUntilChanged().Where(go => go != null).Subscribe(go =>
                 {

                     if (disposable != null)
                     {
                         disposable.Dispose();
                     }
                     go.transform.rotation = Quaternion.identity;
                     // Gives the dragged object the materials of the stick it came from.
                     go.GetComponentInChildren<MeshRenderer>().materials = meshRenderer.materials;

                     disposable =
                         Observable.EveryUpdate().TakeWhile(_ => dragComponent.Target.Value != null).Where(_ => dragComponent.Release).Subscribe(_ =>
                         {
                             var pointEntity = StickPointEntities.Entities.Where(e =>
                             {
                                 // With cream present, points without a CondimentComponent are
                                 // excluded; with no cream, points belonging to a whip cream can
                                 // are excluded. For example, creamPercent 0.4 leaves only
                                 // condiment-bearing points.
                                 if (!e.HasComponent<CondimentComponent>() && creamPercent.Value > 0)
                                 {
                                     return false;
                                 }

                                 if (e.HasComponent<CondimentComponent>() && e.GetComponent<CondimentComponent>().ContainerType == ContainerType.WhipCreamCan && creamPercent.Value == 0)
                                 {
                                     return false;
                                 }

                                 // Of the points that remain, the first one that is active and
                                 // whose Type equals this stick's ContainerType is taken.
                                 return e.GetComponent<ViewComponent>().Transforms[0].gameObject.activeInHierarchy && e.GetComponent<StickPointComponent>().Type == condimentComponent.ContainerType;
                             }).FirstOrDefault();

                             if (pointEntity != null)
                             {
                                 var pointComponent = pointEntity.GetComponent<StickPointComponent>();
                                 var pointViewComponent = pointEntity.GetComponent<ViewComponent>();
                                 go.transform.SetParent(pointViewComponent.Transforms[0]);
                                 go.transform.localRotation = Quaternion.identity;
                                 // Setting Target fires the group subscription immediately, before
                                 // Entity is assigned on the next line.
                                 pointComponent.Target.Value = go.transform;
                                 pointComponent.Entity = entity;
                                 // Covers the case where the group subscription copied a null
                                 // Entity into PreviousEntity, so the point still knows which
                                 // stick to restore later.
                                 if (pointComponent.PreviousEntity == null)
                                 {
                                     pointComponent.PreviousEntity = entity;
                                 }
                                 go.transform.localPosition = Vector3.zero;
                                 dragComponent.Dragging.Value = false;
                             }
                             // Runs after every release, placed or not, and ends this watcher. The
                             // disposable variable is already assigned by then because EveryUpdate
                             // emits on later frames; a drop with no matching point leaves the
                             // object where it is.
                             disposable.Dispose();
                         }).AddTo(Disposer).AddTo(dragComponent.Disposer);
                 }).AddTo(Disposer).AddTo(dragComponent.Disposer);
            }).AddTo(Disposer);
        }
    }

    /// <summary>
    /// Holds the GameObject passed to the constructor in Target.
    /// </summary>
    public class RecordStickDecorationAdd
    {
        public GameObject Target;
        public RecordStickDecorationAdd(GameObject go)
        {
            Target = go;
        }
    }
