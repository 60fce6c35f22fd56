/*
 * Serializable snapshot of a mesh's arrays. A null source leaves every array null and subMeshCount
 * zero.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SimpleMesh
{
    public int subMeshCount;
    public int[] triangles;
    public Vector2[] uvs;
    public Vector3[] vertices;
    public Vector3[] normals;
    public Color[] colors;

    /// <summary>
    /// Mesh array getters return new copies, so later edits to the mesh do not change this
    /// snapshot.
    /// </summary>
    public SimpleMesh(Mesh mesh)
    {
        if(mesh != null)
        {
            this.colors = mesh.colors;
            this.normals = mesh.normals;
            this.subMeshCount = mesh.subMeshCount;
            this.triangles = mesh.triangles;
            this.uvs = mesh.uv;
            this.vertices = mesh.vertices;
        }
    }

    /// <summary>
    /// Copies only array references, so both SimpleMesh instances share the same arrays.
    /// </summary>
    public SimpleMesh(SimpleMesh simpleMesh)
    {
        if(simpleMesh != null)
        {
            this.colors = simpleMesh.colors;
            this.normals = simpleMesh.normals;
            this.subMeshCount = simpleMesh.subMeshCount;
            this.triangles = simpleMesh.triangles;
            this.uvs = simpleMesh.uvs;
            this.vertices = simpleMesh.vertices;
        }
    }
}
