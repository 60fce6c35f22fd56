using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CleaningTests
{
    static DishwareProxyComponent Glass(string name, GameObject prefab)
    {
        var glass = new GameObject(name);
        glass.AddComponent<InteractableComponent>();
        glass.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        var proxy = glass.AddComponent<DishwareProxyComponent>();
        proxy.DishwareType = DishwareType.GlassPortion;
        proxy.SimpleDishwarePrefab = prefab;
        proxy.MeshFilter = glass.AddComponent<MeshFilter>();
        glass.transform.localPosition = new Vector3(1, 0, 0);
        return proxy;
    }

    [Fact]
    public void ClickingAGlassSelectsItAloneHandsItsPrefabToTheDishwareAndPutsTheOthersAway()
    {
        GameHost.Start();
        DishwareProxyComponent a = null, b = null;
        DishwareComponent dish = null, other = null;
        GameHost.Load("Assets/Scenes/Glasses.unity", () =>
        {
            new GameObject("DishwareSelectionSystem").AddComponent<DishwareSelectionSystem>();
            a = Glass("A", new GameObject("SimpleA"));
            b = Glass("B", new GameObject("SimpleB"));
            dish = new GameObject("Dish").AddComponent<DishwareComponent>();
            dish.DishwareType = DishwareType.GlassPortion;
            other = new GameObject("Bowl").AddComponent<DishwareComponent>();
        });
        var chosen = new List<IEntity>();
        ProjectInstaller.Container.Resolve<IEventSystem>().OnEvent<SelectedGlassesEvent>().Subscribe(e => chosen.Add(e.Entity));

        PointerInput.Click(b);
        Host.Seconds(1);
        PointerInput.Click(a);
        Assert.False(b.IsSelected.Value);
        Assert.False(b.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        Assert.True(a.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        Assert.Same(a.SimpleDishwarePrefab, dish.SimpleDishwarePrefab.Value);
        Assert.Same(a.MeshFilter, dish.MeshFilter);
        Assert.Null(other.SimpleDishwarePrefab.Value);

        Host.Seconds(3.1f);
        Assert.Equal(new[] { a.GetComponent<EntityBehaviour>().Entity }, chosen);
        Host.Seconds(1);
        Assert.Equal(Vector3.zero, a.transform.localPosition);
        Assert.False(a.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        Assert.False(b.gameObject.activeSelf);
    }
}
