/*
 * Puts idle walkers onto free patrol paths at random intervals. Each entity that joins the group
 * gets a watch on its walker's Path. Once at the start, and again whenever the path becomes null,
 * a timer looks in Paths for one with no occupant and assigns one at random. Recipe stream events
 * flip isPreparingRecipe, which holds back new assignments while a recipe is underway.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Diagnostics;
using Zenject;

public class PatrollingSystem : SystemBehaviour
{
  private IGroup Patrollers;

  [Inject]
  public StreamSystem StreamSystem { get; set; }

  //--------------------------------------------------------STORES
  public List<PathComponent> Paths = new List<PathComponent>();

  /// <summary>
  /// Holds the per-entity watches; TryPatrol clears it first, which disposes them, before
  /// subscribing again.
  /// </summary>
  private CompositeDisposable Patrols = new CompositeDisposable();
  private bool isPreparingRecipe = false;

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    Patrollers = CreateGroup(typeof(ViewComponent), typeof(WalkerComponent), typeof(Animator));
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.StreamSystem.RecipeStartedAndFaded
        .Where(e => !(e is null))
        .Subscribe(_ => isPreparingRecipe = true)
        .AddTo(Disposer);

    this.StreamSystem.RecipeCompletedAndFaded
      .Merge(this.StreamSystem.RecipeRestartedAndFaded)
      .Where(e => !(e is null))
      .Subscribe(_ => isPreparingRecipe = false)
      .AddTo(Disposer);

    TryPatrol();
  }

  private void TryPatrol()
  {
    Patrols?.Clear();

    Patrollers.OnAdd()
      .Subscribe(entity =>
      {
        var view = entity.GetComponent<ViewComponent>();
        var walker = entity.GetComponent<WalkerComponent>();

        var animator = entity.GetComponent<Animator>();

        // StartWith comes after the null filter, so the current path is emitted once whatever its
        // value; the guard below covers a walker that already has one.
        walker.Path
          .DistinctUntilChanged()
          .Where(path => path == null)
          .StartWith(walker.Path.Value)
          .Subscribe(_ =>
          {
            // First tick after 1 to 7 seconds, then every 3 to 5 seconds until a tick finds a free
            // path while no recipe is being prepared; First ends the timer after that single pick.
            var time = TimeSpan.FromSeconds(UnityEngine.Random.Range(1f, 7f));
            var waitTime = TimeSpan.FromSeconds(UnityEngine.Random.Range(3f, 5f));

            Observable
            .Timer(time, waitTime)
            .Select(__ => Paths.Where(p => p.CurrentOccupant.Value == null))
            .Where(paths => paths.Count() > 0 && !isPreparingRecipe)
            .Select(paths =>
            {
              var index  = UnityEngine.Random.Range(0, paths.Count());

              return paths.ElementAt(index);
            })
            .First()
            .Subscribe(path =>
            {
              // The walker may have been given a path while the timer ran, and it keeps that one.
              if (walker.Path.Value != null)
                return;

              walker.transform.position = new Vector3(path.Waypoints[0].transform.position.x + 0.1f, path.Waypoints[0].transform.position.y, path.Waypoints[0].transform.position.z);
              walker.Path.Value = path;
              path.CurrentOccupant.Value = view.Transforms[0];
            }).AddTo(Disposer).AddTo(walker.Disposer);

          }).AddTo(Disposer).AddTo(Patrols);

      }).AddTo(Disposer).AddTo(Patrols);
  }
}
