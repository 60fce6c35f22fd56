/*
 * Component linking an UnlockableFX asset and a Renderer, plus a reactive HasSeen flag that starts
 * false.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class UnlockableFXComponent : ComponentBehaviour
{
	public UnlockableFX UnlockableFX;
	
	public Renderer Renderer;
	
	public BoolReactiveProperty HasSeen = new BoolReactiveProperty();
}
