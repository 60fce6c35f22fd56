/*
 * Wraps DecorationObjectComponent in a serializable reactive property, so a reference to one can
 * be stored on a component and observed.
 */
using System;
using UnityEngine;

[Serializable]
public class DecorationObjectReactiveProperty: UniRx.ReactiveProperty<DecorationObjectComponent>
{
    public DecorationObjectReactiveProperty()
    {
    }

    public DecorationObjectReactiveProperty(DecorationObjectComponent initialValue) : base(initialValue)
    {
    }
}
