/*
 * Component holding one string named Trigger.
 */
using AlphaECS.Unity;
using DG.Tweening;
using UnityEngine;
using UniRx;

public class TapAnimationComponent : ComponentBehaviour
{
    public string Trigger;
}
