/*
 * Keeps each StickDecorationGroup's Bottle in step with its sticks. When an entity joins the
 * group, every stick gets disable and enable subscriptions: the bottle hides once all sticks are
 * inactive and shows again when any stick is enabled. Each subscription is disposed with either
 * the system or the group.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;

public class DisplayStickSystem : SystemBehaviour
{
    private IGroup StickGroupEntities;

    public DisplayStickSystem() { }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        StickGroupEntities = CreateGroup(typeof(StickDecorationGroup));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        StickGroupEntities.OnAdd().Subscribe(entity =>
        {
            var group = entity.GetComponent<StickDecorationGroup>();
            foreach (var item in group.Stick)
            {
                // The check runs over all sticks each time one disables, so the bottle stays
                // visible while any other stick is still active.
                item.OnDisableAsObservable().TakeWhile(_ => (item != null))
                .Where(_ => group.Stick.All(i => !i.gameObject.activeSelf))
                .Subscribe(_ => group.Bottle.SetActive(false))
                .AddTo(Disposer)
                .AddTo(group.Disposer);

                item.OnEnableAsObservable().TakeWhile(_ => (item != null))
                .Where(_ => !group.Bottle.activeSelf)
                .Subscribe(_ => group.Bottle.SetActive(true))
                .AddTo(Disposer)
                .AddTo(group.Disposer);
            }
        })
        .AddTo(Disposer);
    }
}
