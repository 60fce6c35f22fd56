/// <summary>
/// The corner a sliding UI panel rests at.
/// </summary>
public enum UIMoveCorner
{
    LowerLeft,
    LowerRight,
    UpperLeft,
    UpperRight
}

/// <summary>
/// The axis a UI panel slides along.
/// </summary>
public enum UIMoveAxis
{
    X,
    Y
}
