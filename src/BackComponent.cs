/*
 * ECS component holding a StageToggle, a reactive IsUndoing flag and an Image reference.
 */
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BackComponent : ComponentBehaviour
{
	public StageToggle Toggle;
	public BoolReactiveProperty IsUndoing;
	
	public Image InputBlocker;
}
