/*
 * Declares a serializable reactive property for PourState and a pour component: a reactive target,
 * distance, rotation, interval and duration settings, an item prefab and a swing range, plus
 * runtime pour item, raycast hit and state.
 */
using AlphaECS.Unity;
using UnityEngine;

using UnityEngine.Serialization;
using UniRx;
using System;

[Serializable]
public class PourStateReactiveProperty : ReactiveProperty<PourState>
{
	public PourStateReactiveProperty()
	{

	}

	public PourStateReactiveProperty(PourState initialValue) : base(initialValue)
	{

	}
}

public class PourComponent : ComponentBehaviour
{
	public GameObjectReactiveProperty Target = new GameObjectReactiveProperty();
	public float MaxDistance = 10f;
	/// <summary>
	/// Default is -165 on X and zero on the other axes.
	/// </summary>
	public Vector3 Rotate = new Vector3(-165f, 0f, 0f);
	public float Interval = 1f;
	public float Duration = 0.2f;
	public GameObject ItemPrefab;
	/// <summary>
	/// The inspector limits swing to -90 to 0; the default span is -30 to 0.
	/// </summary>
	[MinMaxRange(-90f, 0f)]
	public RangedFloat Swing = new RangedFloat(-30f, 0f);
	
	// 以下是运行时赋值
	[HideInInspector]
	public PourItemComponent PourItem;

    public RaycastHit HitInfo;
    public PourStateReactiveProperty State = new PourStateReactiveProperty();
}
