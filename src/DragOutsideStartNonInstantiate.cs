/*
 * Wraps one IEntity, copied from the constructor argument into a public field.
 */
using AlphaECS;
using UnityEngine;

public class DragOutsideStartNonInstantiate
{
	public IEntity Entity;

	public DragOutsideStartNonInstantiate(IEntity entity)
	{
		Entity = entity;
	}
}
