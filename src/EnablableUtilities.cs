/*
 * Maps each listed enablable type to a fixed string id through a static lookup table, exposed as
 * an extension method on the enum.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EnablableUtilities {
	private static Dictionary<EnablableType, string> IDStringTable = new Dictionary<EnablableType, string> {
		{ EnablableType.DefaultShop, "Start" },
		{ EnablableType.TableViewShop, "counter_cart" },
		{ EnablableType.FoodMenuShop, "counter_menu" }, 
		{ EnablableType.FridgeShop, "kitchen_fridge" },
		{ EnablableType.ToolShop, "kitchen_tool" },
		{ EnablableType.CuttingBoardShop, "cooking_cuttingboard" },
		{ EnablableType.StoveShop, "cooking_stove" },
		{ EnablableType.OvenShop, "cooking_oven" },
		{ EnablableType.BBQShop, "cooking_bbq" },
		{ EnablableType.BlenderShop, "cooking_blender" }
	};

	/// <summary>
	/// Reads the table directly, so a type missing from it makes this throw KeyNotFoundException
	/// instead of returning null.
	/// </summary>
	public static string AsString( this EnablableType value ) {
		return IDStringTable[value];
	}
}
