/*
 * Holds toggle options and Animators; both arrays start empty rather than null.
 */
using UnityEngine;
using AlphaECS.Unity;

public class AnimatorToggleComponent : ComponentBehaviour
{
	public AnimatorToggleOption[] Options = new AnimatorToggleOption[0];
	public Animator[] Animators = new Animator[0];
}
