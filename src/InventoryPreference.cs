/*
 * Asset that stores a single prefab reference and is created through the CustomPreferences asset
 * menu.
 */
using UnityEngine;

[CreateAssetMenu( menuName = "CustomPreferences/InventoryPreference" )]
public class InventoryPreference : ScriptableObject {
  public GameObject Prefab;
}
