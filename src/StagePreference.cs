/*
 * ScriptableObject asset that stores, per Step and Stage pair, a camera tag, an undo count and
 * nested lists. Each step holds targets, each target holds one behaviour per CameraState, and each
 * behaviour holds StageElement entries with a flag, a PanelTag and a custom name. Stages is hidden
 * from the default Inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "CustomPreferences/StagePreference")]
public class StagePreference : ScriptableObject
{
	[Serializable]
	public struct StageCamera
	{
		public CameraTargetTag Name;
	}

	[Serializable]
	public struct StageBehaviour
	{
		public bool Foldout;
		public CameraState State;
		public List<StageElement> Operations;
	}

	[Serializable]
	public struct StageTarget
	{
		public bool Foldout;
		public StageCamera Camera;
		public List<StageBehaviour> Behaviours;
		
		/// <summary>
		/// Seeds one behaviour for Transitioning and one for Idle, each with an empty operation
		/// list, so a new target starts with both states.
		/// </summary>
		public StageTarget(StageCamera Camera)
		{
			Foldout = false;
			
			this.Camera = Camera;
			Behaviours = new List<StageBehaviour>();
			Behaviours.Add(new StageBehaviour {State = CameraState.Transitioning, Operations = new List<StageElement>()});
			Behaviours.Add(new StageBehaviour {State = CameraState.Idle, Operations = new List<StageElement>()});
		}
	}

	[Serializable]
	public struct StageStep
	{
		public bool Foldout;
		public Step Step;
		public Stage Stage;
		public StageCamera Camera;
		public List<StageTarget> Targets;
		public int UndoStages;

		public StageStep(Step Step, Stage Stage)
		{
			Foldout = false;
			
			this.Step = Step;
			this.Stage = Stage;
			// The step gets a default camera, and its first target receives a copy of that same
			// value. Later changes to one do not affect the other.
			Camera = new StageCamera {};
			Targets = new List<StageTarget>();
			Targets.Add(new StageTarget(Camera));
			// New steps start with an UndoStages value of 1.
			UndoStages = 1;
		}
	}

	[Serializable]
	public struct StageElement
	{
		public bool isOn;
		public PanelTag Name;
		public string customName;
	}

	[HideInInspector]
	public List<StageStep> Stages = new List<StageStep>();
}
