/// <summary>
/// The local axis a sliceable piece is cut along (see FixedSliceableComponent.CutLocalDirection).
/// </summary>
public enum SliceDirection
{
    Up,
    Down,
    Left,
    Right,
    Forward,
    Backward
}
