/*
 * Component holding a toggle name, an IsOn flag and a trigger string.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UnityEngine;
using UniRx;

public class ToggleAnimationComponent : ComponentBehaviour
{
	public string ToggleName;
	public bool IsOn;
	public string Trigger;
}
