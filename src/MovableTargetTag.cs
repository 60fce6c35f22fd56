/// <summary>
/// What a movable target stands for.
/// </summary>
public enum MovableTargetTag
{
    None,
    Table
}
