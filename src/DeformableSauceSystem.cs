/*
 * Grows sauce on deformable meshes from pooled particle pours. Particle systems are warmed per
 * prefab when a recipe starts, played from the pour point at each pour interval, and returned to
 * the pool after a timer. A particle collision raycasts straight down to a surface component and
 * stores the sauce colors and hit point on it, and that hit-point change queues a spread entry in
 * DeformSauceList. Update widens each queued spread every frame, raising upward-facing vertices
 * inside its range and blending their colors, then records coverage once the range passes
 * BumpRange. Per-surface states Origin, Previous and Completed reset, restore or fill the mesh,
 * and a per-surface option property pushes the edited arrays into the Unity mesh and publishes
 * DeformableSauceUpdateEvent.
 */
using System.Collections.Generic;
using AlphaECS.Unity;
using UnityEngine;
using AlphaECS;
using UniRx;
using UniRx.Triggers;
using System;
using Zenject;
using DG.Tweening;
using System.Linq;

public class DeformableSauceSystem : SystemBehaviour
{
    /// <summary>
    /// Chooses how far the option handler goes: OnlyUpdateMesh copies the vertex and color arrays
    /// into the mesh and aliases the preview height map, UpdateAll also refits the box collider and
    /// reassigns the mesh collider, and None is filtered out so it does nothing.
    /// </summary>
    public enum DeformableSauceOption
    {
        None,
        OnlyUpdateMesh,
        UpdateAll
    }

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    [Inject]
    private QualitySettingsSystem QualitySettingsSystem { get; set; }

