// Stand-in for Unity's Mesh and MeshFilter: vertex data is stored and read back (each array get returns a copy, as in Unity); MeshFilter.mesh makes the filter's own copy on first access.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// This enum has no members, unlike Unity's, which names UInt16 and UInt32. Mesh.indexFormat
    /// only stores the value here and never limits how many vertices a mesh may have.
    /// </summary>
    public enum IndexFormat { }
}

namespace UnityEngine
{
    /// <summary>
    /// Only triangles exist here. Unity's MeshTopology also has Quads, Lines, LineStrip and Points.
    /// </summary>
    public enum MeshTopology { Triangles = 0 }

    public sealed class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0];
        Vector3[] normalsValue = new Vector3[0];
        Vector4[] tangentsValue = new Vector4[0];
        Color[] colorsValue = new Color[0];
        Vector2[][] uvChannels = new Vector2[8][];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds boundsValue;

        public Mesh()
        {
            name = string.Empty;
            for (int i = 0; i < uvChannels.Length; i++) uvChannels[i] = new Vector2[0];
        }

        /// <summary>A copy of all the data of the source (what MeshFilter.mesh and Instantiate make).</summary>
        internal static Mesh CopyOf(Mesh source)
        {
            var m = new Mesh();
            m.name = source.name;
            m.verticesValue = (Vector3[])source.verticesValue.Clone();
            m.normalsValue = (Vector3[])source.normalsValue.Clone();
            m.tangentsValue = (Vector4[])source.tangentsValue.Clone();
            m.colorsValue = (Color[])source.colorsValue.Clone();
            for (int i = 0; i < m.uvChannels.Length; i++) m.uvChannels[i] = (Vector2[])source.uvChannels[i].Clone();
            m.subMeshes = source.subMeshes.Select(s => (int[])s.Clone()).ToList();
            m.topologies = source.topologies.ToList();
            m.boundsValue = source.boundsValue;
            m.indexFormat = source.indexFormat;
            return m;
        }

        public Rendering.IndexFormat indexFormat { get; set; }
        public int vertexCount { get { return verticesValue.Length; } }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                value = Math.Max(0, value);
                while (subMeshes.Count < value) { subMeshes.Add(new int[0]); topologies.Add(MeshTopology.Triangles); }
                while (subMeshes.Count > value) { subMeshes.RemoveAt(subMeshes.Count - 1); topologies.RemoveAt(topologies.Count - 1); }
            }
        }

        public Bounds bounds { get { return boundsValue; } set { boundsValue = value; } }

        /// <summary>Setting vertices of another count drops the per-vertex arrays that no longer match, and the triangles that point past the end.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])verticesValue.Clone(); }
            set
            {
                var v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                if (v.Length != verticesValue.Length)
                {
                    if (normalsValue.Length != v.Length) normalsValue = new Vector3[0];
                    if (tangentsValue.Length != v.Length) tangentsValue = new Vector4[0];
                    if (colorsValue.Length != v.Length) colorsValue = new Color[0];
                    for (int i = 0; i < uvChannels.Length; i++) if (uvChannels[i].Length != v.Length) uvChannels[i] = new Vector2[0];
                    if (subMeshes.Any(s => s.Any(i => i >= v.Length)))
                        for (int i = 0; i < subMeshes.Count; i++) subMeshes[i] = new int[0];
                }
                verticesValue = v;
            }
        }

        bool CheckLength(int length, string what)
        {
            if (length == 0 || length == verticesValue.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalsValue.Clone(); }
            set { var v = value ?? new Vector3[0]; if (CheckLength(v.Length, "normals")) normalsValue = (Vector3[])v.Clone(); }
        }
        public Vector4[] tangents
        {
            get { return (Vector4[])tangentsValue.Clone(); }
            set { var v = value ?? new Vector4[0]; if (CheckLength(v.Length, "tangents")) tangentsValue = (Vector4[])v.Clone(); }
        }
        public Color[] colors
        {
            get { return (Color[])colorsValue.Clone(); }
            set { var v = value ?? new Color[0]; if (CheckLength(v.Length, "colors")) colorsValue = (Color[])v.Clone(); }
        }

        public Vector2[] uv { get { return GetUVChannel(0); } set { SetUVChannel(0, value); } }
        public Vector2[] uv2 { get { return GetUVChannel(1); } set { SetUVChannel(1, value); } }

        Vector2[] GetUVChannel(int channel) { return (Vector2[])uvChannels[channel].Clone(); }
        void SetUVChannel(int channel, Vector2[] value)
        {
            var v = value ?? new Vector2[0];
            if (CheckLength(v.Length, "uv")) uvChannels[channel] = (Vector2[])v.Clone();
        }

        /// <summary>All submeshes' indices, one after the other. Setting it makes one submesh and recalculates the bounds.</summary>
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            set
            {
                var t = value ?? new int[0];
                // Only the index range is checked. Unity also rejects an index count that is not a
                // multiple of 3, logging an error and keeping the old triangles.
                if (!CheckIndices(t)) return;
                subMeshes = new List<int[]> { (int[])t.Clone() };
                topologies = new List<MeshTopology> { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        bool CheckIndices(IList<int> indices)
        {
            foreach (var i in indices)
                if (i < 0 || i >= verticesValue.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Count + ", VertexCount: " + verticesValue.Length);
                    return false;
                }
            return true;
        }

        public int[] GetIndices(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count) throw new IndexOutOfRangeException("Submesh index out of bounds.");
            return (int[])subMeshes[submesh].Clone();
        }
        public MeshTopology GetTopology(int submesh) { return topologies[submesh]; }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh < 0) throw new IndexOutOfRangeException("Submesh index out of bounds.");
            var t = indices ?? new int[0];
            if (!CheckIndices(t)) return;
            // The submesh list grows to reach the index. Unity instead logs an out-of-bounds error
            // and leaves the mesh unchanged when submesh is not below subMeshCount.
            if (submesh >= subMeshes.Count) subMeshCount = submesh + 1;
            subMeshes[submesh] = (int[])t.Clone();
            topologies[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0) { boundsValue = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = verticesValue[0], max = verticesValue[0];
            foreach (var v in verticesValue) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            boundsValue = b;
        }

        public void Clear() { Clear(true); }
        /// <summary>
        /// The argument is ignored, and everything is emptied either way. In Unity,
        /// keepVertexLayout decides whether the vertex attribute layout survives the clear.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            verticesValue = new Vector3[0];
            normalsValue = new Vector3[0];
            tangentsValue = new Vector4[0];
            colorsValue = new Color[0];
            for (int i = 0; i < uvChannels.Length; i++) uvChannels[i] = new Vector2[0];
            subMeshes = new List<int[]> { new int[0] };
            topologies = new List<MeshTopology> { MeshTopology.Triangles };
            boundsValue = new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public sealed class MeshFilter : Component
    {
        /// <summary>Which mesh this filter made (or was given) as its own; not copied by Instantiate, so a copy makes its own again.</summary>
        sealed class Ownership { public Mesh Owned; }

        Mesh meshValue;
        readonly Ownership ownership = new Ownership();

        public Mesh sharedMesh { get { return meshValue; } set { meshValue = value; ownership.Owned = null; } }

        /// <summary>The filter's own mesh: the first access copies the shared mesh (or makes an empty one), later ones return that copy.</summary>
        public Mesh mesh
        {
            get
            {
                if (meshValue == null)
                {
                    meshValue = new Mesh();
                    ownership.Owned = meshValue;
                }
                else if (!ReferenceEquals(ownership.Owned, meshValue))
                {
                    var copy = Mesh.CopyOf(meshValue);
                    copy.name = meshValue.name + " Instance";
                    meshValue = copy;
                    ownership.Owned = copy;
                }
                return meshValue;
            }
            set { meshValue = value; ownership.Owned = value; }
        }
    }
}
