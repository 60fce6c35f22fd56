/*
 * Holds patrol data: the patrol ways, the current way, an observable waypoint index, an observable
 * idle flag, an idle range and an OffWhilePatrol flag. Each PatrolWay is a serializable array of
 * waypoint transforms.
 */
using System;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
public class PatrolComponent : ComponentBehaviour {
    public bool OffWhilePatrol;
    public PatrolWay CurrentWay;
    public IntReactiveProperty WayPointIndex;
    public PatrolWay[] PatrolWays;
    public BoolReactiveProperty IsIdle;
    public RangedFloat IdleRange;
}

[Serializable]
public class PatrolWay
{
	public Transform[] WayPoints;
}
