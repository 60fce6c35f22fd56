using UnityEngine;

public static class SimpleConvexExtensions
{
    /// <summary>
    /// Adds a box collider that encloses the mesh's bounds, with a physic material of this bounciness and friction.
    /// </summary>
    public static BoxCollider CreateBoxCollider(this GameObject gameObject, Mesh mesh, float bounciness, float friction)
    {
        var boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = mesh.bounds.center;
        boxCollider.size = mesh.bounds.size;
        var material = boxCollider.material;
        material.bounciness = bounciness;
        material.dynamicFriction = material.staticFriction = friction;
        return boxCollider;
    }
}
