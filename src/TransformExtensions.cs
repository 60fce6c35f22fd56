/*
 * Transform extension helpers. They pick the nearest or farthest transform or point by squared
 * distance, and merge renderer bounds, optionally keeping only the cluster touching the target.
 * They also compute a pivot offset and raise a position above ground found by a downward box cast.
 * Params overloads forward to the IEnumerable versions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TransformExtensions
{
    public static Transform FindClosestTransform(this Transform mainTransform, params Transform[] array)
    {
        return mainTransform.FindClosestTransform((IEnumerable<Transform>)array);
    }

    public static Transform FindClosestTransform(this Transform mainTransform, IEnumerable<Transform> array)
    {
        // Returns null for an empty sequence. OrderBy is stable, so among equal distances the
        // first one wins.
        return array.OrderBy(target => (target.position - mainTransform.position).sqrMagnitude).FirstOrDefault();
    }

    public static Transform FindFarthestTransform(this Transform mainTransform, params Transform[] array)
    {
        return mainTransform.FindFarthestTransform((IEnumerable<Transform>)array);
    }

    public static Transform FindFarthestTransform(this Transform mainTransform, IEnumerable<Transform> array)
    {
        // The stable order is reversed, so among equal farthest distances the last one listed is
        // returned.
        return array.OrderBy(target => (target.position - mainTransform.position).sqrMagnitude).Reverse().FirstOrDefault();
    }

    public static Vector3 FindClosestPosition(this Transform mainTransform, bool isLocal = false, params Vector3[] array)
    {
        return mainTransform.FindClosestPosition(array, isLocal);
    }

    public static Vector3 FindClosestPosition(this Transform mainTransform, IEnumerable<Vector3> array, bool isLocal = false)
    {
        // With isLocal, points are compared against localPosition instead of world position. An
        // empty sequence yields Vector3.zero.
        if (isLocal) return array.OrderBy(position => (position - mainTransform.localPosition).sqrMagnitude).FirstOrDefault();
        return array.OrderBy(position => (position - mainTransform.position).sqrMagnitude).FirstOrDefault();
    }

    public static Vector3 FindFarthestPosition(this Transform mainTransform, bool isLocal = false, params Vector3[] array)
    {
        return mainTransform.FindFarthestPosition(array, isLocal);
    }

    public static Vector3 FindFarthestPosition(this Transform mainTransform, IEnumerable<Vector3> array, bool isLocal = false)
    {
        if (isLocal) return array.OrderBy(position => (position - mainTransform.localPosition).sqrMagnitude).Reverse().FirstOrDefault();
        return array.OrderBy(position => (position - mainTransform.position).sqrMagnitude).Reverse().FirstOrDefault();
    }

    public static Bounds GetBounds(this Transform target, List<MeshRenderer> renderers, bool onlyIntersects = false)
    {
        // The bounds start as a zero-size box at the pivot, so the result always contains the
        // target's position.
        var bounds = new Bounds(target.position, Vector3.zero);

        var boundsList = renderers.Select(r => r.bounds).ToList();
        if (onlyIntersects && boundsList.Count > 0)
        {
            var combined = boundsList.ToList();
            var intersects = combined;
            // The cluster is seeded with the boxes containing the pivot, or, if none does, the
            // single box whose closest point is nearest to it.
            var closes = boundsList.Where(b => b.Contains(target.position)).ToList();
            if (closes.Count == 0)
            {
                closes.Add(combined.OrderBy(b => (b.ClosestPoint(target.position) - target.position).magnitude).FirstOrDefault());
            }
            // Clearing makes the loop run at least once. Each pass snapshots the cluster and adds
            // any box intersecting a member. The loop stops on the first pass that adds nothing,
            // leaving the connected cluster.
            boundsList.Clear();
            while (boundsList.Count != closes.Count)
            {
                boundsList = closes.ToList();
                intersects = combined.Except(closes).ToList();
                foreach (var A in boundsList)
                {
                    foreach (var B in intersects)
                    {
                        if (closes.Contains(B)) continue;
                        if (A.Intersects(B))
                        {
                            closes.Add(B);
                        }
                    }
                }
            }
        }

        foreach (var bound in boundsList)
        {
            bounds.Encapsulate(bound);
        }
        // Only the first SkinnedMeshRenderer found, inactive ones included, is added, whether or
        // not onlyIntersects is set.
        var skinned = target.GetComponentInChildren<SkinnedMeshRenderer>(true);
        if (skinned != null)
        {
            bounds.Encapsulate(skinned.bounds);
        }

        return bounds;
    }

    public static float GetOffset(this Transform target, Bounds bounds)
    {
        // Gives the pivot's height above the box bottom. For pivot y 2, box centre world y 2.5 and
        // extents y 0.5, the result is 2 - 2.5 + 0.5 = 0.
        return target.position.y - target.TransformPoint(bounds.center).y + bounds.extents.y;
    }

    public static Vector3 GetClampedHeight(this Transform target, LayerMask constraintMask, Bounds bounds, Vector3 position, float bottomOffset)
    {
        float height = 0.0f;
        float groundHeight = 0.0f;
        RaycastHit hit;
        // The box is cast from 1 unit above the bounds centre, downward for up to 10 units. With
        // no hit, ground height stays 0.
        if (Physics.BoxCast(target.TransformPoint(bounds.center) + new Vector3(0, 1f, 0), bounds.extents, Vector3.down, out hit, Quaternion.identity, 10.0f, constraintMask))
        {
            groundHeight = hit.point.y;
        }

        height = groundHeight + bottomOffset;

        // The position is only raised, never lowered. For a hit at 0.3 and bottomOffset 0.2, a y
        // of 0.1 becomes 0.5.
        position.y = Mathf.Max(position.y, height);
        return position;
    }
}
