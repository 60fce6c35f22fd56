/*
 * Records a transform's parent, world position, world rotation and local scale at construction,
 * together with a vertex list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformVerticesData
{
    public Transform Target;
    public Transform Parent;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 LocalScale;
    public List<Vector3> Vertices;

    /// <summary>
    /// target must not be null; the vertex list is kept by reference.
    /// </summary>
    public TransformVerticesData(Transform target, List<Vector3> vertices)
    {
        Target = target;
        Parent = target.parent;
        Position = target.position;
        Rotation = target.rotation;
        LocalScale = target.localScale;
        Vertices = vertices;
    }
}
