/// <summary>
/// Carries the outside food just put on the table.
/// </summary>
public class OutsideFoodComponentAdded
{
	public OutsideFoodComponent OutsideFoodComponent;

	public OutsideFoodComponentAdded(OutsideFoodComponent outsideFoodComponent)
	{
		OutsideFoodComponent = outsideFoodComponent;
	}
}
