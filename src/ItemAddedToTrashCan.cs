using UnityEngine;

/// <summary>
/// Carries the ingredients just added to the trash can.
/// </summary>
public class ItemAddedToTrashCan
{
    public Transform[] Ingredients;

    public ItemAddedToTrashCan(Transform[] ingredients)
    {
        Ingredients = ingredients;
    }
}
