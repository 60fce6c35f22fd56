/*
 * Declares a serializable reactive property for movable targets and an ECS component pairing that
 * property with a DOTween sequence.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;


namespace UniRx
{
    /// <summary>
    /// Concrete serializable subclass of the generic property so Unity can store it; one
    /// constructor sets an initial target.
    /// </summary>
    [Serializable] public class MovableTargetReactiveProperty : ReactiveProperty<MovableTargetComponent> { public MovableTargetReactiveProperty(){} public MovableTargetReactiveProperty(MovableTargetComponent initialValue) : base(initialValue) {} }
}

public class MovableComponent : ComponentBehaviour
{
    /// <summary>
    /// Created here so subscribers never meet a null property.
    /// </summary>
    public MovableTargetReactiveProperty MovableTarget = new MovableTargetReactiveProperty();
    /// <summary>
    /// A DOTween Sequence reference; null until one is assigned.
    /// </summary>
    public Sequence Sequence;
}
