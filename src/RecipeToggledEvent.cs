/*
 * Carries a Vector3 in a field named SelectedRecipe, set by the constructor.
 */
using UnityEngine;

public class RecipeToggledEvent
{
    public Vector3 SelectedRecipe;

    public RecipeToggledEvent(Vector3 selectedRecipe)
    {
        SelectedRecipe = selectedRecipe;
    }
}
