/*
 * When an entity with a PlatformDependentComponent joins the group, its game object is deactivated
 * if Application.platform is not in its ActivePlatforms list.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Linq;
using UniRx;
using UnityEngine;

public class PlatformDependentSystem : SystemBehaviour
{
    IGroup platformActivatables;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        platformActivatables = CreateGroup(typeof(PlatformDependentComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();
        platformActivatables.OnAdd().Subscribe(entity =>
        {
            var component = entity.GetComponent<PlatformDependentComponent>();
            // The check runs once, as the entity joins, so later changes to the list have no
            // effect.
            if (!component.ActivePlatforms.Contains(Application.platform))
                component.gameObject.SetActive(false);
        }).AddTo(Disposer);
    }
}
