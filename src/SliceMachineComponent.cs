/*
 * Member-less ECS component; its presence is its only content.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using DG.Tweening;

public class SliceMachineComponent : ComponentBehaviour
{
}
