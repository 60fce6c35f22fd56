/*
 * Stores a coin amount as an observable integer, which starts at zero.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class CoinComponent : ComponentBehaviour {
    public IntReactiveProperty Amount = new IntReactiveProperty();
}
