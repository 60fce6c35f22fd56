using UnityEngine;

/// <summary>
/// Carries every item the trash can holds.
/// </summary>
public class ItemAddedToTrashCan
{
    public Transform[] Ingredients;

    public ItemAddedToTrashCan(params Transform[] ingredients)
    {
        Ingredients = ingredients;
    }
}
