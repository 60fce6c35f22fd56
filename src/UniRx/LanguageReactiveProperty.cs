/*
 * A concrete, non-generic ReactiveProperty of LanguagePreference that Unity can serialize as a
 * field.
 */
using System;
using UniRx;

namespace UniRx {
	[Serializable]
	public class LanguageReactiveProperty : ReactiveProperty<LanguagePreference> {
		public LanguageReactiveProperty() {
		}

		public LanguageReactiveProperty(LanguagePreference initialValue) : base(initialValue) {
		}
	}
}
