// Stand-in for Unity's Instantiate: copies a GameObject hierarchy and what Unity serializes of each component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, bool setPose = false, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>(), IsSerializedOnly(original.GetType()));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var scene = parent != null ? parent.gameObject.scene : SceneManager.CurrentBuildScene;
            var root = CloneHierarchy(sourceGo, scene, map);
            root.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, pair.Value, map, IsSerializedOnly(sc.GetType()));
                else if (pair.Key is Transform st)
                    CopyTransform(st, (Transform)pair.Value, map);

            var rt = root.transform;
            if (setPose)
            {
                rt.SetParentRaw(parent);
                rt.position = position;
                rt.rotation = rotation;
            }
            else if (parent != null)
            {
                rt.SetParentRaw(parent);
                if (worldSpace)
                {
                    rt.position = sourceGo.transform.position;
                    rt.rotation = sourceGo.transform.rotation;
                }
            }
            else
            {
                rt.localPosition = sourceGo.transform.position;
                rt.localRotation = sourceGo.transform.rotation;
            }

            foreach (var c in AllComponents(root))
                Host.RaiseComponentAdded(c);
            if (root.activeInHierarchy)
                rt.HierarchyActivationChanged(true);
            return (Object)map[original];
        }

        static IEnumerable<Component> AllComponents(GameObject go)
        {
            foreach (var c in go.ComponentsSnapshot()) yield return c;
            foreach (var child in go.transform.Children.ToArray())
                foreach (var c in AllComponents(child.gameObject)) yield return c;
        }

        static GameObject CloneHierarchy(GameObject source, Scene scene, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf, scene, source.transform);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.ComponentsSnapshot())
            {
                if (c is Transform || c.destroyed) continue;
                var cc = GameObject.NewComponent(c.GetType());
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.Children)
            {
                var childCopy = CloneHierarchy(child.gameObject, scene, map);
                childCopy.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        static void CopyTransform(Transform source, Transform copy, Dictionary<object, object> map)
        {
            copy.localPosition = source.localPosition;
            copy.localRotation = source.localRotation;
            copy.localScale = source.localScale;
            for (var t = source.GetType(); t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(source), f.FieldType, map, false));
        }

        /// <summary>The game's behaviours and ScriptableObjects copy what Unity serializes; the engine's own components copy all their state.</summary>
        static bool IsSerializedOnly(Type type)
        {
            return type.Assembly != StubAssembly || typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type);
        }

        internal static object CreateInstance(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested collections such as int[][] or List<List<int>> pass this check because the
            // element test recurses. Unity does not serialize a list or array whose element is
            // itself a list or array.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == StubAssembly && t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void CopyFields(object source, object copy, Dictionary<object, object> map, bool serializedOnly)
        {
            var stop = serializedOnly ? typeof(MonoBehaviour) : typeof(Component);
            for (var t = source.GetType(); t != null && t != typeof(object) && t != stop && t != typeof(Behaviour) && t != typeof(Object); t = t.BaseType)
            {
                if (serializedOnly && (t == typeof(ScriptableObject))) break;
                foreach (var f in t.GetFields(Declared))
                {
                    if (serializedOnly ? !IsSerializedField(f) : (f.IsStatic || f.IsInitOnly)) continue;
                    f.SetValue(copy, CopyValue(f.GetValue(source), f.FieldType, map, serializedOnly));
                }
            }
            if (source is Behaviour sb) ((Behaviour)copy).CopyEnabled(sb);
        }

        static object CopyValue(object value, Type fieldType, Dictionary<object, object> map, bool serializedOnly)
        {
            // A null in a serialized field stays null in the clone. Unity's serializer keeps no
            // null in a field of a [Serializable] class type; the clone gets a fresh default
            // instance there instead.
            if (value == null) return null;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Delegate) return null;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, serializedOnly), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map, serializedOnly));
                return copy;
            }
            if (!serializedOnly && value is IDictionary dict && type.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, e.Value?.GetType(), map, false);
                return copy;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine" && type.Assembly == StubAssembly) return value;
            object existing;
            if (map.TryGetValue(value, out existing)) return existing;
            if (serializedOnly && !type.IsDefined(typeof(SerializableAttribute), false)) return null;
            // The copy keeps the value's runtime type, and map makes two fields that shared one
            // object share its copy. Unity serializes such a field by its declared type and copies
            // every reference on its own, unless [SerializeReference] is used. Without that
            // attribute, a derived instance comes back as the base type and sharing is lost.
            var result = type.IsValueType ? value : CreateInstance(type);
            if (!type.IsValueType) map[value] = result;
            CopyPlainFields(value, result, map, serializedOnly);
            return result;
        }

        static void CopyPlainFields(object source, object copy, Dictionary<object, object> map, bool serializedOnly)
        {
            for (var t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (serializedOnly ? !IsSerializedField(f) : typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(copy, CopyValue(f.GetValue(source), f.FieldType, map, serializedOnly));
                }
        }

        /// <summary>What loading a scene does to a behaviour built in code: every serialized field of a [Serializable] class type holds an instance, filled the same way (to Unity's depth limit of 10).</summary>
        internal static void FillSerializedNulls(object target, int depth = 0)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (!IsSerializedField(f) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, string.Empty);
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType)
                    {
                        var v = CreateInstance(ft);
                        f.SetValue(target, v);
                        if (depth < 10) FillSerializedNulls(v, depth + 1);
                    }
                }
        }
    }
}
