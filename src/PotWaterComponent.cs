/*
 * Data-only ECS component for pot water: animator, containers, volume and flow tuning, particles,
 * and links to water and temperature components.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class PotWaterComponent : ComponentBehaviour
{
	public Animator Animator;
	public Transform WaterContainer;

	/// <summary>
	/// Default start volume 0.12.
	/// </summary>
	public float WaterStartVolume = 0.12f;
	public WaterComponent Water;

	public float SteamPointOffset = 0.35f;
	public GameObject WaterFlow;
	/// <summary>
	/// Default flow speed 0.01.
	/// </summary>
	public float WaterFlowSpeed = 0.01f;

	public Transform WaterFluid;
	public ParticleSystem WaterParticle;
	public GameObject SteamParticle;

	public TemperatureComponent Temperature;
}
