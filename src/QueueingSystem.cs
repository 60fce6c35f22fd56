/*
 * Moves customers into the restaurant in batches along entry paths, and sends each one to the
 * paired exit path once it leaves its entry path. A batch is triggered by a finished cleaning, by
 * the camera settling idle on a table, or once 30 frames after enabling; the throttle merges
 * triggers that come within 0.1 seconds. No customer repeats until every one has been served; then
 * the round starts over with orders and payments cleared.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Zenject;

public class QueueingSystem : SystemBehaviour
{
  [SerializeField] private List<PathComponent> entryPaths;
  [SerializeField] private List<PathComponent> exitPaths;
  [SerializeField] private float queueOffset = -0.5f;

  [Inject] private StreamSystem StreamSystem { get; set; }  

  private IGroup customers;
  private List<IEntity> targetCustomers = new List<IEntity>();
  private List<IEntity> servedCustomers = new List<IEntity>();
  private List<IEntity> previousCustomers = new List<IEntity>();
  private bool isFirstTime = true;

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    customers = CreateGroup(typeof(ViewComponent), typeof(WalkerComponent), typeof(Animator));
  }

  public override void OnEnable()
  {
    base.OnEnable();

    var allPaths = new List<PathComponent>();
    allPaths.AddRange(entryPaths);
    allPaths.AddRange(exitPaths);

    var emptyEntryPaths = entryPaths.Select(p => p.CurrentOccupant.DistinctUntilChanged());
    var emptyExitPaths = exitPaths.Select(p => p.CurrentOccupant.DistinctUntilChanged());
    var occupiedPaths = allPaths.Select(p => p.CurrentOccupant.DistinctUntilChanged()).Merge();

    var isClean = true;

    EventSystem.OnEvent<CleaningEvent>()
      .Subscribe(evt =>
      {
        isClean = evt.IsFinished;
      })
      .AddTo(Disposer);

    EventSystem.OnEvent<CleaningEvent>()
            .Where(evt => evt.IsFinished)
            .Select(_ => true)
            .Merge
            (
              StreamSystem.CameraStream
                .Where(cc => cc.CameraTarget.Value.Type == CameraTargetTag.Table && cc.State.Value == CameraState.Idle)
                .DelayFrame(1)
                .Select(_ => true)
            )
            .Merge
            (
              Observable.TimerFrame(30)
                .FirstOrDefault()
                .Select(_ => true)
            )
            .Throttle(TimeSpan.FromSeconds(0.1f))
            .Subscribe(_ =>
            {
              // A new batch starts only when every entry path is empty.
              if (entryPaths.Any(p => p.CurrentOccupant.Value != null))
                return;

              targetCustomers = customers.Entities.Where(e => !servedCustomers.Contains(e)).ToList();

              // With no candidates left, the round resets and everyone becomes a candidate again.
              // With no customers at all the list stays empty and queueCount below ends at 0.
              if (targetCustomers.Count() == 0)
              {
                servedCustomers.Clear();

                customers.Entities.Select(e => e.GetComponent<CustomerComponent>()).ForEachRun(c =>
                {
                  c.OrderedRecipe = RecipeType.None;
                  c.HasPaid = false;
                });

                targetCustomers = customers.Entities.ToList();
              }

              // Number of paths are between 1 and x, where x is the entry paths.
              var queueCount = UnityEngine.Random.Range(1, entryPaths.Count + 1);

              // Example: with 3 entry paths, Range(1, 4) yields 1 to 3, and with only 2 candidates
              // a 3 is cut to 2. Each TryGetCustomer call removes one candidate, so the loop never
              // runs out.
              if (queueCount > targetCustomers.Count())
              {
                queueCount = targetCustomers.Count();
              }

              for (var i = 1; i <= queueCount; i++)
              {
                TryGetCustomer(i - 1);
              }

              isFirstTime = false;

            }).AddTo(Disposer);

    for (var i = 0; i < entryPaths.Count; i++)
    {
      // Copies the loop variable so each closure keeps its own path index; previousOccupant is
      // likewise kept per path.
      var index = i;
      Transform previousOccupant = null;

      entryPaths[index].CurrentOccupant
        .DistinctUntilChanged()
        .Subscribe(currentOccupant =>
      {
        // When an entry path goes from occupied to empty, its last occupant is moved onto the exit
        // path with the same index, so exitPaths needs at least as many entries as entryPaths.
        if (currentOccupant == null && previousOccupant != null)
        {
          var walker = previousOccupant.GetComponent<WalkerComponent>();
          walker.Path.Value = exitPaths[index];

          exitPaths[index].CurrentOccupant.Value = previousOccupant;
        }

        previousOccupant = currentOccupant;
      }).AddTo(Disposer);
    }
  }

  /// <summary>
  /// Sends the candidate nearest to entry path index into it; squared distance gives the same order
  /// as distance without a square root.
  /// </summary>
  private IEntity TryGetCustomer(int index)
  {
    // Choose the customer that's currently the closest to the entry path.
    var customer = targetCustomers
        .OrderBy(e => (e.GetComponent<ViewComponent>().Transforms[0].position - entryPaths[index].transform.position).sqrMagnitude)
        .FirstOrDefault();

    var walker = customer.GetComponent<WalkerComponent>();
    var path = entryPaths[index];

    // Releases whatever path the walker held, so PatrollingSystem can hand it to another walker.
    if (walker.Path.Value != null)
      walker.Path.Value.CurrentOccupant.Value = null;

    walker.transform.position = path.Waypoints[0].transform.position;
    walker.transform.rotation = path.Waypoints[0].transform.rotation;
    // After copying the waypoint's pose, the customer is shifted along its facing by queueOffset,
    // so a negative value puts them behind the waypoint.
    walker.transform.localPosition += walker.transform.forward * queueOffset;
    walker.Path.Value = path;

    customer.GetComponent<CharacterComponent>().State.Value = CharacterState.Entering;
    EventSystem.Publish(new CharacterPreEnteredRestaurantEvent(customer));
    entryPaths[index].CurrentOccupant.Value = customer.GetComponent<ViewComponent>().Transforms[0];

    // Moving the customer from targets to served keeps later calls and batches from picking it
    // again.
    servedCustomers.Add(customer);
    targetCustomers.Remove(customer);

    return customer;
  }
}
