/*
 * Wraps a single entity reference, given to the constructor and stored in a public field.
 */
using AlphaECS;
using UnityEngine;

public class CachedIngredientInstantiateEvent
{
    public IEntity Entity;

    public CachedIngredientInstantiateEvent(IEntity entity)
    {
        Entity = entity;
    }
}
