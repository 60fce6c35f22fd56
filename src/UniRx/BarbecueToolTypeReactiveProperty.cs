/*
 * Non-generic serializable ReactiveProperty of BarbecueToolType, placed in the UniRx namespace so
 * Unity can serialize it as a field.
 */
using System;
using UniRx;

namespace UniRx {
	[Serializable]
	public class BarbecueToolTypeReactiveProperty : ReactiveProperty<BarbecueToolType> {
		public BarbecueToolTypeReactiveProperty() {
		}

		public BarbecueToolTypeReactiveProperty(BarbecueToolType initialValue) : base(initialValue) {
		}
	}
}
