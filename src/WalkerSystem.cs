using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;

/// <summary>
/// Walks each walker along its path: it heads for the waypoints in turn as its Target, playing
/// each waypoint's sequences, and HasArrived turns true at the last one.
/// </summary>
public class WalkerSystem : SystemBehaviour
{
  private IGroup walkers;

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    walkers = CreateGroup(typeof(ViewComponent), typeof(WalkerComponent));
  }

  public override void OnEnable()
  {
    base.OnEnable();

    walkers.OnAdd()
      .Subscribe(entity =>
      {
        var view = entity.GetComponent<ViewComponent>();
        var walker = entity.GetComponent<WalkerComponent>();

        // A new path kills the running sequence and starts again from its first waypoint.
        walker.Path
          .DistinctUntilChanged()
          .Subscribe(path =>
          {
            walker.CurrentWaypointSequence.Kill();
            walker.HasArrived.Value = false;

            if (path != null)
              HeadFor(entity, walker, path, 0);
          }).AddTo(Disposer).AddTo(view.Disposer);

      }).AddTo(Disposer);
  }

  private void HeadFor(IEntity entity, WalkerComponent walker, PathComponent path, int index)
  {
    var waypoint = path.Waypoints[index];
    walker.Target.Value = waypoint.transform;

    // The waypoint's sequences are built as the walker heads for it, so each starts where the
    // walker stands.
    var sequence = DOTween.Sequence();
    waypoint.Sequences.ForEach(s => sequence.Append(s.GetSequence(this, entity, waypoint)));
    sequence.OnComplete(() =>
    {
      if (index + 1 < path.Waypoints.Count)
      {
        HeadFor(entity, walker, path, index + 1);
        return;
      }

      walker.HasArrived.Value = true;

      // A walker stays on a path that ends at a seat; any other path is given up at its end.
      if (waypoint.GetComponent<SeatComponent>() != null)
        return;

      // Given up before it is freed, so the exit path handed on as an entry path is freed stands.
      walker.Path.Value = null;
      path.CurrentOccupant.Value = null;
    });
    walker.CurrentWaypointSequence = sequence;
  }
}
