/*
 * Event carrying one entity; AreaEffectorSystem restores that entity's rigidbody drag.
 */
using UnityEngine;
using AlphaECS;

public class UndoIngredientEvent
{
    public IEntity Entity;

    public UndoIngredientEvent(IEntity entity)
    {
        Entity = entity;
    }
}
