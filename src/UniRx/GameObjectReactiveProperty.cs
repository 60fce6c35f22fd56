/*
 * Gives GameObject a concrete serializable reactive property in the UniRx namespace, so a
 * GameObject reference can be stored on a component and observed.
 */
using System;
using AlphaECS;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class GameObjectReactiveProperty: UniRx.ReactiveProperty<GameObject>
    {
        public GameObjectReactiveProperty()
        {
        }

        public GameObjectReactiveProperty(GameObject initialValue) : base(initialValue)
        {
        }
    }
}
