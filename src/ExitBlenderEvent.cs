/*
 * Carries an inventory entity, an entity array and a GameObject. The constructor takes the
 * inventory first, and its pieces argument fills Entities.
 */
using AlphaECS;
using UnityEngine;

public class ExitBlenderEvent
{
	public IEntity[]  Entities;
	public IEntity Inventory;
	public GameObject Piece;
	public ExitBlenderEvent(IEntity inventory,IEntity[] pieces, GameObject piece)
	{
		Entities = pieces;
		Inventory = inventory;
		Piece = piece;
	}
}
