/*
 * Carries one bool, CustomersRemaining, assigned from the constructor argument.
 */
using UnityEngine;

public class FinishedFeedingCycleEvent
{
	public bool CustomersRemaining;

	public FinishedFeedingCycleEvent(bool customersRemaining)
	{
		CustomersRemaining = customersRemaining;
	}
}
