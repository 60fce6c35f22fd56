using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Names an Animator integer parameter that AnimatorParameterRandomizationSystem sets to a value in
/// Range after Delay seconds, then every Interval seconds.
/// </summary>
public class ParameterRandomizer : ComponentBehaviour
{
    public string ParameterName;
    public float Delay;
    public float Interval;
    public RangedInt Range;

    public IEventSystem EventSystem { get; private set; }

    public void Initialize(IEventSystem eventSystem)
    {
        EventSystem = eventSystem;
    }
}
