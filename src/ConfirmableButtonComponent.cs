/*
 * Holds a StageToggle and an observable confirming flag, which starts false.
 */
using AlphaECS;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class ConfirmableButtonComponent : ComponentBehaviour {
    public StageToggle ConfirmableToggle;
    public BoolReactiveProperty IsConfirming = new BoolReactiveProperty();
}
