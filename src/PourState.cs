/// <summary>
/// Where a pour is: not pouring, started, or finished.
/// </summary>
public enum PourState
{
    None,
    Start,
    Completed
}
