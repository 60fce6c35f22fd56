/*
 * Tracks the current pasta package reactively, plus a package object, an inspector-hidden target
 * and axis, and the PourTweener and ReplyTweener handles.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using DG.Tweening;
using UnityEngine.Serialization;

using UniRx.Triggers;

public class PastaSelectorComponent : ComponentBehaviour
{
	public ReactiveProperty<PastaPackageComponent> CurrentPackage = new ReactiveProperty<PastaPackageComponent>();
    public GameObject PastaPackage;

    [HideInInspector]
	public GameObject Target;

    [HideInInspector]
    public Transform Axis;


    public Tweener PourTweener;
    public Tweener ReplyTweener;
}
