/// <summary>
/// The project's physics layers.
/// </summary>
public static class LayerUtilities
{
    /// <summary>
    /// Unity layer indices, from 0 to 31; 1 &lt;&lt; layer turns one into a layer mask.
    /// </summary>
    public const int FoodLayer = 8;
    public const int FoodLayerBase = 9;
    public const int SauceLayer = 10;
    public const int InputAnchorLayer = 12;
    public const int IgnorePhysicsLayer = 13;
    public const int SpriteLayer = 15;
    public const int WorldUILayer = 16;
}
