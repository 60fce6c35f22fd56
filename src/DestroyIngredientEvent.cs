/*
 * Carries a single GameObject reference, taken by the constructor and stored publicly.
 */
using UnityEngine;

public class DestroyIngredientEvent
{
	public GameObject Ingredient;
	public DestroyIngredientEvent(GameObject ingredient)
	{
		Ingredient = ingredient;
	}
}
