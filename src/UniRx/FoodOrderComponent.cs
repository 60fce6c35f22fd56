/*
 * Declares a serializable reactive entity property in the UniRx namespace and an ECS component
 * holding a dish prefab and a customer.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

namespace UniRx
{
    /// <summary>
    /// A concrete non-generic subclass with the Serializable attribute, so Unity can serialize and
    /// show it. The parameterless constructor keeps the default value; the other sets an initial
    /// entity.
    /// </summary>
    [Serializable] public class EntityReactiveProperty : ReactiveProperty<IEntity> { public EntityReactiveProperty() {} public EntityReactiveProperty(IEntity initialValue) : base(initialValue) {} }
}

public class FoodOrderComponent : ComponentBehaviour
{
    public GameObject DishPrefab;
    /// <summary>
    /// Hidden in the inspector and not created here.
    /// </summary>
    [HideInInspector] public EntityReactiveProperty Customer;
}
