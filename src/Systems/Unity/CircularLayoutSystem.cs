/*
 * Arranges a container's child RectTransforms in a circle around a center RectTransform and keeps
 * that layout current. When an entity with a CircularLayoutComponent joins the group, four
 * reactive subscriptions are attached to it. They re-run the component's rearrange command when
 * the children change, when a child's sibling index changes, or when any layout property changes.
 * They also counter-rotate the children against the container's rotation. Each subscription is
 * tied to both the system's and the component's disposer, so it ends when either one is disposed.
 */
namespace Systems.Unity
{
  using AlphaECS;
  using AlphaECS.Unity;
  using UniRx;
  using UnityEngine;

  public class CircularLayoutSystem : SystemBehaviour
  {
    private IGroup CircularLayoutEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
      base.Initialize(eventSystem, poolManager, groupFactory);

      this.CircularLayoutEntities = this.CreateGroup(typeof(CircularLayoutComponent));
    }

    public override void OnEnable()
    {
      base.OnEnable();

      this.CircularLayoutEntities.OnAdd().Subscribe(entity =>
        {
          CircularLayoutComponent circularLayout = entity.GetComponent<CircularLayoutComponent>();

          circularLayout.rearrangeCommand
          .Where((x) => circularLayout.Center as RectTransform != null)
          .Subscribe((_) =>
            {
              for (int i = 0; i < circularLayout.transform.childCount; ++i)
              {
                var child = circularLayout.transform.GetChild(i) as RectTransform;
                if (child != null)
                {
                  // Rotates (-1,0,0) about Y by the angle, giving (-cos a, 0, sin a); clockwise
                  // makes the angle grow with the index. For example, Angle 90, Offset 0, Distance
                  // 100 places child 0 at center+(-100,0), child 1 at +(0,100) and child 2 at
                  // +(100,0).
                  UnityEngine.Vector3 pos = UnityEngine.Quaternion.AngleAxis((circularLayout.IsClockwise ? 1 : -1) * i * circularLayout.Angle + circularLayout.Offset, UnityEngine.Vector3.up) * new UnityEngine.Vector3(-1, 0, 0);
                  child.anchoredPosition = (circularLayout.Center as RectTransform).anchoredPosition + circularLayout.Distance * new UnityEngine.Vector2(pos.x, pos.z);
                }
              }
            }
          ).AddTo(this.Disposer).AddTo(circularLayout.Disposer);

          circularLayout.ObserveEveryValueChanged(x => x.transform.childCount)
          .Subscribe((childCount) =>
            {
              for (var i = 0; i < childCount; ++i)
              {
                var child = circularLayout.transform.GetChild(i);
                // Each child's sibling index is polled so that reordering children also re-runs
                // the layout.
                child.ObserveEveryValueChanged(y => y.GetSiblingIndex())
                .TakeWhile((_) => circularLayout.rearrangeCommand.CanExecute.Value && child != null && child.IsChildOf(circularLayout.transform))
                .Subscribe(a => circularLayout.rearrangeCommand.Execute()
                ).AddTo(this.Disposer).AddTo(circularLayout.Disposer);
              }
              // Runs the layout once for the new child count. Since the change observer also
              // reports the starting value, this covers the first layout too.
              circularLayout.rearrangeCommand.Execute();
            }
          ).AddTo(this.Disposer).AddTo(circularLayout.Disposer);

          circularLayout.ObserveEveryValueChanged(x => x.transform.localEulerAngles)
          .Subscribe((eulerAngles) =>
            {
              for (int i = 0; i < circularLayout.transform.childCount; ++i)
              {
                var child = circularLayout.transform.GetChild(i) as RectTransform;
                if (child != null)
                {
                  // Applying the negated container angles keeps each child visually upright while
                  // the container rotates.
                  child.localEulerAngles = -eulerAngles;
                }
              }
            }
          ).AddTo(this.Disposer).AddTo(circularLayout.Disposer);

          // Merging the five properties means a change to any of them triggers one rearrange.
          circularLayout.angle
            .AsUnitObservable()
            .Merge(circularLayout.distance.AsUnitObservable())
            .Merge(circularLayout.offset.AsUnitObservable())
            .Merge(circularLayout.center.AsUnitObservable())
            .Merge(circularLayout.isClockwise.AsUnitObservable())
          .Subscribe((_) =>
            {
              circularLayout.rearrangeCommand.Execute();
            }
          ).AddTo(this.Disposer).AddTo(circularLayout.Disposer);
        }
      ).AddTo(this.Disposer);
    }
  }
}
