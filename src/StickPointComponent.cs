/*
 * Holds a stick point's ContainerType, an observable target transform, the previous target, and
 * the current and previous entities.
 */
using System;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
using AlphaECS;

public class StickPointComponent : ComponentBehaviour {

    public ContainerType Type;
    public TransformReactiveProperty Target;
    public Transform PreviousTarget;
    public IEntity PreviousEntity;
    public IEntity Entity;
}
