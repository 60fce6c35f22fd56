using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Data-only ECS component: a reactive water transform plus three tuning values with defaults.
/// </summary>
public class BuoyancyComponent : ComponentBehaviour
{
	/// <summary>
	/// Reactive, so subscribers see each reassignment of the water transform.
	/// </summary>
	public TransformReactiveProperty Water;
	public float Speed = 3f;
	public float UpDownScope = 0.15f;
	public float BuoyantIntensity = 0.12f;
}
