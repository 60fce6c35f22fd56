/// <summary>
/// Holds a ButtonID that is set through its property after the empty constructor runs.
/// </summary>
public class PointerAddedEvent
{
	public PointerAddedEvent(){}
	public ButtonID ID { get; set; }
}
