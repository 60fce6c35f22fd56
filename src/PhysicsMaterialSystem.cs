/*
 * Swaps the physics material of colliders that enter an effector's trigger area for the effector's
 * own material, and puts the earlier material back when they leave or when the trigger area is
 * disabled. Every effector entity shares one dictionary keyed by collider. An entry both marks a
 * collider as held and stores the material to restore. Each subscription is tied to both the
 * system's and the effector's disposers, so disposing either one ends it.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class PhysicsMaterialSystem : SystemBehaviour
{
    IGroup PhysicsMaterialEffectors;
    /// <summary>
    /// Keyed by collider, so a collider holds at most one saved material at a time, whichever
    /// effector set it.
    /// </summary>
    Dictionary<Collider, PhysicMaterial> CachedValues = new Dictionary<Collider, PhysicMaterial>();

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        PhysicsMaterialEffectors = CreateGroup(typeof(PhysicsMaterialEffectorComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        PhysicsMaterialEffectors.OnAdd().Subscribe(entity =>
        {
            var physicsMaterialEffector = entity.GetComponent<PhysicsMaterialEffectorComponent>();
            physicsMaterialEffector.TriggerArea.OnTriggerEnterAsObservable().Subscribe(collider =>
            {
                // A collider already held, by this or any other effector, is left alone. The first
                // effector it enters wins, and its saved material is never overwritten by an
                // effector's own material.
                if (CachedValues.ContainsKey(collider)) return;
                // Layers is matched against the collider's layer number, so colliders on unlisted
                // layers keep their material.
                if (!physicsMaterialEffector.Layers.Contains(collider.gameObject.layer)) return;

                CachedValues.Add(collider, collider.material);
                collider.sharedMaterial = physicsMaterialEffector.PhysicMaterial;

            }).AddTo(Disposer).AddTo(physicsMaterialEffector.Disposer);

            physicsMaterialEffector.TriggerArea.OnTriggerExitAsObservable().Subscribe(collider =>
            {
                if (!CachedValues.ContainsKey(collider)) return;

                // Restores only if this effector's material is still applied, leaving any material
                // set meanwhile in place; a collider held by another effector keeps its entry.
                if(collider.sharedMaterial == physicsMaterialEffector.PhysicMaterial)
                {
                    collider.sharedMaterial = CachedValues[collider];
                    CachedValues.Remove(collider);
                }

            }).AddTo(Disposer).AddTo(physicsMaterialEffector.Disposer);

            physicsMaterialEffector.TriggerArea.OnDisableAsObservable().Subscribe(_ =>
            {
                // ToList copies the entries first because the loop removes from the dictionary it
                // walks. Colliders destroyed since entering compare equal to null under Unity's
                // equality and are skipped.
                foreach (var pair in CachedValues.ToList())
                {
                    if (pair.Key == null) continue;

                    // Only this effector's entries are dropped; colliders held by other effectors
                    // keep theirs.
                    if (pair.Key.sharedMaterial == physicsMaterialEffector.PhysicMaterial)
                    {
                        pair.Key.sharedMaterial = CachedValues[pair.Key];
                        CachedValues.Remove(pair.Key);
                    }
                }

            }).AddTo(Disposer).AddTo(physicsMaterialEffector.Disposer);

        }).AddTo(Disposer);
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }
}
