using UnityEngine;

/// <summary>
/// An asset naming one set of fridge or shelf contents.
/// </summary>
[CreateAssetMenu( menuName = "CustomPreferences/GlobalInventoryPreference" )]
public class GlobalInventoryPreference : ScriptableObject {
}
