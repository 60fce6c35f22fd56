using System.Linq;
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

    /// <summary>
    /// Whether the animator's controller declares a parameter with this hash.
    /// </summary>
    public static bool HasParameter(this Animator animator, int hash)
    {
        return animator.parameters.Any(p => p.nameHash == hash);
    }
}
