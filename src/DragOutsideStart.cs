/*
 * Carries one entity, passed to the constructor and stored in a public field.
 */
using AlphaECS;
using UnityEngine;

public class DragOutsideStart
{
	public IEntity Entity;

	public DragOutsideStart(IEntity entity)
	{
		Entity = entity;
	}
}
