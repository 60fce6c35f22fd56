/*
 * Forwards an animator state callback as a TryCatchFoodEvent. The entity behind the animator's
 * EntityBehaviour is published on the event system, which is resolved from the Zenject project
 * container on first use and then cached.
 */
using AlphaECS;
using AlphaECS.Unity;
using Zenject;
using UnityEngine;

[CreateAssetMenu(menuName = "Delegate Action/Try Catch Food")]
public class TryCatchFood : DelegateAction {
  IEventSystem eventSystem;
  protected IEventSystem EventSystem {
      get {
          if (eventSystem == null) {
              eventSystem = ProjectContext.Instance.Container.Resolve<IEventSystem>();
          }
          return eventSystem;
      }
  }
  
  public override void Execute( object data ) {
    if ( data is StateMachineActionObject ) {
      var actionObject = (StateMachineActionObject) data;
      var entity = actionObject.Animator.GetComponent<EntityBehaviour>().Entity;
      EventSystem.Publish( new TryCatchFoodEvent( entity ) );
    }
    else {
      // For any other data, only this warning is logged and nothing is published.
      Debug.LogWarning( "EXPECTED A STATEMACHINE ACTION OBJECT" );
    }
  }
}
