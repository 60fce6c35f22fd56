/*
 * Moves sauce mush views onto stage-specific anchors as recipe progression advances. Each target
 * entity subscribes to the injected StreamSystem's progression stream. A target acts only when the
 * camera is idle, the recipe name matches its recipe tag, and the event's step and stage are both
 * among its tagged ones. Then every sauce mush whose Identity equals the target's has its first
 * view transform reparented to the target's Target and given the target's local position and
 * scale.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class SauceMushTransitionSystem : AlphaECS.Unity.SystemBehaviour
{
  private IGroup SauceMushTargets = null;
  private IGroup SauceMushEntities = null;

  public SauceMushTransitionSystem()
  {
  }

  [Inject]
  private StreamSystem StreamSystem { get; set; }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.SauceMushTargets = this.CreateGroup(new HashSet<System.Type>
    {
      typeof(SauceMushTarget),
      typeof(StageTagComponent),
      typeof(RecipeTagComponent),
    });

    this.SauceMushEntities = this.CreateGroup(new HashSet<System.Type>
    {
      typeof(SauceMushComponent),
      typeof(ViewComponent),
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.SauceMushTargets.OnAdd().Subscribe((entity) =>
    {
      var target = entity.GetComponent<SauceMushTarget>();
      var stageTagComponent = entity.GetComponent<StageTagComponent>();
      var recipeTagComponent = entity.GetComponent<RecipeTagComponent>();

      this.StreamSystem.ProgressionStream
        .Subscribe((evt) =>
        {
          if (evt.CameraState == CameraState.Idle
            && evt.RecipeName == recipeTagComponent.RecipeName
            && stageTagComponent.State.Step.Contains(evt.State.Step)
            && stageTagComponent.State.Stage.Contains(evt.State.Stage))
          {
            foreach (var SauceMush in this.SauceMushEntities.Entities)
            {
              var _SauceMushComponent = SauceMush.GetComponent<SauceMushComponent>();
              var _ViewComponent = SauceMush.GetComponent<ViewComponent>();

              if (_SauceMushComponent.Identity == target.Identity)
              {
                // Passing false keeps the transform's local values under the new parent instead of
                // its world position; the next two lines then set position and scale explicitly.
                _ViewComponent.Transforms[0].SetParent(target.Target, false);
                _ViewComponent.Transforms[0].localPosition = target.LocalPosition;
                _ViewComponent.Transforms[0].localScale = target.LocalScale;
              }
            }
          }
        })
        .AddTo(this.Disposer)
        .AddTo(target.Disposer);
    })
    .AddTo(this.Disposer);
  }
}
