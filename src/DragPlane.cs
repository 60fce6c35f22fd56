/// <summary>
/// The plane a dragged item moves on.
/// </summary>
public enum DragPlane
{
    Horizontal,
    Vertical,
}
