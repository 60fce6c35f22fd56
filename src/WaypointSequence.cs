/*
 * Abstract ScriptableObject whose subclasses build a DOTween Sequence from a system, a walker
 * entity and a WaypointComponent.
 */
using System;
using AlphaECS;
using DG.Tweening;
using UnityEngine;

[Serializable]
public abstract class WaypointSequence : ScriptableObject
{
	public abstract Sequence GetSequence(ISystem system, IEntity walkerEntity, WaypointComponent target);
}
