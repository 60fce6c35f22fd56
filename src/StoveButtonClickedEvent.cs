/// <summary>
/// Carries the stove's heat after a turn of its knob.
/// </summary>
public class StoveButtonClickedEvent
{
    public float Heat;
    public StoveButtonClickedEvent(float heat)
    {
        this.Heat = heat;
    }
}
