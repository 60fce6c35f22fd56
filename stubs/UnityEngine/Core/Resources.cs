// Stand-in for Unity's Resources: assets the host registers by path, and plain files under the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loadedFiles = new Dictionary<string, Object>();

        static Resources()
        {
            Host.Resetting += () => { registered.Clear(); loadedFiles.Clear(); };
        }

        /// <summary>Folders searched for plain files: the Resources folder beside the program, then the ones the host adds.</summary>
        public static readonly List<string> Folders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };

        /// <summary>Stand-in only: the host registers an asset (a prefab built in code, a controller, a material) under a path.</summary>
        public static void Register(string path, Object asset) { registered[path] = asset; }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            string key = systemTypeInstance.FullName + ":" + path;
            if (loadedFiles.TryGetValue(key, out asset)) return asset;
            var file = FindFile(path);
            if (file == null) return null;
            asset = FromFile(file, systemTypeInstance);
            if (asset != null) { asset.name = Path.GetFileNameWithoutExtension(file); loadedFiles[key] = asset; }
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = new List<Object>();
            string prefix = path.TrimEnd('/') + "/";
            found.AddRange(registered.Where(p => (p.Key == path || p.Key.StartsWith(prefix)) && systemTypeInstance.IsInstanceOfType(p.Value)).Select(p => p.Value));
            foreach (var folder in Folders)
            {
                var dir = Path.Combine(folder, path);
                if (!Directory.Exists(dir)) continue;
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var rel = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    var asset = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), systemTypeInstance);
                    if (asset != null && !found.Contains(asset)) found.Add(asset);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// This body is empty, so the asset stays loaded and cached, unlike Unity, which unloads
        /// the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// This returns an operation that is already done and frees nothing. Unity unloads unused
        /// assets asynchronously and completes the operation later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Completed(); }

        static string FindFile(string path)
        {
            foreach (var folder in Folders)
            {
                var dir = Path.GetDirectoryName(Path.Combine(folder, path));
                if (!Directory.Exists(dir)) continue;
                var name = Path.GetFileName(path);
                var match = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
                if (match != null) return match;
            }
            return null;
        }

        /// <summary>A text file loads as a TextAsset; a JSON file loads as a ScriptableObject of the asked type, its fields read as JsonUtility reads them.</summary>
        static Object FromFile(string file, Type type)
        {
            string text = File.ReadAllText(file);
            if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(text);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(text, so);
                return so;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }

        public override string ToString() { return content; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public event Action<AsyncOperation> completed;

        internal static AsyncOperation Completed() { return new AsyncOperation { isDone = true }; }
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
