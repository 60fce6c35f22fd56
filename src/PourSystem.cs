/*
 * Keeps a pool of hidden pour items for each item prefab and hands one out while a pour entity is
 * being dragged. When a recipe starts or restarts after its fade, every pooled item and every
 * active child of this object is destroyed. The pool is then rebuilt from pour entities that have
 * no recipe tag or carry that recipe's tag, and the animator events of each warmed-up item drive
 * the entity's pour state. For each pairing of a camera entity with a pour entity, starting a drag
 * takes a wrapper from the pool, and ending it returns the wrapper. The drag and release flags
 * also drive the item's pouring animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using Zenject;
using UnityEngine;

public class PourSystem : SystemBehaviour
{
    private IGroup PourEntities;
    private IGroup CameraEntities;

    /// <summary>
    /// Maps each item prefab to its idle wrapper objects; a wrapper leaves its list while it is the
    /// pour target and is added back when the drag target clears.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> Pool = new Dictionary<GameObject, List<GameObject>>();
    /// <summary>
    /// Holds only the current recipe's pour-entity subscription, so clearing it on the next recipe
    /// stops the old recipe filter from creating pool entries.
    /// </summary>
    private CompositeDisposable ItemDisposer = new CompositeDisposable();
    /// <summary>
    /// Receives the pool list through TryGetValue on each drag start, so it refers to the list
    /// stored in Pool itself.
    /// </summary>
    private List<GameObject> SelectedItems = new List<GameObject>();
    /// <summary>
    /// Scratch list for destroyed entries found ahead of the first live wrapper; it is emptied
    /// after each use.
    /// </summary>
    private List<GameObject> RemoveItems = new List<GameObject>();

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    /// <summary>
    /// Wrappers created per prefab when it is first seen; with one, a second entity sharing that
    /// prefab that starts dragging while the first wrapper is out finds an empty list.
    /// </summary>
    private const int WarmUpCount = 1;
    private const float RotateDuration = 0.4f;
    private const string PourPoint = "PourPoint";

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        PourEntities = CreateGroup(typeof(DragComponent), typeof(PourComponent));
        CameraEntities = CreateGroup(typeof(CameraComponent), typeof(Camera));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Observable.Merge(
            StreamSystem.RecipeStartedAndFaded.Where(e => e != null),
            StreamSystem.RecipeRestartedAndFaded.Where(e => e != null))
            .Subscribe(e =>
            {
                var recipeTag = e.GetComponent<RecipeTagComponent>();

                // Disposing the previous recipe's OnAdd subscription here keeps two recipe filters
                // from running at once.
                ItemDisposer.Clear();
                // Active children are the wrappers currently handed out as targets, since those
                // were removed from their pool list; pooled wrappers stay inactive, so the two
                // destroy loops do not overlap.
                var activeItems = new List<GameObject>();
                for (var i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i).gameObject;
                    if (child.activeSelf)
                    {
                        activeItems.Add(child);
                    }
                }
                // ToList copies the values before iterating; Unity's Destroy takes effect at the
                // end of the frame.
                foreach (var pooledItems in Pool.Values.ToList())
                {
                    foreach (var item in pooledItems)
                    {
                        UnityEngine.Object.Destroy(item);
                    }
                }
                foreach (var item in activeItems)
                {
                    UnityEngine.Object.Destroy(item);
                }

                Pool.Clear();

                // With recipe name A, an entity tagged B is ignored, while an untagged entity or
                // one tagged A gets its prefab pooled.
                PourEntities
                    .OnAdd()
                    .Where(entity => !entity.HasComponent<RecipeTagComponent>()
                        || (entity.HasComponent<RecipeTagComponent>() && entity.GetComponent<RecipeTagComponent>().RecipeName == recipeTag.RecipeName))
                    .Select(entity => entity.GetComponent<PourComponent>())
                    .Where(p => p.ItemPrefab != null)
                    .Subscribe(p =>
                    {
                        if (!Pool.ContainsKey(p.ItemPrefab))
                        {
                            var list = !Pool.ContainsKey(p.ItemPrefab) ? new List<GameObject>() : Pool[p.ItemPrefab];

                            for (var i = 0; i < WarmUpCount; i++)
                            {
                                // The empty wrapper named after the prefab is what the pool stores
                                // and activates; the instantiated item is its first child, which
                                // the drag path reads back with GetChild(0).
                                var go = new GameObject(p.ItemPrefab.name);

                                p.PourItem = PrefabFactory.Instantiate(p.ItemPrefab, null, true).GetComponent<PourItemComponent>();
                                p.PourItem.transform.SetParent(go.transform);
                                go.transform.SetParent(transform, false);
                                go.SetActive(false);

                                list.Add(go);

                                // This subscription is added only to Disposer, so a recipe switch
                                // does not dispose it.
                                var animator = p.PourItem.GetComponent<Animator>();
                                EventSystem.OnEvent<AnimatorStateEvent>()
                                    .Where(evt => evt.Animator == animator)
                                    .ObserveOnMainThread()
                                    .Subscribe(evt =>
                                    {
                                        // Leaving Idle or Selected resets the state to None, and
                                        // leaving Start sets Start. A normalized-time report in
                                        // Loop sets Completed with a forced notify, so each report
                                        // reaches subscribers even when the value is already
                                        // Completed.
                                        if (evt.State == AnimatorState.Exit
                                            && evt.PathHash == PourableItemStates.Idle)
                                        {
                                            p.State.Value = PourState.None;
                                        }
                                        if (evt.State == AnimatorState.Exit
                                            && evt.PathHash == PourableItemStates.Selected)
                                        {
                                            p.State.Value = PourState.None;
                                        }
                                        if (evt.State == AnimatorState.Exit
                                            && evt.PathHash == PourableItemStates.Start)
                                        {
                                            p.State.Value = PourState.Start;
                                        }
                                        if (evt.State == AnimatorState.NormalizedTime
                                            && evt.PathHash == PourableItemStates.Loop)
                                        {
                                            p.State.SetValueAndForceNotify(PourState.Completed);
                                        }
                                    })
                                    .AddTo(Disposer);
                            }

                            Pool.Add(p.ItemPrefab, list);
                        }
                        else
                        {
                            var items = Pool[p.ItemPrefab];

                            // Between recipes, change all objects to be attached to this
                            foreach (var item in items)
                            {
                                if(item != null)
                                {
                                    item.transform.SetParent(transform);
                                    item.SetActive(false);
                                }
                            }
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(ItemDisposer);
            })
            .AddTo(Disposer);

        // SelectMany runs the setup for each pour entity added once a camera entity exists; it
        // is also run again for every pour entity seen so far whenever a new camera entity is
        // added.
        CameraEntities
            .OnAdd()
            .SelectMany(_ => PourEntities.OnAdd(), (cameraEntity, pourEntity) =>
            {
                var dragComponent = pourEntity.GetComponent<DragComponent>();
                var pourComponent = pourEntity.GetComponent<PourComponent>();
                var camera = cameraEntity.GetComponent<Camera>();

                var animationDisposer = new CompositeDisposable();

                dragComponent.DestroyTargetAfterReleaseFalse = false;
                dragComponent.RenderTouchObjectWhileDragging = false;

                // When camera navigation reports Idle while an item is held, dragging is stopped.
                EventSystem.OnEvent<StageNavigationEvent>()
                    .Where(e => e.CameraState == CameraState.Idle && dragComponent.Target.Value != null)
                    .Subscribe(_ =>
                    {
                        dragComponent.Dragging.Value = false;
                    })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer);


                // Mirrors the pour target into the drag target; DistinctUntilChanged ends the
                // round trip when the drag-target handler below sets the pour target back to null.
                pourComponent.Target
                    .DistinctUntilChanged()
                    .Subscribe(t =>
                    {
                        dragComponent.Target.Value = t;

                        if (t != null)
                        {
                            // The empty subscription matters for its DoOnCancel: clearing
                            // animationDisposer when the target becomes null disposes it, which
                            // resets State to None.
                            pourComponent.State
                                .DistinctUntilChanged()
                                .DoOnCancel(() => pourComponent.State.Value = PourState.None)
                                .Subscribe(s =>
                                {
                                })
                                .AddTo(Disposer)
                                .AddTo(pourComponent.Disposer)
                                .AddTo(animationDisposer);
                        }
                        else
                        {
                            animationDisposer.Clear();
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer)
                    .AddTo(pourComponent.Disposer);

                dragComponent.Target
                    .DistinctUntilChanged()
                    .Where(t => t == null)
                    .Subscribe(unused =>
                    {
                        // Returns the held wrapper by hiding it, adding it back to its prefab list
                        // and clearing the pour target, which in turn clears animationDisposer
                        // through the handler above.
                        if (pourComponent.Target.Value != null)
                        {
                            var go = pourComponent.Target.Value;
                            go.SetActive(false);
                            // A recipe change that cleared the pool leaves no entry for the
                            // prefab; the wrapper is then destroyed with the old pool.
                            if (Pool.ContainsKey(pourComponent.ItemPrefab))
                                Pool[pourComponent.ItemPrefab].Add(go);
                            pourComponent.Target.Value = null;
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer)
                    .AddTo(pourComponent.Disposer);

                // Dragging changes and per-frame polled changes of Release are merged, and
                // whichever value arrived last is written to IsPouring; an inactive or disabled
                // animator is skipped.
                Observable.Merge(
                    dragComponent.Dragging
                        .DistinctUntilChanged(),
                    dragComponent.ObserveEveryValueChanged(dc => dc.Release))
                    .Where(b => pourComponent.ItemPrefab != null && pourComponent.PourItem != null)
                    .Subscribe(isDragging =>
                    {
                        var animator = pourComponent.PourItem.GetComponent<Animator>();

                        if (animator.isActiveAndEnabled)
                        {
                            animator.SetBool(AnimatorParameters.IsPouring, isDragging);
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer)
                    .AddTo(pourComponent.Disposer);

                dragComponent.Dragging
                    .DistinctUntilChanged()
                    .Where(b => b && pourComponent.ItemPrefab != null)
                    .Subscribe(unused => 
                    {
                        GameObject go = null;
                        // Takes the first live wrapper in the list; destroyed entries before it
                        // compare equal to null and are dropped, while later entries are left
                        // unchecked. For a list of [destroyed, w1, w2], the destroyed entry is
                        // removed and w1 is handed out, leaving [w2].
                        if (Pool.TryGetValue(pourComponent.ItemPrefab, out SelectedItems))
                        {
                            foreach (var entry in SelectedItems)
                            {
                                if (entry != null)
                                {
                                    go = entry;
                                    break;
                                }
                                else
                                {
                                    RemoveItems.Add(entry);
                                }
                            }

                            foreach (var entry in RemoveItems)
                            {
                                SelectedItems.Remove(entry);
                            }

                            RemoveItems.Clear();

                            // The item is turned to the pour entity's rotation before the wrapper
                            // becomes the target and is shown; with no live wrapper the drag goes
                            // on with no target.
                            if (go != null)
                            {
                                pourComponent.PourItem = go.transform.GetChild(0).GetComponent<PourItemComponent>();
                                pourComponent.PourItem.transform.rotation = pourComponent.transform.rotation;
                                pourComponent.Target.Value = go;
                                go.SetActive(true);
                                SelectedItems.Remove(go);
                                Pool[pourComponent.ItemPrefab] = SelectedItems;
                            }
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(dragComponent.Disposer)
                    .AddTo(pourComponent.Disposer);

                // The selector's value is discarded; the empty Subscribe keeps each pairing's
                // setup running until Disposer is disposed.
                return true;
            })
            .Subscribe()
            .AddTo(Disposer);
    }
}

/// <summary>
/// Full-path hashes of the item animator's Base Layer states, matched against the path hashes of
/// AnimatorStateEvent.
/// </summary>
public static class PourableItemStates
{
    public static int Idle = Animator.StringToHash("Base Layer.Idle");
    public static int Selected = Animator.StringToHash("Base Layer.Selected");
    public static int Start = Animator.StringToHash("Base Layer.Start");
    public static int Loop = Animator.StringToHash("Base Layer.Loop");
    public static int End = Animator.StringToHash("Base Layer.End");
}
