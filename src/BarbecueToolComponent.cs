/*
 * Defines the four barbecue tool kinds, a string conversion for them, and a component giving a
 * tool's kind and prefab.
 */
using AlphaECS.Unity;
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Serialization;
using UnityEngine.Events;

public enum BarbecueToolType
{
    None,
    Plate,
    Grill,
    Skewer
}

public static class BarbecueToolUtilities
{
    /// <summary>
    /// Maps each enum member to its name; a value absent from the table falls back to ToString.
    /// </summary>
    private static Dictionary<BarbecueToolType, string> IDStringTable = new Dictionary<BarbecueToolType, string>() {
        { BarbecueToolType.None, "None" },
        { BarbecueToolType.Plate, "Plate" },
        { BarbecueToolType.Grill, "Grill" },
        { BarbecueToolType.Skewer, "Skewer" }
    };

    public static string AsString(this BarbecueToolType value)
    {
        if (IDStringTable.ContainsKey(value))
        {
            return IDStringTable[value];
        }
        // Reached only for integers cast to the enum, e.g. (BarbecueToolType)9 yields "9".
        return value.ToString();
    }
}

public class BarbecueToolComponent : ComponentBehaviour
{
    public BarbecueToolType ToolType;

	/// <summary>
	/// Loads data saved under the old field name toolPrefab.
	/// </summary>
	[FormerlySerializedAs("toolPrefab")]
	public GameObject ToolPrefab;
}
