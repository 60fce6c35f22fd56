/*
 * Exposes a device tier through Performance. Initialize builds the group of entities holding a
 * DevicePerformanceComponent, and OnEnable, which needs that group, copies each joining entity's
 * Performance into the property, so the last one added wins.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

/// <summary>
/// Holds the device tier the game tunes itself to, taken from the scene's DevicePerformanceComponent.
/// </summary>
public class QualitySettingsSystem : SystemBehaviour
{
    public ReactiveProperty<DevicePerformance> Performance = new ReactiveProperty<DevicePerformance>();

    IGroup DevicePerformances;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        DevicePerformances = CreateGroup(typeof(DevicePerformanceComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Until an entity joins, Performance holds the enum's default value; the subscription ends
        // with Disposer.
        DevicePerformances.OnAdd()
            .Subscribe(entity => Performance.Value = entity.GetComponent<DevicePerformanceComponent>().Performance)
            .AddTo(Disposer);
    }
}
