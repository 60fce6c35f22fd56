// Replacement for UniRx's typed reactive properties (UniRx): the [Serializable] non-generic forms Unity can store (IntReactiveProperty, FloatReactiveProperty, BoolReactiveProperty, StringReactiveProperty, Vector3ReactiveProperty, ...).
using System;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class Vector2ReactiveProperty : ReactiveProperty<Vector2>
    {
        /// <summary>
        /// Only a parameterless constructor here. UniRx's Vector2ReactiveProperty also takes an
        /// initial value, so new Vector2ReactiveProperty(v) does not compile against this stub.
        /// </summary>
        public Vector2ReactiveProperty() { }
    }

    [Serializable]
    public class Vector3ReactiveProperty : ReactiveProperty<Vector3>
    {
        public Vector3ReactiveProperty() { }
        public Vector3ReactiveProperty(Vector3 initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class ColorReactiveProperty : ReactiveProperty<Color>
    {
        public ColorReactiveProperty() { }
        public ColorReactiveProperty(Color initialValue) : base(initialValue) { }
    }
}
