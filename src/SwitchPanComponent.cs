/*
 * Holds a heat type as a plain, non-reactive value.
 */
using AlphaECS.Unity;
using UnityEngine;

public class SwitchPanComponent : ComponentBehaviour
{
	public HeatType HeatType;
}
