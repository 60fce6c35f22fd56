/*
 * ECS component pairing a camera target tag mask with a sequence delegate and its options.
 */
using UnityEngine;
using DG.Tweening;
using AlphaECS;
using AlphaECS.Unity;

public class LightTarget : ComponentBehaviour
{
    /// <summary>
    /// EnumMask lets the inspector set several tag flags at once.
    /// </summary>
    [EnumMask] public CameraTargetTag CameraTargetTag;
    public SequenceDelegate SequenceDelegate;
    public SequenceOptions SequenceOptions;
}
