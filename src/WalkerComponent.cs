/*
 * Holds a walker's observable path and target, its movement speed, an observable arrival flag, and
 * DOTween sequences for the whole path and the current waypoint.
 */
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using DG.Tweening;
public class WalkerComponent : ComponentBehaviour
{
    public PathComponentReactiveProperty Path = new PathComponentReactiveProperty();
    public TransformReactiveProperty Target = new TransformReactiveProperty();
    public float MovementSpeed;
    public BoolReactiveProperty HasArrived;
    public Sequence PathSequence;
    public Sequence CurrentWaypointSequence;
}
