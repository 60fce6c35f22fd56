using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// A pan, pot or grill that passes its heat source's heat on to the food in its absorbers.
/// </summary>
public class HeaterComponent : ComponentBehaviour
{
	public HeatType[] SupportedHeatTypes = new HeatType[0];
	public HeatTypeReactiveProperty HeatType;
	public TransformReactiveProperty HeatSource;
	public FloatReactiveProperty HeatIntensity;
	public float HeatConductivity = 1f;
	public float HeatInterval = 0.1f;
	public float HeatRadius;
	/// <summary>
	/// Food closer than this to the plane through HeatOrigin is grilled or fried.
	/// </summary>
	public float HeatDepth;
	public Transform HeatOrigin;
	public Transform FirePlane;
	[HideInInspector] public AbsorberComponent[] Absorbs;
}
