/// <summary>
/// Published when the food menu shows another page.
/// </summary>
public class FoodMenuPageTurnedEvent
{
}
