using System;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// How far a food is cooked by each heat type; serialisable so its state can be copied with JsonUtility.
/// </summary>
public class HeatableComponent : ComponentBehaviour
{
	public float GrillSpeed = 1f;
	public float FrySpeed = 1f;
	public float BurnSpeed = 0.5f;
	public float BoilSpeed = 0.1f;
	public float SteamSpeed = 0.1f;

	public FloatReactiveProperty GrilledPercent;
	public FloatReactiveProperty FriedPercent;
	public FloatReactiveProperty BoiledPercent;
	public FloatReactiveProperty SteamedPercent;
	public FloatReactiveProperty BurntPercent;
	public FloatReactiveProperty CookedPercent;

	[NonSerialized] public HeaterComponentReactiveProperty Heater = new HeaterComponentReactiveProperty();
	[NonSerialized] public BoolReactiveProperty Heating = new BoolReactiveProperty();
	[NonSerialized] public Plane HeatPlane;
}
