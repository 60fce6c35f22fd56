/*
 * Gives Transform a concrete serializable reactive property in the UniRx namespace, so transform
 * references can be stored on components and observed.
 */
using System;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class TransformReactiveProperty : ReactiveProperty<Transform>
    {
        public TransformReactiveProperty()
        {
        }

        public TransformReactiveProperty(Transform initialValue) : base(initialValue)
        {
        }
    }
}
