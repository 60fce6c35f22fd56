/*
 * Reports true only when the recorded target, parent, world position, rotation and local scale all
 * equal the transform's current values.
 */
using UnityEngine;

public static class TransformVerticesDataExtensions
{
    public static bool SameAs(this TransformVerticesData data, Transform target)
    {
        if (data.Target == target && data.Parent == target.parent && data.Position == target.position && data.Rotation == target.rotation && data.LocalScale == target.localScale)
        {
            return true;
        }

        return false;
    }
}
