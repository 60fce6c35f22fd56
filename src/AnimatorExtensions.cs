using UnityEngine;

public static class AnimatorExtensions
{
    /// <summary>
    /// The full path hash of the layer's current state.
    /// </summary>
    public static int State(this Animator animator, int layer)
    {
        return animator.GetCurrentAnimatorStateInfo(layer).fullPathHash;
    }
}
