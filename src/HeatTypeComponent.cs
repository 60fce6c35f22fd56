/*
 * Holds a heat type inside a reactive property.
 */
using UnityEngine;
using AlphaECS.Unity;

public class HeatTypeComponent : ComponentBehaviour
{
	public HeatTypeReactiveProperty HeatType;
}
