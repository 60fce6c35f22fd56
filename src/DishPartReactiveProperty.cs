/*
 * Wraps DishPartComponent in a serializable reactive property, so a reference to a dish part can
 * be stored and observed.
 */
using System;
using UnityEngine;

[Serializable]
public class DishPartReactiveProperty: UniRx.ReactiveProperty<DishPartComponent>
{
    public DishPartReactiveProperty()
    {
    }

    public DishPartReactiveProperty(DishPartComponent initialValue) : base(initialValue)
    {
    }
}
