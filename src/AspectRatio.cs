/// <summary>
/// The screen's shape class.
/// </summary>
public enum AspectRatio
{
    Phone,
    Tablet
}
