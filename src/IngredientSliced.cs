/*
 * Wraps one IEntity that is passed to the constructor.
 */
using AlphaECS;
using UnityEngine;

public class IngredientSliced
{
    public IEntity Entity;

    public IngredientSliced(IEntity entity)
    {
        Entity = entity;
	}
}
