// Replacement for AlphaECS's groups and group factory (AlphaECS): the live set of entities holding given component
// types (and, optionally, whose predicates' reactive properties are all true), with OnAdd, OnPreRemove and OnRemove.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Zenject;

namespace AlphaECS
{
    public interface IGroup : IDisposable
    {
        /// <summary>The component types an entity must hold.</summary>
        IEnumerable<Type> ComponentTypes { get; }

        /// <summary>The entities in the group, in the order they joined (enumerating works on a snapshot).</summary>
        EntityCollection Entities { get; }

        /// <summary>The entities already in the group when subscribing, then each one that joins.</summary>
        IObservable<IEntity> OnAdd();

        /// <summary>Each entity about to leave the group (still in Entities, components still there).</summary>
        IObservable<IEntity> OnPreRemove();

        /// <summary>Each entity that has left the group.</summary>
        IObservable<IEntity> OnRemove();
    }

    /// <summary>
    /// The live entities holding every type in ComponentTypes and passing every predicate.
    /// Made by GroupFactory / SystemBehaviour.CreateGroup, or subclassed for an injected entity collection:
    /// <code>public class DishEntities : Group { public DishEntities() : base(typeof(DishComponent)) { } }</code>
    /// bound with <c>Container.Bind&lt;DishEntities&gt;().AsSingle()</c>; the container's injection calls Setup,
    /// which fills EventSystem and PoolManager, attaches the group and then calls OnSetup (override it to subscribe).
    /// </summary>
    public class Group : IGroup
    {
        readonly HashSet<Type> componentTypes;
        readonly List<Func<IEntity, UniRx.ReactiveProperty<bool>>> predicates = new List<Func<IEntity, UniRx.ReactiveProperty<bool>>>();
        readonly EntityCollection entities = new EntityCollection();
        readonly Dictionary<IEntity, Candidate> candidates = new Dictionary<IEntity, Candidate>();
        readonly Subject<IEntity> added = new Subject<IEntity>();
        readonly Subject<IEntity> preRemoved = new Subject<IEntity>();
        readonly Subject<IEntity> removed = new Subject<IEntity>();
        PoolManager attachedTo;
        bool disposed;

        public Group(params Type[] componentTypes) : this((IEnumerable<Type>)componentTypes) { }

        public Group(IEnumerable<Type> componentTypes, params Func<IEntity, UniRx.ReactiveProperty<bool>>[] predicates)
        {
            this.componentTypes = new HashSet<Type>(componentTypes ?? new Type[0]);
            if (predicates != null)
                this.predicates.AddRange(predicates.Where(p => p != null));
        }

        public IEventSystem EventSystem { get; private set; }
        public IPoolManager PoolManager { get; private set; }

        public IEnumerable<Type> ComponentTypes { get { return componentTypes; } }
        public EntityCollection Entities { get { return entities; } }

        /// <summary>Called by the container's injection: attaches the group to the pool manager, then OnSetup.</summary>
        [Inject]
        public void Setup(IEventSystem eventSystem, IPoolManager poolManager)
        {
            EventSystem = eventSystem;
            Attach(poolManager);
            OnSetup();
        }

        /// <summary>Runs once the injected group is filled with the entities present; for subclasses.</summary>
        protected virtual void OnSetup() { }

        /// <summary>Starts following the pool manager's entities (those present are taken in at once).</summary>
        public void Attach(IPoolManager poolManager)
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
            if (PoolManager == poolManager) return;
            var manager = poolManager as PoolManager;
            if (manager == null) throw new ArgumentException("Group needs AlphaECS.PoolManager.", "poolManager");
            if (attachedTo != null) attachedTo.RemoveGroup(this);
            PoolManager = poolManager;
            attachedTo = manager;
            manager.AddGroup(this);
        }

        public IObservable<IEntity> OnAdd()
        {
            return Observable.Create<IEntity>(observer =>
            {
                var snapshot = entities.ToArray();
                var subscription = added.Subscribe(observer);
                foreach (var e in snapshot)
                    if (entities.Contains(e)) observer.OnNext(e);
                return subscription;
            });
        }

        public IObservable<IEntity> OnPreRemove() { return preRemoved.AsObservable(); }
        public IObservable<IEntity> OnRemove() { return removed.AsObservable(); }

        bool Matches(IEntity entity)
        {
            var e = entity as Entity;
            if (e != null && e.Pool == null) return false;
            foreach (var t in componentTypes)
                if (!entity.HasComponent(t)) return false;
            return true;
        }

        /// <summary>Takes the entity in or out after it arrived or its components changed.</summary>
        internal void Evaluate(IEntity entity)
        {
            if (disposed) return;
            Candidate candidate;
            bool known = candidates.TryGetValue(entity, out candidate);
            if (Matches(entity))
            {
                if (known) return;
                candidate = new Candidate(this, entity);
                candidates.Add(entity, candidate);
                candidate.Start(predicates);
            }
            else if (known)
            {
                Drop(entity);
            }
        }

