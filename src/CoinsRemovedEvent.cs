/*
 * Carries an int Amount in a public field, assigned by the constructor.
 */
using UnityEngine;

public class CoinsRemovedEvent
{
	public int Amount;

	public CoinsRemovedEvent(int amount)
	{
		Amount = amount;
	}
}
