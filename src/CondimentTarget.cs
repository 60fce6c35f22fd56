/*
 * Pairs a ContainerType and a target transform with an observable reference to a condiment
 * GameObject.
 */
using System;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class CondimentTarget : ComponentBehaviour {
    public ContainerType Type;
    public Transform Target;
    public GameObjectReactiveProperty Condiment;
}
