/*
 * Sets a dropped topping down on the surface of a full drink, then ties the topping's height and
 * size to the drink's fill level. Each time a liquid reaches full while its view is active and
 * some cream exists, the system bakes the liquid mesh, keeps its top vertices and watches the drag
 * target of every draggable condiment. A target that changes from an active object back to null
 * counts as that object being released. The object is then tweened onto the nearest top vertex of
 * the cream or drink, and afterwards it follows the liquid's Percent. Every subscription is tied
 * to the system's Disposer and the liquid's Disposer, and the per-fill ones also to a
 * CompositeDisposable that each new fill clears.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

    public class SmoothieDecorationPlacementSystem : SystemBehaviour
    {
        private IGroup liquids;
        private IGroup creams;
        private IGroup draggableCondiments;
        /// <summary>
        /// Tolerance on y for counting a vertex as lying on the top surface (liquid) or the bottom
        /// ring (cream): a vertex within 0.0001 of the extreme y counts.
        /// </summary>
        private const float deviation = 0.0001f;


        public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            base.Initialize(eventSystem, poolManager, groupFactory);

            liquids = CreateGroup(new HashSet<System.Type>() { typeof(LiquidComponent), typeof(ViewComponent) });
            creams = CreateGroup(new HashSet<System.Type>() { typeof(CreamComponent), typeof(SkinnedMeshRenderer) });
            draggableCondiments = CreateGroup(new HashSet<System.Type>() { typeof(DragComponent), typeof(DragCondimentComponent) });
        }

        public override void OnEnable()
        {
            base.OnEnable();

            liquids.OnAdd().Subscribe(entity =>
            {
                var liquidViewComponent = entity.GetComponent<ViewComponent>();
                var liquidComponent = entity.GetComponent<LiquidComponent>();
                // The topping subscriptions made the last time the drink was full.
                var targetDisposer = new CompositeDisposable();
                // Because of DistinctUntilChanged, this branch runs once each time the value rises
                // to exactly 1, so filling, dropping below full and refilling rebuilds the
                // condiment watchers afresh.
                liquidComponent.Percent.DistinctUntilChanged().Where(p => p == 1 && creams.Entities.Count > 0 && liquidViewComponent.Transforms[0].gameObject.activeInHierarchy).Subscribe(unused =>
                {
                    // Disposes the watchers from the previous fill, so a refill does not stack a
                    // second watcher on each condiment.
                    targetDisposer.Clear();
                    var verticies = new List<Vector3>();

                    var mesh = new Mesh();
                    // BakeMesh captures the skinned liquid's current pose with vertices relative
                    // to the renderer, which is why they go through TransformPoint later.
                    liquidComponent.Renderer.BakeMesh(mesh);
                    verticies.AddRange(mesh.vertices);
                    var max = verticies.Max(vert => vert.y);
                    // Keeps only the liquid surface: with a max of 2.5, a vertex at 2.49995 stays
                    // and one at 2.4 is dropped.
                    verticies = verticies.Where(vert => Mathf.Abs(vert.y - max) < deviation).ToList();

                    foreach (var draggableCondimentComponent in draggableCondiments.Entities.Select(dce => dce.GetComponent<DragComponent>()))
                    {
                        GameObject previousTarget = null;
                        // Through TakeWhile, the target watch ends at the first target change seen
                        // while the drink is no longer full; the argument is ignored.
                        bool valueIsFull(GameObject target)
                        {
                            return liquidComponent.Percent.Value == 1;
                        }

                        draggableCondimentComponent.Target.DistinctUntilChanged().TakeWhile(valueIsFull).Subscribe(go =>
                        {
                            // A change from an active object to null is read as a drop of that
                            // object; a pickup (null to object) only records previousTarget below.
                            if (previousTarget != null && go == null && previousTarget.activeSelf)
                            {
                                var creamEntity = creams.Entities.Where(ce => ce.GetComponent<CreamComponent>().Liquid == liquidComponent).FirstOrDefault();
                                var creamComponent = creamEntity != null ? creamEntity.GetComponent<CreamComponent>() : null;
                                var creamRenderer = creamEntity != null ? creamEntity.GetComponent<SkinnedMeshRenderer>() : null;
                                var creamVerticies = new List<Vector3>();
                                var landingVerticies = new List<Vector3>();
                                // Without cream on this drink the topping lands on the drink alone.
                                if (creamComponent != null && creamComponent.Percent.Value > 0)
                                {
                                    var creamMesh = new Mesh();
                                    creamRenderer.BakeMesh(creamMesh);
                                    creamVerticies.AddRange(creamMesh.vertices.Select(vert => creamRenderer.transform.TransformPoint(vert)));
                                    // Removes the cream's lowest ring, the vertices within
                                    // deviation of its minimum y, so only the raised cream surface
                                    // can be landed on.
                                    creamVerticies = creamVerticies.Where(vert => Mathf.Abs(vert.y - creamVerticies.Min(vert2 => vert2.y)) > deviation).ToList();
                                    landingVerticies.AddRange(creamVerticies);
                                }
                                var rb = previousTarget.GetComponent<Rigidbody>();
                                if (rb != null)
                                {
                                    // Kinematic keeps physics from moving the topping while the
                                    // tween and the fill level place it; a drop without a
                                    // Rigidbody is left where it fell.
                                    rb.isKinematic = true;
                                    landingVerticies.AddRange(verticies.Select(vert => liquidComponent.Renderer.transform.TransformPoint(vert)));
                                    // Picks the vertex most nearly straight above or below the
                                    // topping by horizontal distance, and breaks ties by full 3D
                                    // distance.
                                    var closestVertex = landingVerticies.OrderBy(vert => Vector3.ProjectOnPlane(previousTarget.transform.position - vert, Vector3.up).magnitude).ThenBy(vert => Vector3.Distance(previousTarget.transform.position, vert)).FirstOrDefault();
                                    var decoration = previousTarget;
                                    // Only y is tweened, and the duration scales with the target
                                    // height: a vertex at y 1.5 gives 0.3 seconds.
                                    var tweener = decoration.transform.DOMoveY(closestVertex.y, .2f * closestVertex.y);
                                    tweener.OnComplete(() =>
                                    {
                                        // The landed pose is the full-drink position; the minimum
                                        // keeps the same x and z but takes the lowest world y of
                                        // the mesh baked at fill time, and both are in the
                                        // parent's local space.
                                        var maxLocalPosition = decoration.transform.localPosition;
                                        Vector3 minLocalPosition = decoration.transform.parent.InverseTransformPoint(new Vector3(decoration.transform.position.x, mesh.vertices.Min(vert => liquidComponent.Renderer.transform.TransformPoint(vert).y), decoration.transform.position.z));

                                        liquidComponent.Percent.DistinctUntilChanged().TakeWhile(_ => decoration != null && decoration.activeSelf).Subscribe(p =>
                                        {
                                            // Vector3.Lerp clamps p to 0..1: at p 0.5 the topping
                                            // sits halfway between the bottom and the landing
                                            // point at half scale, and at 0 it shrinks to nothing
                                            // at the bottom.
                                            decoration.transform.localPosition = Vector3.Lerp(minLocalPosition, maxLocalPosition, p);
                                            decoration.transform.localScale = p * Vector3.one;
                                        }).AddTo(Disposer).AddTo(liquidComponent.Disposer);
                                    });
                                }
                            }
                            previousTarget = go;
                        }).AddTo(Disposer).AddTo(liquidComponent.Disposer).AddTo(draggableCondimentComponent.Disposer).AddTo(targetDisposer);
                    }
                }).AddTo(Disposer).AddTo(liquidComponent.Disposer);
            }).AddTo(Disposer);

        }
    }
