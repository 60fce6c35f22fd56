using UnityEngine;

/// <summary>
/// What one pointer holds: the body under it, the plane it moves on and its offsets.
/// </summary>
public class DragItemData
{
    public Rigidbody Rigidbody;
    public Collider Collider;
    public Plane Plane;
    public Vector2 Offset;
    public Vector3 CenterOffset;
    public Bounds Bounds;
    /// <summary>
    /// The last move made by a drag event.
    /// </summary>
    public Vector3 Delta;
}
