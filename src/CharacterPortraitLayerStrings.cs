/// <summary>
/// Names of the character portrait animator's layers.
/// </summary>
public static class CharacterPortraitLayerStrings
{
    public const string ActivatingDeactivating = "ActivatingDeactivating";
    public const string MaximizingMinimizing = "MaximizingMinimizing";
}