    /// <summary>
    /// Tweens started by Completed surfaces; the list is shared, so a change to Origin or Previous
    /// on any one surface kills the tweens of all of them.
    /// </summary>
    public List<Tweener> CompletedTweeners = new List<Tweener>();
    private IGroup FluidSauceEntities;
    private IGroup DeformableSauceEntities;
    private const int min = 0;
    /// <summary>
    /// Width of the Low-performance window in Update: items index through index + max are
    /// processed, up to six per frame. With 10 queued items, index becomes 10 - 1 - 5 = 4, so items
    /// 4 to 9, the newest six, run and 0 to 3 wait.
    /// </summary>
    private const int max = 5;
    /// <summary>
    /// Start of that window; a negative or past-the-end value is reset to 0 in Update, and it
    /// returns to 0 whenever the queue is empty.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Multiplier on each prefab's WarmUpCount, truncated to an int: a WarmUpCount of 10 at Medium
    /// gives (int)7.5 = 7 particles. It only affects pools warmed after it changes.
    /// </summary>
    private float WarmUpScale = 1f;
    /// <summary>
    /// Idle particle GameObjects per prefab. A pour tick takes the first live one out, and the
    /// return timer puts it back, creating the list again if the pool was cleared meanwhile.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> Pool = new Dictionary<GameObject, List<GameObject>>();
    /// <summary>
    /// Holds the recipe's warm-up subscription so a new recipe start, a cleaning view or a restart
    /// can drop it without touching the other subscriptions in Disposer.
    /// </summary>
    private CompositeDisposable SauceDisposer = new CompositeDisposable();
    /// <summary>
    /// Not a buffer of its own: TryGetValue in the pour tick points it at the pool's list for that
    /// prefab, so removals through it edit the pool directly.
    /// </summary>
    private List<GameObject> SelectedSauceParticles = new List<GameObject>();
    /// <summary>
    /// Scratch list of dead or component-less pool entries found by a pour tick; filled and emptied
    /// within the same tick.
    /// </summary>
    private List<GameObject> RemoveSauceParticles = new List<GameObject>();
    /// <summary>
    /// Pending spreads of every surface, advanced in Update until their Range passes BumpRange. Any
    /// surface entering Origin or Previous clears the whole list.
    /// </summary>
    private List<DeformSauce> DeformSauceList = new List<DeformSauce>();
    private List<DeformSauce> CompletedDeformSauceList = new List<DeformSauce>();
    /// <summary>
    /// Caches the DeformableSauceComponent found on each hit collider; a collider whose cached
    /// entry is null is looked up again on every hit.
    /// </summary>
    private Dictionary<Collider, DeformableSauceComponent> SauceTable = new Dictionary<Collider, DeformableSauceComponent>();
    /// <summary>
    /// Shared raycast result, overwritten by each collision handler before it is read.
    /// </summary>
    private RaycastHit hit;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        // Entities that can pour need both a FluidSauceComponent and a PourComponent.
        FluidSauceEntities = CreateGroup(typeof(FluidSauceComponent), typeof(PourComponent));
        // The MeshFilter supplies the mesh whose vertices are edited.
        DeformableSauceEntities = CreateGroup(typeof(DeformableSauceComponent), typeof(MeshFilter));
    }

    /// <summary>
    /// Each subscription below goes into Disposer, and the per-entity ones also into the entity's
    /// own disposer, so they end when either is disposed.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        // Maps device performance to the warm-up scale: Medium 0.75, Low 0.5, any other value 1.
        QualitySettingsSystem.Performance.DistinctUntilChanged().Subscribe(performance =>
        {
            WarmUpScale = 1f;
            if(performance == DevicePerformance.Medium)
            {
                WarmUpScale = 0.75f;
            }
            else if(performance == DevicePerformance.Low)
            {
                WarmUpScale = 0.5f;
            }
        }).AddTo(Disposer);

        // Passes when the camera targets a Cleaning target and is Idle. Those events map to false
        // for a deferred teardown, and a faded recipe restart maps to true for an immediate one.
        StreamSystem.CameraStream.Where(cc => !(cc.CameraTarget.Value.Type != CameraTargetTag.Cleaning || cc.State.Value != CameraState.Idle))
            .Select(_ => false)
            .Merge(
                StreamSystem.RecipeRestartedAndFaded.Where(e => e != null).Select(_ => true)
            ).Subscribe(immediately =>
            {
                // Both cases drop the collider cache and the warm-up subscription. Pool keeps its
                // keys and destroyed entries until the next recipe start clears it; the pour tick
                // skips and removes destroyed entries meanwhile.
                SauceTable.Clear();
                SauceDisposer.Clear();
                if(!immediately) {
                    // ToList copies the set of lists, so later changes to Pool's keys do not alter
                    // what the coroutine receives.
                    StartCoroutine(DestroyUtilities.Destroy(Pool.Values.ToList(), 0));
                }
                else {
                    // The loop runs over a copy of the values; Unity's Destroy removes the objects
                    // at the end of the frame, and the references stay in the pool lists until
                    // cleared.
                    foreach(var list in Pool.Values.ToList()) {
                        foreach(var particle in list) {
                            Destroy(particle);
                        }
                    }
                }
            }).AddTo(Disposer);

        // Each faded recipe start resets the collider cache, drops the previous warm-up
        // subscription and empties the pool before warming it for the new recipe.
        StreamSystem.RecipeStartedAndFaded.Where(e => e != null).Subscribe(e =>
        {
            // Captured by the filter below, so pouring entities are matched against this start's
            // recipe name.
            var recipeTag = e.GetComponent<RecipeTagComponent>();
            SauceTable.Clear();
            SauceDisposer.Clear();
            Pool.Clear();
            // Admits entities without a recipe tag and entities tagged with the same recipe name;
            // others warm nothing, so their pour ticks find particles only if an admitted entity
            // shares their prefab.
            FluidSauceEntities.OnAdd().Where(entity => 
                !entity.HasComponent<RecipeTagComponent>() || (entity.HasComponent<RecipeTagComponent>() && entity.GetComponent<RecipeTagComponent>().RecipeName == recipeTag.RecipeName)
            ).Subscribe(entity =>
            {
                var fs = entity.GetComponent<FluidSauceComponent>();
                // An entity without a particle prefab has nothing to warm.
                if (fs.SauceParticlePrefab == null)
                    return;
                var pourComponent = entity.GetComponent<PourComponent>();

                // Only the first admitted entity per prefab warms the pool. Each warmed particle's
                // collision handler keeps that entity's FluidSauceComponent and PourComponent, so
                // its colors and MaxDistance apply whichever entity later pours the particle.
                if (!Pool.ContainsKey(fs.SauceParticlePrefab))
                {
                    var SauceParticles = Pool.ContainsKey(fs.SauceParticlePrefab) ? Pool[fs.SauceParticlePrefab] : new List<GameObject>();
                    // A WarmUpCount of 0, or a scaled count under 1, leaves an empty list under
                    // this prefab's key, so pour ticks for it emit nothing.
                    for (int i = 0; i < (int)(WarmUpScale * fs.WarmUpCount); i++)
                    {
                        var particleGO = PrefabFactory.Instantiate(fs.SauceParticlePrefab, transform, true);
                        var particle = particleGO.GetComponent<ParticleSystem>();
                        // MainModule is a struct handle into the particle system, so setting
                        // properties on this copy, here and in the performance handler below,
                        // changes the system itself.
                        var mainModule = particle.main;
                        mainModule.playOnAwake = false;
                        // Starts the particle silent and empty so it only emits when a pour tick
                        // plays it.
                        particle.Clear(true);
                        particle.Stop();
                        SauceParticles.Add(particleGO);

                        // Caps live particles per system by performance: 80 Low, 120 Medium, 180
                        // otherwise. The subscription ends at the first new value after the
                        // particle is destroyed.
                        QualitySettingsSystem.Performance.DistinctUntilChanged().TakeWhile(_ => particle != null).Subscribe(performance => {
                            if(performance == DevicePerformance.Low)
                            {
                                mainModule.maxParticles = 80;
                            }
                            else if(performance == DevicePerformance.Medium)
                            {
                                mainModule.maxParticles = 120;
                            }
                            else {
                                mainModule.maxParticles = 180;
                            }
                        }).AddTo(Disposer);

                        // Set while the particle's return timer runs, so the further collisions of
                        // one pour start no timer of their own.
                        var returning = false;
                        // Only collisions of a playing particle count. The ray starts at the
                        // particle system's transform, which the pour tick keeps at the pour
                        // point, not at the collision point, and goes straight down up to
                        // MaxDistance against the deformable-sauce and sauce layers.
                        particle.OnParticleCollisionAsObservable().TakeWhile(_ => particle != null).Where(_ => particle.isPlaying).Subscribe(useless =>
                       {
                           DeformableSauceComponent ds = null;
                           if (Physics.Raycast(particle.transform.position, Vector3.down, out hit, pourComponent.MaxDistance, LayerMaskUtilities.DeformableSauceMask | LayerMaskUtilities.SauceMask))
                           {
                               // A missing key or a cached null falls through to GetComponent
                               // below, whose result, null or not, is stored for the collider.
                               if (SauceTable.ContainsKey(hit.collider)) {
                                   ds = SauceTable[hit.collider];
                               }
                               if(ds == null) {
                                   ds = hit.collider.GetComponent<DeformableSauceComponent>();
                                   if (SauceTable.ContainsKey(hit.collider)) {
                                       SauceTable[hit.collider] = ds;
                                   }
                                   else {
                                       SauceTable.Add(hit.collider, ds);
                                   }
                               }
                               // Color and MushColor are set before HitPosition, because writing
                               // HitPosition is what queues a spread through the surface's
                               // HitPosition subscription.
                               if (ds != null) {
                                   ds.Color.Value = fs.SauceColor;
                                   ds.MushColor.Value = fs.MushColor;
                                   ds.HitPosition.Value = hit.point;
                               }
                           }
                           // The particle returns to the pool after the surface's Duration, or
                           // after its own duration if it did not hit a deformable surface, counted
                           // from its first collision.
                           var duration = ds != null ? ds.Duration : particle.main.duration;
                           if (returning) return;
                           returning = true;
                           // Puts the stopped particle back at the end of its prefab's list,
                           // recreating the list if a recipe start cleared the pool meanwhile. If
                           // the particle was destroyed first, the timer ends without doing this.
                           Observable.Timer(TimeSpan.FromSeconds(duration)).TakeWhile(_ => particle != null).Subscribe(_ =>
                            {
                                // Clearing the flag lets the particle's next pour start a new
                                // timer.
                                returning = false;
                                particle.Clear(true);
                                particle.Stop();
                                if (!Pool.ContainsKey(fs.SauceParticlePrefab))
                                {
                                    Pool.Add(fs.SauceParticlePrefab, new List<GameObject>());
                                }
                                Pool[fs.SauceParticlePrefab].Add(particle.gameObject);
                            }).AddTo(Disposer);
                        }).AddTo(Disposer);
                    }
                    Pool.Add(fs.SauceParticlePrefab, SauceParticles);
                }
            }).AddTo(Disposer).AddTo(SauceDisposer);
        }).AddTo(Disposer);

        // Pouring is set up for every entity added to the group, whether or not its recipe
        // matched. From a change to Start with a target, it takes one particle at once through
        // StartWith and another every Interval seconds while the target stays set and the state is
        // not None.
        FluidSauceEntities.OnAdd().Subscribe(entity =>
        {
            var sauceComponent = entity.GetComponent<FluidSauceComponent>();
            var pourComponent = entity.GetComponent<PourComponent>();

            pourComponent.State.DistinctUntilChanged().Where(state => state == PourState.Start && pourComponent.Target.Value != null).Subscribe(useless =>
            {
                // Interval is read when the pour starts, so changing it mid-pour has no effect
                // until the next Start.
                Observable
                    .Interval(TimeSpan.FromSeconds(pourComponent.Interval))
                    .TakeWhile(_ => pourComponent.Target.Value != null && pourComponent.State.Value != PourState.None)
                    .StartWith(0).Subscribe(unuseful =>
                {
                    ParticleSystem particle = null;

                    // If the prefab has no pool, the out argument sets SelectedSauceParticles to
                    // null and the tick emits nothing.
                    if (Pool.TryGetValue(sauceComponent.SauceParticlePrefab, out SelectedSauceParticles))
                    {
                        // Stops at the first entry that is alive and has a ParticleSystem; entries
                        // before it that fail either test are queued for removal. For [destroyed,
                        // destroyed, live] the two destroyed ones are removed and the third is
                        // used; if none qualifies, nothing plays.
                        foreach (var selectedParticle in SelectedSauceParticles)
                        {
                            if (selectedParticle != null)
                            {
                                particle = selectedParticle.GetComponent<ParticleSystem>();
                                if (particle != null)
                                {
                                    break;
                                }
                            }

                            RemoveSauceParticles.Add(selectedParticle);
                        }

                        // Removal happens after the loop because a List cannot change while
                        // foreach walks it.
                        foreach (var removed in RemoveSauceParticles)
                        {
                            SelectedSauceParticles.Remove(removed);
                        }

                        RemoveSauceParticles.Clear();

                        // An empty or exhausted pool skips this tick without warming more
                        // particles.
                        if (particle != null)
                        {
                            // Looked up in the target's children on each tick; the following
                            // subscription is also tied to its Disposer, so it stops with the pour
                            // item.
                            var PourItem = pourComponent.Target.Value.GetComponentInChildren<PourItemComponent>();
                            var collision = particle.collision;

                            // Keeps the emitter at the pour point every frame until the particle
                            // stops, which its return timer does, or is destroyed.
                            Observable
                                .EveryUpdate()
                                .TakeWhile(_ => particle != null && particle.isPlaying).Subscribe(_ =>
                            {
                                particle.transform.position = PourItem.PourPoint.position;
                            }).AddTo(Disposer).AddTo(PourItem.Disposer);
                            // The collision handler set up at warm-up depends on collision
                            // messages, so they are switched on before playing.
                            collision.sendCollisionMessages = true;
                            particle.Clear();
                            // Taken out of the pool while it plays; the collision handler's timer
                            // returns it.
                            SelectedSauceParticles.Remove(particle.gameObject);
                            // SelectedSauceParticles is already the pool's own list, so this
                            // stores the same reference back.
                            Pool[sauceComponent.SauceParticlePrefab] = SelectedSauceParticles;
                            particle.Play();
                        }
                    }
                }).AddTo(Disposer).AddTo(pourComponent.Disposer);
            }).AddTo(Disposer).AddTo(pourComponent.Disposer);
        }).AddTo(Disposer);

        // Sets up one surface: a per-vertex map of height added above the origin mesh, a preview
        // copy used for Previous, and an option property that pushes edits to the mesh.
        DeformableSauceEntities.OnAdd().Subscribe(entity =>
        {
            var deformableSauce = entity.GetComponent<DeformableSauceComponent>();
            // MeshFilter.mesh returns this renderer's own instance, so vertex edits here do not
            // change the shared asset.
            var mesh = entity.GetComponent<MeshFilter>().mesh;
            var heighMap = new float[mesh.vertexCount];
            var previewHeighMap = new float[mesh.vertexCount];
            var option = new ReactiveProperty<DeformableSauceOption>();
            // This stores the reciprocal so that distance times inverseBumpRange equals distance /
            // BumpRange. For example, a BumpRange of 0.5 gives 2. A BumpRange of zero gives
            // infinity.
            var inverseBumpRange = 1 / deformableSauce.BumpRange;
            deformableSauce.PreviewPercentage = deformableSauce.CurrentPercentage.Value;
            deformableSauce.CurrentMesh = new SimpleMesh(mesh);
            // A mesh without one color per vertex gets every vertex set to the surface's current
            // Color, and the same array is written to the mesh.
            if (mesh.colors == null || mesh.colors.Length != mesh.vertexCount)
            {
                deformableSauce.CurrentMesh.colors = new Color[mesh.vertexCount];
                for (int i = 0; i < deformableSauce.CurrentMesh.colors.Length; i++) {
                    deformableSauce.CurrentMesh.colors[i] = deformableSauce.Color.Value;
                }
                mesh.colors = deformableSauce.CurrentMesh.colors;
            }
            // Origin and preview copies are made only if absent or empty, so ones already on the
            // component are kept.
            if (deformableSauce.OriginMesh == null || deformableSauce.OriginMesh.vertices.Length == 0) {
                deformableSauce.OriginMesh = new SimpleMesh(mesh);
            }
            if (deformableSauce.PreviewMesh == null || deformableSauce.PreviewMesh.vertices.Length == 0) {
                deformableSauce.PreviewMesh = new SimpleMesh(mesh);
            }

            // Kill(false) does not complete the tweens, so their OnComplete fill to full height
            // does not run.
            deformableSauce.State.DistinctUntilChanged().Where(state => state == SauceState.Origin || state == SauceState.Previous).Subscribe(_ =>
            {
                foreach(var completedTween in CompletedTweeners)
                {
                    completedTween.Kill(false);
                }
                CompletedTweeners.Clear();
            }).AddTo(Disposer).AddTo(deformableSauce.Disposer);
              
            // Pushes CurrentMesh's arrays into the Unity mesh, which copies them on assignment;
            // every push publishes DeformableSauceUpdateEvent for this surface.
            option.Where(op => op != DeformableSauceOption.None).Subscribe(op =>
            {
                mesh.vertices = deformableSauce.CurrentMesh.vertices;
                mesh.colors = deformableSauce.CurrentMesh.colors;
                // This assigns the same array rather than a copy, so later writes to heighMap also
                // show in previewHeighMap until heighMap is replaced. Only spreading does it, so the
                // zeroed map of a reset to Origin does not become the heights Previous restores.
                if (op == DeformableSauceOption.OnlyUpdateMesh) previewHeighMap = heighMap;
                if (op == DeformableSauceOption.UpdateAll)
                {
                    if (entity.HasComponent<BoxCollider>())
                    {
                        var boxCollider = entity.GetComponent<BoxCollider>();

                        // Bounds are recalculated first so the box collider fits the raised
                        // vertices.
                        mesh.RecalculateBounds();

                        boxCollider.center = mesh.bounds.center;
                        boxCollider.size = mesh.bounds.size;
                    }
                    if (entity.HasComponent<MeshCollider>())
                    {
                        // Reassigning sharedMesh makes the mesh collider take up the edited
                        // vertices.
                        entity.GetComponent<MeshCollider>().sharedMesh = mesh;
                    }
                }

                EventSystem.Publish(new DeformableSauceUpdateEvent
                {
                    DeformableSauce = deformableSauce
                });

            }).AddTo(Disposer).AddTo(deformableSauce.Disposer);

            // On Completed, fills the rest of the surface over one second unless it is already
            // full, and pushes the mesh with UpdateAll right away either way.
            deformableSauce.State.DistinctUntilChanged().Where(state => state == SauceState.Completed).Subscribe(_ =>
            {
                if (deformableSauce.CurrentPercentage.Value < 1)
                {
                    // Each step raises upward-facing vertices to percentage times BumpHeight but
                    // never lowers one already higher. With BumpHeight 0.02 at 0.5 the target is
                    // 0.01, so a vertex at 0.015 keeps its height while one at 0.004 goes to 0.01.
                    var tweener = DOTween.To(() => {
                        return deformableSauce.CurrentPercentage.Value;
                    }, setter => {
                        deformableSauce.CurrentPercentage.Value = setter;
                    }, 1, 1).OnUpdate(() =>
                    {
                        for (var i = 0; i < deformableSauce.CurrentMesh.vertices.Length; i++)
                        {
                            // A normal at or above the horizontal counts as upward; downward faces
                            // are held at their origin position with no added height.
                            if (Vector3.Dot(deformableSauce.OriginMesh.normals[i], Vector3.up) >= 0)
                            {
                                var height = deformableSauce.CurrentPercentage.Value * deformableSauce.BumpHeight;
                                if (height > heighMap[i])
                                {
                                    deformableSauce.CurrentMesh.vertices[i] = deformableSauce.OriginMesh.vertices[i] + new Vector3(0, height, 0);
                                    heighMap[i] = height;
                                }
                            }
                            else
                            {
                                deformableSauce.CurrentMesh.vertices[i] = deformableSauce.OriginMesh.vertices[i];
                                heighMap[i] = 0;
                            }
                            // Vertices still clear get the surface color; colored ones keep
                            // theirs.
                            if (deformableSauce.CurrentMesh.colors[i] == Color.clear)
                            {
                                deformableSauce.CurrentMesh.colors[i] = deformableSauce.Color.Value;
                            }
                        }
                        deformableSauce.PreviewPercentage = deformableSauce.CurrentPercentage.Value;
                        option.SetValueAndForceNotify(DeformableSauceOption.OnlyUpdateMesh);
                    }).OnComplete(() => 
                    {
                        // The final step sets every upward-facing vertex to the full BumpHeight,
                        // so a percentage of 1 matches the mesh.
                        for (var i = 0; i < deformableSauce.CurrentMesh.vertices.Length; i++)
                        {
                            if (Vector3.Dot(deformableSauce.OriginMesh.normals[i], Vector3.up) >= 0)
                            {
                                deformableSauce.CurrentMesh.vertices[i] = deformableSauce.OriginMesh.vertices[i] + new Vector3(0, deformableSauce.BumpHeight, 0);
                                heighMap[i] = deformableSauce.BumpHeight;
                            }
                            else
                            {
                                deformableSauce.CurrentMesh.vertices[i] = deformableSauce.OriginMesh.vertices[i];
                                heighMap[i] = 0;
                            }
                            if (deformableSauce.CurrentMesh.colors[i] == Color.clear)
                            {
                                deformableSauce.CurrentMesh.colors[i] = deformableSauce.Color.Value;
                            }
                        }
                        deformableSauce.CurrentPercentage.Value = 1;
                        deformableSauce.PreviewPercentage = 1;
                        // UpdateAll here refits the colliders to the filled mesh.
                        option.SetValueAndForceNotify(DeformableSauceOption.UpdateAll);
                    });
                    CompletedTweeners.Add(tweener);
                }
                // Runs right after the tween is created, before its first step, and also when the
                // surface was already full.
                option.SetValueAndForceNotify(DeformableSauceOption.UpdateAll);
            }).AddTo(Disposer).AddTo(deformableSauce.Disposer);

            // Without DistinctUntilChanged, each write of Origin or Previous restores again. It
            // also drops the pending spreads of every surface, not just this one.
            deformableSauce.State.Where(state => state == SauceState.Origin || state == SauceState.Previous).Subscribe(state =>
            {
                DeformSauceList.Clear();
                // Previous restores the preview snapshot: vertices, colors, the preview height map
                // and PreviewPercentage. Array.Resize lets the target arrays follow the source
                // length.
                if(state == SauceState.Previous) {
                    Array.Resize(ref deformableSauce.CurrentMesh.vertices, deformableSauce.PreviewMesh.vertices.Length);
                    for (var i = 0; i < deformableSauce.PreviewMesh.vertices.Length; i++)
                    {
                        deformableSauce.CurrentMesh.vertices[i] = deformableSauce.PreviewMesh.vertices[i];
                    }
                    Array.Resize(ref deformableSauce.CurrentMesh.colors, deformableSauce.PreviewMesh.colors.Length);
                    for (var i = 0; i < deformableSauce.PreviewMesh.colors.Length; i++)
                    {
                        deformableSauce.CurrentMesh.colors[i] = deformableSauce.PreviewMesh.colors[i];
                    }
                    heighMap = previewHeighMap;
                    // If PreviewPercentage reaches CompletePercentage, this write sets the state
                    // to Completed through the percentage subscription.
                    deformableSauce.CurrentPercentage.Value = deformableSauce.PreviewPercentage;
                }
                else
                {
                    // Origin first saves the current mesh as the preview, so a later Previous
                    // brings back the state before this reset, then copies OriginMesh into
                    // CurrentMesh.
                    Array.Resize(ref deformableSauce.PreviewMesh.vertices, deformableSauce.CurrentMesh.vertices.Length);
                    for (var i = 0; i < deformableSauce.CurrentMesh.vertices.Length; i++)
                    {
                        deformableSauce.PreviewMesh.vertices[i] = deformableSauce.CurrentMesh.vertices[i];
                    }
                    Array.Resize(ref deformableSauce.PreviewMesh.colors, deformableSauce.CurrentMesh.colors.Length);
                    for (var i = 0; i < deformableSauce.CurrentMesh.colors.Length; i++)
                    {
                        deformableSauce.PreviewMesh.colors[i] = deformableSauce.CurrentMesh.colors[i];
                    }
                    Array.Resize(ref deformableSauce.CurrentMesh.vertices, deformableSauce.OriginMesh.vertices.Length);
                    for (var i = 0; i < deformableSauce.OriginMesh.vertices.Length; i++)
                    {
                        deformableSauce.CurrentMesh.vertices[i] = deformableSauce.OriginMesh.vertices[i];
                    }
                    Array.Resize(ref deformableSauce.CurrentMesh.colors, deformableSauce.OriginMesh.colors.Length);
                    for (var i = 0; i < deformableSauce.OriginMesh.colors.Length; i++)
                    {
                        deformableSauce.CurrentMesh.colors[i] = deformableSauce.OriginMesh.colors[i];
                    }
                    // Pending spreads were cleared above, so only entries queued after this reset
                    // use the new zeroed map.
                    heighMap = new float[mesh.vertexCount];
                    deformableSauce.CurrentPercentage.Value = 0;
                    deformableSauce.PreviewPercentage = 0;
                }
                option.SetValueAndForceNotify(DeformableSauceOption.UpdateAll);
            }).AddTo(Disposer).AddTo(deformableSauce.Disposer);

            // Skip(1) drops the value the property already holds at subscription, so only new hit
            // points queue spreads, and only while the surface is Interactive.
            deformableSauce.HitPosition.DistinctUntilChanged().Skip(1).Where(_ => deformableSauce.Interactive).Subscribe(pos =>
            {
                // Spreads are measured in the surface's local XZ plane, ignoring height.
                var localHit = deformableSauce.transform.InverseTransformPoint(pos);
                var localHit2d = new Vector2(localHit.x, localHit.z);
                // A hit within 0.0001 of a pending spread, of any surface, is dropped, so repeated
                // collisions at one spot do not queue duplicates.
                foreach (var deformSauceItem in DeformSauceList) {
                    if (Vector2.Distance(localHit2d, deformSauceItem.HitVector2) < 0.0001f) {
                        return;
                    }
                }
                // The entry keeps the current heighMap array; Origin and Previous replace that
                // array only while clearing this list, so an entry and its surface share one map.
                DeformSauceList.Add(new DeformSauce
                {
                    DeformableSauceComponent = deformableSauce,
                    HitPoint = localHit,
                    HitVector2 = localHit2d,
                    HeighMap = heighMap,
                    Option = option,
                    InverseBumpRange = inverseBumpRange,
                    VertexCount = mesh.vertexCount,
                });
                // Points the Low-performance window at the newest max + 1 entries; with fewer than
                // six entries it is negative and Update resets it to 0.
                index = DeformSauceList.Count - 1 - max;
                // Leaving Completed here lets the Completed subscription fire again later; Update
                // sets Idle when this spread finishes.
                deformableSauce.State.Value = SauceState.Transitioning;
            }).AddTo(Disposer).AddTo(deformableSauce.Disposer);

            // Marks the surface Completed once coverage reaches CompletePercentage.
            deformableSauce.CurrentPercentage.DistinctUntilChanged().Where(p => p >= deformableSauce.CompletePercentage).Subscribe(_ =>
            {
                deformableSauce.State.Value = SauceState.Completed;
            }).AddTo(Disposer).AddTo(deformableSauce.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Advances the pending spreads once per frame and retires those whose range has passed
    /// BumpRange.
    /// </summary>
    void Update()
    {
        if (DeformSauceList.Count > 0)
        {
            for (var i = 0; i < DeformSauceList.Count; i++)
            {
                // Entries outside the window keep their Range. As finished entries are removed the
                // count shrinks, and once index is past the end it resets to 0 so the oldest
                // entries run.
                if(QualitySettingsSystem.Performance.Value == DevicePerformance.Low) {
                    index = index < DeformSauceList.Count && index >= 0 ? index : 0;

                    if(i < index || i > index + max) {
                        continue;
                    }
                }
    
                var DeformSauceItem = DeformSauceList[i];
                // A spread finishes on the first frame its Range exceeds BumpRange; the snapshot
                // below becomes what Previous restores.
                if (DeformSauceItem.Range > DeformSauceItem.DeformableSauceComponent.BumpRange)
                {
                    CompletedDeformSauceList.Add(DeformSauceItem);
                    Array.Resize(ref DeformSauceItem.DeformableSauceComponent.PreviewMesh.vertices, DeformSauceItem.DeformableSauceComponent.CurrentMesh.vertices.Length);
                    for (var j = 0; j < DeformSauceItem.DeformableSauceComponent.CurrentMesh.vertices.Length; j++)
                    {
                        DeformSauceItem.DeformableSauceComponent.PreviewMesh.vertices[j] = DeformSauceItem.DeformableSauceComponent.CurrentMesh.vertices[j];
                    }
                    Array.Resize(ref DeformSauceItem.DeformableSauceComponent.PreviewMesh.colors, DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors.Length);
                    for (var j = 0; j < DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors.Length; j++)
                    {
                        DeformSauceItem.DeformableSauceComponent.PreviewMesh.colors[j] = DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j];
                    }
                    // PreviewPercentage takes the value before this spread, while the preview mesh
                    // already includes it.
                    DeformSauceItem.DeformableSauceComponent.PreviewPercentage = DeformSauceItem.DeformableSauceComponent.CurrentPercentage.Value;
                    var heightSum = 0f;
                    for(var j = 0; j < DeformSauceItem.HeighMap.Length; j++) {
                        heightSum += DeformSauceItem.HeighMap[j];
                    }
                    // Coverage is mean height as a share of BumpHeight: 4 vertices at BumpHeight
                    // 0.02 with heights 0.02, 0.02, 0 and 0 give 0.04 / 0.08 = 0.5. Reaching
                    // CompletePercentage runs the Completed handler during this write, before the
                    // state is set to Idle.
                    DeformSauceItem.DeformableSauceComponent.CurrentPercentage.Value = heightSum / (DeformSauceItem.DeformableSauceComponent.BumpHeight * DeformSauceItem.VertexCount);
                    DeformSauceItem.DeformableSauceComponent.State.Value = SauceState.Idle;
                }
                else
                {
                    // Range grows by SpreadSpeed units per second, so SpreadSpeed 1 with BumpRange
                    // 0.5 finishes after about half a second of frames.
                    DeformSauceItem.Range += DeformSauceItem.DeformableSauceComponent.SpreadSpeed * Time.deltaTime;
                    for (var j = 0; j < DeformSauceItem.DeformableSauceComponent.CurrentMesh.vertices.Length; j++)
                    {
                        // Downward-facing vertices count as full in the height map without moving,
                        // so each adds BumpHeight to the coverage sum.
                        if(Vector3.Dot(DeformSauceItem.DeformableSauceComponent.CurrentMesh.normals[j], Vector3.up) < 0)
                        {
                            DeformSauceItem.HeighMap[j] = DeformSauceItem.DeformableSauceComponent.BumpHeight;
                        }
                        else
                        {
                            DeformSauceItem.Vertice = DeformSauceItem.DeformableSauceComponent.CurrentMesh.vertices[j];
                            DeformSauceItem.Dist = Vector2.Distance(new Vector2(DeformSauceItem.Vertice.x, DeformSauceItem.Vertice.z), DeformSauceItem.HitVector2);
                            // Only vertices inside the growing range change, so sauce spreads
                            // outward from the hit over several frames.
                            if (DeformSauceItem.Dist < DeformSauceItem.Range)
                            {
                                // Coefficient falls from 1 at the hit to 0 at BumpRange: BumpRange
                                // 0.5 and distance 0.25 give 1 - 0.25 * 2 = 0.5.
                                DeformSauceItem.Coefficient = Mathf.Clamp01(1 - DeformSauceItem.Dist * DeformSauceItem.InverseBumpRange);
                                // A vertex below BumpHeight times coefficient is raised once by
                                // BumpHeight times the square root of the coefficient, capped at
                                // the room left under BumpHeight. With BumpHeight 0.02 and
                                // coefficient 0.5 the target is 0.01, and a vertex at 0 gains
                                // 0.0141.
                                if (DeformSauceItem.HeighMap[j] < DeformSauceItem.DeformableSauceComponent.BumpHeight * DeformSauceItem.Coefficient)
                                {
                                    DeformSauceItem.Incresement = Mathf.Clamp(DeformSauceItem.DeformableSauceComponent.BumpHeight * Mathf.Sqrt(DeformSauceItem.Coefficient), 0, DeformSauceItem.DeformableSauceComponent.BumpHeight - DeformSauceItem.HeighMap[j]);
                                    DeformSauceItem.Vertice.y += DeformSauceItem.Incresement;
                                    DeformSauceItem.DeformableSauceComponent.CurrentMesh.vertices[j] = DeformSauceItem.Vertice;
                                    DeformSauceItem.HeighMap[j] += DeformSauceItem.Incresement;
                                    // A clear vertex takes the surface color outright; a colored
                                    // one goes through the Blend extension with the surface color.
                                    DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j] =
                                       DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j] != Color.clear
                                       ? DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j].Blend(DeformSauceItem.DeformableSauceComponent.Color.Value)
                                       : DeformSauceItem.DeformableSauceComponent.Color.Value;
                                }
                                else if (DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j] != Color.clear)
                                {
                                    // Vertices already high enough only blend color, with a weight
                                    // of 1 - coefficient to the fourth: 0.9375 at coefficient 0.5
                                    // and 0 at the hit itself.
                                    DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j] = DeformSauceItem.DeformableSauceComponent.CurrentMesh.colors[j].Blend(DeformSauceItem.DeformableSauceComponent.Color.Value, (1 - Mathf.Pow(DeformSauceItem.Coefficient, 4)));
                                }
                            }
                        }
                    }
                    // One OnlyUpdateMesh push per entry per frame; colliders are refitted only on
                    // UpdateAll pushes.
                    DeformSauceItem.Option.SetValueAndForceNotify(DeformableSauceOption.OnlyUpdateMesh);
                }
            }
            // Finished entries are removed after the loop so indexes stay valid while iterating.
            foreach (var completedSauceItem in CompletedDeformSauceList)
            {
                DeformSauceList.Remove(completedSauceItem);
            }
            CompletedDeformSauceList.Clear();
        }
        else {
            // An empty queue resets the window start.
            index = 0;
        }
    }
}
