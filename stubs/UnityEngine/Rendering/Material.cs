// Stand-in for Unity's Shader, Material and MaterialPropertyBlock: property values are stored by property id and read back; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Property values keyed by Shader.PropertyToID ids. Colors and vectors share one slot, as in Unity; ints are kept as floats.</summary>
    [Serializable]
    internal sealed class ShaderPropertyStore
    {
        public Dictionary<int, object> Values = new Dictionary<int, object>();

        public bool IsEmpty { get { return Values.Count == 0; } }
        public bool Has(int id) { return Values.ContainsKey(id); }
        public void Clear() { Values.Clear(); }
        public void Set(int id, object value) { Values[id] = value; }

        public float GetFloat(int id, float fallback)
        {
            object v;
            if (!Values.TryGetValue(id, out v)) return fallback;
            if (v is float f) return f;
            if (v is Vector4 vec) return vec.x;
            return fallback;
        }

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

        public Matrix4x4 GetMatrix(int id)
        {
            object v;
            return Values.TryGetValue(id, out v) && v is Matrix4x4 m ? m : Matrix4x4.identity;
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
        static readonly ShaderPropertyStore globals = new ShaderPropertyStore();
        static readonly List<string> globalKeywords = new List<string>();

        internal readonly List<string> DeclaredProperties = new List<string>();

        static Shader()
        {
            Host.Resetting += () => { globals.Clear(); globalKeywords.Clear(); };
        }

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
                if (!known.TryGetValue(name, out s))
                {
                    s = new Shader { name = name };
                    known[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name) { return NameHashing.PropertyId(name); }

        public bool isSupported { get { return true; } }
        public int renderQueue { get; set; } = 2000;
        public int maximumLOD { get; set; } = -1;

        public int GetPropertyCount() { return DeclaredProperties.Count; }
        public string GetPropertyName(int propertyIndex) { return DeclaredProperties[propertyIndex]; }
        public int GetPropertyNameId(int propertyIndex) { return PropertyToID(DeclaredProperties[propertyIndex]); }
        public int FindPropertyIndex(string propertyName) { return DeclaredProperties.IndexOf(propertyName); }
        internal bool Declares(int id) { return DeclaredProperties.Any(p => PropertyToID(p) == id); }

        public static void SetGlobalFloat(string name, float value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalFloat(int nameID, float value) { globals.Set(nameID, value); }
        public static float GetGlobalFloat(string name) { return globals.GetFloat(PropertyToID(name), 0f); }
        public static float GetGlobalFloat(int nameID) { return globals.GetFloat(nameID, 0f); }
        public static void SetGlobalInt(string name, int value) { SetGlobalFloat(name, value); }
        public static int GetGlobalInt(string name) { return (int)GetGlobalFloat(name); }
        public static void SetGlobalColor(string name, Color value) { globals.Set(PropertyToID(name), (Vector4)value); }
        public static void SetGlobalColor(int nameID, Color value) { globals.Set(nameID, (Vector4)value); }
        public static Color GetGlobalColor(string name) { return globals.GetVector(PropertyToID(name), Vector4.zero); }
        public static Color GetGlobalColor(int nameID) { return globals.GetVector(nameID, Vector4.zero); }
        public static void SetGlobalVector(string name, Vector4 value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { globals.Set(nameID, value); }
        public static Vector4 GetGlobalVector(string name) { return globals.GetVector(PropertyToID(name), Vector4.zero); }
        public static Vector4 GetGlobalVector(int nameID) { return globals.GetVector(nameID, Vector4.zero); }
        public static void SetGlobalTexture(string name, Texture value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalTexture(int nameID, Texture value) { globals.Set(nameID, value); }
        public static Texture GetGlobalTexture(string name) { return globals.GetTexture(PropertyToID(name)); }
        public static Texture GetGlobalTexture(int nameID) { return globals.GetTexture(nameID); }
        public static void EnableKeyword(string keyword) { if (!globalKeywords.Contains(keyword)) globalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { globalKeywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return globalKeywords.Contains(keyword); }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        Shader shaderValue;
        ShaderPropertyStore properties = new ShaderPropertyStore();
        Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> textureScales = new Dictionary<int, Vector2>();
        List<string> keywords = new List<string>();
        int renderQueueValue = -1;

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
            textureScales = new Dictionary<int, Vector2>(source.textureScales);
            keywords = new List<string>(source.keywords);
            renderQueueValue = source.renderQueueValue;
            enableInstancing = source.enableInstancing;
        }

        public Shader shader { get { return shaderValue; } set { shaderValue = value; } }
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public int passCount { get { return 1; } }

        public int renderQueue
        {
            get { return renderQueueValue >= 0 ? renderQueueValue : (shaderValue != null ? shaderValue.renderQueue : 2000); }
            set { renderQueueValue = value; }
        }

        public string[] shaderKeywords
        {
            get { return keywords.ToArray(); }
            set { keywords = value == null ? new List<string>() : value.Distinct().ToList(); }
        }

        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        /// <summary>True for a property this material holds a value for, one its shader declares, and the standard _Color and _MainTex.</summary>
        public bool HasProperty(int nameID)
        {
            return properties.Has(nameID) || nameID == ColorId || nameID == MainTexId
                || textureOffsets.ContainsKey(nameID) || textureScales.ContainsKey(nameID)
                || (shaderValue != null && shaderValue.Declares(nameID));
        }
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTexId); } set { SetTextureOffset(MainTexId, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTexId); } set { SetTextureScale(MainTexId, value); } }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { properties.Set(nameID, (Vector4)value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return properties.GetVector(nameID, nameID == ColorId ? (Vector4)Color.white : Vector4.zero); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { properties.Set(nameID, value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return properties.GetVector(nameID, nameID == ColorId ? (Vector4)Color.white : Vector4.zero); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties.Set(nameID, value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return properties.GetFloat(nameID, 0f); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public void SetInteger(string name, int value) { SetFloat(name, value); }
        public void SetInteger(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInteger(string name) { return (int)GetFloat(name); }
        public int GetInteger(int nameID) { return (int)GetFloat(nameID); }

        public void SetMatrix(string name, Matrix4x4 value) { SetMatrix(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { properties.Set(nameID, value); }
        public Matrix4x4 GetMatrix(string name) { return GetMatrix(Shader.PropertyToID(name)); }
        public Matrix4x4 GetMatrix(int nameID) { return properties.GetMatrix(nameID); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { properties.Set(nameID, value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return properties.GetTexture(nameID); }

        public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { textureOffsets[nameID] = value; }
        public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
        public Vector2 GetTextureOffset(int nameID) { Vector2 v; return textureOffsets.TryGetValue(nameID, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { SetTextureScale(Shader.PropertyToID(name), value); }
        public void SetTextureScale(int nameID, Vector2 value) { textureScales[nameID] = value; }
        public Vector2 GetTextureScale(string name) { return GetTextureScale(Shader.PropertyToID(name)); }
        public Vector2 GetTextureScale(int nameID) { Vector2 v; return textureScales.TryGetValue(nameID, out v) ? v : Vector2.one; }

        public string[] GetTexturePropertyNames()
        {
            return properties.Values.Where(p => p.Value is Texture).Select(p => NameHashing.PropertyName(p.Key)).Where(n => n != null).ToArray();
        }

        /// <summary>Copies every property value and keyword (not the shader or name) from the other material.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException("mat");
            CopyAll(mat);
        }

        /// <summary>Interpolates the colors, vectors and floats that both materials hold; other values come from start.</summary>
        public void Lerp(Material start, Material end, float t)
        {
            t = Mathf.Clamp01(t);
            var result = new ShaderPropertyStore();
            result.CopyFrom(start.properties);
            foreach (var pair in start.properties.Values)
            {
                object other;
                if (!end.properties.Values.TryGetValue(pair.Key, out other)) continue;
                if (pair.Value is float fa && other is float fb) result.Set(pair.Key, Mathf.Lerp(fa, fb, t));
                else if (pair.Value is Vector4 va && other is Vector4 vb) result.Set(pair.Key, Vector4.Lerp(va, vb, t));
            }
            properties = result;
        }

        internal ShaderPropertyStore Properties { get { return properties; } }
    }

    /// <summary>Per-renderer property overrides: the same Set/Get as Material, stored and read back.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyStore Store = new ShaderPropertyStore();

        public bool isEmpty { get { return Store.IsEmpty; } }
        public void Clear() { Store.Clear(); }

        public bool HasProperty(string name) { return Store.Has(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return Store.Has(nameID); }
        public bool HasColor(int nameID) { return Store.Has(nameID); }
        public bool HasFloat(int nameID) { return Store.Has(nameID); }
        public bool HasVector(int nameID) { return Store.Has(nameID); }
        public bool HasTexture(int nameID) { return Store.GetTexture(nameID) != null; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Store.Set(nameID, (Vector4)value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Store.GetVector(nameID, Vector4.zero); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Store.Set(nameID, value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return Store.GetVector(nameID, Vector4.zero); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Store.Set(nameID, value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Store.GetFloat(nameID, 0f); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetMatrix(string name, Matrix4x4 value) { Store.Set(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { Store.Set(nameID, value); }
        public Matrix4x4 GetMatrix(string name) { return Store.GetMatrix(Shader.PropertyToID(name)); }
        public Matrix4x4 GetMatrix(int nameID) { return Store.GetMatrix(nameID); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { Store.Set(nameID, value); }
        public Texture GetTexture(string name) { return Store.GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Store.GetTexture(nameID); }
    }
}
