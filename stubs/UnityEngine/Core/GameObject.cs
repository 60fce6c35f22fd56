// Stand-in for Unity's GameObject: a named node holding components, with activation, layer, tag and scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;
        internal Scene scene_;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene_ = SceneManager.CurrentBuildScene;
            Host.AllGameObjects.Add(this);
            AttachComponent(NewComponent(typeof(Transform)));
            foreach (var t in components)
                AddComponent(t);
        }

        /// <summary>Made by Instantiate: only its Transform yet, not awake until the copy is complete.</summary>
        internal GameObject(string name, bool active, Scene scene, Transform transformTemplate)
        {
            this.name = name;
            this.active = active;
            scene_ = scene;
            Host.AllGameObjects.Add(this);
            var t = (Transform)NewComponent(transformTemplate.GetType());
            components.Add(t);
            t.gameObject_ = this;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public Scene scene { get { return transform.root.gameObject.scene_; } internal set { scene_ = value; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active) return false;
                var p = transform.parent;
                return p == null ? scene.isLoaded || !scene.IsValid() : p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that was never defined simply compares
        /// unequal. Unity reports an error for a tag that is not defined, and the tag setter above
        /// likewise accepts any string.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) transform.HierarchyActivationChanged(now);
        }

        internal Component[] ComponentsSnapshot() { return components.ToArray(); }
        internal List<Component> ComponentList { get { return components; } }

        internal static Component NewComponent(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal void AttachComponent(Component c)
        {
            components.Add(c);
            c.gameObject_ = this;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = NewComponent(componentType);
            AttachComponent(c);
            if (activeInHierarchy) c.Activate();
            Host.RaiseComponentAdded(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (components.RemoveAll(x => ReferenceEquals(x, c)) > 0)
                Host.RaiseComponentRemoved(c);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (destroyed || (!includeInactive && !activeInHierarchy)) return;
            found.AddRange(GetComponents(type));
            foreach (var child in transform.Children)
                child.gameObject.CollectInChildren(type, includeInactive, found);
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            return GetComponentsInParent(type, includeInactive).FirstOrDefault();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split('/');
                foreach (var root in Host.AllGameObjects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]).ToArray())
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Host.AllGameObjects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var child in transform.Children.ToArray())
                child.gameObject.DestroyNow();
            foreach (var c in components.ToArray())
                c.DestroyWithObject(wasActive);
            transform.SetParentRaw(null);
            destroyed = true;
            foreach (var c in components.ToArray())
            {
                c.destroyed = true;
                Host.RaiseComponentRemoved(c);
            }
            Host.AllGameObjects.Remove(this);
        }
    }
}
