/*
 * Component with a reactive IsUnlocked flag that starts false.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class UnlockableComponent : ComponentBehaviour
{
	public BoolReactiveProperty IsUnlocked = new BoolReactiveProperty();
}
