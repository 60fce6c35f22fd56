/*
 * ECS component holding two Vector3 points, Start and End, both freely settable.
 */
using AlphaECS.Unity;
using UnityEngine;

public class LineComponent : ComponentBehaviour
{
	public Vector3 Start { get; set; }
	public Vector3 End { get; set; }
}
