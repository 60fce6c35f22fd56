using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// Does what the scenes' contexts do in Unity: binds the AlphaECS services and the game's entity
/// collections once, and as each scene loads binds the systems it holds and injects every behaviour
/// in it before anything wakes; the systems then Initialize and enable.
/// </summary>
public static class ProjectInstaller
{
    static readonly Dictionary<Scene, List<Type>> SceneSystems = new Dictionary<Scene, List<Type>>();

    public static DiContainer Container { get { return ProjectContext.Instance.Container; } }

    public static void Install()
    {
        AlphaECSInstaller.InstallBindings(Container);
        Container.Bind<InventoryEntities>().AsSingle();
        Container.Bind<CameraEntities>().AsSingle();
        Container.Bind<StageNavigationEntities>().AsSingle();
        Container.Bind<StageToggleEntities>().AsSingle();
        Container.Bind<SeatedCustomers>().AsSingle();
        Container.Bind<StoveHeaters>().AsSingle();
        Container.Bind<DishEntities>().AsSingle();

        SceneSystems.Clear();
        SceneManager.sceneBuilt += InjectScene;
        SceneManager.sceneUnloaded += UnbindScene;
    }

    static void InjectScene(Scene scene)
    {
        var roots = scene.GetRootGameObjects();
        var systems = roots.SelectMany(root => root.GetComponentsInChildren<SystemBehaviour>(true)).ToList();
        SceneSystems[scene] = systems.Select(system => system.GetType()).ToList();
        foreach (var system in systems)
        {
            Container.Unbind(system.GetType());
            Container.Bind(system.GetType()).FromInstance(system);
        }
        foreach (var root in roots)
            Container.InjectGameObject(root);
    }

    static void UnbindScene(Scene scene)
    {
        List<Type> types;
        if (!SceneSystems.TryGetValue(scene, out types)) return;
        foreach (var type in types)
            Container.Unbind(type);
        SceneSystems.Remove(scene);
    }
}
