using AlphaECS;
using UnityEngine;
using Zenject;

/// <summary>
/// Publishes an AnimatorStateEvent when its state is entered, each time its normalized time passes
/// a whole number, and when it is left.
/// </summary>
public class AnimatorStateBehaviour : StateMachineBehaviour
{
    float normalizedTime;

    void Publish(Animator animator, AnimatorState state, AnimatorStateInfo stateInfo)
    {
        ProjectContext.Instance.Container.Resolve<IEventSystem>().Publish(new AnimatorStateEvent(animator, state, stateInfo.fullPathHash));
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        normalizedTime = stateInfo.normalizedTime;
        Publish(animator, AnimatorState.State, stateInfo);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Mathf.Floor(stateInfo.normalizedTime) > Mathf.Floor(normalizedTime))
        {
            Publish(animator, AnimatorState.NormalizedTime, stateInfo);
        }
        normalizedTime = stateInfo.normalizedTime;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Publish(animator, AnimatorState.Exit, stateInfo);
    }
}
