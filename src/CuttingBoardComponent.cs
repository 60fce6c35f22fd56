/*
 * Defines knife kinds with a string lookup, and a component giving a cutting board's knife kind.
 */
using AlphaECS.Unity;
using System.Collections.Generic;
using UnityEngine;

public enum KnifeType
{
    PizzaKnife,
    Cleaver,
    BreadKnife,
    Slicer,
    Grater,
	/// <summary>
	/// None sits mid-list, so its value is 5; a default KnifeType, such as an unset Type field, is
	/// PizzaKnife.
	/// </summary>
	None,
    ChefsKnife,
    BreadKnife_Alt
}

public static class KnifeTypeUtilites
{
    /// <summary>
    /// BreadKnife_Alt has no entry, so AsString falls back to ToString and still returns
    /// "BreadKnife_Alt".
    /// </summary>
    private static Dictionary<KnifeType, string> IDStringTable = new Dictionary<KnifeType, string>() {
        { KnifeType.PizzaKnife, "PizzaKnife" },
		{ KnifeType.Cleaver, "Cleaver" },
		{ KnifeType.BreadKnife, "BreadKnife" },
		{ KnifeType.Slicer, "Slicer" },
		{ KnifeType.Grater, "Grater" },
		{ KnifeType.None, "None" },
        { KnifeType.ChefsKnife, "ChefsKnife" }
    };

    public static string AsString(this KnifeType value)
    {
        if (IDStringTable.ContainsKey(value))
        {
            return IDStringTable[value];
        }
        return value.ToString();
    }
}


public class CuttingBoardComponent : ComponentBehaviour
{
	public KnifeType Type;
}
