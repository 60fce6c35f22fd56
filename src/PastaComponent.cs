using System;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Where the pasta is in the recipe: Raw until it goes into the pot, then on to the plate.
/// </summary>
public enum PastaState { Raw, AddedPastas, GoToDrainer, MoveToPlate, WaitForSauces, AddedSauces, AddedCondiments }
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
