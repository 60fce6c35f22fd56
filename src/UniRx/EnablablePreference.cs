/*
 * Defines an asset, created from Unity's Create menu, that holds a reorderable list of Enablable
 * entries, and a serializable reactive property of EnablerPreference.
 */
using System.Collections.Generic;
using SubjectNerd.Utilities;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "EnablablePreference")]
public class EnablablePreference : ScriptableObject
{
    [Reorderable] public List<Enablable> Types;
}
namespace UniRx
{
    /// <summary>
    /// Non-generic subclass so Unity can serialize the property as a field; both constructors only
    /// pass through to the base.
    /// </summary>
    [System.Serializable]
    public class EnablerPreferenceReactiveProperty : ReactiveProperty<EnablerPreference> {
        public EnablerPreferenceReactiveProperty() {}
        public EnablerPreferenceReactiveProperty(EnablerPreference initialValue) : base(initialValue) {}
    }
}
