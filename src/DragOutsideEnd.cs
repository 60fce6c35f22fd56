/*
 * Carries the inventory entity passed to its constructor, stored in a public field.
 */
using AlphaECS;
using UnityEngine;

public class DragOutsideEnd
{
	public IEntity Inventory;

	public DragOutsideEnd(IEntity inventory)
	{
		Inventory = inventory;
	}
}
