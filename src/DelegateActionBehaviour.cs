using UnityEngine;

/// <summary>
/// Runs its DelegateAction with a StateMachineActionObject each time its state is entered.
/// </summary>
public class DelegateActionBehaviour : StateMachineBehaviour
{
    public DelegateAction Action;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Action.Execute(new StateMachineActionObject(animator));
    }
}
