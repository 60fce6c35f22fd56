/*
 * Holds one target GameObject given to the constructor.
 */
using UnityEngine;

public class SauceAdded
{
	public GameObject Target;

	public SauceAdded(GameObject target)
	{
		Target = target;
	}
}
