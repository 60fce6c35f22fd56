/*
 * Replaces built-in gravity with a scaled gravity for entities that have a gravity scale component
 * and a rigidbody. Two parallel lists follow the group's entity order: entries are appended when
 * an entity is added and removed at the entity's group index when it leaves. Index i in each list
 * therefore belongs to the same entity. Each physics step applies gravity times the entity's scale
 * as an acceleration. Disabling the system turns built-in gravity back on and empties the lists.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class GravitySystem : SystemBehaviour
{
    private IGroup ScaledBodies;

    private List<GravityScaleComponent> gravityScaleComponents = new List<GravityScaleComponent>();
    private List<Rigidbody> rigidbodies = new List<Rigidbody>();

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        ScaledBodies = CreateGroup(typeof(GravityScaleComponent), typeof(Rigidbody));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        ScaledBodies
        .OnPreRemove()
        .Subscribe(entity =>
        {
            // The lists follow the group's order, so removing at the entity's group index keeps
            // both lists aligned with the group.
            var index = ScaledBodies.Entities.IndexOf(entity);

            gravityScaleComponents.RemoveAt(index);
            rigidbodies.RemoveAt(index);

        }).AddTo(Disposer);

        ScaledBodies
       .OnAdd()
       .Subscribe(entity =>
       {
           var gravityScale = entity.GetComponent<GravityScaleComponent>();
           var rb = entity.GetComponent<Rigidbody>();

           gravityScaleComponents.Add(gravityScale);
           rigidbodies.Add(rb);

           // Built-in gravity is turned off so that only the scaled force applied in FixedUpdate
           // acts.
           rb.useGravity = false;

       }).AddTo(Disposer);


    }

    void FixedUpdate()
    {
        for (int i = 0; i < ScaledBodies.Entities.Count; i++)
        {
            // This skips rigidbodies whose objects have been destroyed, because Unity's null check
            // is true for them.
            if(rigidbodies[i] != null)
            {
                // ForceMode.Acceleration ignores mass, so a scale of 0.5 gives half of
                // Physics.gravity on every body.
                rigidbodies[i].AddForce(Physics.gravity * gravityScaleComponents[i].Scale.Value, ForceMode.Acceleration);
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        for (int i = 0; i < ScaledBodies.Entities.Count; i++)
        {
            if (rigidbodies[i] != null)
            {
                rigidbodies[i].useGravity = true;
            }
        }

        gravityScaleComponents.Clear();
        rigidbodies.Clear();
    }

}
