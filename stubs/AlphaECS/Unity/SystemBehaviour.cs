// Replacement for AlphaECS's SystemBehaviour (AlphaECS.Unity): the base of the game's systems; injected, then Initialize,
// then OnEnable; Disposer disposed (and renewed) on disable.
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

namespace AlphaECS.Unity
{
    /// <summary>
    /// Zenject injection fills the [Inject] members, then calls Setup, which calls Initialize once (create groups there).
    /// OnEnable then subscribes (add the subscriptions to Disposer). If the behaviour is enabled before being injected,
    /// OnEnable injects it from ProjectContext.Instance.Container when that container has the AlphaECS services.
    /// </summary>
    public class SystemBehaviour : MonoBehaviour, ISystem, IDisposable
    {
        readonly List<Group> createdGroups = new List<Group>();
        CompositeDisposable disposer = new CompositeDisposable();
        bool initialized;

        public IEventSystem EventSystem { get; set; }
        public IPoolManager PoolManager { get; set; }
        public GroupFactory GroupFactory { get; set; }

        [Inject(Optional = true)]
        public PrefabFactory PrefabFactory { get; set; }

        public CompositeDisposable Disposer
        {
            get { return disposer; }
            protected set { disposer = value; }
        }

        /// <summary>Called by injection: Initialize, once.</summary>
        [Inject]
        public void Setup(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            if (initialized) return;
            initialized = true;
            Initialize(eventSystem, poolManager, groupFactory);
        }

        public virtual void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            EventSystem = eventSystem;
            PoolManager = poolManager;
            GroupFactory = groupFactory;
        }

        /// <summary>A group of the entities holding all these component types.</summary>
        public Group CreateGroup(params Type[] componentTypes)
        {
            return CreateGroup((IEnumerable<Type>)componentTypes);
        }

        /// <summary>A group of the entities holding all these component types while every predicate's property is true.</summary>
        public Group CreateGroup(IEnumerable<Type> componentTypes, params Func<IEntity, ReactiveProperty<bool>>[] predicates)
        {
            if (GroupFactory == null)
                throw new InvalidOperationException(GetType().Name + ".CreateGroup was called before the system was initialized (injected).");
            var group = GroupFactory.Create(componentTypes, predicates);
            createdGroups.Add(group);
            return group;
        }

        public virtual void OnEnable()
        {
            if (initialized) return;
            var container = ProjectContext.Instance.Container;
            if (container.HasBinding<IEventSystem>() && container.HasBinding<IPoolManager>() && container.HasBinding<GroupFactory>())
            {
                container.Inject(this);
                return;
            }
            throw new InvalidOperationException(GetType().Name + " on '" + name + "' was enabled before it was injected: inject its GameObject (DiContainer.InjectGameObject) before activating it, or bind IEventSystem, IPoolManager and GroupFactory in ProjectContext.Instance.Container.");
        }

        public virtual void OnDisable()
        {
            disposer.Dispose();
            disposer = new CompositeDisposable();
        }

        /// <summary>Disposes Disposer; called when the behaviour is destroyed (its groups are then disposed too).</summary>
        public virtual void Dispose()
        {
            disposer.Dispose();
        }

        void OnDestroy()
        {
            Dispose();
            foreach (var g in createdGroups) g.Dispose();
            createdGroups.Clear();
        }
    }
}
