/// <summary>
/// Carries the strength of the stove's flame for its gear.
/// </summary>
public class StoveHeatChangedEvent
{
    public float Strength;
    public StoveHeatChangedEvent(float strength)
    {
        this.Strength = strength;
    }
}
