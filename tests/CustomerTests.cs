/*
 * Tests customer behaviour in the kitchen scene. This covers spawning per device performance, a
 * seated visit from order to departure, queueing, patrols, the plate target, animator parameter
 * randomization and controller swapping, payment coins and the mascot anchors. Static helpers
 * build bare customers, seats and waypoint paths, and Load, Table and LookAt are internal so other
 * test classes can reuse them. Tests drive systems by setting reactive properties or by publishing
 * events through the container's IEventSystem. They then advance the host by frames or seconds
 * before asserting. Table is static and is reassigned by each Load, so it always refers to the
 * latest kitchen's table target.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CustomerTests
{
    internal const string Kitchen = "Assets/Scenes/Kitchen.unity";
    /// <summary>
    /// Set by Load and by the test that loads the kitchen after the Characters scene. It holds the
    /// table target of the most recently loaded kitchen.
    /// </summary>
    internal static CameraTarget Table;

    /// <summary>The camera rig, the stream system, a Table target and what else builds.</summary>
    internal static void Load(System.Action build)
    {
        // The host starts before the scene loads. Table is created before build runs, so build
        // callbacks can already refer to it.
        GameHost.Start();
        CameraTests.Load(Kitchen, () =>
        {
            Table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            build();
        });
    }

    internal static void LookAt(CameraTarget target)
    {
        CameraTests.Rig.CameraTarget.Value = target;
        // Waits for the target's sequence duration plus a 0.1 s margin before returning, so
        // assertions see the camera at rest. For example, a duration of 0.1 s waits 0.2 s.
        Host.Seconds(target.SequenceOptions.Duration + 0.1f);
    }

    internal static CharacterComponent Customer(string name, Vector3 position, CharacterState state = CharacterState.Patrolling, Transform parent = null)
    {
        // A bare customer whose components are added in this order. The walker and character get
        // fresh reactive properties so tests can read and push values on them. State defaults to
        // Patrolling.
        var go = new GameObject(name, typeof(Animator), typeof(CapsuleCollider), typeof(StageToggle), typeof(CustomerComponent));
        go.transform.SetParent(parent);
        go.transform.position = position;
        go.AddComponent<EaterComponent>();
        go.AddComponent<WalkerComponent>().HasArrived = new BoolReactiveProperty();
        var character = go.AddComponent<CharacterComponent>();
        character.State = new CharacterStateReactiveProperty(state);
        return character;
    }

    internal static SeatComponent Seat(Vector3 position)
    {
        var seat = new GameObject("Seat").AddComponent<SeatComponent>();
        seat.transform.position = position;
        seat.CustomerTransform = new TransformReactiveProperty();
        // The plate anchor and coin anchor are both the seat's own transform, so tests compare
        // them directly with the seat.
        seat.PlateAnchor = seat.CoinAnchor = seat.transform;
        return seat;
    }

    /// <summary>A path from a new waypoint at start through waypoints on the given objects, each walked to.</summary>
    internal static PathComponent Path(string name, Vector3 start, params GameObject[] more)
    {
        var path = new GameObject(name).AddComponent<PathComponent>();
        path.CurrentOccupant = new TransformReactiveProperty();
        // The start waypoint is a new object at start. The objects in more become waypoints in the
        // order given, so passing a seat makes it the last waypoint. All waypoints share one
        // WalkWaypointSequence instance.
        var first = new GameObject(name + "0");
        first.transform.position = start;
        var walk = ScriptableObject.CreateInstance<WalkWaypointSequence>();
        foreach (var point in new[] { first }.Concat(more))
        {
            var waypoint = point.AddComponent<WaypointComponent>();
            waypoint.Sequences.Add(walk);
            path.Waypoints.Add(waypoint);
        }
        return path;
    }

    static IEntity Entity(Component c) { return c.GetComponent<EntityBehaviour>().Entity; }

    static void Arrive(CharacterComponent character)
    {
        var walker = character.GetComponent<WalkerComponent>();
        // Going false then true makes the value change even if it was already true, because a
        // UniRx reactive property skips repeated values. Subscribers therefore always see a new
        // arrival.
        walker.HasArrived.Value = false;
        walker.HasArrived.Value = true;
    }

    // ---- spawning ----

    QualitySettingsSystem quality;
    CharacterSpawningSystem spawning;
    ParticleSystem bipKnock;

    /// <summary>
    /// Registers four character prefabs under an inactive parent in Resources at
    /// "Characters/&lt;name&gt;". It then sets the spawning system's private fields: an entrance at
    /// (0, 0, 9), a single spawn point at (3, 0, 3), the prefab names and the knock particles.
    /// </summary>
    void LoadSpawning(DevicePerformance performance)
    {
        Load(() =>
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            foreach (var id in new[] { CharacterID.Bip, CharacterID.Moo, CharacterID.Olette, CharacterID.Hoopa })
            {
                var character = Customer(id.AsString(), Vector3.zero, parent: prefabs.transform);
                character.ID = id;
                // Gives each prefab one ParticleEvent, so a spawned Bip can be checked for having
                // bipKnock added to it.
                character.gameObject.AddComponent<AnimationEvents>().ParticleEvents.Add(new ParticleEvent());
                Resources.Register("Characters/" + id.AsString(), character.gameObject);
            }
            quality = new GameObject("Quality").AddComponent<QualitySettingsSystem>();
            quality.gameObject.AddComponent<DevicePerformanceComponent>().Performance = performance;
            spawning = new GameObject("Spawning").AddComponent<CharacterSpawningSystem>();
            var entrance = new GameObject("Entrance").transform;
            entrance.position = new Vector3(0, 0, 9);
            var spawnPoint = new GameObject("Spawn").transform;
            spawnPoint.position = new Vector3(3, 0, 3);
            GameHost.SetField(spawning, "defaultEntrance", entrance);
            GameHost.SetField(spawning, "spawnPositions", new List<Transform> { spawnPoint });
            GameHost.SetField(spawning, "characterPrefabPaths", new List<string> { "Bip", "Moo", "Olette", "Hoopa" });
            bipKnock = new GameObject("BipKnock").AddComponent<ParticleSystem>();
            GameHost.SetField(spawning, "bipKnockParticles", bipKnock);
        });
    }

    /// <summary>
    /// Spawned characters are found as children of the spawning system. The list is rebuilt on
    /// every access, so it reflects despawns.
    /// </summary>
    List<CharacterComponent> Spawned { get { return spawning.GetComponentsInChildren<CharacterComponent>().ToList(); } }

    [Fact]
    public void ALowEndDeviceKeepsTwoCharactersAndSwapsOneBackFromLeavingWhileTheCameraRestsOnTheTable()
    {
        LoadSpawning(DevicePerformance.Low);
        var first = Spawned;
        // Low performance is expected to give exactly two characters with different IDs, both
        // placed at the entrance. Bip may not be one of them, so its particles are checked only if
        // it was spawned.
        Assert.Equal(2, first.Count);
        Assert.All(first, c => Assert.Equal(new Vector3(0, 0, 9), c.transform.position));
        Assert.NotEqual(first[0].ID, first[1].ID);
        var bip = Spawned.FirstOrDefault(c => c.ID == CharacterID.Bip);
        if (bip != null) Assert.Contains(bipKnock, bip.GetComponent<AnimationEvents>().ParticleEvents[0].ParticleSystems);

        // Leaving then returning to Patrolling is expected to strip the walker within a frame, but
        // not to replace the character until the camera rests on the table.
        first[0].State.Value = CharacterState.Leaving;
        first[0].State.Value = CharacterState.Patrolling;
        Host.Frame();
        Assert.Null(first[0].GetComponent<WalkerComponent>());
        Assert.Equal(2, Spawned.Count);

        LookAt(Table);
        var now = Spawned;
        Assert.Equal(2, now.Count);
        Assert.DoesNotContain(first[0], now);
        var newcomer = now.Single(c => c != first[1]);
        // The replacement has an ID not used by the first pair and appears at the spawn point (3,
        // 0, 3) instead of the entrance.
        Assert.DoesNotContain(newcomer.ID, first.Select(c => c.ID));
        Assert.Equal(new Vector3(3, 0, 3), newcomer.transform.position);
    }

    [Fact]
    public void RaisingThePerformanceSpawnsUpToFourAndAReturningCharacterWithinTheLimitStays()
    {
        LoadSpawning(DevicePerformance.Low);
        // Raising the performance to Medium is expected to spawn all four prefabs at once. With
        // four already present, a returning character stays and keeps its walker.
        quality.Performance.Value = DevicePerformance.Medium;
        Assert.Equal(4, Spawned.Count);

        Spawned[0].State.Value = CharacterState.Leaving;
        Spawned[0].State.Value = CharacterState.Patrolling;
        LookAt(Table);
        Assert.Equal(4, Spawned.Count);
        Assert.NotNull(Spawned[0].GetComponent<WalkerComponent>());
    }

    // ---- a visit ----

    CharacterComponent bip;
    SeatComponent seat;

    void LoadVisit(CharacterState state = CharacterState.Entering)
    {
        Load(() =>
        {
            // The CharacterSystem and CustomerSystem share one object. The seat at (1, 0, 0) and
            // the customer at (1, 0, 1) are created fresh for each visit test.
            new GameObject("Customers", typeof(CharacterSystem)).AddComponent<CustomerSystem>();
            seat = Seat(new Vector3(1, 0, 0));
            bip = Customer("Bip", new Vector3(1, 0, 1), state);
        });
    }

    /// <summary>
    /// Returns null instead of failing when the customer's entity lacks the component, so absence
    /// can be asserted.
    /// </summary>
    T Has<T>() where T : class { return Entity(bip).HasComponent<T>() ? Entity(bip).GetComponent<T>() : null; }

    [Fact]
    public void ACustomerSitsWaitsForTheOrderIsFedAndLeavesOnceTheDishIsFinished()
    {
        LoadVisit();
        var animator = bip.GetComponent<Animator>();
        var walker = bip.GetComponent<WalkerComponent>();
        // An Entering customer is expected to have its StageToggle on. Arriving at the seat gives
        // Sitting, the seat records the customer, and a ParameterRandomizer with a 12 s interval
        // appears.
        Assert.True(bip.GetComponent<StageToggle>().IsOn);

        walker.Target.Value = seat.transform;
        Arrive(bip);
        Assert.Equal(CharacterState.Sitting, bip.State.Value);
        Assert.Same(bip.transform, seat.CustomerTransform.Value);
        Assert.True(animator.GetBool(AnimatorParameters.Sitting));
        Assert.Equal(12f, Has<ParameterRandomizer>().Interval);

        var dish = new GameObject("Dish").transform;
        // An ordered recipe is expected to move the customer to Waiting, hand it the dish and set
        // Ordered. Resting the camera on the table then moves it to Feeding.
        ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new RecipeOrderedEvent { Dish = dish });
        Assert.Equal(CharacterState.Waiting, bip.State.Value);
        Assert.Same(dish, bip.GetComponent<EaterComponent>().CurrentDish);
        Assert.True(animator.GetBool(AnimatorParameters.Ordered));

        LookAt(Table);
        Assert.Equal(CharacterState.Feeding, bip.State.Value);

        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        // The state does not change at once. Within two frames it goes Sitting and then Leaving.
        // Feeding leads the list because it is the value held when subscribing.
        events.Publish(new FinishedEatingDishEvent(null));
        Assert.Equal(CharacterState.Feeding, bip.State.Value);
        var states = new List<CharacterState>();
        bip.State.Subscribe(states.Add);
        Host.Frames(2);
        Assert.Equal(new[] { CharacterState.Feeding, CharacterState.Sitting, CharacterState.Leaving }, states);
        Assert.False(bip.GetComponent<StageToggle>().IsOn);
        // Arriving again while Leaving, plus one frame, is expected to give Patrolling and clear
        // the walker's target.
        Arrive(bip);
        Host.Frame();
        Assert.Equal(CharacterState.Patrolling, bip.State.Value);
        Assert.Null(walker.Target.Value);
    }

    [Fact]
    public void ACustomerThereBeforeTheCameraSitsAgainOnceTheCameraComesAndRestsOnTheTable()
    {
        GameHost.Start();
        // The customer is created in the Characters scene before the kitchen camera exists. The
        // kitchen and its table are loaded afterwards without using Load.
        GameHost.Load("Assets/Scenes/Characters.unity", () =>
        {
            new GameObject("Customers", typeof(CharacterSystem)).AddComponent<CustomerSystem>();
            bip = Customer("Bip", new Vector3(1, 0, 1), CharacterState.Waiting);
        });
        CameraTests.Load(Kitchen, () => Table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f));
        LookAt(Table);
        Assert.Equal(CharacterState.Sitting, bip.State.Value);
    }

    [Fact]
    public void WithoutADishAWaitingCustomerSitsAgainAndABlockedMealKeepsThemSeatedUntilFreed()
    {
        LoadVisit(CharacterState.Waiting);
        // A Waiting customer without a dish is expected to go back to Sitting once the camera
        // rests on the table.
        LookAt(Table);
        Assert.Equal(CharacterState.Sitting, bip.State.Value);

        var meal = new FinishedEatingMealEvent();
        // While the meal event is blocked the customer stays Sitting. Clearing IsBlocked
        // afterwards is expected to make it leave, so the blocked flag is watched after
        // publication.
        meal.IsBlocked.Value = true;
        ProjectInstaller.Container.Resolve<IEventSystem>().Publish(meal);
        Assert.Equal(CharacterState.Sitting, bip.State.Value);
        meal.IsBlocked.Value = false;
        Assert.Equal(CharacterState.Leaving, bip.State.Value);
    }

    [Fact]
    public void TheMenuMakesTheCustomerOrderAClickStopsAReactionAndStandingUpFreesTheSeat()
    {
        LoadVisit(CharacterState.Sitting);
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        var order = new GameObject("Order").AddComponent<FoodOrderComponent>();
        order.Customer = new EntityReactiveProperty(Entity(bip));
        // One frame lets the new order component link to the customer before any menu events are
        // published.
        Host.Frame();
        // Builds an enabler-preference event holding a single FoodMenu entry with the given
        // command.
        System.Func<AnimatorCommands, EnablerPreferenceChangedEvent> menu = command =>
        {
            var preference = ScriptableObject.CreateInstance<EnablerPreference>();
            preference.Enablables = new List<EnablableCommand> { new EnablableCommand(EnablableType.FoodMenu, command, Vector2.zero) };
            return new EnablerPreferenceChangedEvent(new EnablerPreferenceReactiveProperty(preference));
        };

        // Maximizing the menu is expected to make the customer Ordering and remove its randomizer.
        // Minimizing returns it to Sitting.
        events.Publish(menu(AnimatorCommands.Maximizing));
        Assert.Equal(CharacterState.Ordering, bip.State.Value);
        Assert.Null(Has<ParameterRandomizer>());
        events.Publish(menu(AnimatorCommands.Minimizing));
        Assert.Equal(CharacterState.Sitting, bip.State.Value);

        var animator = bip.GetComponent<Animator>();
        // A click, meaning pointer down then up on the customer, is expected to reset a running
        // reaction from 2 to 0.
        animator.SetInteger(AnimatorParameters.RandomReaction, 2);
        PointerInput.Down(bip.gameObject);
        PointerInput.Up();
        Assert.Equal(0, animator.GetInteger(AnimatorParameters.RandomReaction));

        Assert.Same(bip.transform, seat.CustomerTransform.Value);
        // Reporting the Stand state on the customer's animator, plus one frame, is expected to
        // free the seat.
        events.Publish(new AnimatorStateEvent(animator, AnimatorState.State, CharacterStates.Stand));
        Host.Frame();
        Assert.Null(seat.CustomerTransform.Value);
    }

    [Fact]
    public void AGoneOrderNoLongerMakesItsCustomerOrderFromTheMenu()
    {
        LoadVisit(CharacterState.Sitting);
        var order = new GameObject("Order").AddComponent<FoodOrderComponent>();
        order.Customer = new EntityReactiveProperty(Entity(bip));
        Host.Frame();
        // After the order object is destroyed and a frame passes, a maximized menu is expected to
        // leave the customer Sitting.
        Object.Destroy(order.gameObject);
        Host.Frame();
        var preference = ScriptableObject.CreateInstance<EnablerPreference>();
        preference.Enablables = new List<EnablableCommand> { new EnablableCommand(EnablableType.FoodMenu, AnimatorCommands.Maximizing, Vector2.zero) };
        ProjectInstaller.Container.Resolve<IEventSystem>().Publish(new EnablerPreferenceChangedEvent(new EnablerPreferenceReactiveProperty(preference)));
        Assert.Equal(CharacterState.Sitting, bip.State.Value);
    }

    // ---- queue and patrol ----

    [Fact]
    public void TheNearestUnservedCustomerQueuesMovesToTheExitAndOnceAllAreServedTheRoundStartsOver()
    {
        PathComponent entry = null, exit = null;
        CharacterComponent near = null, far = null;
        Load(() =>
        {
            entry = Path("Entry", new Vector3(0, 0, 5));
            exit = Path("Exit", new Vector3(0, 0, 9));
            var queue = new GameObject("Queue").AddComponent<QueueingSystem>();
            GameHost.SetField(queue, "entryPaths", new List<PathComponent> { entry });
            GameHost.SetField(queue, "exitPaths", new List<PathComponent> { exit });
            far = Customer("Moo", new Vector3(0, 0, -5));
            // The far customer starts 10 units from the entry start at z = 5, and the near one
            // starts 1 unit away. Only the near one is marked as having paid.
            near = Customer("Bip", new Vector3(0, 0, 4));
        });
        near.GetComponent<CustomerComponent>().HasPaid = true;
        Host.Frames(30);
        Host.Seconds(0.2f);
        // After 30 frames and 0.2 s, the near customer is expected to be Entering, occupying the
        // entry path at (0, 0, 4.5), while the far one still patrols.
        Assert.Equal(CharacterState.Entering, near.State.Value);
        Assert.Equal(CharacterState.Patrolling, far.State.Value);
        Assert.Same(near.transform, entry.CurrentOccupant.Value);
        Assert.Equal(new Vector3(0, 0, 4.5f), near.transform.position);

        // Freeing the entry path is expected to put the near customer on the exit path and make it
        // that path's occupant.
        entry.CurrentOccupant.Value = null;
        Assert.Same(exit, near.GetComponent<WalkerComponent>().Path.Value);
        Assert.Same(near.transform, exit.CurrentOccupant.Value);

        // Once the camera rests on the table, the far customer is expected to start entering.
        LookAt(Table);
        Host.Seconds(0.2f);
        Assert.Equal(CharacterState.Entering, far.State.Value);

        entry.CurrentOccupant.Value = null;
        // Visiting the fridge and coming back to the table is expected to clear the near
        // customer's HasPaid and fill the entry path again.
        LookAt(CameraTests.Target(CameraTargetTag.Fridge, Vector3.one, 0.1f));
        LookAt(Table);
        Host.Seconds(0.2f);
        Assert.False(near.GetComponent<CustomerComponent>().HasPaid);
        Assert.NotNull(entry.CurrentOccupant.Value);
    }

    [Fact]
    public void AQueuedCustomerWalksToItsSeatAndSitsAndAfterTheMealWalksOutAndPatrolsAgain()
    {
        PathComponent entry = null, exit = null, patrol = null;
        Load(() =>
        {
            new GameObject("Customers", typeof(CharacterSystem), typeof(WalkerSystem)).AddComponent<CustomerSystem>();
            seat = Seat(new Vector3(1, 0, 0));
            entry = Path("Entry", new Vector3(0, 0, 5), seat.gameObject);
            exit = Path("Exit", new Vector3(0, 0, 9));
            patrol = Path("Patrol", new Vector3(3, 0, 3));
            var queue = new GameObject("Queue").AddComponent<QueueingSystem>();
            GameHost.SetField(queue, "entryPaths", new List<PathComponent> { entry });
            GameHost.SetField(queue, "exitPaths", new List<PathComponent> { exit });
            new GameObject("Patrolling").AddComponent<PatrollingSystem>().Paths.Add(patrol);
            bip = Customer("Bip", new Vector3(0, 0, 4));
            // A speed of 5 sets the timing checked below: Entering at 1.5 s, Sitting at 2.5 s with
            // one ReadyToOrderEvent, and Patrolling with both paths freed 2.5 s after the meal.
            bip.GetComponent<WalkerComponent>().MovementSpeed = 5;
        });
        var events = ProjectInstaller.Container.Resolve<IEventSystem>();
        var ready = 0;
        events.OnEvent<ReadyToOrderEvent>().Subscribe(_ => ready++);
        var walker = bip.GetComponent<WalkerComponent>();
        var paths = new List<PathComponent>();
        walker.Path.Subscribe(paths.Add);
        var arrivals = new List<Vector3>();
        walker.HasArrived.Where(arrived => arrived).Subscribe(_ => arrivals.Add(bip.transform.position));

        Host.Seconds(1.5f);
        Assert.Equal(CharacterState.Entering, bip.State.Value);
        Host.Seconds(1f);
        Assert.Equal(CharacterState.Sitting, bip.State.Value);
        Assert.Same(bip.transform, seat.CustomerTransform.Value);
        Assert.Equal(1, ready);

        events.Publish(new FinishedEatingDishEvent(null));
        Host.Seconds(2.5f);
        Assert.Equal(CharacterState.Patrolling, bip.State.Value);
        Assert.Null(entry.CurrentOccupant.Value);
        Assert.Null(exit.CurrentOccupant.Value);

        Host.Seconds(7.5f);
        // The leading null is the path held when subscribing. The customer walks entry, then exit,
        // then patrol, with the path cleared in between. It arrives at the seat, the exit start
        // (0, 0, 9) and the patrol start (3, 0, 3), in that order.
        Assert.Equal(new[] { null, entry, exit, null, patrol, null }, paths.Take(6));
        Assert.True(arrivals[0] == seat.transform.position && arrivals[1] == new Vector3(0, 0, 9) && arrivals[2] == new Vector3(3, 0, 3));
    }

    [Fact]
    public void ACustomerWhoseEntryPathEndsOffASeatWalksOutAlongTheExitPathWhichIsFreedAtItsEnd()
    {
        PathComponent entry = null, exit = null;
        Load(() =>
        {
            new GameObject("Customers", typeof(CharacterSystem), typeof(WalkerSystem)).AddComponent<CustomerSystem>();
            var corner = new GameObject("Corner");
            corner.transform.position = new Vector3(1, 0, 0);
            // The entry path ends at a plain corner object instead of a seat, so the customer
            // never sits.
            entry = Path("Entry", new Vector3(0, 0, 5), corner);
            exit = Path("Exit", new Vector3(0, 0, 9));
            var queue = new GameObject("Queue").AddComponent<QueueingSystem>();
            GameHost.SetField(queue, "entryPaths", new List<PathComponent> { entry });
            GameHost.SetField(queue, "exitPaths", new List<PathComponent> { exit });
            bip = Customer("Bip", new Vector3(0, 0, 4));
            bip.GetComponent<WalkerComponent>().MovementSpeed = 5;
        });
        var paths = new List<PathComponent>();
        bip.GetComponent<WalkerComponent>().Path.Subscribe(paths.Add);

        Host.Seconds(2.5f);
        Assert.Same(exit, paths.Last());
        Assert.Same(bip.transform, exit.CurrentOccupant.Value);
        Host.Seconds(2f);
        // Expected: the entry path is cleared, then the exit path is walked and cleared. The
        // customer ends at the exit start (0, 0, 9), and the exit path has no occupant.
        Assert.Equal(new[] { null, entry, null, exit, null }, paths);
        Assert.Equal(new Vector3(0, 0, 9), bip.transform.position);
        Assert.Null(exit.CurrentOccupant.Value);
    }

    [Fact]
    public void AWalkerWithoutAPathIsGivenAFreeOneButNotWhileARecipeIsUnderWay()
    {
        PathComponent path = null;
        WalkerComponent walker = null;
        Load(() =>
        {
            path = Path("Walk", new Vector3(2, 0, 2));
            new GameObject("Patrolling").AddComponent<PatrollingSystem>().Paths.Add(path);
            walker = Customer("Bip", Vector3.zero).GetComponent<WalkerComponent>();
        });
        // While a recipe is under way, a pathless walker is still expected to have no path after
        // 12 s.
        CameraTests.Streams.RecipeStartedAndFaded.Value = Entity(walker);
        Host.Seconds(12f);
        Assert.Null(walker.Path.Value);

        CameraTests.Streams.RecipeRestartedAndFaded.Value = Entity(walker);
        // 5.1 s after the recipe restarts, the walker is expected to hold and occupy the free
        // path, standing at (2.1, 0, 2).
        Host.Seconds(5.1f);
        Assert.Same(path, walker.Path.Value);
        Assert.Same(walker.transform, path.CurrentOccupant.Value);
        Assert.Equal(new Vector3(2.1f, 0, 2), walker.transform.position);
    }

    // ---- plate, reactions, animators, payment, mascot ----

    [Fact]
    public void ThePlateTargetFollowsTheSeatOfTheCustomerWhoOrders()
    {
        MovableTargetComponent plate = null;
        Load(() =>
        {
            new GameObject("MoveToTable").AddComponent<MoveToTableSystem>();
            plate = new GameObject("Plate").AddComponent<MovableTargetComponent>();
            plate.TargetTag = MovableTargetTag.Table;
            // The first seat is left empty, so the plate must pick the seat whose customer is Bip.
            Seat(Vector3.zero);
            seat = Seat(Vector3.one);
            bip = Customer("Bip", Vector3.one, CharacterState.Sitting);
        });
        seat.CustomerTransform.Value = bip.transform;
        // The plate target is expected to stay unset while the customer is only Sitting, and to
        // move to that seat's plate anchor once it is Ordering.
        Assert.Null(plate.TargetTransform);
        bip.State.Value = CharacterState.Ordering;
        Assert.Same(seat.PlateAnchor, plate.TargetTransform);
    }

    [Fact]
    public void ARandomizerSetsItsParameterAfterTheDelayAndOnEachInterval()
    {
        Animator animator = null;
        Load(() =>
        {
            new GameObject("Randomization").AddComponent<AnimatorParameterRandomizationSystem>();
            animator = new GameObject("Bip").AddComponent<Animator>();
            var randomizer = animator.gameObject.AddComponent<ParameterRandomizer>();
            randomizer.ParameterName = "RandomReaction";
            randomizer.Delay = 2;
            randomizer.Interval = 1;
            // The range is 3 to 4, and the test always expects 3, so 3 is the only value that can
            // be drawn.
            randomizer.Range = new RangedInt { MinValue = 3, MaxValue = 4 };
        });
        // Nothing is set before the 2 s delay. At 2.1 s the value is 3. After a reset to 0, one
        // more interval of 1 s sets it to 3 again.
        Host.Seconds(1.9f);
        Assert.Equal(0, animator.GetInteger(AnimatorParameters.RandomReaction));
        Host.Seconds(0.2f);
        Assert.Equal(3, animator.GetInteger(AnimatorParameters.RandomReaction));
        animator.SetInteger(AnimatorParameters.RandomReaction, 0);
        Host.Seconds(1f);
        Assert.Equal(3, animator.GetInteger(AnimatorParameters.RandomReaction));
    }

    static RuntimeAnimatorController Controller(string name)
    {
        // A new instance on every call, so Assert.Same can tell the fridge controller from the
        // main one. The Sitting and RandomReaction parameters are the ones the swap test saves.
        var controller = new RuntimeAnimatorController(name);
        controller.BaseLayer.AddState("Idle");
        controller.BaseLayer.AddState("SitIdle");
        controller.AddParameter("Sitting", false);
        controller.AddParameter("RandomReaction", 0);
        return controller;
    }

    [Fact]
    public void DuringARecipeCharactersUseTheirFridgeControllerAndGetTheirParametersBackAfter()
    {
        Animator animator = null;
        Load(() =>
        {
            new GameObject("Optimization").AddComponent<CharacterAnimatorOptimizationSystem>();
            animator = Customer("Bip(Clone)", Vector3.zero).GetComponent<Animator>();
            animator.runtimeAnimatorController = Controller("BipMainAnimator");
        });
        var fridge = Controller("BipFridgeAnimator");
        var main = Controller("BipMainAnimator");
        // Both controllers are registered under RuntimeControllers by name before the recipe
        // starts.
        Resources.Register("RuntimeControllers/BipFridgeAnimator", fridge);
        Resources.Register("RuntimeControllers/BipMainAnimator", main);
        animator.SetBool(AnimatorParameters.Sitting, true);
        animator.SetInteger(AnimatorParameters.RandomReaction, 2);

        // Starting a recipe is expected to switch to the fridge controller within two frames, with
        // Sitting reset to false.
        CameraTests.Streams.RecipeStartedAndFaded.Value = Entity(animator);
        Host.Frames(2);
        Assert.Same(fridge, animator.runtimeAnimatorController);
        Assert.False(animator.GetBool(AnimatorParameters.Sitting));

        // Completing the recipe is expected to restore the main controller, bring back Sitting
        // true and RandomReaction 2, and place the animator in SitIdle.
        CameraTests.Streams.RecipeCompletedAndFaded.Value = Entity(animator);
        Host.Frames(2);
        Assert.Same(main, animator.runtimeAnimatorController);
        Assert.True(animator.GetBool(AnimatorParameters.Sitting));
        Assert.Equal(2, animator.GetInteger(AnimatorParameters.RandomReaction));
        Assert.Equal(CharacterStates.SitIdle, animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
    }

    [Fact]
    public void APleasedCustomerPaysNineCoinsThatJumpToTheSeatOnThePayEvent()
    {
        CustomerComponent customer = null;
        Load(() =>
        {
            new GameObject("Payment").AddComponent<CustomerPaymentSystem>();
            seat = Seat(new Vector3(0, 0.4f, 1));
            bip = Customer("Bip", Vector3.zero, CharacterState.Feeding);
            bip.gameObject.AddComponent<AnimationEvents>();
            var controller = new RuntimeAnimatorController();
            // A 1 s Pay state with an event at 0.5 s that calls Proxy with "Pay", which is the
            // moment the coins are paid.
            controller.BaseLayer.AddState("Pay", 1f).AddEvent(0.5f, "Proxy", "Pay");
            bip.GetComponent<Animator>().runtimeAnimatorController = controller;
            customer = bip.GetComponent<CustomerComponent>();
            customer.CoinAnchor = new GameObject("CoinAnchor").transform;
            customer.CoinAnchor.position = new Vector3(0, 1, 0);
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            customer.CoinPrefab = new GameObject("Coin", typeof(Rigidbody));
            customer.CoinPrefab.transform.SetParent(prefabs.transform);
        });
        seat.CustomerTransform.Value = bip.transform;
        // A total affection level of 1 is what this test expects to produce nine coins.
        bip.GetComponent<EaterComponent>().TotalAffectionLevel.Value = 1;

        // 0.6 s is just past the event at 0.5 s. The coins exist but are still kinematic, and the
        // prefab's own Rigidbody is left out of the count.
        Host.Seconds(0.6f);
        Assert.True(customer.HasPaid);
        var coins = Object.FindObjectsOfType<Rigidbody>().Where(r => r.gameObject != customer.CoinPrefab).ToList();
        Assert.Equal(9, coins.Count);
        Assert.All(coins, c => Assert.True(c.isKinematic));
        // 0.3 s later the coins are expected to be free of kinematics and to rest at a height of
        // 0.7, to three decimal places.
        Host.Seconds(0.3f);
        Assert.All(coins, c => Assert.False(c.isKinematic));
        Assert.All(coins, c => Assert.Equal(0.7f, c.transform.position.y, 3));
    }

    [Fact]
    public void TheMascotTakesAnAnchorAwayFromThePreviousTargetAndGoesBackToDefaultWhenTheCameraLeaves()
    {
        ZenleTixComponent mascot = null;
        CameraTarget agnes = null;
        Load(() =>
        {
            new GameObject("ZenleTix").AddComponent<ZenleTixSystem>();
            agnes = CameraTests.Target(CameraTargetTag.Agnes, new Vector3(5, 0, 0), 0.1f);
            mascot = new GameObject("Panda", typeof(Animator)).AddComponent<ZenleTixComponent>();
            mascot.CurrentAnimationAnchor = new AnimationAnchorReactiveProperty();
            System.Func<string, float, AnimationAnchor> anchor = (trigger, x) =>
            {
                var a = new AnimationAnchor { Anchor = new GameObject(trigger).transform, Trigger = trigger };
                a.Anchor.position = new Vector3(x, 0, 0);
                return a;
            };
            // The default anchor is at x = -9. The Wave and Dance anchors are at x = 1 and x = 6,
            // and the Agnes target is at x = 5.
            mascot.Default = anchor("Default", -9);
            mascot.AnimationAnchors = new List<AnimationAnchor> { anchor("Wave", 1), anchor("Dance", 6) };
        });
        var animator = mascot.GetComponent<Animator>();
        LookAt(Table);
        // The camera target is switched without waiting. The mascot is expected to jump straight
        // to the Dance anchor at x = 6 and set only the Dance bool.
        CameraTests.Rig.CameraTarget.Value = agnes;
        Assert.Equal(new Vector3(6, 0, 0), mascot.transform.position);
        Assert.True(animator.GetBool("Dance"));
        Assert.False(animator.GetBool("Default"));

        Host.Seconds(0.2f);
        // Returning to the table is expected to clear the current anchor and send the mascot back
        // to x = -9 with the Default bool set.
        LookAt(Table);
        Assert.Null(mascot.CurrentAnimationAnchor.Value);
        Assert.Equal(new Vector3(-9, 0, 0), mascot.transform.position);
        Assert.True(animator.GetBool("Default"));
        Assert.False(animator.GetBool("Dance"));
    }

    static ZenleTixComponent Mascot(params float[] anchors)
    {
        var mascot = new GameObject("Panda", typeof(Animator)).AddComponent<ZenleTixComponent>();
        mascot.CurrentAnimationAnchor = new AnimationAnchorReactiveProperty();
        mascot.Default = new AnimationAnchor { Anchor = new GameObject("Default").transform, Trigger = "Default" };
        mascot.AnimationAnchors = anchors.Select(x => new AnimationAnchor { Anchor = new GameObject("A" + x).transform, Trigger = "A" + x }).ToList();
        // Each anchor's x is read back from its trigger after the first character. For example,
        // "A6" is placed at (6, 0, 0).
        mascot.AnimationAnchors.ForEach(a => a.Anchor.position = new Vector3(float.Parse(a.Trigger.Substring(1)), 0, 0));
        return mascot;
    }

    [Fact]
    public void AMascotWithOneAnchorTakesItAndMovingStraightToAnotherAnchorClearsThePreviousOne()
    {
        ZenleTixComponent two = null, one = null;
        CameraTarget agnes = null, agnes2 = null;
        Load(() =>
        {
            new GameObject("ZenleTix").AddComponent<ZenleTixSystem>();
            agnes = CameraTests.Target(CameraTargetTag.Agnes, new Vector3(5, 0, 0), 0.1f);
            agnes2 = CameraTests.Target(CameraTargetTag.Agnes, new Vector3(2, 0, 0), 0.1f);
            two = Mascot(1, 6);
            one = Mascot(3);
        });
        LookAt(Table);
        // With the camera at x = 5, the one-anchor mascot is expected to take its only anchor at x
        // = 3, and the other mascot takes x = 6.
        LookAt(agnes);
        Assert.Equal(new Vector3(3, 0, 0), one.transform.position);
        Assert.True(one.GetComponent<Animator>().GetBool("A3"));
        Assert.True(two.GetComponent<Animator>().GetBool("A6"));

        // Moving straight to the target at x = 2 is expected to move the two-anchor mascot to x =
        // 1 and clear its A6 bool.
        LookAt(agnes2);
        Assert.Equal(new Vector3(1, 0, 0), two.transform.position);
        Assert.True(two.GetComponent<Animator>().GetBool("A1"));
        Assert.False(two.GetComponent<Animator>().GetBool("A6"));
    }
}
