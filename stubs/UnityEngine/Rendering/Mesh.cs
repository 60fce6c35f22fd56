// Stand-in for Unity's Mesh and MeshFilter: vertex data is stored and read back (each array get returns a copy, as in Unity); MeshFilter.mesh makes the filter's own copy on first access.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0];
        Vector3[] normalsValue = new Vector3[0];
        Vector4[] tangentsValue = new Vector4[0];
        Color[] colorsValue = new Color[0];
        Vector2[][] uvChannels = new Vector2[8][];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };
        BoneWeight[] boneWeightsValue = new BoneWeight[0];
        Matrix4x4[] bindposesValue = new Matrix4x4[0];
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
            m.boneWeightsValue = (BoneWeight[])source.boneWeightsValue.Clone();
            m.bindposesValue = (Matrix4x4[])source.bindposesValue.Clone();
            m.boundsValue = source.boundsValue;
            m.indexFormat = source.indexFormat;
            return m;
        }

        public bool isReadable { get { return true; } }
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
                    if (boneWeightsValue.Length != v.Length) boneWeightsValue = new BoneWeight[0];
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
        public Color32[] colors32
        {
            get { return colorsValue.Select(c => (Color32)c).ToArray(); }
            set { var v = value ?? new Color32[0]; if (CheckLength(v.Length, "colors32")) colorsValue = v.Select(c => (Color)c).ToArray(); }
        }
        public Vector2[] uv { get { return GetUVChannel(0); } set { SetUVChannel(0, value); } }
        public Vector2[] uv2 { get { return GetUVChannel(1); } set { SetUVChannel(1, value); } }
        public Vector2[] uv3 { get { return GetUVChannel(2); } set { SetUVChannel(2, value); } }
        public Vector2[] uv4 { get { return GetUVChannel(3); } set { SetUVChannel(3, value); } }
        Vector2[] GetUVChannel(int channel) { return (Vector2[])uvChannels[channel].Clone(); }
        void SetUVChannel(int channel, Vector2[] value)
        {
            var v = value ?? new Vector2[0];
            if (CheckLength(v.Length, "uv")) uvChannels[channel] = (Vector2[])v.Clone();
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])boneWeightsValue.Clone(); }
            set { var v = value ?? new BoneWeight[0]; if (CheckLength(v.Length, "boneWeights")) boneWeightsValue = (BoneWeight[])v.Clone(); }
        }
        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])bindposesValue.Clone(); }
            set { bindposesValue = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
        }

        /// <summary>All submeshes' indices, one after the other. Setting it makes one submesh and recalculates the bounds.</summary>
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            set
            {
                var t = value ?? new int[0];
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

        public int[] GetTriangles(int submesh) { return GetIndices(submesh); }
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(subMeshes[submesh]); }
        public int[] GetIndices(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count) throw new IndexOutOfRangeException("Submesh index out of bounds.");
            return (int[])subMeshes[submesh].Clone();
        }
        public MeshTopology GetTopology(int submesh) { return topologies[submesh]; }
        public uint GetIndexCount(int submesh) { return (uint)subMeshes[submesh].Length; }

        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) { SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds); }
        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) { SetTriangles(triangles.ToArray(), submesh, calculateBounds); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetIndices(indices, topology, submesh, true); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh < 0) throw new IndexOutOfRangeException("Submesh index out of bounds.");
            var t = indices ?? new int[0];
            if (!CheckIndices(t)) return;
            if (submesh >= subMeshes.Count) subMeshCount = submesh + 1;
            subMeshes[submesh] = (int[])t.Clone();
            topologies[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetVertices(Vector3[] inVertices) { vertices = inVertices; }
        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(verticesValue); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetNormals(Vector3[] inNormals) { normals = inNormals; }
        public void GetNormals(List<Vector3> result) { result.Clear(); result.AddRange(normalsValue); }
        public void SetTangents(List<Vector4> inTangents) { tangents = inTangents.ToArray(); }
        public void GetTangents(List<Vector4> result) { result.Clear(); result.AddRange(tangentsValue); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(Color[] inColors) { colors = inColors; }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        public void GetColors(List<Color> result) { result.Clear(); result.AddRange(colorsValue); }
        public void GetColors(List<Color32> result) { result.Clear(); result.AddRange(colorsValue.Select(c => (Color32)c)); }
        public void SetUVs(int channel, List<Vector2> uvs) { SetUVChannel(channel, uvs.ToArray()); }
        public void SetUVs(int channel, Vector2[] uvs) { SetUVChannel(channel, uvs); }
        public void GetUVs(int channel, List<Vector2> result) { result.Clear(); result.AddRange(uvChannels[channel]); }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0) { boundsValue = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = verticesValue[0], max = verticesValue[0];
            foreach (var v in verticesValue) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            boundsValue = b;
        }

        /// <summary>Area-weighted face normals summed at each vertex of the triangle submeshes.</summary>
        public void RecalculateNormals()
        {
            var result = new Vector3[verticesValue.Length];
            for (int s = 0; s < subMeshes.Count; s++)
            {
                if (topologies[s] != MeshTopology.Triangles) continue;
                var t = subMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    var n = Vector3.Cross(verticesValue[t[i + 1]] - verticesValue[t[i]], verticesValue[t[i + 2]] - verticesValue[t[i]]);
                    result[t[i]] += n; result[t[i + 1]] += n; result[t[i + 2]] += n;
                }
            }
            for (int i = 0; i < result.Length; i++) result[i] = result[i].normalized;
            normalsValue = result;
        }

        /// <summary>Tangents along the first UV channel's u direction (or along x where there are no UVs).</summary>
        public void RecalculateTangents()
        {
            var result = new Vector4[verticesValue.Length];
            var uvs = uvChannels[0];
            var acc = new Vector3[verticesValue.Length];
            if (uvs.Length == verticesValue.Length)
            {
                foreach (var t in subMeshes)
                    for (int i = 0; i + 2 < t.Length; i += 3)
                    {
                        int a = t[i], b = t[i + 1], c = t[i + 2];
                        Vector3 e1 = verticesValue[b] - verticesValue[a], e2 = verticesValue[c] - verticesValue[a];
                        Vector2 d1 = uvs[b] - uvs[a], d2 = uvs[c] - uvs[a];
                        float r = d1.x * d2.y - d2.x * d1.y;
                        if (Mathf.Abs(r) < 1e-12f) continue;
                        var dir = (e1 * d2.y - e2 * d1.y) / r;
                        acc[a] += dir; acc[b] += dir; acc[c] += dir;
                    }
            }
            for (int i = 0; i < result.Length; i++)
            {
                var d = acc[i].sqrMagnitude > 0 ? acc[i].normalized : Vector3.right;
                result[i] = new Vector4(d.x, d.y, d.z, 1f);
            }
            tangentsValue = result;
        }

        /// <summary>For GameObject.CreatePrimitive: a box-shaped mesh with the primitive's size (Cube 1, Sphere 1, Capsule and Cylinder 1x2x1, Quad 1x1 flat in XY, Plane 10x10 flat in XZ).</summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            Vector3 size;
            switch (type)
            {
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: size = new Vector3(1f, 2f, 1f); break;
                case PrimitiveType.Quad: size = new Vector3(1f, 1f, 0f); break;
                case PrimitiveType.Plane: size = new Vector3(10f, 0f, 10f); break;
                default: size = Vector3.one; break;
            }
            var e = size * 0.5f;
            var m = new Mesh { name = type.ToString() };
            if (type == PrimitiveType.Quad || type == PrimitiveType.Plane)
            {
                bool quad = type == PrimitiveType.Quad;
                m.vertices = quad
                    ? new[] { new Vector3(-e.x, -e.y, 0), new Vector3(e.x, -e.y, 0), new Vector3(-e.x, e.y, 0), new Vector3(e.x, e.y, 0) }
                    : new[] { new Vector3(-e.x, 0, -e.z), new Vector3(e.x, 0, -e.z), new Vector3(-e.x, 0, e.z), new Vector3(e.x, 0, e.z) };
                m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
                m.triangles = quad ? new[] { 0, 3, 1, 3, 0, 2 } : new[] { 0, 2, 3, 0, 3, 1 };
            }
            else
            {
                var v = new Vector3[8];
                for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                m.vertices = v;
                m.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
            }
            m.RecalculateNormals();
            m.RecalculateBounds();
            return m;
        }

        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            verticesValue = new Vector3[0];
            normalsValue = new Vector3[0];
            tangentsValue = new Vector4[0];
            colorsValue = new Color[0];
            for (int i = 0; i < uvChannels.Length; i++) uvChannels[i] = new Vector2[0];
            boneWeightsValue = new BoneWeight[0];
            subMeshes = new List<int[]> { new int[0] };
            topologies = new List<MeshTopology> { MeshTopology.Triangles };
            boundsValue = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var cols = new List<Color>();
            var uv0 = new List<Vector2>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = verts.Count;
                var m = useMatrices ? ci.transform : Matrix4x4.identity;
                verts.AddRange(ci.mesh.verticesValue.Select(v => m.MultiplyPoint3x4(v)));
                norms.AddRange(ci.mesh.normalsValue.Length == ci.mesh.vertexCount ? ci.mesh.normalsValue.Select(n => m.MultiplyVector(n).normalized) : new Vector3[ci.mesh.vertexCount]);
                cols.AddRange(ci.mesh.colorsValue.Length == ci.mesh.vertexCount ? ci.mesh.colorsValue : Enumerable.Repeat(Color.white, ci.mesh.vertexCount));
                uv0.AddRange(ci.mesh.uvChannels[0].Length == ci.mesh.vertexCount ? ci.mesh.uvChannels[0] : new Vector2[ci.mesh.vertexCount]);
                var idx = ci.mesh.subMeshes[Mathf.Clamp(ci.subMeshIndex, 0, ci.mesh.subMeshCount - 1)].Select(i => i + offset).ToArray();
                if (mergeSubMeshes) merged.AddRange(idx); else subs.Add(idx);
            }
            Clear();
            verticesValue = verts.ToArray();
            normalsValue = norms.ToArray();
            colorsValue = cols.ToArray();
            uvChannels[0] = uv0.ToArray();
            subMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
            topologies = subMeshes.Select(_ => MeshTopology.Triangles).ToList();
            RecalculateBounds();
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
