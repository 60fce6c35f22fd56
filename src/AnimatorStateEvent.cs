using UnityEngine;

/// <summary>
/// Published by AnimatorStateBehaviour for the state it is attached to.
/// </summary>
public class AnimatorStateEvent
{
    public Animator Animator;
    public AnimatorState State;
    public int PathHash;

    public AnimatorStateEvent(Animator animator, AnimatorState state, int pathHash)
    {
        Animator = animator;
        State = state;
        PathHash = pathHash;
    }
}
