/*
 * Carries a Transform named SelectedRecipe, set by the constructor.
 */
using UnityEngine;

public class RecipeSelectedEvent
{
	public Transform SelectedRecipe;

	public RecipeSelectedEvent(Transform selectedRecipe)
	{
		SelectedRecipe = selectedRecipe;
	}
}
