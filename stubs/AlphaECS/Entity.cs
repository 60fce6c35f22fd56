// Replacement for AlphaECS's entities (AlphaECS): an id and a list of components (Unity components and plain objects),
// with lookups by type, added/removed components reported to the groups, and JSON (de)serialization.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlphaECS
{
    public interface IEntity
    {
        int Id { get; }
        IEnumerable<object> Components { get; }

        T GetComponent<T>();

        bool HasComponent<T>();
        bool HasComponent(Type componentType);

        void AddComponent(object component);

        void RemoveComponent(object component);
        void RemoveComponent<T>();

        /// <summary>JSON of the entity's ComponentBehaviours (the given types only when includedTypes is not null, less ignoredTypes and [NonSerializableData] ones).</summary>
        string Serialize(Type[] includedTypes = null, Type[] ignoredTypes = null);

        /// <summary>Fills the entity's components from JSON made by Serialize.</summary>
        void Deserialize(string json);
    }

    /// <summary>Marks a component type that Serialize leaves out.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NonSerializableDataAttribute : Attribute
    {
    }

    public class Entity : IEntity
    {
        readonly List<object> components = new List<object>();

        public Entity(int id) { Id = id; }

        public int Id { get; private set; }

        /// <summary>The pool holding the entity, or null once removed.</summary>
        public IPool Pool { get; internal set; }

        internal List<object> GetComponentsRaw() { return components; }

        public IEnumerable<object> Components { get { return components.Where(IsAlive).ToArray(); } }

        static bool IsAlive(object c)
        {
            var o = c as UnityEngine.Object;
            return ReferenceEquals(o, null) || o != null;
        }

        public T GetComponent<T>() { return (T)GetComponent(typeof(T)); }

        public object GetComponent(Type componentType)
        {
            foreach (var c in components)
                if (componentType.IsInstanceOfType(c) && IsAlive(c)) return c;
            return null;
        }

        public bool HasComponent<T>() { return HasComponent(typeof(T)); }
        public bool HasComponent(Type componentType) { return GetComponent(componentType) != null; }

        /// <summary>Adds the component (once: adding it again does nothing); the groups follow.</summary>
        public void AddComponent(object component)
        {
            if (component == null || components.Contains(component)) return;
            components.Add(component);
            Changed();
        }

        /// <summary>Removes the component from the entity (not from its GameObject); the groups follow.</summary>
        public void RemoveComponent(object component)
        {
            if (component == null) return;
            int i = components.FindIndex(c => ReferenceEquals(c, component));
            if (i < 0) return;
            components.RemoveAt(i);
            Changed();
        }

        public void RemoveComponent<T>()
        {
            var c = components.FirstOrDefault(x => x is T);
            if (c != null) RemoveComponent(c);
        }

        void Changed()
        {
            var pool = Pool as Pool;
            if (pool != null) pool.EntityChanged(this);
        }

        public string Serialize(Type[] includedTypes = null, Type[] ignoredTypes = null)
        {
            return EntitySerializer.Serialize(this, includedTypes, ignoredTypes);
        }

        public void Deserialize(string json)
        {
            EntitySerializer.Deserialize(this, json);
        }

        public override string ToString() { return "Entity " + Id; }
    }
}
