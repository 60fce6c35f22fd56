/*
 * Records which ContainerType a condiment object uses.
 */
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

public class CondimentComponent : ComponentBehaviour {
    public ContainerType ContainerType;
}
