/*
 * Component holding an observable collection of StageToggle items that starts empty.
 */
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class StageToggleGroup : ComponentBehaviour
{
	public ReactiveCollection<StageToggle> collection = new ReactiveCollection<StageToggle> {};
}
