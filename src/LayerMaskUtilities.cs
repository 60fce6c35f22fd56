/// <summary>
/// Masks of the project's layers for casts.
/// </summary>
public static class LayerMaskUtilities
{
    public static int FoodMask { get { return 1 << LayerUtilities.FoodLayer; } }
}
