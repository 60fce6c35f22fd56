/*
 * Data-only ECS component listing supported heat types.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SupportedHeatComponent : ComponentBehaviour
{
	/// <summary>
	/// Starts as an empty array, not null.
	/// </summary>
	public HeatType[] heatTypes = new HeatType[0];
}
