/*
 * Data-only ECS component tagging an entity with one recipe type.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class RecipeTagComponent : ComponentBehaviour
{
    public RecipeType RecipeName;
}
