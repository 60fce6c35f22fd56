/*
 * Eats down the food an eater has caught, one animation-driven step at a time. An animator state
 * passes a StateMachineActionObject, the entity is found through the animator's EntityBehaviour,
 * and Amount is taken from the caught food's PercentageRemaining.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine.Serialization;
using UnityEngine;

[CreateAssetMenu(menuName = "Delegate Action/Consume Dish Part")]
public class ConsumeDishPartAction : DelegateAction {
  /// <summary>
  /// Runs with the entity once the food reaches zero or below; it must be assigned for that step to
  /// work.
  /// </summary>
  [SerializeField] [FormerlySerializedAs( "FinishEatingAction" )] private DelegateAction FinishAction;
  /// <summary>
  /// Subtracted on each call. For example, 100 remaining with Amount 1 takes 100 calls, and 0.5
  /// remaining finishes on the next call.
  /// </summary>
  [SerializeField] private float Amount = 1f;

  public override void Execute( object data ) {
    if ( data is StateMachineActionObject ) {
      var actionObject = (StateMachineActionObject) data;
      var entity = actionObject.Animator.GetComponent<EntityBehaviour>().Entity;
      var eaterComponent = entity.GetComponent<EaterComponent>();
      
      if ( eaterComponent == null ) {
        Debug.LogWarning( "EXPECTED AN EATER COMPONENT. RETURNING." );
        return;
      }
      
      // With nothing caught there is nothing to eat, so the eater goes straight to swallowing.
      if ( eaterComponent.CaughtFood == null ) {
        Swallow( entity );
      }
      else {
        eaterComponent.CaughtFood.PercentageRemaining.Value -= Amount;
        if ( eaterComponent.CaughtFood.PercentageRemaining.Value <= 0 ) {
          Swallow( entity );
          FinishAction.Execute( entity );
        }
      }
    }
  }

  /// <summary>
  /// Switches the animator from eating to swallowing; an entity without an Animator component is
  /// left alone.
  /// </summary>
  private void Swallow( IEntity entity ) {
    var animator = entity.GetComponent<Animator>();
    if ( animator != null ) {
      animator.SetBool( AnimatorParameters.Swallow, true );
      animator.SetBool( AnimatorParameters.Eat, false );
    }
  }
}
