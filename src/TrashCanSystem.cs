/*
 * Runs the trash cans. Each can's animator opens or closes as the camera moves, a small pool of
 * smoke effect instances is kept, and one smoke effect plays when an item lands in a can, followed
 * by destruction events for the can's contents. The pool is created when a recipe starts and
 * fades. It is destroyed and emptied when the camera idles on the cleaning target, and the
 * absorber handler lends instances out and returns them. All handlers share Pool and the two
 * scratch lists.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class TrashCanSystem : SystemBehaviour
{
    [Inject]
    StreamSystem StreamSystem { get; set; }
    [Inject]
    public InventoryEntities InventoryEntities { get; set; }
    public GameObject SmokePrefab;
    public Transform ParticleParent;
    /// <summary>
    /// Keyed by prefab, but SmokePrefab is the only key ever used. Each list holds inactive
    /// instances ready for reuse.
    /// </summary>
    Dictionary<GameObject, List<GameObject>> Pool = new Dictionary<GameObject, List<GameObject>>();
    List<GameObject> SelectedSmokeParticles = new List<GameObject>();
    /// <summary>
    /// Scratch list of scanned entries to drop from the pool, cleared after each use.
    /// </summary>
    List<GameObject> RemoveSmokeParticles = new List<GameObject>();
    IGroup trashCanEntities;
    const float DelayTime = 0.4f;
    const int WarmUpCount = 3;
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        trashCanEntities = CreateGroup(new HashSet<System.Type>
        {
            typeof(TrashCanComponent),
            typeof(Animator),
        });
    }
    public override void OnEnable()
    {
        base.OnEnable();

        StreamSystem.CameraStream.Subscribe(cc =>
        {
            // Every can opens only while the camera targets the trash bin and closes for any other
            // target.
            var isOpen = cc.CameraTarget.Value.Type == CameraTargetTag.TrashBin;
            foreach (var entity in trashCanEntities.Entities)
            {
                var animator = entity.GetComponent<Animator>();
                animator.SetBool(AnimatorParameters.IsOpen, isOpen);
            }
            if (cc.CameraTarget.Value.Type == CameraTargetTag.Cleaning && cc.State.Value == CameraState.Idle)
            {
                // Destroys every pooled instance with no delay. Clearing the pool means the next
                // recipe start builds a fresh set of instances.
                StartCoroutine(DestroyUtilities.Destroy(Pool.Values.ToList(), 0f));
                Pool.Clear();
            }

        }).AddTo(Disposer);

        // Null entities are ignored.
        StreamSystem.RecipeStartedAndFaded.Where(e => e != null).Subscribe(e =>
        {
            var recipeComponent = e.GetComponent<RecipeTagComponent>();
            if (SmokePrefab != null)
            {
                // Runs on the first recipe or after a cleaning clear, and warms up WarmUpCount
                // inactive instances created with this object's transform.
                if (!Pool.ContainsKey(SmokePrefab))
                {
                    var list = !Pool.ContainsKey(SmokePrefab) ? new List<GameObject>() : Pool[SmokePrefab];
                    for (var i = 0; i < WarmUpCount; i++)
                    {
                        var smokeObject = PrefabFactory.Instantiate(SmokePrefab, transform, true);
                        smokeObject.SetActive(false);
                        list.Add(smokeObject);
                    }
                    Pool.Add(SmokePrefab, list);
                }
                else
                {
                    // When the pool already exists, its instances are deactivated rather than
                    // recreated, and destroyed entries are skipped.
                    foreach (var smoke in Pool[SmokePrefab])
                    {
                        if (smoke != null)
                        {
                            smoke.SetActive(false);
                        }
                    }
                }
            }
        }).AddTo(Disposer);

        trashCanEntities.OnAdd().Subscribe(entity =>
        {
            var trashCanComponent = entity.GetComponent<TrashCanComponent>();

            trashCanComponent.Absorber.Items.ObserveAdd()
                .Subscribe((unused) =>
                {
                    // Stays null when no usable instance is found. In that case no smoke plays,
                    // but the events below are still published.
                    ParticleSystem particle = null;
                    // TryGetValue writes the pooled list into SelectedSmokeParticles, so later
                    // edits to that field change the pooled list itself. Without a SmokePrefab
                    // there is no pool to look in.
                    if (SmokePrefab != null && Pool.TryGetValue(SmokePrefab, out SelectedSmokeParticles))
                    {
                        // Takes the first entry that exists and has a ParticleSystem. Entries
                        // scanned before it, whether destroyed or lacking one, are queued for
                        // removal from the pool.
                        foreach (var smoke in SelectedSmokeParticles)
                        {
                            if (smoke != null)
                            {
                                particle = smoke.GetComponent<ParticleSystem>();
                                if (particle != null)
                                {
                                    break;
                                }
                            }
                            RemoveSmokeParticles.Add(smoke);
                        }

                        // Removal happens after the scan because a list cannot be modified while
                        // it is being enumerated.
                        foreach (var smoke in RemoveSmokeParticles)
                        {
                            SelectedSmokeParticles.Remove(smoke);
                        }
                        RemoveSmokeParticles.Clear();

                        if (particle != null)
                        {
                            particle.gameObject.SetActive(true);
                            // The chosen instance leaves the pool while it plays, so an item
                            // absorbed in the meantime takes another instance.
                            SelectedSmokeParticles.Remove(particle.gameObject);
                            Pool[SmokePrefab] = SelectedSmokeParticles;
                            // Moved under ParticleParent at its local origin, so the smoke plays
                            // at that spot.
                            particle.transform.SetParent(ParticleParent);
                            particle.transform.localPosition = Vector3.zero;
                            particle.Play();

                            // Puts the instance back in the pool after its first frame with
                            // isPlaying false, unless the pool was emptied meanwhile;
                            // FirstOrDefault ends the watch after that single return.
                            particle.ObserveEveryValueChanged(p => p.isPlaying).Where(b => !b).FirstOrDefault().Subscribe(
                                _ =>
                                {
                                    particle.gameObject.SetActive(false);
                                    if (Pool.ContainsKey(SmokePrefab))
                                        Pool[SmokePrefab].Add(particle.gameObject);
                                }).AddTo(Disposer);
                        }
                    }

                    // Every item still held by the absorber is announced, not only the one just
                    // added.
                    foreach (var item in trashCanComponent.Absorber.Items)
                    {
                        EventSystem.Publish(new DestroyIngredientEvent(item));
                    }

                    // A single event carries the transforms of all held items.
                    EventSystem.Publish(new ItemAddedToTrashCan(trashCanComponent.Absorber.Items.Select(item => item.gameObject.transform).ToArray()));
                }).AddTo(Disposer).AddTo(trashCanComponent.Disposer);
        }).AddTo(Disposer);
    }
}
