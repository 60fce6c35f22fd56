// Stand-in for Unity's Shader, Material and MaterialPropertyBlock: property values are stored by property id and read back; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Property values keyed by Shader.PropertyToID ids. Colors and vectors share one slot, as in Unity.</summary>
    [Serializable]
    internal sealed class ShaderPropertyStore
    {
        public Dictionary<int, object> Values = new Dictionary<int, object>();

        public bool Has(int id) { return Values.ContainsKey(id); }
        public void Clear() { Values.Clear(); }
        public void Set(int id, object value) { Values[id] = value; }

        public Vector4 GetVector(int id, Vector4 fallback)
        {
            object v;
            if (!Values.TryGetValue(id, out v)) return fallback;
            if (v is Vector4 vec) return vec;
            if (v is float f) return new Vector4(f, f, f, f);
            return fallback;
        }

        public Texture GetTexture(int id)
        {
            object v;
            return Values.TryGetValue(id, out v) ? v as Texture : null;
        }

        public void CopyFrom(ShaderPropertyStore other)
        {
            Values.Clear();
            foreach (var pair in other.Values) Values[pair.Key] = pair.Value;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        internal readonly List<string> DeclaredProperties = new List<string>();

        Shader() { }

        /// <summary>Stand-in only: makes (or finds) the shader of that name and declares the properties its materials report with HasProperty.</summary>
        public static Shader Create(string name, params string[] propertyNames)
        {
            var shader = Find(name);
            foreach (var p in propertyNames)
                if (!shader.DeclaredProperties.Contains(p)) shader.DeclaredProperties.Add(p);
            return shader;
        }

        /// <summary>Every name finds a shader (one instance per name): there are no shader assets to miss.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (known)
            {
                Shader s;
                // Unity's Shader.Find returns null for a name that has no shader. Here any unknown
                // name makes a new shader and keeps it for later lookups.
                if (!known.TryGetValue(name, out s))
                {
                    s = new Shader { name = name };
                    known[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name) { return NameHashing.PropertyId(name); }

        internal bool Declares(int id) { return DeclaredProperties.Any(p => PropertyToID(p) == id); }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        Shader shaderValue;
        ShaderPropertyStore properties = new ShaderPropertyStore();
        Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();

        /// <summary>Used by Instantiate.</summary>
        Material() { }

        public Material(Shader shader)
        {
            shaderValue = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            name = source.name;
            shaderValue = source.shaderValue;
            CopyAll(source);
        }

        void CopyAll(Material source)
        {
            properties.CopyFrom(source.properties);
            textureOffsets = new Dictionary<int, Vector2>(source.textureOffsets);
            enableInstancing = source.enableInstancing;
        }

        public Shader shader { get { return shaderValue; } set { shaderValue = value; } }
        public bool enableInstancing { get; set; }

        /// <summary>True for a property this material holds a value for, one its shader declares, and the standard _Color and _MainTex.</summary>
        public bool HasProperty(int nameID)
        {
            // In Unity the answer comes from the shader alone, so _Color and _MainTex are false on
            // a shader that lacks them. A value stored by a setter does not make them true there
            // either.
            return properties.Has(nameID) || nameID == ColorId || nameID == MainTexId
                || textureOffsets.ContainsKey(nameID)
                || (shaderValue != null && shaderValue.Declares(nameID));
        }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTexId); } set { SetTextureOffset(MainTexId, value); } }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { properties.Set(nameID, (Vector4)value); }

        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return properties.GetVector(nameID, nameID == ColorId ? (Vector4)Color.white : Vector4.zero); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { properties.Set(nameID, value); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties.Set(nameID, value); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { properties.Set(nameID, value); }

        public Texture GetTexture(int nameID) { return properties.GetTexture(nameID); }

        public void SetTextureOffset(int nameID, Vector2 value) { textureOffsets[nameID] = value; }

        public Vector2 GetTextureOffset(int nameID) { Vector2 v; return textureOffsets.TryGetValue(nameID, out v) ? v : Vector2.zero; }
    }

    /// <summary>Per-renderer property overrides: the same Set/Get as Material, stored and read back.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyStore Store = new ShaderPropertyStore();

        public void SetColor(int nameID, Color value) { Store.Set(nameID, (Vector4)value); }

        public Color GetColor(int nameID) { return Store.GetVector(nameID, Vector4.zero); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Store.Set(nameID, value); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Store.Set(nameID, value); }
        public float GetFloat(string name) { return Store.GetVector(Shader.PropertyToID(name), Vector4.zero).x; }
        public Vector4 GetVector(string name) { return Store.GetVector(Shader.PropertyToID(name), Vector4.zero); }
    }
}
