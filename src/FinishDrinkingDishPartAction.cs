/*
 * Hides the object of the food an eater has caught, ending the drinking. Data that is not an
 * entity is ignored, and an entity without an EaterComponent only logs a warning.
 */
using AlphaECS;
using UnityEngine;

[CreateAssetMenu(menuName = "Delegate Action/Finish Drinking Dish Part")]
public class FinishDrinkingDishPartAction : DelegateAction {
  public override void Execute( object data ) {
    if ( data is IEntity ) {
      var entity = (IEntity) data;
      var eaterComponent = entity.GetComponent<EaterComponent>();
      
      if ( eaterComponent == null )
      {
        Debug.LogWarning("EXPECTED AN EATER COMPONENT. RETURNING.");
        return;
      }
      eaterComponent.CaughtFood.gameObject.SetActive( false );
    }
  }
}
