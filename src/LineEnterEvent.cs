/*
 * Property bag with a target GameObject and a CanSlice flag, both filled after construction.
 */
using UnityEngine;

public class LineEnterEvent
{
	public LineEnterEvent() { }
	public GameObject Target { get; set; }
	public bool CanSlice { get; set; }
}
