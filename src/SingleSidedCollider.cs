/*
 * Data-only ECS component with a main collider and separate entry and exit triggers.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SingleSidedCollider : ComponentBehaviour
{
    public Collider MainCollider;
    public Collider EntryTrigger;
    public Collider ExitTrigger;
}
