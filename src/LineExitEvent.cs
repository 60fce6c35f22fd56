/*
 * Holds one target GameObject, assigned through its public setter after construction.
 */
using UnityEngine;

public class LineExitEvent
{
	public LineExitEvent() { }
	public GameObject Target { get; set; }
}
