/*
 * Holds the camera's current target and state as observable properties, and defines the reactive
 * wrapper for CameraTarget. Because the wrapper sits in the UniRx namespace, global:: makes
 * CameraTarget resolve to the top-level component class. The target starts null and the state
 * starts as None, the first enum member.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using AlphaECS.Unity;
using UniRx;
using SubjectNerd.Utilities;

public class CameraComponent : ComponentBehaviour {

    public CameraTargetReactiveProperty CameraTarget = new CameraTargetReactiveProperty();
    public CameraStateReactiveProperty State = new CameraStateReactiveProperty();
}

namespace UniRx
{
    [Serializable]
    public class CameraTargetReactiveProperty : ReactiveProperty<global::CameraTarget>
    {
        public CameraTargetReactiveProperty()
        {
        }

        public CameraTargetReactiveProperty(global::CameraTarget initialValue) : base(initialValue)
        {
        }
    }
}
