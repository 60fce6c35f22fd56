/*
 * Records an entity, a target GameObject and an OutsideFoodComponent container. The constructor
 * takes the container first, then the entity, then the GameObject.
 */
using AlphaECS;
using UnityEngine;

public class RecordIngredientAdd
{
    public IEntity Entity;
    public GameObject Target;
    public OutsideFoodComponent Container;
    
    public RecordIngredientAdd(OutsideFoodComponent container, IEntity entity, GameObject go)
    {
        Entity = entity;
        Target = go;
		Container = container;
	}
}
