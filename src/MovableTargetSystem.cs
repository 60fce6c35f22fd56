/*
 * Turns a stage toggle into a one-shot command. When an entity's toggle turns on, its
 * MovableTargetComponent becomes the current target of the movable it references. The toggle is
 * then switched back off on the next frame.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class MovableTargetSystem : SystemBehaviour
{
  IGroup MovableTargetEntities { get; set; }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    MovableTargetEntities = CreateGroup(typeof(MovableTargetComponent), typeof(StageToggle));
  }

  public override void OnEnable()
  {
    base.OnEnable();

    MovableTargetEntities.OnAdd().Subscribe(entity =>
    {
      var movableTarget = entity.GetComponent<MovableTargetComponent>();
      var toggle = entity.GetComponent<StageToggle>();

      toggle.isOn
      .DistinctUntilChanged()
      .Subscribe( delegate( bool isOn ) 
      {
        var movableComponent = movableTarget.movableComponent;

        // Targets with no movable assigned ignore the toggle.
        if( movableComponent == null )
        {
          return;
        }

        // Off transitions do nothing, including the reset made below.
        if( !isOn )
        {
          return;
        }

        movableComponent.MovableTarget.Value = movableTarget;

        // Reset the toggle at next frame.
        Observable.NextFrame().Subscribe( _ => 
        {
          // Turning the toggle off again lets a later on pass DistinctUntilChanged, so the toggle
          // can fire repeatedly.
          toggle.isOn.Value = false;
        }).AddTo(Disposer).AddTo(toggle.Disposer);
      })
      .AddTo(Disposer).AddTo(movableTarget.Disposer);
    }).AddTo(Disposer);
  }
}
