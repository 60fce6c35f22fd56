// Helper for the AlphaECS replacement (AlphaECS.Unity): binds the AlphaECS services in a Zenject container in one call.
using Zenject;

namespace AlphaECS.Unity
{
    public static class AlphaECSInstaller
    {
        /// <summary>Binds IEventSystem/EventSystem, IPoolManager/PoolManager, GroupFactory and PrefabFactory as singletons (skipping contracts already bound).</summary>
        public static void InstallBindings(DiContainer container)
        {
            if (!container.HasBinding<IEventSystem>()) container.Bind(typeof(IEventSystem), typeof(EventSystem)).To<EventSystem>().AsSingle();
            if (!container.HasBinding<IPoolManager>()) container.Bind(typeof(IPoolManager), typeof(PoolManager)).To<PoolManager>().AsSingle();
            if (!container.HasBinding<GroupFactory>()) container.Bind<GroupFactory>().AsSingle();
            if (!container.HasBinding<PrefabFactory>()) container.Bind<PrefabFactory>().AsSingle();
        }
    }
}
