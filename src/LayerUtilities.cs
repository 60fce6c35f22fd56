using UnityEngine;

/// <summary>
/// The project's layers by name.
/// </summary>
public static class LayerUtilities
{
    public static int FoodLayer { get { return LayerMask.NameToLayer("Food"); } }
}
