/// <summary>
/// The side of the table a decoration goes on; None takes either side.
/// </summary>
public enum DecorationPoint
{
    None,
    Left,
    Right
}
