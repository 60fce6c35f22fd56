/// <summary>
/// Heat kinds for cooking; None is zero, the unset default.
/// </summary>
public enum HeatType
{
    None,
    Boil,
    Fry,
    Steam,
    Deepfry,
    DeepfryPot,
    Grill
}
