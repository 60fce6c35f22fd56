/*
 * Carries an int coin amount in a property with a public getter and setter, first set by the
 * constructor.
 */
using UnityEngine;

public class CoinsAddedEvent
{
	public CoinsAddedEvent(int amount)
	{
		Amount = amount;
	}

	public int Amount { get; set; }
}
