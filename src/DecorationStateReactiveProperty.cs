/*
 * Wraps DecorationState in a serializable reactive property, so a decoration's state can be
 * observed.
 */
using System;
using UnityEngine;

[Serializable]
public class DecorationStateReactiveProperty: UniRx.ReactiveProperty<DecorationState>
{
    public DecorationStateReactiveProperty()
    {
    }

    public DecorationStateReactiveProperty(DecorationState initialValue) : base(initialValue)
    {
    }
}
