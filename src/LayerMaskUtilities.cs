/// <summary>
/// Masks of the project's physics layers (kitchenware is layer 11, sponge 14, deformable sauce 17).
/// </summary>
public static class LayerMaskUtilities
{
    public const int FoodMask = 1 << LayerUtilities.FoodLayer | 1 << LayerUtilities.FoodLayerBase;
    public const int SauceMask = 1 << LayerUtilities.SauceLayer;
    public const int KitchenwareMask = 1 << 11;
    public const int SpongeMask = 1 << 14 | 1 << LayerUtilities.SpriteLayer;
    public const int DeformableSauceMask = 1 << 17;
}
