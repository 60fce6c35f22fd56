/*
 * Points every Table-tagged movable target at the plate anchor of the seat that holds the current
 * customer. The customer stream sets currentCustomer to the customer view's first transform. Each
 * seat compares its own CustomerTransform with currentCustomer when either changes, and a match
 * sets currentSeat. Table targets then follow currentSeat.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;
using System.Linq;

public class MoveToTableSystem : SystemBehaviour
{
  [Inject] StreamSystem StreamSystem { get; set; }
  
  /// <summary>
  /// Serialized reactive state shared by every seat and table subscription, so the current match
  /// can be seen in the inspector.
  /// </summary>
  [SerializeField] TransformReactiveProperty currentCustomer = new TransformReactiveProperty();
  [SerializeField] TransformReactiveProperty currentSeat = new TransformReactiveProperty();

  IGroup MovableTargetEntities;
  IGroup SeatEntities;
  
  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    MovableTargetEntities = CreateGroup(typeof(MovableTargetComponent));
    SeatEntities = CreateGroup(typeof(SeatComponent), typeof(ViewComponent));    
  }

  public override void OnEnable()
  {
    base.OnEnable();

    StreamSystem.CustomerStream.DistinctUntilChanged().Subscribe( e =>
    {
      currentCustomer.Value = e.GetComponent<ViewComponent>().Transforms[ 0 ];
    }).AddTo( Disposer );

    SeatEntities.OnAdd().Subscribe(entity =>
    {
      var seat = entity.GetComponent<SeatComponent>();

      // Merging both streams means a match is found whichever happens last: the customer sitting
      // at this seat or that customer becoming current.
      seat.CustomerTransform.DistinctUntilChanged().Merge( currentCustomer.DistinctUntilChanged() )
      .Where( _ => seat.CustomerTransform.Value != null && currentCustomer.Value != null )
      .Subscribe( _ => 
      {
        if( seat.CustomerTransform.Value == currentCustomer.Value )
        {
          currentSeat.Value = seat.PlateAnchor;
        }

      }).AddTo(Disposer).AddTo(seat.Disposer);

    }).AddTo(Disposer);

    MovableTargetEntities.OnAdd().Subscribe(entity =>
    {
      var movableTarget = entity.GetComponent<MovableTargetComponent>();

      // The tag is checked once, when the target entity is added; other tags never follow seats.
      if( movableTarget.TargetTag != MovableTargetTag.Table )
      {
        return;
      }

      // The current seat is delivered on subscribe, so table targets added later get the seat at
      // once. Null values are skipped, so the last anchor stays.
      currentSeat.DistinctUntilChanged().Where( t => t != null ).Subscribe( t => 
      {
        movableTarget.TargetTransform = t;
      }).AddTo(Disposer).AddTo(movableTarget.Disposer);
    }).AddTo(Disposer);
  }
}
