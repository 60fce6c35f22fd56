/*
 * Lets a Slicer or Grater knife take slices or shreds off food pieces when the player taps or
 * drags on them. Once a camera entity and a knife entity have both been added, it rewrites each
 * food prefab's cut count and thickness for the device performance level, then subscribes to
 * sliceable entities and touch areas. A touch raycasts into food, picks a cut plane from the mesh
 * vertices, splits the mesh with TurboSlicer and publishes FixedSliceStart. The sliceable
 * subscription receives that event and rebuilds the cut piece's mesh, colour, scale and position,
 * cloning extra shreds for the grater, then publishes FixedSliceCompleted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using NobleMuffins.TurboSlicer;
using AlphaECS;
using UniRx.Triggers;
using UniRx;
using AlphaECS.Unity;
using NobleMuffins.TurboSlicer.Guts;
using Zenject;

public class FixedSliceSystem : SystemBehaviour
{
    /// <summary>
    /// Divisor applied to DefaultCuts: with DefaultCuts 7, Medium gives ceil(7 / 2) = 4 cuts and
    /// Low gives 7. A performance value missing from this table makes the dictionary lookup in
    /// OnDependenciesLoaded throw.
    /// </summary>
    private static Dictionary<DevicePerformance, float> SliceFactors = new Dictionary<DevicePerformance, float>()
    {
        {DevicePerformance.VeryHigh, 2},
        {DevicePerformance.High, 2},
        {DevicePerformance.MidHigh, 2},
        {DevicePerformance.Medium, 2},
        {DevicePerformance.MidLow, 1},
        {DevicePerformance.Low, 1},
    };

    /// <summary>
    /// Number of pieces one grate produces: the grated piece itself plus ShredNum - 1 clones.
    /// </summary>
    private static Dictionary<DevicePerformance, int> ShredNumbers = new Dictionary<DevicePerformance, int>()
    {
        {DevicePerformance.VeryHigh, 2},
        {DevicePerformance.High, 2},
        {DevicePerformance.MidHigh, 2},
        {DevicePerformance.Medium, 2},
        {DevicePerformance.MidLow, 3},
        {DevicePerformance.Low, 3},
    };

    [Inject]
    private QualitySettingsSystem QualitySettingsSystem { get; set; }

    [Inject]
    private CachedIngredientsSystem CachedIngredientsSystem { get; set; }

    /// <summary>
    /// Maximum length of the touch raycast, in world units.
    /// </summary>
    [Range(0, 100)]
    public float distance = 20;

    /// <summary>
    /// Cleared after each cut and set again on the next frame, so at most one cut happens per
    /// frame.
    /// </summary>
    [SerializeField]
    private bool canCut = true;

    private Camera mainCamera;

    /// <summary>
    /// The cut values are written directly onto these components whenever the performance level
    /// changes.
    /// </summary>
    [SerializeField]
    private List<FixedSliceableComponent> FoodPrefabs = new List<FixedSliceableComponent>();

    private KnifeComponent knifeComponent;

    /// <summary>
    /// Reused by every touch so the raycast does not allocate; at most 100 hits are reported.
    /// </summary>
    RaycastHit[] raycastHits = new RaycastHit[100];

    private IGroup cameras;
    private IGroup ingredients;
    private IGroup interactables;
    private IGroup knives;
    private IGroup fixedSliceables;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        cameras = CreateGroup(new HashSet<Type>() { typeof(Camera), typeof(CameraComponent) });
        ingredients = CreateGroup(new HashSet<Type> { typeof(OutsideFoodComponent) });
        interactables = CreateGroup(new HashSet<Type> { typeof(InteractableComponent), typeof(LineComponent) });
        knives = CreateGroup(new HashSet<Type> { typeof(KnifeComponent), typeof(StageToggle) });
        // The sliceable handler reads all four of these components, so only entities that have
        // every one of them are tracked.
        fixedSliceables = CreateGroup(new HashSet<Type> { typeof(FixedSliceableComponent), typeof(ShapeComponent), typeof(TransformDataComponent), typeof(ViewComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // CombineLatest fires again whenever a later camera or knife is added; only the first
        // pairing is taken, so OnDependenciesLoaded adds its subscriptions once.
        cameras.OnAdd().CombineLatest(knives.OnAdd(), (cameraEntity, knifeEntity) =>
        {
            mainCamera = cameraEntity.GetComponent<Camera>();
            knifeComponent = knifeEntity.GetComponent<KnifeComponent>();

            OnDependenciesLoaded();

            return true;
        }).FirstOrDefault().Subscribe().AddTo(Disposer);
    }

    private void OnDependenciesLoaded()
    {
        // StartWith applies the tables for the current level at once, and DistinctUntilChanged
        // skips repeats of the same level. Thickness scales inversely with the cut count, so the
        // slices still cover the same length: DefaultThickness 0.01, DefaultCuts 7 and TotalCut 4
        // give 0.01 * 7 / 4 = 0.0175.
        QualitySettingsSystem.Performance.DistinctUntilChanged().StartWith(QualitySettingsSystem.Performance.Value)
            .Subscribe(
            (DevicePerformance performance) =>
            {
                FoodPrefabs.ForEachRun((FixedSliceableComponent fixedSliceable) =>
                {
                    fixedSliceable.ShredNum = ShredNumbers[performance];
                    fixedSliceable.TotalCut = Mathf.CeilToInt(fixedSliceable.DefaultCuts / SliceFactors[performance]);
                    fixedSliceable.RemainingCut = Mathf.CeilToInt(fixedSliceable.DefaultCuts / SliceFactors[performance]);
                    fixedSliceable.Thickness = fixedSliceable.DefaultThickness * fixedSliceable.DefaultCuts / fixedSliceable.TotalCut;
                });
            })
            .AddTo(Disposer);

        fixedSliceables.OnAdd()
            .Subscribe((IEntity entity) =>
            {
                TransformDataComponent transformData = entity.GetComponent<TransformDataComponent>();
                FixedSliceableComponent fixedSlice = entity.GetComponent<FixedSliceableComponent>();
                ShapeComponent shapeComponent = entity.GetComponent<ShapeComponent>();
                ViewComponent viewComponent = entity.GetComponent<ViewComponent>();

                // Without these components the entity gets no subscriptions at all.
                if (fixedSlice == null || viewComponent == null)
                {
                    return;
                }

                Transform entityTransform = viewComponent.Transforms[0];
                MeshFilter meshFilter = entity.GetComponent<MeshFilter>();

                if(meshFilter == null)
                {
                    return;
                }

                // A zero StartPoint or Length means the cut axis is unset, so it is derived from
                // the mesh bounds. For bounds size (2,1,1), extents (1,0.5,0.5), centre at the
                // origin and direction (1,0,0), Length is 2 and StartPoint is (1,0,0). That is the
                // face at the +direction end, and cut distances are measured from it along
                // -direction.
                if (fixedSlice.StartPoint == Vector3.zero || fixedSlice.Length == 0)
                {
                    Mesh originalMesh = fixedSlice.GetComponent<MeshFilter>().sharedMesh;
                    Vector3 meshLocalCenter = originalMesh.bounds.center;
                    Vector3 meshLocalSize = originalMesh.bounds.size;
                    Vector3 extents = originalMesh.bounds.extents;

                    fixedSlice.Length = Mathf.Abs(meshLocalSize.x * fixedSlice.CutLocalDirection.x +
                        meshLocalSize.y * fixedSlice.CutLocalDirection.y +
                        meshLocalSize.z * fixedSlice.CutLocalDirection.z);


                    fixedSlice.StartPoint = meshLocalCenter + new Vector3(extents.x * fixedSlice.CutLocalDirection.x, extents.y * fixedSlice.CutLocalDirection.y, extents.z * fixedSlice.CutLocalDirection.z);
                }

                // Volume tracking applies only to pieces that still have cuts left, have not been
                // cut by a Slicer or Grater, and carry a SliceComponent.
                if (fixedSlice.RemainingCut > 0 && fixedSlice.CutKnife != KnifeType.Slicer && fixedSlice.CutKnife != KnifeType.Grater && entity.HasComponent<SliceComponent>())
                {
                    SliceComponent sliceComponent = entity.GetComponent<SliceComponent>();

                    int lastRemainingCut = fixedSlice.RemainingCut;
                    // TakeWhile ends the subscription once RemainingCut changes from the value
                    // last seen here, so a touch cut stops the volume tracking. Zero volumes are
                    // filtered out to avoid a division by zero.
                    sliceComponent.Volume.DistinctUntilChanged().Where((float v) => v > 0f && sliceComponent.StartingVolume > 0f).TakeWhile((float _) => fixedSlice.RemainingCut > 0 && fixedSlice.RemainingCut == lastRemainingCut).Subscribe(
                        (f) =>
                        {
                            // The remaining volume fraction maps to cuts: StartingVolume 10,
                            // Volume 6 and TotalCut 4 give floor(0.6 * 4) = 2. The Min and the
                            // Clamp mean RemainingCut only ever goes down and stays within
                            // 0..TotalCut.
                            float percentage = sliceComponent.Volume.Value / sliceComponent.StartingVolume;
                            int remaining = Mathf.FloorToInt(percentage * fixedSlice.TotalCut);

                            fixedSlice.RemainingCut = Mathf.Clamp(Mathf.Min(remaining, fixedSlice.RemainingCut), 0, fixedSlice.TotalCut);
                            // Recording this subscription's own write keeps the TakeWhile from
                            // ending on it.
                            lastRemainingCut = fixedSlice.RemainingCut;
                        }
                    ).AddTo(Disposer).AddTo(viewComponent.Disposer);
                }

                // Any of these five events rebuilds this entity, but only once it has been marked
                // as a cut-off slice. FixedSliceStart names several entities, so it is matched by
                // list membership.
                IObservable<bool> rebuildTriggers = EventSystem.OnEvent<FixedSliceStart>().Where(x => x.Entities.Contains(entity)).Where(_ => fixedSlice.IsSlice).Select(_ => true)
                    .Merge(EventSystem.OnEvent<DragOutsideStart>().Where(x => x.Entity == entity).Where(_ => fixedSlice.IsSlice).Select(_ => true))
                    .Merge(EventSystem.OnEvent<UndoPizzaIngredient>().Where(x => x.Entity == entity).Where(_ => fixedSlice.IsSlice).Select(_ => true))
                    .Merge(EventSystem.OnEvent<UndoIngredientEvent>().Where(x => x.Entity == entity).Where(_ => fixedSlice.IsSlice).Select(_ => true))
                    .Merge(EventSystem.OnEvent<RecoverIngredientEvent>().Where(x => x.Entity == entity).Where(_ => fixedSlice.IsSlice).Select(_ => true));

                rebuildTriggers.Where((b) => b).Subscribe((b) =>
                {
                    // ShredNum is zeroed once a grate has spawned its shreds, so a later trigger
                    // on the same grated piece neither rebuilds nor clones again.
                    if (fixedSlice.CutKnife == KnifeType.Grater && fixedSlice.ShredNum <= 0)
                    {
                        return;
                    }

                    // CutPoint is stored in the piece's local space, so it is converted to world
                    // space here for positioning.
                    var cutpoint = entityTransform.TransformPoint(fixedSlice.CutPoint);

                    Vector3 modelCenter = Vector3.zero;
                    Vector3 modelSize = Vector3.zero;
                    Color meshColor = Color.white;

                    // The new mesh is tinted with the average colour of the current mesh's vertex
                    // colours, with alpha fixed at 1. White is used when the mesh has no vertex
                    // colours.
                    if (meshFilter.mesh.colors.Length > 0)
                    {
                        meshColor = new Color(
                            meshFilter.mesh.colors.Select(c => c.r).Average(),
                            meshFilter.mesh.colors.Select(c => c.g).Average(),
                            meshFilter.mesh.colors.Select(c => c.b).Average(),
                            1.0f);
                    }

                    // The replacement mesh comes from the prepared slice or grate mesh that
                    // matches the knife that made the cut.
                    SimpleMesh fwdMesh = null;

                    if (fixedSlice.CutKnife == KnifeType.Slicer)
                    {
                        modelCenter = fixedSlice.SliceMesh.bounds.center;
                        modelSize = fixedSlice.SliceMesh.bounds.size;
                        fwdMesh = new SimpleMesh(fixedSlice.SliceMesh);
                    }
                    else if (fixedSlice.CutKnife == KnifeType.Grater)
                    {
                        modelCenter = fixedSlice.GrateMesh.bounds.center;
                        modelSize = fixedSlice.GrateMesh.bounds.size;
                        fwdMesh = new SimpleMesh(fixedSlice.GrateMesh);
                    }

                    // Every vertex of the replacement mesh gets the same averaged colour.
                    shapeComponent.ShapeMesh = fwdMesh;
                    Color[] colors = new Color[fwdMesh.vertices.Length];

                    for (int i = 0; i < colors.Length; i++)
                    {
                        colors[i] = meshColor;
                    }
                    shapeComponent.ShapeMesh.colors = colors;

                    // The cut point's distance from the start face along the cut axis, divided by
                    // Length, gives the 0..1 position at which the scale curves are read. For
                    // example, Length 2 and cutDistance 0.5 read the curves at 0.25.
                    float cutDistance = Vector3.Dot(fixedSlice.CutPoint - fixedSlice.StartPoint, -fixedSlice.CutLocalDirection);
                    float scaleX = 1, scaleY = 1, scaleZ = 1;

                    if (fixedSlice.CutKnife == KnifeType.Slicer)
                    {
                        scaleX = fixedSlice.SliceScaleCurve.X.Evaluate(cutDistance / fixedSlice.Length);
                        scaleY = fixedSlice.SliceScaleCurve.Y.Evaluate(cutDistance / fixedSlice.Length);
                        scaleZ = fixedSlice.SliceScaleCurve.Z.Evaluate(cutDistance / fixedSlice.Length);
                    }
                    else if (fixedSlice.CutKnife == KnifeType.Grater)
                    {
                        scaleX = fixedSlice.GrateScaleCurve.X.Evaluate(cutDistance / fixedSlice.Length);
                        scaleY = fixedSlice.GrateScaleCurve.Y.Evaluate(cutDistance / fixedSlice.Length);
                        scaleZ = fixedSlice.GrateScaleCurve.Z.Evaluate(cutDistance / fixedSlice.Length);
                    }

                    // Only the X scale is randomised, by a factor between 0.95 and 1.1.
                    float randomScale = UnityEngine.Random.Range(0.95f, 1.1f);
                    transformData.LocalScale = new Vector3(scaleX * randomScale, scaleY, scaleZ);

                    // A slice is resized and moved to the cut point. A zero CutPoint counts as
                    // unset and leaves the position alone.
                    if (fixedSlice.CutKnife == KnifeType.Slicer)
                    {
                        entityTransform.localScale = transformData.LocalScale;

                        if (fixedSlice.CutPoint != Vector3.zero)
                        {
                            entityTransform.position = cutpoint;
                        }
                    }
                    else if (fixedSlice.CutKnife == KnifeType.Grater)
                    {
                        // Finds the active outside-food entity that owns this piece, so the clones
                        // can be added to its Pieces.
                        OutsideFoodComponent outsideFoodComponent = ingredients.Entities
                            .Select(i => i.GetComponent<OutsideFoodComponent>())
                            .Where(i => i.gameObject.activeSelf && i.Pieces.Any(j => j.GetComponent<ViewComponent>().Transforms[0].Equals(fixedSlice.transform))).FirstOrDefault();

                        List<Transform> shreds = new List<Transform>();
                        int shredNum = fixedSlice.ShredNum;

                        shreds.Add(entityTransform);
                        entityTransform.localScale = transformData.LocalScale;
                        // Zeroing ShredNum marks the piece as already grated for the early return
                        // above.
                        fixedSlice.ShredNum = 0;

                        // Creates ShredNum - 1 clones; for example, ShredNum 3 gives the original
                        // plus 2 clones.
                        for(int i = 1; i < shredNum; ++i)
                        {
                            // When the cached instantiate returns null, the prefab factory creates
                            // the clone instead.
                            GameObject shred = CachedIngredientsSystem.Instantiate(entityTransform.gameObject, entityTransform.parent);

                            if(shred == null)
                            {
                                shred = PrefabFactory.Instantiate(entityTransform.gameObject, entityTransform.parent, true);
                            }

                            randomScale = UnityEngine.Random.Range(0.96f, 1.08f);
                            shred.transform.localScale = transformData.LocalScale * randomScale;
                            
                            // A clone is registered as a slice only when an owning outside-food
                            // entity was found. It then gets its own scale, a copy of the shape
                            // mesh and IsSlice, loses ForwardPassAgent, and gets its own
                            // completion event.
                            if (outsideFoodComponent != null)
                            {
                                IEntity shredEntity = shred.GetComponent<EntityBehaviour>().Entity;
                                TransformDataComponent shredTransformData = shredEntity.GetComponent<TransformDataComponent>();
                                ShapeComponent shredShapeComponent= shredEntity.GetComponent<ShapeComponent>();
                                FixedSliceableComponent shredFixedSlice = shredEntity.GetComponent<FixedSliceableComponent>();

                                shredTransformData.LocalScale = transformData.LocalScale * randomScale;
                                shredShapeComponent.ShapeMesh = new SimpleMesh(shapeComponent.ShapeMesh);
                                outsideFoodComponent.Pieces.Add(shredEntity);
                                shredFixedSlice.IsSlice = true;

                                if(shredEntity.HasComponent<ForwardPassAgent>())
                                {
                                    shredEntity.RemoveComponent<ForwardPassAgent>();
                                }

                                GameObject.Destroy(shred.GetComponent<ForwardPassAgent>());

                                EventSystem.Publish(new FixedSliceCompleted(shredEntity));
                            }

                            shreds.Add(shred.transform);
                        }

                        // All shreds are placed at the same cut point.
                        if (fixedSlice.CutPoint != Vector3.zero)
                        {
                            for (int i = 0; i < shreds.Count; i++)
                            {
                                shreds[i].position = cutpoint;
                            }
                        }
                    }

                    // ForwardPassAgent is removed from both the entity and its GameObject before
                    // the completion event is published.
                    if (entity.HasComponent<ForwardPassAgent>())
                    {
                        entity.RemoveComponent<ForwardPassAgent>();
                    }

                    GameObject.Destroy(entityTransform.GetComponent<ForwardPassAgent>());

                    EventSystem.Publish(new FixedSliceCompleted(entity));
                }).AddTo(Disposer).AddTo(viewComponent.Disposer);
            }).AddTo(Disposer);

        interactables.OnAdd()
            .Subscribe((IEntity entity) =>
            {
                InteractableComponent interactableComponent = entity.GetComponent<InteractableComponent>();
                // Adding 0.01 to the near clip plane puts the unprojected touch point just in
                // front of the camera.
                float nearPlane = mainCamera.nearClipPlane + 0.01f;

                // This local, taken from the first knife entity when the interactable is added,
                // hides the field of the same name.
                KnifeComponent knifeComponent = knives.Entities.FirstOrDefault().GetComponent<KnifeComponent>();

                for (int i = 0; i < interactableComponent.TouchAreas.Length; i++)
                {
                    if (interactableComponent.TouchAreas[i] == null) { continue; }

                    // Clicks and drags are handled alike. The stream ends if the knife is missing,
                    // and it only acts for Slicer or Grater knives while canCut is set.
                    interactableComponent.TouchAreas[i]
                        .OnPointerClickAsObservable()
                        .Merge(interactableComponent.TouchAreas[i].OnDragAsObservable())
                        .TakeWhile((_) => knifeComponent != null)
                        .Where((_) => knifeComponent.Type.Value == KnifeType.Slicer || 
                        knifeComponent.Type.Value == KnifeType.Grater)
                        .Where((_) => canCut)
                        .Subscribe((PointerEventData e) =>
                         {
                             // Builds a ray from the camera through the touched point.
                             Vector3 touchWorldPosition = mainCamera.ScreenToWorldPoint(new Vector3(e.position.x, e.position.y, nearPlane));
                             var ray = new Ray(mainCamera.transform.position, Vector3.Normalize(touchWorldPosition - mainCamera.transform.position));

                             int hitCount = Physics.RaycastNonAlloc(ray, raycastHits, distance, LayerMaskUtilities.FoodMask);

                             if (hitCount > 0)
                             {
                                 for (int hitIndex = 0; hitIndex < hitCount; ++hitIndex)
                                 {
                                     // The entity is found through the rigidbody of the collider
                                     // that was hit.
                                     IEntity hitEntity = raycastHits[hitIndex].rigidbody.GetComponent<EntityBehaviour>().Entity;
                                     Transform entityTransform = hitEntity.GetComponent<ViewComponent>().Transforms[0];
                                     FixedSliceableComponent fixedSlice = hitEntity.GetComponent<FixedSliceableComponent>();

                                     // Skips pieces that are already slices, have no cuts left, or
                                     // lack the prepared mesh for the current knife type.
                                     if (fixedSlice == null || fixedSlice.IsSlice || fixedSlice.RemainingCut <= 0) { continue; }
                                     else if (knifeComponent.Type.Value == KnifeType.Slicer && fixedSlice.SliceMesh == null) { continue; }
                                     else if (knifeComponent.Type.Value == KnifeType.Grater && fixedSlice.GrateMesh == null) { continue; }

                                     fixedSlice.RemainingCut--;

                                     Mesh mesh = hitEntity.GetComponent<MeshFilter>().mesh;

                                     // Both values are distances from the start face along the cut
                                     // axis. Comparing them tells whether the touch is past the
                                     // mesh centre or on the start side.
                                     float hitDistance = Vector3.Dot(fixedSlice.transform.InverseTransformPoint(raycastHits[hitIndex].point) - fixedSlice.StartPoint, -fixedSlice.CutLocalDirection);
                                     float centerDistance = Vector3.Dot(mesh.bounds.center - fixedSlice.StartPoint, -fixedSlice.CutLocalDirection);

                                     Vector3 cutLocalDirection = fixedSlice.CutLocalDirection;
                                     Vector3 cutPoint = Vector3.zero;

                                     // A touch past the centre cuts from the far end, so the
                                     // direction is flipped. The limit is Length times the time of
                                     // the last key of the X slice curve. Vertices beyond it score
                                     // 0, so LastOrDefault picks the farthest vertex within the
                                     // limit: with Length 2 and a last key at 0.9, a vertex at 1.9
                                     // counts as 0.
                                     if (hitDistance > centerDistance)
                                     {
                                         cutLocalDirection *= -1;

                                         float lengthLimit = fixedSlice.Length * fixedSlice.SliceScaleCurve.X[fixedSlice.SliceScaleCurve.X.length - 1].time;

                                         cutPoint = mesh.vertices.OrderBy(v =>
                                         {
                                             float vertexDistance = Vector3.Dot(v - fixedSlice.StartPoint, -fixedSlice.CutLocalDirection);

                                             if (vertexDistance > lengthLimit)
                                             {
                                                 vertexDistance = 0;
                                             }

                                             return vertexDistance;
                                         }).LastOrDefault();
                                     }
                                     else
                                     {
                                         // On the start side, vertices before Length times the
                                         // first key time score 100, so FirstOrDefault picks the
                                         // nearest vertex at or beyond the limit. With Length 2
                                         // and a first key at 0.1, a vertex at 0.1 is pushed back.
                                         float lengthLimit = fixedSlice.Length * fixedSlice.SliceScaleCurve.X[0].time;

                                         cutPoint = mesh.vertices.OrderBy(v =>
                                         {
                                             float vertexDistance = Vector3.Dot(v - fixedSlice.StartPoint, -fixedSlice.CutLocalDirection);

                                             if (vertexDistance < lengthLimit)
                                             {
                                                 vertexDistance = 100;
                                             }

                                             return vertexDistance;
                                         }).FirstOrDefault();
                                     }
                                      
                                     // Moves the cut point one slice thickness inward, against the
                                     // chosen direction.
                                     cutPoint = cutPoint - (cutLocalDirection * fixedSlice.Thickness);

                                     fixedSlice.CutKnife = knifeComponent.Type.Value;
                                     // Projects the cut point onto the cut axis and adds half a
                                     // thickness along the chosen direction, which places it
                                     // midway through the slice. The rebuild later uses this value
                                     // for position and curve lookup.
                                     fixedSlice.CutPoint = fixedSlice.StartPoint + (-fixedSlice.CutLocalDirection) * Vector3.Dot(cutPoint - fixedSlice.StartPoint, -fixedSlice.CutLocalDirection) + (cutLocalDirection * fixedSlice.Thickness * 0.5f);
                                     fixedSlice.CurrentCutDirection = fixedSlice.transform.TransformDirection(cutLocalDirection);
                                     // Together with the return below, a touch cuts at most one
                                     // piece, and further cuts wait until the next frame.
                                     canCut = false;

                                     Observable.NextFrame().Subscribe((_) =>
                                {
                                    canCut = true;
                                }).AddTo(Disposer);

                                     // This plane is in object space for TurboSlicer, while the
                                     // plane in SlicedDataEvent is in world space.
                                     var planeInObjectSpace = Helpers.PlaneFromPointAndNormal(cutPoint, cutLocalDirection);

                                     var localCutPlaneNormal = fixedSlice.CurrentCutDirection;
                                     // Crossing the cut normal with world up gives a direction
                                     // lying in the cut plane. It spans the three vertices sent
                                     // with the event.
                                     var localUp = Vector3.Cross(localCutPlaneNormal, UnityEngine.Vector3.up);
                                     var cutWorldPoint = entityTransform.TransformPoint(fixedSlice.CutPoint);

                                     EventSystem.Publish(new SlicedDataEvent(hitEntity, new SliceData()
                                     {
                                         Plane = new Plane(localCutPlaneNormal, cutWorldPoint),
                                         Vertices = new Vector3[] { cutWorldPoint, cutWorldPoint - localUp, cutWorldPoint + localUp }
                                     }));

                                     // The piece in front of the plane is the slice taken off; both pieces are handed on.
                                     var pieces = TurboSlicerSingleton.Instance.Slice(fixedSlice.gameObject, planeInObjectSpace, false);
                                     pieces[0].GetComponent<FixedSliceableComponent>().IsSlice = true;
                                     // Publishing both pieces triggers the rebuild subscription;
                                     // only the piece marked IsSlice passes its filter.
                                     EventSystem.Publish(new FixedSliceStart(pieces.Select(p => p.GetComponent<EntityBehaviour>().Entity).ToList()));

                                     return;
                                 }
                             }

                             return;
                         }).AddTo(Disposer).AddTo(interactableComponent.Disposer);
                }
            }).AddTo(Disposer);
    }
}
