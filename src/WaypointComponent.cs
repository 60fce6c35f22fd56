/*
 * Data-only ECS component holding a list of waypoint sequences.
 */
using System.Collections.Generic;
using UnityEngine;
using Sequence = DG.Tweening.Sequence;
using AlphaECS;
using AlphaECS.Unity;

public class WaypointComponent : ComponentBehaviour
{
	public List<WaypointSequence> Sequences = new List<WaypointSequence>();
}
