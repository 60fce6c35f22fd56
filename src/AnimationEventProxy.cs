using UnityEngine;

/// <summary>
/// Published by AnimationEvents for each animation event its animator fires.
/// </summary>
public class AnimationEventProxy
{
    public Animator Animator;
    public AnimationEvent AnimationEvent;

    public AnimationEventProxy(Animator animator, AnimationEvent animationEvent)
    {
        Animator = animator;
        AnimationEvent = animationEvent;
    }
}
