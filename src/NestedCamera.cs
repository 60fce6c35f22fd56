/*
 * Data-only ECS component splitting a camera into separate translation, rotation and zoom
 * transforms.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class NestedCamera : ComponentBehaviour
{
    public Transform TranslationTransform;
    public Transform RotationTransform;
    public Transform ZoomTransform;
}
