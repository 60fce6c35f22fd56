using UnityEngine;

/// <summary>
/// Published when a blender or juicer starts: carries the ingredients it holds.
/// </summary>
public class BlenderSpeedChangedAboveZeroEvent
{
    public Transform[] Ingredients;

    public BlenderSpeedChangedAboveZeroEvent(Transform[] ingredients)
    {
        Ingredients = ingredients;
    }
}
