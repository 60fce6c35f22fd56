/*
 * Carries a target Transform, SliceData and a progress value that the constructor clamps to 0..1,
 * so -0.2 becomes 0.
 */
using AlphaECS;
using UnityEngine;

public class SliceProgressEvent
{
    [Range(0,1)]
    public float Progress;
    public Transform Target;
    public SliceData Data;

    public SliceProgressEvent(Transform target, float progress, SliceData data)
    {
        Progress = Mathf.Clamp01(progress);
        Target = target;
        Data = data;
    }
}
