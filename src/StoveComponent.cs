/*
 * Data-only ECS component for a stove: anchor, fire, button, light and materials, tuning angle,
 * maximum heat, reactive heat and a heat distance.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class StoveComponent : ComponentBehaviour
{
	public MovableTargetComponent CookerAnchor;
	public ParticleSystem Fire;
	public Transform Button;
	public Transform Light;
	public Material[] LightMaterials;
	public float TuningAngle;
	public float maxHeat;
	/// <summary>
	/// Not created here, unlike most reactive properties in these components.
	/// </summary>
	public FloatReactiveProperty stoveHeat;
	/// <summary>
	/// Defaults to 0.5.
	/// </summary>
	public float stoveHeatDistance = 0.5f;
}
