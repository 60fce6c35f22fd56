/// <summary>
/// Oven tool kinds; None is zero, the value an unset field holds.
/// </summary>
public enum OvenToolType
{
    None,
    Plate,
    Grill,
    Skewer
}
