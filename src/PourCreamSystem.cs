/*
 * Raises cream levels when a cream pour begins. For each entity with PourCreamComponent and
 * PourComponent, a change of its pour state to Start is delayed by half a second. The entity's
 * Speed is then added to the Percent of every cream entity in the group, once per start rather
 * than continuously.
 */
using System;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

public class PourCreamSystem : AlphaECS.Unity.SystemBehaviour
{
  private IGroup PourCreamEntities = null;
  private IGroup CreamEntities = null;

  private TimeSpan HaldSecond = TimeSpan.FromSeconds(0.5);

  public PourCreamSystem()
  {
  }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.PourCreamEntities = this.CreateGroup(new System.Collections.Generic.HashSet<Type>
    {
      typeof(PourCreamComponent),
      typeof(PourComponent),
    });

    this.CreamEntities = this.CreateGroup(new System.Collections.Generic.HashSet<Type>
    {
      typeof(CreamComponent),
      typeof(UnityEngine.Animator),
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.PourCreamEntities.OnAdd().Subscribe((entity) =>
    {
      var pourCreamComponent = entity.GetComponent<PourCreamComponent>();
      var pourComponent = entity.GetComponent<PourComponent>();

      // Because of DistinctUntilChanged, repeated Start values add nothing until the state has
      // changed away and back.
      pourComponent.State
        .DistinctUntilChanged()
        .Where(s => s == PourState.Start)
        .Delay(HaldSecond)
        .Subscribe((_) =>
        {
          foreach (var cream in this.CreamEntities.Entities)
          {
            var creamComponent = cream.GetComponent<CreamComponent>();

            creamComponent.Percent.Value += pourCreamComponent.Speed;
          }
        })
        .AddTo(this.Disposer)
        .AddTo(pourComponent.Disposer);
    })
    .AddTo(this.Disposer);
  }
}
