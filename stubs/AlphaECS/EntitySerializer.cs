// Replacement for AlphaECS's entity serialization (AlphaECS): the entity's ComponentBehaviours as JSON (Newtonsoft.Json),
// field by field the way Unity serializes (public and [SerializeField] fields; Unity object and interface references left out).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlphaECS.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace AlphaECS
{
    /// <summary>
    /// Format: one JSON object, a key per serialized component (its type name; "#2", "#3"... for repeats of a type),
    /// holding that component's fields. ReactiveProperties are written as their value and read back through Value
    /// (so subscribers hear it); lists are emptied and refilled in place.
    /// </summary>
    public static class EntitySerializer
    {
        public static string Serialize(IEntity entity, Type[] includedTypes, Type[] ignoredTypes)
        {
            var serializer = JsonSerializer.Create(Settings(false));
            var root = new JObject();
            foreach (var pair in Keyed(entity))
            {
                var type = pair.Value.GetType();
                if (includedTypes != null && !includedTypes.Any(t => t.IsAssignableFrom(type))) continue;
                if (ignoredTypes != null && ignoredTypes.Any(t => t != null && t.IsAssignableFrom(type))) continue;
                root[pair.Key] = JObject.FromObject(pair.Value, serializer);
            }
            return root.ToString(Formatting.None);
        }

        public static void Deserialize(IEntity entity, string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            var root = JObject.Parse(json);
            var serializer = JsonSerializer.Create(Settings(true));
            foreach (var pair in Keyed(entity))
            {
                JToken data;
                if (!root.TryGetValue(pair.Key, out data) || data.Type != JTokenType.Object) continue;
                using (var reader = data.CreateReader())
                    serializer.Populate(reader, pair.Value);
            }
        }

        /// <summary>The entity's serializable components with their keys.</summary>
        static List<KeyValuePair<string, object>> Keyed(IEntity entity)
        {
            var list = new List<KeyValuePair<string, object>>();
            var counts = new Dictionary<string, int>();
            foreach (var c in entity.Components)
            {
                if (!(c is ComponentBehaviour)) continue;
                if (c.GetType().IsDefined(typeof(NonSerializableDataAttribute), true)) continue;
                var name = c.GetType().Name;
                int n;
                counts.TryGetValue(name, out n);
                counts[name] = ++n;
                list.Add(new KeyValuePair<string, object>(n == 1 ? name : name + "#" + n, c));
            }
            return list;
        }

        static JsonSerializerSettings Settings(bool reading)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new UnityFieldsResolver(reading),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                Converters = { new ReactivePropertyConverter() },
                Error = (sender, args) => args.ErrorContext.Handled = true,
            };
        }

        internal static bool IsReactiveProperty(Type t, out Type valueType)
        {
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
            {
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(UniRx.ReactiveProperty<>))
                {
                    valueType = b.GetGenericArguments()[0];
                    return true;
                }
            }
            valueType = null;
            return false;
        }

        /// <summary>Whether Unity would leave a field of this type out (or it cannot be written as data).</summary>
        internal static bool IsSkipped(Type t)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            if (t.IsInterface || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t)) return true;
            if (t.IsPointer || t == typeof(IntPtr) || t == typeof(Type)) return true;
            if (typeof(IDisposable).IsAssignableFrom(t) && !IsReactiveProperty(t, out _) && !typeof(IEnumerable).IsAssignableFrom(t)) return true;
            if (t.FullName != null && t.FullName.StartsWith("UniRx.CompositeDisposable")) return true;
            Type valueType;
            if (IsReactiveProperty(t, out valueType)) return IsSkipped(valueType);
            if (t.IsArray) return IsSkipped(t.GetElementType());
            if (t != typeof(string) && typeof(IEnumerable).IsAssignableFrom(t))
            {
                var element = t.GetInterfaces().Concat(new[] { t })
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    .Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
                if (element == null) return true;
                if (typeof(IDictionary).IsAssignableFrom(t)) return false;
                return IsSkipped(element);
            }
            return false;
        }

        /// <summary>Fields as Unity serializes them: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            readonly bool reading;

            public UnityFieldsResolver(bool reading) { this.reading = reading; }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (typeof(ComponentBehaviour).IsAssignableFrom(objectType))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(UnityEngine.SerializeField), true)) continue;
                        if (f.Name.Contains("<")) continue;
                        if (IsSkipped(f.FieldType)) continue;
                        if (names.Add(f.Name)) members.Add(f);
                    }
                }
                return members;
            }

            static bool IsEngineBase(Type t)
            {
                return t == typeof(UnityEngine.Object) || t == typeof(UnityEngine.Component) || t == typeof(UnityEngine.Behaviour) || t == typeof(UnityEngine.MonoBehaviour) || t == typeof(ComponentBehaviour);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                var fieldType = ((FieldInfo)member).FieldType;
                Type valueType;
                bool isList = !fieldType.IsArray && typeof(IList).IsAssignableFrom(fieldType);
                if (reading && isList && !IsReactiveProperty(fieldType, out valueType))
                {
                    property.ObjectCreationHandling = ObjectCreationHandling.Reuse;
                    property.ValueProvider = new ClearingListProvider(property.ValueProvider);
                }
                return property;
            }
        }

        /// <summary>While reading, hands Json.NET the field's existing list emptied, so it is refilled rather than appended to.</summary>
        sealed class ClearingListProvider : IValueProvider
        {
            readonly IValueProvider inner;
            public ClearingListProvider(IValueProvider inner) { this.inner = inner; }
            public void SetValue(object target, object value) { inner.SetValue(target, value); }
            public object GetValue(object target)
            {
                var list = inner.GetValue(target) as IList;
                if (list != null && !list.IsReadOnly && !list.IsFixedSize) list.Clear();
                return list;
            }
        }

        /// <summary>A ReactiveProperty is written as its value and read back by setting Value on the existing one.</summary>
        sealed class ReactivePropertyConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                Type valueType;
                return IsReactiveProperty(objectType, out valueType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value == null) { writer.WriteNull(); return; }
                var prop = value.GetType().GetProperty("Value", BindingFlags.Instance | BindingFlags.Public);
                serializer.Serialize(writer, prop.GetValue(value));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                Type valueType;
                IsReactiveProperty(objectType, out valueType);
                var target = existingValue ?? Activator.CreateInstance(objectType, true);
                var prop = target.GetType().GetProperty("Value", BindingFlags.Instance | BindingFlags.Public);
                var value = serializer.Deserialize(reader, valueType);
                prop.SetValue(target, value);
                return target;
            }
        }
    }
}
