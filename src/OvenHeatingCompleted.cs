/*
 * Carries the heated items and a fraction clamped to 0..1, so a value of 1.4 is stored as 1.
 */
using AlphaECS;
using UnityEngine;

public class OvenHeatingCompleted
{
	public GameObject[] Items;
	public float Precent;
	public OvenHeatingCompleted(float precent, params GameObject[] items)
	{
		Items = items;
		Precent = Mathf.Clamp01(precent);
	}
}
