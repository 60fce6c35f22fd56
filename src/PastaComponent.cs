using System;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pasta is Fresh until it is boiled.
/// </summary>
public enum PastaState { Fresh, Boiled }
[Serializable]
public class PastaStateReactiveProperty : ReactiveProperty<PastaState>
{
    public PastaStateReactiveProperty()
    {
    }

    public PastaStateReactiveProperty(PastaState initialValue) : base(initialValue)
    {
    }
}
/// <summary>
/// Collider is the pasta's box collider.
/// </summary>
public class PastaComponent : ComponentBehaviour {
    public PastaStateReactiveProperty State = new PastaStateReactiveProperty();
    public BoxCollider Collider;
}
