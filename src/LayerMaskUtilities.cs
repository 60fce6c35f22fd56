using UnityEngine;

/// <summary>
/// Masks of the project's physics layers, by layer name.
/// </summary>
public static class LayerMaskUtilities
{
    public static int DeformableSauceMask { get { return LayerMask.GetMask("DeformableSauce"); } }
    public static int SauceMask { get { return LayerMask.GetMask("Sauce"); } }
}
