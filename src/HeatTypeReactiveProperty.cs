/*
 * Non-generic serializable ReactiveProperty of HeatType, so Unity can store and show it as a
 * field.
 */
using System;
using UniRx;

[Serializable]
public class HeatTypeReactiveProperty : ReactiveProperty<HeatType> {
    public HeatTypeReactiveProperty() {
    }

    public HeatTypeReactiveProperty(HeatType initialValue) : base(initialValue) {
    }

}
