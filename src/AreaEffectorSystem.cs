/*
 * While a rigidbody on a listed layer is inside an active effector's trigger, its drag and angular
 * drag are swapped for the effector's values, and after a second it is frozen as kinematic. For
 * each entity joining the group, OnEnable ties the StageToggle to the effector's active state and
 * trigger enter and exit to TryAddBody and TryRemoveBody. It also ties the interactable's
 * selection to restoring or reapplying drag, and undo events and trigger disable to restoring it.
 * CachedValues is the shared record of affected bodies and their original drag pair, and every
 * restore reads it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using AlphaECS;
using AlphaECS.Unity;

public static class LayerMaskExtensions
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        // Tests the layer's bit: OR-ing it in leaves the mask unchanged only if the bit is already
        // set. For example, mask 0b0100 with layer 2 gives true, while layer 1 gives 0b0110, so
        // false.
        return (mask == (mask | (1 << layer)));
    }
}

public class AreaEffectorSystem : SystemBehaviour
{
    IGroup AreaEffectors;

    /// <summary>
    /// Maps each affected body to its original drag at index 0 and angular drag at index 1. One
    /// dictionary serves every effector in this system, so one effector's selection changes also
    /// reach bodies cached by another.
    /// </summary>
    Dictionary<Rigidbody, List<float>> CachedValues = new Dictionary<Rigidbody, List<float>>();
    /// <summary>
    /// Delay before bodies are made kinematic, both after they enter and after the interactable is
    /// released.
    /// </summary>
    TimeSpan kinematicTimer = TimeSpan.FromSeconds(1f);

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // Entities need both components, so an effector without a StageToggle is never wired up.
        AreaEffectors = CreateGroup(new Type[] { typeof(AreaEffectorComponent), typeof(StageToggle) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        AreaEffectors.OnAdd()
        .Subscribe((entity) =>
        {
            var areaEffector = entity.GetComponent<AreaEffectorComponent>();
            var stage = entity.GetComponent<StageToggle>();

            // Activate/Deactivate the AreaEffector Object
            stage.isOn
                .DistinctUntilChanged()
                .Subscribe((isOn) => { areaEffector.gameObject.SetActive(isOn); })
                .AddTo(Disposer).AddTo(stage.Disposer);

            // Mimic the force as the object is being dragged by the player
            var interactable = areaEffector.InteractableArea;
            // Pending timer that freezes cached bodies after release. Each selection change
            // disposes it first, so reselecting within one second cancels the freeze.
            IDisposable kinematicSequence = null;
            if (interactable != null)
            {
                // May be null; then no restored body counts as being dragged.
                var dragItem = areaEffector.InteractableArea.GetComponent<DragItemComponent>();

                interactable.IsSelected
                    .DistinctUntilChanged()
                    .Subscribe((isSelected) =>
                    {
                        if (kinematicSequence != null)
                            kinematicSequence.Dispose();

                        if (isSelected)
                        {
                            //revert to cached values
                            foreach (var kvp in CachedValues)
                            {
                                // On selection a body stays kinematic only if some drag table
                                // entry points at its transform; otherwise it is handed back to
                                // physics.
                                var dragging = false;

                                if (dragItem != null && dragItem.DragItemTable.Count > 0)
                                {
                                    if (dragItem.DragItemTable.Any(pair =>
                                    {
                                        var data = pair.Value;
                                        return data.Rigidbody != null && data.Rigidbody.transform == kvp.Key.transform;
                                    }))
                                    {
                                        dragging = true;
                                    }
                                }
                                
                                // Indexes 0 and 1 follow the order in which TryAddBody stored the
                                // pair.
                                kvp.Key.drag = CachedValues[kvp.Key][0];
                                kvp.Key.angularDrag = CachedValues[kvp.Key][1];
                                kvp.Key.isKinematic = dragging; //Set it to true only if it is being dragged already, else set it to false
                            }
                        }
                        else
                        {
                            //Apply the area effector values to all the cached bodies
                            foreach (var kvp in CachedValues)
                            {
                                kvp.Key.drag = areaEffector.Drag;
                                kvp.Key.angularDrag = areaEffector.AngularDrag;
                            }

                            //Set Kinematic in a second
                            kinematicSequence = Observable.Timer(kinematicTimer)
                            .Subscribe((_) =>
                            {
                                foreach (var kvp in CachedValues)
                                    kvp.Key.isKinematic = true;
                            }).AddTo(Disposer);
                        }
                    }).AddTo(Disposer)
                    .AddTo(areaEffector.Disposer);
            }

            // Several colliders of one body entering still cause a single override, because
            // TryAddBody skips bodies already cached.
            areaEffector.TriggerArea.OnTriggerEnterAsObservable()
                .Subscribe((collider) =>
                {
                    TryAddBody(areaEffector, collider);
                })
                .AddTo(Disposer).AddTo(areaEffector.Disposer);

            areaEffector.TriggerArea.OnTriggerExitAsObservable()
                .Subscribe((collider) =>
                {
                    // attachedRigidbody is null for a destroyed body or a collider without one;
                    // TryRemoveBody then prunes destroyed keys instead.
                    TryRemoveBody(areaEffector, collider.attachedRigidbody);
                })
                .AddTo(Disposer).AddTo(areaEffector.Disposer);

            // TakeWhile ends the subscription once the effector is destroyed, and Where skips
            // events while it is inactive.
            EventSystem.OnEvent<UndoIngredientEvent>()
                .TakeWhile((_) => areaEffector != null)
                .Where((_) => areaEffector.gameObject.activeSelf)
                .Subscribe((e) =>
                {
                    // Undoing an ingredient restores drag on the first rigidbody under the
                    // entity's first view transform, if that body is cached.
                    if (e.Entity.HasComponent<ViewComponent>())
                    {
                        var view = e.Entity.GetComponent<ViewComponent>();
                        if (view.Transforms.Count == 0)
                            return;

                        var currentTransform = view.Transforms[0];
                        if (currentTransform == null)
                            return;

                        //Renable rigidbody stuff
                        var rb = currentTransform.GetComponentInChildren<Rigidbody>();
                        if (rb == null)
                            return;

                        TryRemoveBody(areaEffector, rb);
                    }
                })
                .AddTo(Disposer);

            // Restores drag on every cached body still alive and then empties the cache, so bodies
            // entering after re-enabling cache fresh originals. Kinematic state is not touched
            // here.
            areaEffector.TriggerArea.OnDisableAsObservable()
                .Subscribe((_) =>
                {
                    foreach (var kvp in CachedValues)
                    {
                        if (kvp.Key == null)
                            continue;

                        kvp.Key.drag = CachedValues[kvp.Key][0];
                        kvp.Key.angularDrag = CachedValues[kvp.Key][1];
                    }

                    //We need to clear this because it gets destroyed along with stage
                    CachedValues.Clear();
                })
                .AddTo(Disposer).AddTo(areaEffector.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Caches and overrides drag for a newly entering body, then schedules the delayed freeze. It
    /// does nothing while the effector is inactive.
    /// </summary>
    void TryAddBody(AreaEffectorComponent areaEffector, Collider collider)
    {
        if (!areaEffector.gameObject.activeSelf)
            return;

        var attachedRigidbody = collider.attachedRigidbody;
        //Cache original value and applies new ones
        if (attachedRigidbody == null)
            return;

        //We don't want to affect the object again
        if (CachedValues.ContainsKey(attachedRigidbody))
            return;

        // Bodies on layers outside the mask keep their own drag.
        if (!areaEffector.Layers.Contains(attachedRigidbody.gameObject.layer))
            return;

        CachedValues.Add(attachedRigidbody, new List<float>() { attachedRigidbody.drag, attachedRigidbody.angularDrag });
        attachedRigidbody.drag = areaEffector.Drag;
        attachedRigidbody.angularDrag = areaEffector.AngularDrag;

        // After one second the body is frozen only if the interactable is not selected and the
        // trigger bounds still overlap the collider. TakeWhile drops the check if the effector,
        // interactable or body is gone.
        Observable.Timer(kinematicTimer)
                .TakeWhile((_) => areaEffector != null && areaEffector.InteractableArea != null && attachedRigidbody != null)
                .Where((_) => !areaEffector.InteractableArea.IsSelected.Value && areaEffector.TriggerArea.bounds.Intersects(collider.bounds))
                .Subscribe((_) =>
                    {
                        attachedRigidbody.isKinematic = true;
                    })
                .AddTo(Disposer).AddTo(areaEffector.Disposer);

        // A destroyed body compares equal to null, so this call takes the pruning path in
        // TryRemoveBody.
        attachedRigidbody.OnDestroyAsObservable()
            .Subscribe((_) => TryRemoveBody(areaEffector, attachedRigidbody))
            .AddTo(Disposer)
            .AddTo(areaEffector.Disposer);
    }

    /// <summary>
    /// Restores and uncaches one body. Given null, it instead removes every key whose object has
    /// been destroyed.
    /// </summary>
    void TryRemoveBody(AreaEffectorComponent areaEffector, Rigidbody attachedRigidbody)
    {
        if (attachedRigidbody == null)
        {
            // Walking backwards keeps the positions of entries not yet visited valid after a
            // removal.
            for (var i = CachedValues.Count - 1; i >= 0; i--)
            {
                var element = CachedValues.ElementAt(i);
                if (element.Key == null)
                    CachedValues.Remove(CachedValues.ElementAt(i).Key);
            }

            return;
        }

        if (!CachedValues.ContainsKey(attachedRigidbody))
            return;

        // Values come from the cache entry, so restoring twice is harmless: the second call finds
        // no entry.
        attachedRigidbody.drag = CachedValues[attachedRigidbody][0];
        attachedRigidbody.angularDrag = CachedValues[attachedRigidbody][1];

        CachedValues.Remove(attachedRigidbody);
    }
}
