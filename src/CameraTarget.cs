/*
 * Describes a place the camera can move to and how it gets there. A CameraTarget gives the
 * transform to frame, a zoom, a far clip plane and a layer mask, plus a sequence delegate and
 * SequenceOptions for the transition. Each CameraTargetOverride pairs another CameraTarget with
 * its own delegate and options. SequenceOptions bundles a duration, a delay, a DOTween ease type
 * and a CompleteOnKill flag. CameraTargetUtilities maps each tag to its name.
 */
using System;
using System.Collections.Generic;
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

using SubjectNerd.Utilities;
using DG.Tweening;

public class CameraTarget : ComponentBehaviour
{
    public Transform TargetTransform;
    public float Zoom;
    public CameraTargetTag Type;
    /// <summary>
    /// Serialized data saved under the name CameraSequence still loads into this field.
    /// </summary>
    [FormerlySerializedAs("CameraSequence")]
    public CameraSequence SequenceDelegate;
    public SequenceOptions SequenceOptions;
    /// <summary>
    /// -1 sets every bit of the mask, so all layers are included by default.
    /// </summary>
    public LayerMask layerMask = -1;
    public float FarClipPlane = 10.0f;

    [Reorderable]
    public List<CameraTargetOverride> Overrides = new List<CameraTargetOverride>();
}
public abstract class CameraSequence : SequenceDelegate
{
    
}

[Serializable]
public class SequenceOptions
{
    public float Duration;
    public float Delay;
    public Ease EaseType;
    public bool CompleteOnKill;
}

[Serializable]
public class CameraTargetOverride
{
    public CameraTarget Target;
    public CameraSequence Delegate;
    public SequenceOptions Options;
}
public static class CameraTargetUtilities
{
    static Dictionary<CameraTargetTag, string> IDStringTable = new Dictionary<CameraTargetTag, string>()
    {
        {CameraTargetTag.Overview, "Overview"},
        {CameraTargetTag.Table, "Table"},
        {CameraTargetTag.Stove, "Stove"},
        {CameraTargetTag.Slice, "Slice"},
        {CameraTargetTag.Recipe, "Recipe"},
        {CameraTargetTag.Sink, "Sink"},
        {CameraTargetTag.Oven, "Oven"},
        {CameraTargetTag.Fridge, "Fridge"},
        {CameraTargetTag.Blender, "Blender"},
        {CameraTargetTag.Feeding, "Feeding"},
        {CameraTargetTag.Barbecue, "Barbecue"},
        {CameraTargetTag.Cleaning, "Cleaning"},
        {CameraTargetTag.TrashBin, "TrashBin"},
        {CameraTargetTag.MichelinAward, "MichelinAward"},
        {CameraTargetTag.None, "None"},
        {CameraTargetTag.Home, "Home"},
        {CameraTargetTag.Agnes, "Agnes"},
        {CameraTargetTag.Any, "Any"},
    };
    public static string AsString(this CameraTargetTag value)
    {
        // A tag with no entry in the table throws KeyNotFoundException, so each new
        // CameraTargetTag member needs a pair added above.
        return IDStringTable[value];
    }
}
