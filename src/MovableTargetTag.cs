/// <summary>
/// Movable target tags; None is zero, the value unset fields hold.
/// </summary>
public enum MovableTargetTag
{
    None,
    Table
}
