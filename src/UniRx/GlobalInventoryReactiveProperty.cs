/*
 * Non-generic serializable ReactiveProperty of GlobalInventoryPreference, placed in the UniRx
 * namespace so Unity can store it as a field.
 */
using System;
using UniRx;

namespace UniRx {
    [Serializable]
    public class GlobalInventoryReactiveProperty : ReactiveProperty<GlobalInventoryPreference> {
        public GlobalInventoryReactiveProperty() {
        }

        /// <summary>
        /// Seeds the property with an initial value; the parameterless constructor keeps the base
        /// default.
        /// </summary>
        public GlobalInventoryReactiveProperty(GlobalInventoryPreference initialValue) : base(initialValue) {
        }

    }
}
