/*
 * Caches the Animator state hashes for the Enabling and Disabling states, computed once from their
 * command names.
 */
using UnityEngine;

public static class EnablableStateHashes
{
   public static int Enabling = Animator.StringToHash(AnimatorCommandData.AsString(AnimatorCommands.Enabling));
   public static int Disabling = Animator.StringToHash(AnimatorCommandData.AsString(AnimatorCommands.Disabling));
}
