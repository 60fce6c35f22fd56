/*
 * Asset that keeps a list of ingredients, each with a name, a data string and a foldout flag.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "CustomPreferences/SliceMachinePreference")]
public class SliceMachinePreference : ScriptableObject
{
    [System.Serializable]
    public struct Ingredient
    {
        public bool foldout;
        public string name;
        public string data;
    }

    public List<Ingredient> Ingredients = new List<Ingredient>();
}
