using UnityEngine;

/// <summary>
/// What a DelegateActionBehaviour hands its action: the animator whose state ran it.
/// </summary>
public class StateMachineActionObject
{
    public Animator Animator;

    public StateMachineActionObject(Animator animator)
    {
        Animator = animator;
    }
}
