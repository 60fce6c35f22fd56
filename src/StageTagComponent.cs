/*
 * Component holding a StepStage value that is hidden from the Inspector.
 */
using AlphaECS.Unity;
using UnityEngine;

public class StageTagComponent : ComponentBehaviour
{
	[HideInInspector]
	public StepStage State;
}
