using System.Collections.Generic;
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

    /// <summary>
    /// Adds to parameters the current value of each parameter the animator's controller declares.
    /// </summary>
    public static void MapAnimatorToParameters(Animator animator, List<AnimatorParameter> parameters)
    {
        foreach (var parameter in animator.parameters)
        {
            parameters.Add(new AnimatorParameter(animator, parameter.nameHash, parameter.type));
        }
    }

    /// <summary>
    /// Writes the saved values back; triggers carry none and are left alone.
    /// </summary>
    public static void MapParametersToAnimator(Animator animator, List<AnimatorParameter> parameters)
    {
        foreach (var parameter in parameters)
        {
            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(parameter.parameterHash, (int)parameter.data);
                    break;

                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(parameter.parameterHash, (float)parameter.data);
                    break;

                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(parameter.parameterHash, (bool)parameter.data);
                    break;
            }
        }
    }
}
