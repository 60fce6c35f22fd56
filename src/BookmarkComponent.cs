/*
 * Component linking an entity to one target recipe container.
 */
using UnityEngine;
using AlphaECS.Unity;

public class BookmarkComponent : ComponentBehaviour
{
    public RecipeContainerComponent TargetRecipe;
}
