/*
 * Decides whether a bread-knife slice plane splits a bread entity cleanly, and swaps the whole
 * loaf for two halves when a precise cut is released. OnEnable waits for the first camera from
 * StreamSystem, then DependenciesLoaded watches for bread entities being added and gives each one
 * its own SliceData subscription. Each SliceData event ends in one of BreadSlicedEvent,
 * LineEnterEvent or LineExitEvent. The camera must be set before bread handlers run, because the
 * loaf's front edges are chosen by distance to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

public class CutBreadSystem : SystemBehaviour
{
    [Inject]
    StreamSystem StreamSystem { get; set; }

    /// <summary>
    /// Entities that carry both ViewComponent and BreadComponent, built in Initialize.
    /// </summary>
    IGroup BreadEntities;

    /// <summary>
    /// Set only when CameraReady emits, and read when the corners are ordered by distance.
    /// </summary>
    Camera MainCamera;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        BreadEntities = CreateGroup(typeof(ViewComponent), typeof(BreadComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault takes only the first camera, so bread handling is wired up once a camera
        // exists.
        StreamSystem.CameraReady
            .FirstOrDefault()
            .Subscribe(entity =>
            {
                MainCamera = entity.GetComponent<Camera>();

                DependenciesLoaded();
            }).AddTo(Disposer);
    }

    void DependenciesLoaded()
    {
        BreadEntities
            .OnAdd()
            .Subscribe(entity =>
            {
                var view = entity.GetComponent<ViewComponent>();
                var bread = entity.GetComponent<BreadComponent>();
                var breadMeshFilter = bread.GetComponentInChildren<MeshFilter>();

                // A loaf with no child MeshFilter gets no slice handling at all.
                if (breadMeshFilter == null)
                    return;

                // These bounds are in mesh-local space; the corners are moved to world space later
                // through the filter's transform.
                var bounds = breadMeshFilter.mesh.bounds;

                var boundsTopVertices = new Vector3[4];
                var boundsBottomVertices = new Vector3[4];

                List<Vector3> boundsFrontTopVertices = new List<Vector3>();
                List<Vector3> boundsFrontBottomVertices = new List<Vector3>();

                // The corners are computed on the first slice event and then cached, so later
                // movement of the loaf or camera is not picked up.
                var needsCalculating = true;

                // The subscription is tied to both the system's and the view's Disposer, so it
                // ends with whichever is disposed first.
                EventSystem
                    .OnEvent<SliceData>()
                    .Where(e => e.KnifeType == KnifeType.BreadKnife)
                    .Subscribe(e =>
                    {
                        if (needsCalculating)
                        {
                            boundsTopVertices[0] = (bounds.center + new Vector3(bounds.extents.x, bounds.extents.y, bounds.extents.z)); //top up right corner
                            boundsTopVertices[1] = (bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, bounds.extents.z)); //top up left corner
                            boundsTopVertices[2] = (bounds.center + new Vector3(bounds.extents.x, bounds.extents.y, -bounds.extents.z)); // top down right corner
                            boundsTopVertices[3] = (bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, -bounds.extents.z)); // top down lef corner
                            boundsBottomVertices[0] = (bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, bounds.extents.z)); //bottom up right corner
                            boundsBottomVertices[1] = (bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y, bounds.extents.z)); //bottom up left corner
                            boundsBottomVertices[2] = (bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, -bounds.extents.z)); // bottom down right corner
                            boundsBottomVertices[3] = (bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y, -bounds.extents.z)); // bottom down lef corner

                            // Each corner is taken to world space and sorted by distance to the
                            // camera, and the nearest two form the front edge; with the camera at
                            // z = -10, the corners at local z = -extents (indices 2 and 3) would
                            // come first.
                            boundsFrontTopVertices = boundsTopVertices.Select(v => breadMeshFilter.transform.TransformPoint(v)).OrderBy(v => Vector3.Distance(v, MainCamera.transform.position)).ToList().GetRange(0, 2);
                            boundsFrontBottomVertices = boundsBottomVertices.Select(v => breadMeshFilter.transform.TransformPoint(v)).OrderBy(v => Vector3.Distance(v, MainCamera.transform.position)).ToList().GetRange(0, 2);

                            needsCalculating = false;
                        }


                        // A cut counts only if both front-top corners lie on one side of the plane
                        // and both front-bottom corners on the other; a plane that splits a top
                        // pair falls through to LineExit.
                        if ((boundsFrontTopVertices.All(v => e.Plane.GetSide(v)) && boundsFrontBottomVertices.All(v => !e.Plane.GetSide(v))) || (boundsFrontTopVertices.All(v => !e.Plane.GetSide(v)) && boundsFrontBottomVertices.All(v => e.Plane.GetSide(v))))
                        {
                            // Once the halves are shown, FullBread is inactive, so later events
                            // for this loaf publish LineExit.
                            if (bread.FullBread.activeSelf)
                            {
                                var preciseCut = false;

                                var topAverage = boundsFrontTopVertices.Select(v => e.Plane.GetDistanceToPoint(v)).Average();
                                var bottomAverage = boundsFrontBottomVertices.Select(v => e.Plane.GetDistanceToPoint(v)).Average();

                                float topMax = boundsFrontTopVertices.Select(v => e.Plane.GetDistanceToPoint(v)).Max();
                                float topMin = boundsFrontTopVertices.Select(v => e.Plane.GetDistanceToPoint(v)).Min();

                                // Precise when the mean top and bottom distances nearly cancel and
                                // the spread of the top corners is below their mean; for example,
                                // top 0.4 and 0.5 with bottom -0.5 and -0.4 give a sum of 0 and a
                                // spread of 0.1 < 0.45.
                                if (Mathf.Abs((topAverage + bottomAverage)) < bounds.extents.y && Mathf.Abs(topMax - topMin) < Mathf.Abs(topAverage))
                                    preciseCut = true;

                                // Only a released stroke can finish the cut; an unreleased or
                                // imprecise stroke reports through LineEnter whether it could
                                // slice.
                                if (e.Release)
                                {
                                    if (preciseCut)
                                    {
                                        bread.FullBread.SetActive(false);
                                        bread.UpperHalfBread.SetActive(true);
                                        bread.LowerHalfBread.SetActive(true);

                                        if (bread.CutBreadParticlePrefab != null)
                                        {
                                            var cutBreadParticleGo = GameObject.Instantiate(bread.CutBreadParticlePrefab, bread.UpperHalfBread.transform);
                                            // The particle takes FullBread's world x and z, and
                                            // FullBread's y plus the particle's local y under
                                            // UpperHalfBread.
                                            cutBreadParticleGo.transform.position = bread.FullBread.transform.position + new Vector3(0f, cutBreadParticleGo.transform.localPosition.y, 0f);
                                        }

                                        var endPosition = bread.UpperHalfBread.transform.position;
                                         // A jump back to its own spot: a 0.005-high single hop
                                         // lasting 0.05 seconds.
                                         bread.UpperHalfBread.transform.DOJump(endPosition, 0.005f, 1, 0.05f);
                                        
                                        EventSystem.Publish(new BreadSlicedEvent());
                                        // Returning here skips both LineEnter and LineExit.
                                        return;
                                    }
                                }

                                EventSystem.Publish(new LineEnterEvent() { Target = bread.gameObject, CanSlice = preciseCut });
                                return;
                            }
                        }

                        EventSystem.Publish(new LineExitEvent() { Target = bread.gameObject });
                    }).AddTo(Disposer).AddTo(view.Disposer);
            }).AddTo(Disposer);
    }
}

/// <summary>
/// Pairs a vertex array with a triangle index array; the constructor stores the arrays it is given.
/// </summary>
public struct SliceMesh
{
    public Vector3[] Vertices;
    public int[] Triangles;

    public SliceMesh(Vector3[] vertices, int[] triangles)
    {
        Vertices = vertices;
        Triangles = triangles;
    }
}

/// <summary>
/// Pairs a center point with a target transform.
/// </summary>
public struct SlicePart
{
    public Vector3 Center;
    public Transform Target;

    public SlicePart(Vector3 center, Transform target)
    {
        Center = center;
        Target = target;
    }
}
