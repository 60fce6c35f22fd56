/*
 * Wraps PathComponent in a serializable reactive property, so a walker's path can be stored and
 * observed.
 */
using System;
using UnityEngine;
using AlphaECS.Unity;

[Serializable]
public class PathComponentReactiveProperty: UniRx.ReactiveProperty<PathComponent>
{
    public PathComponentReactiveProperty()
    {
    }

    public PathComponentReactiveProperty(PathComponent initialValue) : base(initialValue)
    {
    }
}
