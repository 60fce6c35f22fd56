/*
 * Holds a liquid's observable Percent, its skinned mesh renderer and a top transform.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
using SubjectNerd.Utilities;

public class LiquidComponent : ComponentBehaviour
{
    public FloatReactiveProperty Percent;
    public SkinnedMeshRenderer Renderer;
    public Transform Top;
}
