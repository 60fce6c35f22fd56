/*
 * Non-generic serializable ReactiveProperty of Constraint, placed in the UniRx namespace so Unity
 * can serialize it as a field.
 */
using System;
using UniRx;

namespace UniRx {
    [Serializable]
    public class ConstraintReactiveProperty : ReactiveProperty<Constraint> {
        public ConstraintReactiveProperty() {
        }

        public ConstraintReactiveProperty(Constraint initialValue) : base(initialValue) {
        }

    }
}
