/*
 * Wraps a character entity in a read-only property assigned solely by the constructor.
 */
using AlphaECS;
using UnityEngine;

public class CharacterPreEnteredRestaurantEvent
{
	public CharacterPreEnteredRestaurantEvent(IEntity character)
	{
		Character = character;
	}

	public IEntity Character { get; private set; }
}
