using UnityEngine;

/// <summary>
/// Full path hashes of the food menu's base layer states.
/// </summary>
public static class FoodMenuHashes
{
    public static int IdleOpen = Animator.StringToHash("Base Layer.IdleOpen");
    public static int Closing = Animator.StringToHash("Base Layer.Closing");
    public static int NotInteractable = Animator.StringToHash("Base Layer.NotInteractable");
}
