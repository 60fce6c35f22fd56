using AlphaECS;

/// <summary>
/// The pans, pots and grills in the loaded scenes: the entities holding a HeaterComponent.
/// </summary>
public class StoveHeaters : Group
{
    public StoveHeaters() : base(typeof(HeaterComponent)) { }
}
