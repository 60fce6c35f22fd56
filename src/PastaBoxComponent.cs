/*
 * Defines pasta box kinds, a string lookup and a component storing a box's kind.
 */
using AlphaECS.Unity;
using System.Collections.Generic;
using UnityEngine;

public enum PastaBoxType
{
	None,
	Plastic,
	Paper
}

public static class PastaBoxUtilities
{
	private static Dictionary<PastaBoxType, string> IDStringTable = new Dictionary<PastaBoxType, string>() {
		{ PastaBoxType.None, "None" },
		{ PastaBoxType.Plastic, "Plastic" },
		{ PastaBoxType.Paper, "Paper" }
	};

	public static string AsString(this PastaBoxType value)
	{
		// Unlike the other AsString helpers, this has no fallback: a value missing from the table
		// throws KeyNotFoundException.
		return IDStringTable[value];
	}
}

public class PastaBoxComponent : ComponentBehaviour
{
	public PastaBoxType Type;
}
