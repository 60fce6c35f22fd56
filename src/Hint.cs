/*
 * Serialized hint entry tying a recipe, step and stage to a camera target tag and an enabler
 * preference.
 */
using System;
using UniRx;

[Serializable]
public class Hint {
	public RecipeType Recipe;
	public Step Step;
	public Stage Stage;
	public CameraTargetTag Target;
	public EnablerPreferenceReactiveProperty EnablerPreference;
}
