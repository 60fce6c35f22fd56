/*
 * Moves a sauce mush's bottom joint out of and back into the mush's hierarchy as its selection
 * changes. While the mush is selected, the joint is reparented to the grandparent of the mush's
 * transform, so it no longer follows the mush. On deselection the joint returns under the mush's
 * own transform.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class SauceMushFollowSystem : AlphaECS.Unity.SystemBehaviour
{
  private IGroup SauceMushEntities = null;

  public SauceMushFollowSystem()
  {
  }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.SauceMushEntities = this.CreateGroup(new HashSet<System.Type>
    {
      typeof(SauceMushComponent),
      typeof(Animator),
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.SauceMushEntities.OnAdd().Subscribe((entity) =>
    {
      var sauceMushComponent = entity.GetComponent<SauceMushComponent>();
      // The bottom joint's starting local position is captured once here and reused on every
      // deselection.
      var bottomPosition = sauceMushComponent.BottomJoint.localPosition;

      sauceMushComponent.IsSelected
        .DistinctUntilChanged()
        .Subscribe((isSelected) =>
        {
          if (isSelected)
          {
            // SetParent with its default argument keeps the joint's world position, so the joint
            // stays where it was at the moment of selection.
            sauceMushComponent.BottomJoint.SetParent(sauceMushComponent.transform.parent.parent);
          }
          else
          {
            // This also keeps the world position, which is why the local position is reset below.
            sauceMushComponent.BottomJoint.SetParent(sauceMushComponent.transform);
          }

          // On deselection the bottom joint, back under this object, returns to its captured
          // position.
          if (!isSelected) sauceMushComponent.BottomJoint.localPosition = bottomPosition;
        })
        .AddTo(this.Disposer)
        .AddTo(sauceMushComponent.Disposer);
    })
    .AddTo(this.Disposer);
  }
}
