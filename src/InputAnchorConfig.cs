/*
 * Serializable dictionary that holds one Vector3 for each food type.
 */
using UnityEngine;

[System.Serializable]
public class InputAnchorConfig : SerializableDictionary<FoodType, Vector3> {

}
