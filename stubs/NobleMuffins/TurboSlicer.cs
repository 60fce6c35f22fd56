// Stand-in for the NobleMuffins TurboSlicer mesh slicer: cuts an object's mesh by a plane into two copies of the object,
// each keeping the triangles (whole, not clipped) whose centre is on its side of the plane, and their vertices and colours.
using System.Collections.Generic;
using UnityEngine;

namespace NobleMuffins.TurboSlicer
{
    public static class Helpers
    {
        /// <summary>The plane as (normal, -normal·point): a point p is on the front side when normal·p + w > 0.</summary>
        public static Vector4 PlaneFromPointAndNormal(Vector3 point, Vector3 normal)
        {
            normal = normal.normalized;
            return new Vector4(normal.x, normal.y, normal.z, -Vector3.Dot(normal, point));
        }
    }

    public class TurboSlicerSingleton
    {
        public static readonly TurboSlicerSingleton Instance = new TurboSlicerSingleton();

        /// <summary>
        /// Returns the piece in front of the plane (given in the subject's local space) then the one behind it, each a copy
        /// of the subject with a ForwardPassAgent; the subject is destroyed, or else deactivated.
        /// </summary>
        public GameObject[] Slice(GameObject subject, Vector4 planeInLocalSpace, bool destroyOriginal)
        {
            var mesh = subject.GetComponent<MeshFilter>().sharedMesh;
            var vertices = mesh.vertices;
            var triangles = mesh.triangles;
            var sides = new[] { new List<int>(), new List<int>() };
            for (int i = 0; i < triangles.Length; i += 3)
            {
                var centre = (vertices[triangles[i]] + vertices[triangles[i + 1]] + vertices[triangles[i + 2]]) / 3f;
                var front = planeInLocalSpace.x * centre.x + planeInLocalSpace.y * centre.y + planeInLocalSpace.z * centre.z + planeInLocalSpace.w > 0;
                sides[front ? 0 : 1].AddRange(new[] { triangles[i], triangles[i + 1], triangles[i + 2] });
            }

            var pieces = new GameObject[2];
            for (int side = 0; side < 2; side++)
            {
                pieces[side] = Object.Instantiate(subject, subject.transform.parent);
                var index = new Dictionary<int, int>();
                var kept = new List<int>();
                var piece = new Mesh();
                foreach (var v in sides[side])
                    if (!index.ContainsKey(v)) { index[v] = kept.Count; kept.Add(v); }
                piece.vertices = kept.ConvertAll(v => vertices[v]).ToArray();
                if (mesh.colors.Length > 0) piece.colors = kept.ConvertAll(v => mesh.colors[v]).ToArray();
                piece.triangles = sides[side].ConvertAll(v => index[v]).ToArray();
                pieces[side].GetComponent<MeshFilter>().sharedMesh = piece;
                pieces[side].AddComponent<Guts.ForwardPassAgent>();
            }

            if (destroyOriginal)
                Object.Destroy(subject);
            else
                subject.SetActive(false);
            return pieces;
        }
    }
}

namespace NobleMuffins.TurboSlicer.Guts
{
    /// <summary>Marks a piece the slicer made.</summary>
    public class ForwardPassAgent : MonoBehaviour
    {
    }
}
