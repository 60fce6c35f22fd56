/*
 * Concrete, serializable ReactiveProperty subclass for WaypointComponent. It has an empty
 * constructor and one that takes an initial value.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using DG.Tweening;
using UniRx;

[System.Serializable]
public class WaypointComponentReactiveProperty : ReactiveProperty<WaypointComponent>
{
	public WaypointComponentReactiveProperty()
	{}

	public WaypointComponentReactiveProperty(WaypointComponent initialValue) : base(initialValue)
	{}
}