        /// <summary>Takes the entity out (it left its pool or no longer matches).</summary>
        internal void Drop(IEntity entity)
        {
            Candidate candidate;
            if (!candidates.TryGetValue(entity, out candidate)) return;
            candidates.Remove(entity);
            candidate.Dispose();
            Leave(entity);
        }

        void Join(IEntity entity)
        {
            if (entities.Contains(entity)) return;
            entities.Add(entity);
            added.OnNext(entity);
        }

        void Leave(IEntity entity)
        {
            if (!entities.Contains(entity)) return;
            preRemoved.OnNext(entity);
            entities.Remove(entity);
            removed.OnNext(entity);
        }

        /// <summary>Stops following the pools; the group keeps its current entities and emits nothing more.</summary>
        public virtual void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (attachedTo != null) attachedTo.RemoveGroup(this);
            foreach (var c in candidates.Values.ToArray()) c.Dispose();
            candidates.Clear();
        }

        /// <summary>An entity holding the component types, in the group while its predicates are all true.</summary>
        sealed class Candidate : IDisposable
        {
            readonly Group group;
            readonly IEntity entity;
            readonly CompositeDisposable subscriptions = new CompositeDisposable();
            bool[] values;
            bool disposed;

            public Candidate(Group group, IEntity entity)
            {
                this.group = group;
                this.entity = entity;
            }

            public void Start(List<Func<IEntity, UniRx.ReactiveProperty<bool>>> predicates)
            {
                if (predicates.Count == 0)
                {
                    group.Join(entity);
                    return;
                }
                values = new bool[predicates.Count];
                var properties = new UniRx.ReactiveProperty<bool>[predicates.Count];
                for (int i = 0; i < predicates.Count; i++)
                {
                    properties[i] = predicates[i](entity);
                    values[i] = properties[i] != null && properties[i].Value;
                }
                for (int i = 0; i < properties.Length; i++)
                {
                    if (properties[i] == null) continue;
                    int index = i;
                    subscriptions.Add(properties[i].Subscribe(v =>
                    {
                        if (values[index] == v) return;
                        values[index] = v;
                        Update();
                    }));
                }
                Update();
            }

            void Update()
            {
                if (disposed) return;
                if (values.All(v => v)) group.Join(entity);
                else group.Leave(entity);
            }

            public void Dispose()
            {
                disposed = true;
                subscriptions.Dispose();
            }
        }
    }

    /// <summary>A group's entities: Count, indexer, IndexOf, Contains and LINQ. Enumeration runs on a snapshot.</summary>
    public class EntityCollection : IList<IEntity>, IReadOnlyList<IEntity>
    {
        readonly List<IEntity> items = new List<IEntity>();

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return true; } }

        public IEntity this[int index]
        {
            get { return items[index]; }
            set { throw new NotSupportedException("A group's entities follow the pool; they are not set by hand."); }
        }

        public int IndexOf(IEntity item) { return items.IndexOf(item); }
        public bool Contains(IEntity item) { return items.Contains(item); }
        public void CopyTo(IEntity[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public IEntity[] ToArray() { return items.ToArray(); }
        public List<IEntity> ToList() { return new List<IEntity>(items); }

        public IEnumerator<IEntity> GetEnumerator() { return ((IEnumerable<IEntity>)items.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal void Add(IEntity item) { items.Add(item); }
        internal bool Remove(IEntity item) { return items.Remove(item); }

        void ICollection<IEntity>.Add(IEntity item) { throw new NotSupportedException("A group's entities follow the pool; they are not added by hand."); }
        bool ICollection<IEntity>.Remove(IEntity item) { throw new NotSupportedException("A group's entities follow the pool; they are not removed by hand."); }
        void ICollection<IEntity>.Clear() { throw new NotSupportedException("A group's entities follow the pool; they are not cleared by hand."); }
        void IList<IEntity>.Insert(int index, IEntity item) { throw new NotSupportedException("A group's entities follow the pool; they are not inserted by hand."); }
        void IList<IEntity>.RemoveAt(int index) { throw new NotSupportedException("A group's entities follow the pool; they are not removed by hand."); }
    }

    /// <summary>Makes groups attached to the pool manager.</summary>
    public class GroupFactory
    {
        public GroupFactory(IPoolManager poolManager, IEventSystem eventSystem)
        {
            PoolManager = poolManager;
            EventSystem = eventSystem;
        }

        public GroupFactory(IPoolManager poolManager) : this(poolManager, null) { }

        public IPoolManager PoolManager { get; private set; }
        public IEventSystem EventSystem { get; private set; }

        public Group Create(params Type[] componentTypes) { return Create((IEnumerable<Type>)componentTypes); }

        public Group Create(IEnumerable<Type> componentTypes, params Func<IEntity, UniRx.ReactiveProperty<bool>>[] extraPredicates)
        {
            var group = new Group(componentTypes, extraPredicates);
            group.Setup(EventSystem, PoolManager);
            return group;
        }
    }
}
