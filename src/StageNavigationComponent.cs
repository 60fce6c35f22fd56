/*
 * Declares a concrete, serializable ReactiveProperty subclass for StepStage, with empty and
 * initial-value constructors. The component uses it to expose its current stage reactively,
 * alongside a StagePreference asset reference.
 */
using System;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;

[Serializable]
public class StepStageReactiveProperty : ReactiveProperty<StepStage>
{
	public StepStageReactiveProperty()
	{
	}

	public StepStageReactiveProperty(StepStage initialValue) : base(initialValue)
	{
	}
}

/// <summary>
/// A new instance starts with a fresh property holding StepStage's default value.
/// </summary>
public class StageNavigationComponent : ComponentBehaviour
{
	public StepStageReactiveProperty CurrentStage = new StepStageReactiveProperty();
	public StagePreference Preference;
}
