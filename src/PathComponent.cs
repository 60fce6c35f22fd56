/*
 * Data-only ECS component: an ordered waypoint list and a reactive current occupant.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class PathComponent : ComponentBehaviour
{
    /// <summary>
    /// Starts empty.
    /// </summary>
    public List<WaypointComponent> Waypoints = new List<WaypointComponent>();

    public TransformReactiveProperty CurrentOccupant;
}
