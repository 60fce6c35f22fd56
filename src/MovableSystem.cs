/*
 * Plays a tween sequence on each movable entity whenever its MovableTarget reactive value changes
 * to a new target. The target's SequenceDelegate builds the sequence from the old sequence, the
 * moving entity, the target's entity and the target's options. A per-entity previousTarget, shared
 * by the destroy and target handlers, decides whether a sequence being killed is completed first.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class MovableSystem : SystemBehaviour
{
  IGroup Movables;

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    Movables = CreateGroup(typeof(MovableComponent));
  }

  public override void OnEnable()
  {
    base.OnEnable();

    Movables.OnAdd().Subscribe(entity =>
    {
      var movableComponent = entity.GetComponent<MovableComponent>();
      var rb = entity.HasComponent<Rigidbody>() ? entity.GetComponent<Rigidbody>() : null;

      var originalPosition = movableComponent.transform.position;
      var originalRotation = movableComponent.transform.eulerAngles;
      var isKinematic = rb != null && rb.isKinematic;

      // Captured per entity and read by both subscriptions below; it stays null until the first
      // target is handled.
      MovableTargetComponent previousTarget = null;

      // Kill the animation if object is destroyed.
      movableComponent.OnDestroyAsObservable()
      .Where( _ => movableComponent.Sequence != null )
      .Subscribe( _ => 
      {
        if( previousTarget != null )
        {
          // CompleteOnKill comes from the target that started the running sequence, so that target
          // chooses whether Kill snaps the tweens to their end.
          movableComponent.Sequence.Kill( previousTarget.SequenceOptions.CompleteOnKill );
          return;
        }

        movableComponent.Sequence.Kill();
      }).AddTo(Disposer);

      // Kill the previous sequence whenever the target is changed.
      movableComponent.MovableTarget.DistinctUntilChanged().Subscribe( target =>
      {
        if( target == null )
        {
          return;
        }

        // DistinctUntilChanged alone would let A, null, A through twice; the null is dropped above
        // and this check ignores the second A.
        if( target == previousTarget )
        {
          return;
        }

        if( movableComponent.Sequence != null )
        {
          if( previousTarget != null )
          {
            movableComponent.Sequence.Kill( previousTarget.SequenceOptions.CompleteOnKill );
          }
        }

        // The target's GameObject needs an EntityBehaviour to supply the destination entity.
        var movableTargetEntity = target.GetComponent<EntityBehaviour>().Entity;

        // The old, possibly killed sequence is handed to the delegate along with the options.
        movableComponent.Sequence = target.SequenceDelegate.GetSequence( 
          this, 
          movableComponent.Sequence, 
          entity,
          movableTargetEntity,
          target.SequenceOptions
        ); 

        previousTarget = target;

      }).AddTo(Disposer).AddTo(movableComponent.Disposer);
    }).AddTo(Disposer);
  }
}
