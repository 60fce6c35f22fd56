/*
 * Data-only ECS component referencing one condiment GameObject.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class DragCondimentComponent : ComponentBehaviour
{
    public GameObject Condiment;
}
