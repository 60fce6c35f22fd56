// Replacement for AlphaECS's EntityBehaviour (AlphaECS.Unity): makes its GameObject an entity holding every component of
// the GameObject (Unity ones included) plus a ViewComponent, following components added and removed later.
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace AlphaECS.Unity
{
    /// <summary>
    /// The entity is made in the pool (PoolName, default pool when empty) when the GameObject awakes, or earlier when
    /// Entity is read. The pool manager is the injected one, else ProjectContext.Instance.Container's.
    /// The entity leaves its pool and groups when this behaviour or its GameObject is destroyed.
    /// </summary>
    public class EntityBehaviour : MonoBehaviour
    {
        static bool hooked;

        public string PoolName;

        [Inject(Optional = true)]
        public IPoolManager PoolManager { get; set; }

        IEntity entity;
        ViewComponent view;
        bool removed;

        /// <summary>The GameObject's entity (made now if the GameObject has not awoken yet).</summary>
        public IEntity Entity
        {
            get
            {
                EnsureEntity();
                return entity;
            }
        }

        void Awake()
        {
            EnsureEntity();
        }

        void OnDestroy()
        {
            RemoveEntity();
        }

        void EnsureEntity()
        {
            if (entity != null || removed) return;
            Hook();
            if (PoolManager == null)
            {
                var container = ProjectContext.Instance.Container;
                if (!container.HasBinding<IPoolManager>())
                    throw new ZenjectException("EntityBehaviour on '" + name + "' needs an IPoolManager: inject its GameObject before it awakes, or bind IPoolManager in ProjectContext.Instance.Container.");
                PoolManager = container.Resolve<IPoolManager>();
            }
            view = new ViewComponent();
            view.Transforms.Add(transform);
            var components = new List<object>(GetComponents<Component>());
            components.Add(view);
            var pool = (Pool)PoolManager.GetPool(PoolName);
            entity = pool.CreateEntity(components);
        }

        void RemoveEntity()
        {
            if (removed) return;
            removed = true;
            if (entity == null) return;
            var e = entity as Entity;
            if (e != null && e.Pool != null) e.Pool.RemoveEntity(entity);
            view.Disposer.Dispose();
        }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Host.ComponentAdded += OnComponentAdded;
            Host.ComponentRemoved += OnComponentRemoved;
        }

        static void OnComponentAdded(Component component)
        {
            if (ReferenceEquals(component, null) || ReferenceEquals(component.gameObject, null)) return;
            var owner = component.gameObject.GetComponent<EntityBehaviour>();
            if (owner != null && owner.entity != null && !owner.removed)
                owner.entity.AddComponent(component);
        }

        static void OnComponentRemoved(Component component)
        {
            if (ReferenceEquals(component, null)) return;
            var self = component as EntityBehaviour;
            if (!ReferenceEquals(self, null))
            {
                self.RemoveEntity();
                return;
            }
            if (ReferenceEquals(component.gameObject, null)) return;
            var owner = component.gameObject.GetComponent<EntityBehaviour>();
            if (owner != null && owner.entity != null && !owner.removed)
                owner.entity.RemoveComponent(component);
        }
    }
}
