// Replacement for AlphaECS's pools and pool manager (AlphaECS): named sets of entities; the manager tells its groups
// when an entity arrives, leaves, or gains or loses a component.
using System.Collections.Generic;
using System.Linq;

namespace AlphaECS
{
    public interface IPool
    {
        void RemoveEntity(IEntity entity);
    }

    public interface IPoolManager
    {
        /// <summary>The named pool (the default one when name is null or empty), made if missing.</summary>
        IPool GetPool(string name = null);
    }

    public class Pool : IPool
    {
        readonly List<IEntity> entities = new List<IEntity>();
        readonly PoolManager manager;

        internal Pool(string name, PoolManager manager)
        {
            Name = name;
            this.manager = manager;
        }

        public string Name { get; private set; }
        public IEnumerable<IEntity> Entities { get { return entities.ToArray(); } }

        /// <summary>A new entity holding the given components, offered to the groups once, with all of them.</summary>
        public IEntity CreateEntity(IEnumerable<object> components)
        {
            var entity = new Entity(manager.NextId());
            if (components != null)
                foreach (var c in components)
                    if (c != null && entity.GetComponentsRaw().Contains(c) == false) entity.GetComponentsRaw().Add(c);
            entity.Pool = this;
            entities.Add(entity);
            manager.EntityAdded(entity);
            return entity;
        }

        /// <summary>Takes the entity out of the pool; each group holding it sends OnPreRemove, drops it, then sends OnRemove.</summary>
        public void RemoveEntity(IEntity entity)
        {
            if (!entities.Remove(entity)) return;
            manager.EntityRemoved(entity);
            var e = entity as Entity;
            if (e != null) e.Pool = null;
        }

        internal void EntityChanged(IEntity entity)
        {
            if (entities.Contains(entity)) manager.EntityChanged(entity);
        }
    }

    public class PoolManager : IPoolManager
    {
        public const string DefaultPoolName = "default";

        readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
        readonly List<Group> groups = new List<Group>();
        int lastId;

        public PoolManager()
        {
            CreatePool(DefaultPoolName);
        }

        public IPool GetPool(string name = null)
        {
            if (string.IsNullOrEmpty(name)) name = DefaultPoolName;
            Pool pool;
            return pools.TryGetValue(name, out pool) ? pool : CreatePool(name);
        }

        public IPool CreatePool(string name)
        {
            if (string.IsNullOrEmpty(name)) name = DefaultPoolName;
            Pool pool;
            if (pools.TryGetValue(name, out pool)) return pool;
            pool = new Pool(name, this);
            pools.Add(name, pool);
            return pool;
        }

        public IEnumerable<IEntity> GetAllEntities()
        {
            return pools.Values.SelectMany(p => p.Entities).ToArray();
        }

        internal int NextId() { return ++lastId; }

        /// <summary>Starts telling the group about entities; it is offered every entity already present.</summary>
        internal void AddGroup(Group group)
        {
            if (groups.Contains(group)) return;
            groups.Add(group);
            foreach (var e in GetAllEntities())
                group.Evaluate(e);
        }

        internal void RemoveGroup(Group group) { groups.Remove(group); }

        internal void EntityAdded(IEntity entity)
        {
            foreach (var g in groups.ToArray()) g.Evaluate(entity);
        }

        internal void EntityChanged(IEntity entity)
        {
            foreach (var g in groups.ToArray()) g.Evaluate(entity);
        }

        internal void EntityRemoved(IEntity entity)
        {
            foreach (var g in groups.ToArray()) g.Drop(entity);
        }
    }
}
