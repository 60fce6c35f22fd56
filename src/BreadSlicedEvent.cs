/// <summary>
/// Published when the loaf is cut in two.
/// </summary>
public class BreadSlicedEvent
{
}
