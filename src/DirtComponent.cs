/*
 * Holds a reactive flag for whether the object is dirty.
 */
using UniRx;
using AlphaECS.Unity;
using UnityEngine;

public class DirtComponent : ComponentBehaviour
{
	public BoolReactiveProperty IsDirty;
}
